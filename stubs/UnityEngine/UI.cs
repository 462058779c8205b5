// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: UI components that keep what is set on them.
// There are no graphics: a UI raycast hits nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {

public enum HorizontalWrapMode { Wrap, Overflow }

public class Graphic : Behaviour {
	public Color color = Color.white;
}
public class MaskableGraphic : Graphic {}

public class Text : MaskableGraphic {
	string content = "";
	public string text { get { return content; } set { content = value ?? ""; } }
	public int fontSize = 14;
	public HorizontalWrapMode horizontalOverflow;
	// Width of the text on one line: wide (Hangul, CJK) characters take a full font size, the rest half.
	public float preferredWidth {
		get {
			float widest = 0;
			foreach (string line in text.Split('\n')) {
				float w = 0;
				foreach (char c in line) w += c >= 0x1100 ? fontSize : fontSize / 2f;
				widest = Math.Max(widest, w);
			}
			return widest;
		}
	}
	public float preferredHeight => text.Split('\n').Length * fontSize;
}

public class Image : MaskableGraphic {
	public Sprite sprite;
}

public class Selectable : Behaviour { public bool interactable = true; }

public class Button : Selectable {}

public class Slider : Selectable {
	public float minValue, maxValue = 1;
	float current;
	public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
}

public class InputField : Selectable {
	public string text = "";
}

public class ScrollRect : Behaviour {
	public Vector2 velocity;
}
}

namespace UnityEngine.EventSystems {
public class BaseEventData { public BaseEventData(EventSystem system) {} }
public class PointerEventData : BaseEventData {
	public Vector2 position;
	public PointerEventData(EventSystem system) : base(system) {}
}
public struct RaycastResult { public GameObject gameObject; public float distance; }
public class EventSystem : Behaviour {
	static EventSystem fallback;
	public static EventSystem current {
		get { EventSystem e = (EventSystem)Object.FindObjectOfType(typeof(EventSystem)); if (e) return e; if (!fallback) fallback = new GameObject("EventSystem").AddComponent<EventSystem>(); return fallback; }
	}
	// No graphics are drawn, so nothing lies under the pointer.
	public void RaycastAll(PointerEventData data, List<RaycastResult> results) => results.Clear();
}
}

namespace UnityEngine.Assertions {
public static class Assert {}
}
