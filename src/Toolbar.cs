using UnityEngine;

public class Toolbar : MonoBehaviour {

	public string backSceneName;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnBackButtonTouched() {
		// Guards only against a null scene name.
		if (backSceneName != null) {
			Application.LoadLevel(backSceneName);
		}

	}

	public void GoBack() {
		// Passes false, as the settings screen does.
		LoadManager.instance.Back (false);
	}
}
