// Stand-in for Unity's UnityEngine.EventSystems: the host engine is not on this machine; only what the game calls.
// No pointer events are raised here; the types hold their values.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public class EventSystem : MonoBehaviour
	{
		/// <summary>The first EventSystem enabled, until it is disabled; may also be set.</summary>
		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		void OnEnable()
		{
			if (current == null) current = this;
		}

		void OnDisable()
		{
			if (current == this) current = null;
		}
	}

	public enum EventTriggerType
	{
		PointerClick,
	}

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[System.Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers { get; set; } = new List<Entry>();
	}
}
