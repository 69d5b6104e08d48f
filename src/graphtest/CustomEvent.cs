using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace graphtest
{
	/// <summary>
	/// Inspector-configured event. The onTrigger UnityEvent does the work; this class tracks
	/// one-time state and the replay button.
	/// </summary>
	public class CustomEvent : CellEvent
	{
		[SerializeField] private UnityEvent onTrigger;
		[SerializeField] private string eventDescription = "Произошло событие";

		public override void TriggerEvent()
		{
			if (!CanTrigger())
			{
				Debug.Log($"Событие не может быть запущено: одноразовое={isOneTimeEvent}, было запущено={hasBeenTriggered}");
				return;
			}

			Debug.Log(eventDescription);
			// hasBeenTriggered is set after the listeners run, so a listener that re-enters
			// TriggerEvent would pass CanTrigger again.
			onTrigger?.Invoke();

			// Отмечаем событие как выполненное
			hasBeenTriggered = true;

			// Скрываем кнопку повтора
			HideReplayButton();

			// Принудительно останавливаем движение игрока после события
			PlayerMovement playerMovement = GameManager.Instance.player?.GetComponent<PlayerMovement>();
			if (playerMovement != null)
			{
				// Stops movement so the player does not continue along the path past an event
				// cell.
				playerMovement.StopMovementImmediately();
			}

			// Проверяем, нужно ли сменить тип клетки для одноразовых событий
			if (isOneTimeEvent)
			{
				StartCoroutine(MarkEventAsCompleted());
			}
			else
			{
				// Для многоразовых событий показываем кнопку повтора через задержку
				StartCoroutine(ShowReplayButtonAfterEvent());
			}
		}
		/// <summary>
		/// Works alongside Cell.MarkEventAsCompleted; this version also resets any hover highlight,
		/// since the cell's look changes while it may be under the cursor.
		/// </summary>
		private IEnumerator MarkEventAsCompleted()
		{
			yield return new WaitForSeconds(0.1f);

			// Если событие одноразовое, меняем тип клетки на пустую
			Cell cell = GetComponent<Cell>();
			if (cell != null)
			{
				// Меняем тип на пустую клетку
				cell.type = Cell.CellType.Empty;
				if (GraphManager.Instance != null)
				{
					GraphManager.Instance.ApplyMaterialToCell(cell);
				}

				// Сбрасываем подсветку клетки
				CellHighlighter highlighter = FindObjectOfType<CellHighlighter>();
				if (highlighter != null)
				{
					highlighter.ForceResetCell(cell);
				}

				Debug.Log("Одноразовое событие завершено, клетка стала пустой");
			}
		}


		public override bool ShouldShowReplayButton()
		{
			return !isOneTimeEvent && hasBeenTriggered && !EventStateManager.Instance.IsEventActive;
		}

		private IEnumerator ShowReplayButtonAfterEvent()
		{
			// Matches the delay in Cell, so the button appears after the event's effects settle.
			yield return new WaitForSeconds(0.5f);

			// Получаем Cell и вызываем UpdateReplayButton
			Cell cell = GetComponent<Cell>();
			if (cell != null)
			{
				cell.UpdateReplayButton();
			}
		}
	}
}
