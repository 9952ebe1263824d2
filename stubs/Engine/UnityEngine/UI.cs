// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems): components that keep their text, sprite and values; nothing is drawn. The
// pointer is never over a UI object here.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public abstract class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveListener(UnityAction call) { m_Calls.Remove(call); }
		// As Unity: a listener whose target is a destroyed UnityEngine.Object is skipped.
		public void Invoke() { foreach (UnityAction a in m_Calls.ToArray()) if (!(a.Target is Object) || (Object)a.Target) a(); }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; set; }
		public bool IsPointerOverGameObject() { return false; }
		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : EventSystems.UIBehaviour { }

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public void SetNativeSize() { }
	}

	public class Selectable : EventSystems.UIBehaviour { }

	public class Button : Selectable { }

	public class InputField : Selectable
	{
		public string text = "";
	}

	public class Dropdown : Selectable
	{
		public int value;
	}
}
