/*
 * Toggle control. A touch flips isOn, moves the thumb to x=31 or -31 with ON/OFF text, then
 * invokes onValueChanged with the new value. Start syncs the visuals to the initial isOn without
 * firing the event.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class Switch : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
		UpdatePosition ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnTouched() {

		isOn = !isOn;

		UpdatePosition ();

		onValueChanged.Invoke (isOn);
	}

	public void UpdatePosition() {
		
		RectTransform thumbRT = thumb.GetComponent<RectTransform> ();
		Vector2 orgPosition = thumbRT.anchoredPosition;

		targetPosition = Vector3.zero;

		if (isOn) {
			targetPosition = new Vector3 (31, orgPosition.y);
			text.text = "ON";
		} else {
			targetPosition = new Vector3 (-31, orgPosition.y);
			text.text = "OFF";
		}
		thumbRT.anchoredPosition = targetPosition;
	}

	public Switch.OnValueChangedEvent onValueChanged;
	public Image thumb;
	public Text text;
	public bool isOn = false;

	private Vector3 targetPosition;

	/// <summary>
	/// Serializable subclass so the bool event can be wired up in the Inspector.
	/// </summary>
	[Serializable]
	public class OnValueChangedEvent : UnityEvent<bool>
	{}
}
