/*
 * Queues toast messages and shows them one at a time. EnqueueToast drops a text already waiting.
 * Update shows the head of the queue whenever no toast is up, and the OnToastHide notification
 * clears the shown flag so the next can appear. The object survives scene loads and exposes the
 * last awakened instance.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class ToastManager : MonoBehaviour {

	public GameObject toastPrefab;

	static ToastManager instance;
	bool isShown = false;

	List<ToastConfig> toastConfigs= new List<ToastConfig>();

	public static ToastManager Instance {
		get {
			return instance;
		}
	}

	void Awake() {
		DontDestroyOnLoad (this.gameObject);
		instance = this;
	}


	void OnEnable() {
		NotificationCenter.Instance.AddObserver ("OnToastHide", OnToastHide);
	}

	void OnToastHide(string name, object data)  {
		isShown = false;
	}

	private class ToastConfig
	{
		public string msg;
		public float duration;
	}

	// Update is called once per frame
	void Update () {
		if (isShown == false && toastConfigs.Count > 0) {
			ShowToast();
		}
	}

	public void EnqueueToast(string text, float duration) {
		for (int i = 0; i < toastConfigs.Count; i++) {
			// Only waiting entries are compared; a message currently on screen can be queued
			// again.
			if (toastConfigs [i].msg.Equals (text)) {
				return;
			}
		}

		ToastConfig toastConfig = new ToastConfig ();

		toastConfig.msg = text;
		toastConfig.duration = duration;

		toastConfigs.Add (toastConfig);
	}

	void ShowToast()
	{
		if (toastConfigs.Count > 0) {
				ToastConfig item = toastConfigs [0]; 
				toastConfigs.RemoveAt (0);

				GameObject newToast = Instantiate (toastPrefab);
				Toast toast = newToast.GetComponent<Toast> ();

			newToast.GetComponentInChildren<Text> ().text = item.msg;

			toast.Show (item.duration);

			isShown = true;
		}
	}
	
}
