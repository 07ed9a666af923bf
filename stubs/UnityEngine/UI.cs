// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems): components that hold what the code sets, and a Button whose
// onClick the host can press.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class EventSystem : MonoBehaviour
	{
		private static EventSystem _current;
		public static EventSystem current { get { return _current; } }
		/// <summary>
		/// Disabling the current event system leaves it current here, whereas Unity hands current
		/// over to another enabled event system.
		/// </summary>
		void OnEnable() { if (_current == null) _current = this; }
	}

	public interface IEventSystemHandler { }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISubmitHandler> submitHandler { get { return (h, d) => h.OnSubmit(d); } }

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null) return false;
			T[] handlers = target.GetComponents<T>();
			// Calls every matching component, unlike Unity, which skips behaviours that are not
			// active and enabled.
			foreach (T h in handlers) functor(h, eventData);
			return handlers.Length > 0;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable, ISubmitHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>A click as the player makes it: only an active, interactable button responds.</summary>
		public void Press()
		{
			if (isActiveAndEnabled && interactable) onClick.Invoke();
		}

		public void OnSubmit(BaseEventData eventData) { Press(); }
	}

	public class Outline : Behaviour
	{
		public Vector2 effectDistance = new Vector2(1, -1);
	}

	public class ScrollRect : Behaviour
	{
		public RectTransform content;
		public float verticalNormalizedPosition;
	}

	public class GridLayoutGroup : Behaviour
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
	}
}
