using UnityEngine;

/// <summary>
/// Abstract base class for singleton MonoBehaviour.
/// Ensures that only one instance of the class exists in the scene.
/// </summary>
/// <typeparam name="T">Type of the class that inherits from Singleton.</typeparam>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	public static T Instance { get; private set; }

	protected virtual void Awake() {
		// A later duplicate destroys its own GameObject and leaves the first Instance in place.
		if (Instance != null) {
			Destroy(gameObject);
			return;
		}

		Instance = this as T;
	}

	/// <summary>
	/// Clears Instance on quit so no stale reference outlives the session.
	/// </summary>
	protected virtual void OnApplicationQuit() {
		Instance = null;
		Destroy(gameObject);
	}
}
