// Stand-in for UnityEngine.Tilemaps (Unity engine): the namespace is imported but none of its members is called, so Tilemap holds nothing.
namespace UnityEngine.Tilemaps
{
    public class Tilemap : Behaviour
    {
    }
}
