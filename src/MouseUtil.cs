using UnityEngine;

/// <summary>
/// Helpers for working with the mouse position
/// </summary>
public static class MouseUtil
{
	/// <summary>
	/// Projects the mouse position onto a plane facing the main camera at the given depth.
	/// </summary>
	/// <param name="zValue">Z coordinate of the plane.</param>
	/// <returns>World position under the mouse, or zero if it cannot be found.</returns>
	public static Vector3 GetMousePositionInWorldSpace(float zValue = 0f)
	{
		Camera mainCamera = Camera.main;
		if (mainCamera == null)
		{
			Debug.LogError("Main camera not found!");
			return Vector3.zero;
		}

		// The plane passes through (0, 0, zValue) and faces the camera's forward direction.
		Plane dragPlane = new Plane(mainCamera.transform.forward, new Vector3(0f, 0f, zValue));
		Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
		// Zero is also returned when the ray misses the plane, so it cannot be told apart from a
		// real hit at the origin.
		if (dragPlane.Raycast(ray, out float distance))
		{
			return ray.GetPoint(distance);
		}
		return Vector3.zero;
	}
}
