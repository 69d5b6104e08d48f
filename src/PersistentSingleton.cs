using UnityEngine;

/// <summary>
/// Abstract base class for persistent singleton MonoBehaviour.
/// Ensures that only one instance of the class exists in the scene and that it persists across scenes.
/// </summary>
/// <typeparam name="T">Type of the class that inherits from PersistentSingleton.</typeparam>
public abstract class PersistentSingleton<T> : Singleton<T> where T : MonoBehaviour {
	protected override void Awake() {
		// The base Awake may destroy a duplicate; DontDestroyOnLoad is still called on that
		// object.
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}
}
