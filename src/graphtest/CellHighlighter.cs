/*
 * Highlights the cell under the mouse pointer during the player's turn and shows whether a path
 * within the player's current movement points reaches it. After Initialize, Update raycasts from
 * the main camera each frame. When the hit cell changes, the previous cell is restored and the new
 * one gets a material, plus a scale-up tween if it is fully reachable. A cell is restored through
 * GraphManager.ApplyMaterialToCell when that exists, otherwise to the stored shared material.
 * ForceResetCell lets other code restore a cell whose type changed while it might still be
 * highlighted.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace graphtest
{
	public class CellHighlighter : Singleton<CellHighlighter>
	{
		public Material reachableMaterial;
		public Material partiallyReachableMaterial;
		public Material unreachableMaterial;
		[SerializeField]
		private float SizeDefault = 1f;
		[SerializeField]
		private float SizeReachable = 1.1f;
		[SerializeField]
		private float SizePartiallyReachable = 1.05f;

		private Cell lastHoveredCell;
		private Material originalMaterial;
		private bool isUsingHighlightMaterial = false;

		/// <summary>
		/// Update does nothing until Initialize sets this, so highlighting only starts once some
		/// caller enables it.
		/// </summary>
		private bool isInitialized = false;


		public void Initialize()
		{
			isInitialized = true;
		}

		private void Update()
		{
			if (!isInitialized) return;

			if (!IsHighlightingAllowed())
			{
				ResetLastHoveredCell();
				return;
			}

			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if (Physics.Raycast(ray, out hit))
			{
				Cell cell = hit.collider.GetComponent<Cell>();
				if (cell != null)
				{
					// Work is done only when the hovered cell changes, so keeping the pointer on
					// one cell neither restarts the tween nor reruns pathfinding every frame.
					if (cell != lastHoveredCell)
					{
						ResetLastHoveredCell();
						HighlightCell(cell);
						lastHoveredCell = cell;
					}
					return;
				}
			}

			// Reached when the ray hits nothing or hits a collider without a Cell, which clears
			// any current highlight.
			ResetLastHoveredCell();
		}

		private bool IsHighlightingAllowed()
		{
			if (GameManager.Instance == null) return false;
			if (GameManager.Instance.player == null) return false;
			if (Camera.main == null) return false;
			if (!GameManager.Instance.isPlayerTurn) return false;
			if (PlayerMovement.IsMoving) return false;

			return true;
		}



		private void HighlightCell(Cell cell)
		{
			Renderer cellRenderer = cell.GetComponent<Renderer>();
			if (cellRenderer != null)
			{
				// The shared material is read, so no per-renderer copy is made; it is kept for
				// restoring when GraphManager is absent.
				originalMaterial = cellRenderer.sharedMaterial;

				HighlightState state = GetCellHighlightState(cell);

				switch (state)
				{
					case HighlightState.Reachable:
						cellRenderer.material = reachableMaterial;
						// Only X and Z are scaled; Y keeps its current value, so the cell's height
						// is unchanged.
						cell.transform.DOScale(new Vector3(SizeReachable, cell.transform.localScale.y, SizeReachable), 0.2f);
						break;
					case HighlightState.PartiallyReachable:
						cellRenderer.material = unreachableMaterial;
						break;
					case HighlightState.Unreachable:
						cellRenderer.material = unreachableMaterial;
						break;

				}
				isUsingHighlightMaterial = true;
			}
		}



		private HighlightState GetCellHighlightState(Cell cell)
		{
			Player player = GameManager.Instance.player;

			if (player.currentMovementPoints <= 0)
			{
				return HighlightState.Unreachable;
			}

			// The search is limited by the player's movement points, and a null result counts as
			// unreachable.
			List<Cell> path = Pathfinder.FindPath(player.currentCell, cell, player.currentMovementPoints);

			if (path == null)
			{
				return HighlightState.Unreachable;
			}

			// A non-empty path ending at the hovered cell means it can be reached in full; an
			// empty path or one ending at another cell is PartiallyReachable.
			if (path.Count > 0 && path[path.Count - 1] == cell)
			{
				return HighlightState.Reachable;
			}
			else
			{
				return HighlightState.PartiallyReachable;
			}
		}

		private enum HighlightState
		{
			Reachable,
			PartiallyReachable,
			Unreachable
		}

		private void ResetLastHoveredCell()
		{
			if (lastHoveredCell != null)
			{
				Renderer cellRenderer = lastHoveredCell.GetComponent<Renderer>();
				if (cellRenderer != null)
				{
					if (GraphManager.Instance != null)
					{
						GraphManager.Instance.ApplyMaterialToCell(lastHoveredCell);
					}
					else
					{
						cellRenderer.material = originalMaterial;
					}
				}
				// The scale is tweened back even when there is no Renderer, so a cell enlarged in
				// HighlightCell returns to SizeDefault.
				lastHoveredCell.transform.DOScale(new Vector3(SizeDefault, lastHoveredCell.transform.localScale.y, SizeDefault), 0.2f);
				lastHoveredCell = null;
				isUsingHighlightMaterial = false;
			}
		}

		public void ForceResetCell(Cell cell)
		{
			if (lastHoveredCell == cell)
			{
				ResetLastHoveredCell();
			}
			else
			{
				// A cell other than the tracked hover only has its look refreshed; lastHoveredCell
				// is left alone, so the current highlight stays.
				Renderer cellRenderer = cell.GetComponent<Renderer>();
				if (cellRenderer != null && GraphManager.Instance != null)
				{
					GraphManager.Instance.ApplyMaterialToCell(cell);
				}
				cell.transform.DOScale(new Vector3(SizeDefault, cell.transform.localScale.y, SizeDefault), 0.2f);
			}
		}
	}
}
