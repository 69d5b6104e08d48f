/*
 * Sets a cell's renderer material from its Cell.type, both at Start and whenever the component is
 * edited in the inspector.
 */
using UnityEngine;

namespace graphtest
{
	public class CellVisualizer : MonoBehaviour
	{
		public Material emptyMaterial;
		public Material treasureMaterial;
		public Material enemyMaterial;
		public Material eventMaterial;
		public Material restMaterial;

		private void Start()
		{
			UpdateCellAppearance();
		}

		public void UpdateCellAppearance()
		{
			Cell cell = GetComponent<Cell>();
			Renderer renderer = GetComponent<Renderer>();

			if (cell == null || renderer == null)
				return;

			// If the material for a type is unassigned, the renderer keeps whatever material it
			// already has.
			switch (cell.type)
			{
				case Cell.CellType.Empty:
					if (emptyMaterial != null)
						renderer.material = emptyMaterial;
					break;
				case Cell.CellType.Treasure:
					if (treasureMaterial != null)
						renderer.material = treasureMaterial;
					break;
				case Cell.CellType.Enemy:
					if (enemyMaterial != null)
						renderer.material = enemyMaterial;
					break;
				case Cell.CellType.Event:
					if (eventMaterial != null)
						renderer.material = eventMaterial;
					break;
			}
		}

		// Визуализация в редакторе
		private void OnValidate()
		{
			// OnValidate runs in the editor on inspector changes, so the preview follows the
			// chosen type.
			UpdateCellAppearance();
		}
	}
}
