using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen stick. A press or drag moves the knob within the unit circle, a release centres it,
/// and nothing moves it while touchable is off.
/// </summary>
public class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
	public RectTransform knob;
	public Vector2 inputVector;
	public bool touchable = true;

	/// <summary>
	/// Sets the input and moves the knob with it.
	/// </summary>
	public Vector2 InputVector {
		get {
			return inputVector;
		}
		set {
			inputVector = value;
			UpdatePosition(value);
		}
	}

	/// <summary>
	/// Places the knob for an input of -1..1 on each axis, the stick's half width per unit.
	/// </summary>
	public void UpdatePosition(Vector2 input) {
		float radius = GetComponent<RectTransform>().rect.width / 2;
		knob.anchoredPosition = input * radius;
	}

	public float Horizontal() {
		return inputVector.x;
	}

	public float Vertical() {
		return inputVector.y;
	}

	public virtual void OnPointerDown(PointerEventData eventData) {
		OnDrag(eventData);
	}

	public virtual void OnDrag(PointerEventData eventData) {
		if (!touchable) {
			return;
		}
		RectTransform rt = GetComponent<RectTransform>();
		Vector2 localPosition;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, eventData.pressEventCamera, out localPosition)) {
			Vector2 input = localPosition / (rt.rect.width / 2);
			if (input.magnitude > 1) {
				input = input.normalized;
			}
			InputVector = input;
		}
	}

	public virtual void OnPointerUp(PointerEventData eventData) {
		if (!touchable) {
			return;
		}
		InputVector = Vector2.zero;
	}
}
