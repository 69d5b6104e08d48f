// Stand-in for Unity.Cinemachine.CinemachineBrain (Cinemachine): puts its camera where the live virtual camera is.
using System.Linq;
using UnityEngine;

namespace Unity.Cinemachine
{
    /// <summary>
    /// Sits on the real camera. Each frame the active virtual camera with the highest Priority is live,
    /// and the camera takes its position and rotation (a cut, no blend).
    /// </summary>
    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            var live = FindObjectsOfType<CinemachineCamera>()
                .Where(c => c.isActiveAndEnabled)
                .OrderByDescending(c => c.Priority)
                .FirstOrDefault();
            if (live == null) return;
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }
}
