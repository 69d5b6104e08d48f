using UnityEngine;

namespace graphtest
{
	/// <summary>
	/// Base for cell events. Repeatable events are re-run through a paid replay button with a cost
	/// of replayCost.
	/// </summary>
	public abstract class CellEvent : MonoBehaviour
	{
		[SerializeField] protected bool isOneTimeEvent = true;
		[SerializeField] protected int replayCost = 1;
		protected bool hasBeenTriggered = false;
		protected EventReplayButton replayButton;

		public abstract void TriggerEvent();


		public virtual bool CanTrigger()
		{
			return !isOneTimeEvent || !hasBeenTriggered;
		}

		public void SetOneTime(bool oneTime)
		{
			isOneTimeEvent = oneTime;
		}

		public bool HasBeenTriggered()
		{
			return hasBeenTriggered;
		}

		public bool IsOneTimeEvent()
		{
			return isOneTimeEvent;
		}

		// Стоимость повтора события
		public int GetReplayCost()
		{
			return replayCost;
		}

		// Проверка, можно ли автоматически запускать событие при входе
		public virtual bool ShouldAutoTrigger()
		{
			// Repeatable events also stop auto-triggering after their first run; later runs come
			// only through the replay button.
			return !hasBeenTriggered;
		}

		// Проверка, можно ли показать кнопку повтора
		public virtual bool ShouldShowReplayButton()
		{
			// The button is suppressed while any event is in progress.
			return !isOneTimeEvent && hasBeenTriggered && !EventStateManager.Instance.IsEventActive;
		}

		public void HideReplayButton()
		{
			if (replayButton != null)
			{
				replayButton.HideButton();
			}
		}

		// Метод для показа кнопки повтора через Cell
		public void ShowReplayButton()
		{
			if (replayButton != null && ShouldShowReplayButton())
			{
				replayButton.SetupForCell(GetComponent<Cell>(), replayCost);
			}
		}



		// Найти ссылку на кнопку в Start
		protected virtual void Start()
		{
			// Every event shares the single button found in the scene; without it, the replay
			// methods do nothing.
			replayButton = Object.FindObjectOfType<EventReplayButton>();
			if (replayButton == null)
			{
				Debug.LogWarning("EventReplayButton не найден в сцене!");
			}
		}
	}
}
