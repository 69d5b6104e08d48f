// Stand-in for UnityEngine.Rendering.Universal.CameraExtensions (Universal Render Pipeline): reaches a camera's URP data.
namespace UnityEngine.Rendering.Universal
{
    public static class CameraExtensions
    {
        /// <summary>
        /// The camera's URP data component, added on first use.
        /// </summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera)
        {
            var data = camera.GetComponent<UniversalAdditionalCameraData>();
            if (data == null)
            {
                data = camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
            }

            return data;
        }
    }
}
