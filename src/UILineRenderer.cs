using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Drawing surface for a flight path. A press starts a path, drags add points in local
/// coordinates, and the release ends it. Only one half of the screen draws: the right half when
/// rightAreaDraw is set, else the left.
/// </summary>
public class UILineRenderer : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {
	[Serializable]
	public class OnPathStarted : UnityEvent { }

	[Serializable]
	public class OnPathEnded : UnityEvent { }

	public List<Vector2> Points = new List<Vector2>();
	public bool rightAreaDraw = true;
	public OnPathStarted onPathStarted;
	public OnPathEnded onPathEnded;

	private bool drawing = false;

	private bool InDrawArea(Vector2 screenPosition) {
		bool right = screenPosition.x >= Screen.width / 2f;
		return rightAreaDraw ? right : !right;
	}

	private void AddPoint(PointerEventData eventData) {
		Vector2 localPosition;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localPosition)) {
			Points.Add(localPosition);
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (!InDrawArea(eventData.position)) {
			return;
		}
		drawing = true;
		Points = new List<Vector2>();
		onPathStarted.Invoke();
		AddPoint(eventData);
	}

	public void OnDrag(PointerEventData eventData) {
		if (drawing && InDrawArea(eventData.position)) {
			AddPoint(eventData);
		}
	}

	public void OnPointerUp(PointerEventData eventData) {
		if (!drawing) {
			return;
		}
		drawing = false;
		onPathEnded.Invoke();
	}

	public void Reset() {
		Points = new List<Vector2>();
	}
}
