using UnityEngine;

/// <summary>
/// Marks the camera that renders the card canvases; card views look it up and take its Camera.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraCards : MonoBehaviour
{
}
