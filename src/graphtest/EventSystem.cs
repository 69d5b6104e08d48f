/*
 * Component exposing SetupCellEvents, whose body is empty.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

namespace graphtest
{
    public class EventSystem : MonoBehaviour
    {
        public void SetupCellEvents()
        {
        }
    }

}
