using UnityEngine;
using System.Collections;

public class Toast : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Show(float duration)
	{
		// Expects a GameObject named exactly "Canvas" in the scene.
		Transform canvasTransform =  GameObject.Find("Canvas").GetComponent<Transform>();
		this.gameObject.transform.SetParent(canvasTransform);

		RectTransform rect = this.gameObject.GetComponent<RectTransform>();

		rect.anchoredPosition = new Vector2(0,0) ;
		rect.localScale = new Vector3(1,1,1) ;
		canvasTransform.SetAsLastSibling ();

		// ToastManager waits for the matching OnToastHide before it shows the next toast.
		NotificationCenter.Instance.Post ("OnToastShow", null);

		StartCoroutine (hide (duration));
	}

	IEnumerator hide(float after)
	{
		yield return new WaitForSeconds(after);
		this.gameObject.SetActive(false);
		// OnDestroy posts OnToastHide once the toast is gone.
		Destroy (this.gameObject);
	}

	// Posted however the toast goes, a scene load included, so that ToastManager shows the next one.
	void OnDestroy()
	{
		NotificationCenter.Instance.Post ("OnToastHide", null);
	}

	/// <summary>
	/// Goes through the queue so that only one toast is on screen at a time.
	/// </summary>
	public static void ShowToast(string text, float duration) {
		ToastManager.Instance.EnqueueToast(text, duration);
	}
}
