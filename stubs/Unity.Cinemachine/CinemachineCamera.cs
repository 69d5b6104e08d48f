// Stand-in for Unity.Cinemachine.CinemachineCamera (Cinemachine): a virtual camera; the one with the highest Priority is live.
using UnityEngine;

namespace Unity.Cinemachine
{
    /// <summary>A virtual camera. Nothing drives the real camera; the priority is kept.</summary>
    public class CinemachineCamera : MonoBehaviour
    {
        public int Priority;
    }
}
