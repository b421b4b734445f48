using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Control scene's "MainController": picks the board from the phone's Wi-Fi, connects the JL
/// camera on its Wi-Fi, and hands the photo, record and preview buttons to that board's
/// controller. The JL controller writes the shared protocol for both boards.
/// </summary>
public class ControlController : MonoBehaviour {
	/// <summary>
	/// Lower case, as the SSID is lower-cased before the match.
	/// </summary>
	public string realtekWifiName = "ipcam";
	public JL_SYSAREN_Controller jlController;
	public Realtek_SYSAREN_Controller realtekController;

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
