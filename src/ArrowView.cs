/*
 * Draws an arrow from a fixed start point to the cursor: a two-point line whose end follows the
 * mouse, and a head turned along that line.
 */
using UnityEngine;

public class ArrowView : MonoBehaviour
{
    [SerializeField] private GameObject arrowHead;
    [SerializeField] private LineRenderer lineRenderer;
    private Vector3 startPosition;

    private void Update()
    {
        Vector3 mousePosition = MouseUtil.GetMousePositionInWorldSpace(0f);
        // This uses the head's position from the previous frame, because the head is only moved
        // below.
        Vector3 arrowDirection = -(startPosition - arrowHead.transform.position).normalized;
        
        // The line stops half a unit short of the cursor so that it ends behind the head.
        lineRenderer.SetPosition(1, mousePosition - arrowDirection * 0.5f);
        arrowHead.transform.position = mousePosition;
        arrowHead.transform.right = arrowDirection;
    }

    /// <summary>
    /// This sets both line points at once, so the line is correct before the first Update runs.
    /// </summary>
    public void SetupArrow(Vector3 startPosition)
    {
        this.startPosition = startPosition;
        lineRenderer.SetPosition(0, startPosition);
        lineRenderer.SetPosition(1, MouseUtil.GetMousePositionInWorldSpace(0f));
    }
}
