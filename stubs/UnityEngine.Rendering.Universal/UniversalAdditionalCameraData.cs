// Stand-in for UnityEngine.Rendering.Universal.UniversalAdditionalCameraData (Universal Render Pipeline): a camera's overlay stack.
using System.Collections.Generic;

namespace UnityEngine.Rendering.Universal
{
    /// <summary>
    /// URP data of a camera: the overlay cameras stacked on it. Nothing is rendered; the stack is kept.
    /// </summary>
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        [SerializeField] private List<Camera> m_Cameras = new List<Camera>();

        public List<Camera> cameraStack
        {
            get { return m_Cameras; }
        }
    }
}
