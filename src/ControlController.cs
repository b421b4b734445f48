using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Control scene's "MainController": picks the board from the phone's Wi-Fi, connects the JL
/// camera on its Wi-Fi, and hands the photo, record and preview buttons to that board's
/// controller. The JL controller writes the shared protocol for both boards. The ShowHide button
/// hides or shows the flight controls, and the choice is kept under "hide_control".
/// </summary>
public class ControlController : MonoBehaviour {
	/// <summary>
	/// Lower case, as the SSID is lower-cased before the match.
	/// </summary>
	public string realtekWifiName = "ipcam";
	public JL_SYSAREN_Controller jlController;
	public Realtek_SYSAREN_Controller realtekController;
	/// <summary>
	/// The parent of the joystick groups, the trim bars and the flight buttons.
	/// </summary>
	public GameObject flightControls;

	private ProtocolController Controller {
		get {
			if (App.hardware == HardwardType.Realtek) {
				return realtekController;
			}
			return jlController;
		}
	}

	void Awake() {
		string ssid = GetComponent<NativeHelper>().GetWifiSSID().ToLower();
		App.hardware = ssid.Contains(realtekWifiName) ? HardwardType.Realtek : HardwardType.JL;
		Debug.Log("hardware " + App.hardware);
	}

	void Start() {
		JLRemoteDevice remoteDevice = JLRemoteDevice.GetInstance();
		string ssid = GetComponent<NativeHelper>().GetWifiSSID();
		if (App.isJLWifi(ssid) && !remoteDevice.isConnected) {
			remoteDevice.CreateClient();
		}
		flightControls.SetActive(PlayerPrefs.GetInt("hide_control") != 1);
	}

	public void OnShowHideClick(Button button) {
		bool hide = flightControls.activeSelf;
		flightControls.SetActive(!hide);
		PlayerPrefs.SetInt("hide_control", hide ? 1 : 0);
	}

	public void OnPhotoClick(Button button) {
		Controller.OnPhotoClick(button);
	}

	public void OnRecordClick(Button button) {
		Controller.OnRecordClick(button);
	}

	public void OnPreviewClick(Button button) {
		Controller.OnPreviewClick(button);
	}
}
