using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// A message box over the canvas. Set message and type, then Show; Hide(seconds) shows the final
/// message for that long and then removes it.
/// </summary>
public class HUD : MonoBehaviour {
	public enum Type {
		Loading,
		Success,
		Error
	}

	public string message;
	public Type type = Type.Loading;
	public Text messageText;

	public void Show() {
		Transform canvasTransform = GameObject.Find("Canvas").GetComponent<Transform>();
		transform.SetParent(canvasTransform);
		GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		Refresh();
		gameObject.SetActive(true);
	}

	public void Hide() {
		Destroy(gameObject);
	}

	public void Hide(float seconds) {
		Refresh();
		StartCoroutine(HideAfter(seconds));
	}

	IEnumerator HideAfter(float seconds) {
		yield return new WaitForSeconds(seconds);
		Hide();
	}

	private void Refresh() {
		messageText.text = message;
	}
}
