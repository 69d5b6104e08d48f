using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes additively into named slots ("Session", "Menu", "Game") and unloads them by slot.
/// A slot holds one scene at a time, so loading into a taken slot unloads its scene first.
/// </summary>
public class SceneController : Singleton<SceneController>
{
    [Header("Overlay")]
    [SerializeField] private CanvasGroup overlay;
    [SerializeField] private float overlayFadeDuration = 0.5f;

    private readonly Dictionary<string, string> loadedScenes = new();

    public SceneTransition NewTransition()
    {
        return new SceneTransition(this);
    }

    private IEnumerator UnloadSlot(string slotKey)
    {
        if (!loadedScenes.TryGetValue(slotKey, out string sceneName)) yield break;

        loadedScenes.Remove(slotKey);
        yield return SceneManager.UnloadSceneAsync(sceneName);
    }

    private IEnumerator LoadIntoSlot(string slotKey, string sceneName, bool setActive)
    {
        yield return UnloadSlot(slotKey);
        AsyncOperation loading = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        if (setActive)
        {
            // Active as soon as it is loaded, before its objects' Start, so what they create lands in it.
            loading.completed += _ => SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
        }
        yield return loading;
        loadedScenes[slotKey] = sceneName;
    }

    /// <summary>
    /// Fades the overlay in to cover the screen or out to reveal it; without an overlay object the
    /// transition runs uncovered.
    /// </summary>
    private IEnumerator FadeOverlay(float targetAlpha)
    {
        if (overlay == null) yield break;

        overlay.gameObject.SetActive(true);
        yield return overlay.DOFade(targetAlpha, overlayFadeDuration).WaitForCompletion();
        if (targetAlpha == 0f)
        {
            overlay.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Steps of one transition. Each method records a step and returns the same builder; Perform
    /// runs them: cover with the overlay, unload, load in the order given, clear unused assets,
    /// uncover.
    /// </summary>
    public class SceneTransition
    {
        private readonly SceneController controller;
        private readonly List<string> slotsToUnload = new();
        private readonly List<(string slotKey, string sceneName, bool setActive)> scenesToLoad = new();
        private bool clearUnusedAssets;
        private bool useOverlay;

        public SceneTransition(SceneController controller)
        {
            this.controller = controller;
        }

        public SceneTransition Load(string slotKey, string sceneName, bool setActive = false)
        {
            scenesToLoad.Add((slotKey, sceneName, setActive));
            return this;
        }

        public SceneTransition Unload(string slotKey)
        {
            slotsToUnload.Add(slotKey);
            return this;
        }

        public SceneTransition WithClearUnusedAssets()
        {
            clearUnusedAssets = true;
            return this;
        }

        public SceneTransition WithOverlay()
        {
            useOverlay = true;
            return this;
        }

        /// <summary>
        /// Starts the transition on the controller, so it keeps running when the caller's scene is
        /// unloaded; the returned Coroutine can be yielded on to wait for the end.
        /// </summary>
        public Coroutine Perform()
        {
            return controller.StartCoroutine(Run());
        }

        private IEnumerator Run()
        {
            if (useOverlay) yield return controller.FadeOverlay(1f);

            foreach (string slotKey in slotsToUnload)
            {
                yield return controller.UnloadSlot(slotKey);
            }

            foreach (var (slotKey, sceneName, setActive) in scenesToLoad)
            {
                yield return controller.LoadIntoSlot(slotKey, sceneName, setActive);
            }

            if (clearUnusedAssets) yield return Resources.UnloadUnusedAssets();

            if (useOverlay) yield return controller.FadeOverlay(0f);
        }
    }
}
