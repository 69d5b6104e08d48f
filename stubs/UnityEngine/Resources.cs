// Stand-in for UnityEngine.Resources (Unity engine): asset unloading, which frees nothing here and completes on the next frame.
namespace UnityEngine
{
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(null, 1);
    }
}
