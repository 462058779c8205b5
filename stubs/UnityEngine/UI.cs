// Stand-in for UnityEngine.UI and UnityEngine.EventSystems: UI components that keep what is set on them.
// There are no graphics: a UI raycast hits nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {

public enum HorizontalWrapMode { Wrap, Overflow }
public enum VerticalWrapMode { Truncate, Overflow }

public class Graphic : Behaviour {
	public Color color = Color.white;
	public Material material;
	public bool raycastTarget = true;
	public RectTransform rectTransform => GetComponent<RectTransform>();
}
public class MaskableGraphic : Graphic {}

public class Text : MaskableGraphic {
	string content = "";
	public string text { get { return content; } set { content = value ?? ""; } }
	public int fontSize = 14;
	public HorizontalWrapMode horizontalOverflow;
	public VerticalWrapMode verticalOverflow;
	public bool supportRichText = true;
	public float lineSpacing = 1;
	// Width of the text on one line: wide (Hangul, CJK) characters take a full font size, the rest half.
	public float preferredWidth {
		get {
			float widest = 0;
			foreach (string line in (text ?? "").Split('\n')) {
				float w = 0;
				foreach (char c in line) w += c >= 0x1100 ? fontSize : fontSize / 2f;
				widest = Math.Max(widest, w);
			}
			return widest;
		}
	}
	public float preferredHeight => (text ?? "").Split('\n').Length * fontSize * lineSpacing;
}

public class Image : MaskableGraphic {
	public Sprite sprite;
	public float fillAmount = 1;
	public bool preserveAspect;
}
public class RawImage : MaskableGraphic { public Texture texture; }

public class Selectable : Behaviour { public bool interactable = true; }

public class Button : Selectable {
	public class ButtonClickedEvent : Events.UnityEvent {}
	public ButtonClickedEvent onClick = new ButtonClickedEvent();
}

public class Slider : Selectable {
	public float minValue, maxValue = 1;
	float current;
	public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
	public float normalizedValue => maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue);
}

public class InputField : Selectable {
	public string text = "";
	public int characterLimit;
}

public class ScrollRect : Behaviour {
	public Vector2 velocity;
	public Vector2 normalizedPosition;
	public float verticalNormalizedPosition, horizontalNormalizedPosition;
	public bool horizontal = true, vertical = true;
	public RectTransform content;
	public void StopMovement() { velocity = Vector2.zero; }
}

public class Scrollbar : Selectable { public float value, size; }
public class Toggle : Selectable { public bool isOn; }
}

namespace UnityEngine.Events {
public class UnityEvent {
	readonly List<Action> listeners = new List<Action>();
	public void AddListener(Action call) => listeners.Add(call);
	public void RemoveAllListeners() => listeners.Clear();
	public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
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
		get { EventSystem e = Object.FindObjectOfType<EventSystem>(); if (e) return e; if (!fallback) fallback = new GameObject("EventSystem").AddComponent<EventSystem>(); return fallback; }
	}
	// No graphics are drawn, so nothing lies under the pointer.
	public void RaycastAll(PointerEventData data, List<RaycastResult> results) => results.Clear();
	public bool IsPointerOverGameObject() => false;
	public bool IsPointerOverGameObject(int pointerId) => false;
}
}

namespace UnityEngine.Assertions {
public static class Assert {}
}
