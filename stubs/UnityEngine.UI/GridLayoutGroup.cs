// Stand-in for UnityEngine.UI.GridLayoutGroup (Unity UI): lays its children out in a grid; nothing is drawn, so it holds no state the game reads.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GridLayoutGroup : UIBehaviour
    {
    }
}
