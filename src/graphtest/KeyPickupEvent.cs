using UnityEngine;

namespace graphtest
{
    /// <summary>
    /// The treasure of a cell, added by Cell at runtime and run from its onPlayerEnter: gives one
    /// key the first time, then the cell shows as empty. Unlike KeyPickup, the object stays.
    /// </summary>
    public class KeyPickupEvent : MonoBehaviour
    {
        private bool isPickedUp = false;

        public void TriggerKeyPickup()
        {
            if (isPickedUp) return;
            isPickedUp = true;

            Singleton<ResourcesSystem>.Instance.AddKeys(1);

            Cell cell = GetComponent<Cell>();
            cell.type = Cell.CellType.Empty;
            if (GraphManager.Instance != null)
            {
                GraphManager.Instance.ApplyMaterialToCell(cell);
            }
        }
    }
}
