/*
 * Drives a start screen. It shows the app version, refreshes a Wi-Fi link speed label about once a
 * second, and sends each button handler to another scene through LoadManager. The settings button
 * picks its scene from the current Wi-Fi name. The Android back key quits the app. Analytics
 * starts once, in Start.
 */
using GoogleVR.HelloVR;
using UnityEngine;
using UnityEngine.UI;

public class NotRightWifiController : MonoBehaviour {
	public bool isWep = false;
	public GameObject buttonGroup;
	public Button playButton;
	public Text titleText;
	public Text versionText;
	public Text mbpsText;
	public string jlWifiName = "wifi_camera";
	public string realtekWifiName = "ipcam";
	public string wifiPassword = "YOUR_WIFI_PASSWORD";

	public string helpScene = "Help";
	public string controlScene = "Control";
	float time = 0;
	// Use this for initialization
	void Start () {
		Debug.Log ("Update UI");
		Debug.Log ("Version: "+Application.version);
		versionText.text = "Version: " + Application.version;

		UpdateUI ();
		Umeng.Analytics.StartWithAppKeyAndChannelId ("YOUR_UMENG_APP_KEY", "Android");
		Umeng.GA.StartLevel ("开始界面");
    }
	//打开wifi设置
	public void openWifiSetting(){
		GetComponent<NativeHelper> ().OpenWifiSetting ();
	}
	//打开模拟器
	public void openSimulator(){
		LoadManager.Instance.LoadScene ("Simulator");
	}
	//调整共享媒体界面
	public void openMedia(){
		LoadManager.Instance.LoadSceneSync ("MediaBrowser");
	}
	public void play(){
		LoadManager.Instance.LoadSceneSync(controlScene);
	}
	public void openHelp(){
		LoadManager.Instance.LoadSceneSync(helpScene);
	}
	public void openSetting(){
		// The SSID is lowercased, so the match ignores case only while realtekWifiName is
		// lowercase. For example, "IPCam_01" becomes "ipcam_01", which contains the default
		// "ipcam" and opens the RealtekSettings scene.
		string wifiName = GetComponent<NativeHelper> ().GetWifiSSID ().ToLower ();
        if (wifiName.Contains (realtekWifiName)) {
			LoadManager.Instance.LoadSceneSync ("RealtekSettings");
		} else {
			LoadManager.Instance.LoadSceneSync ("Settings");
		}
	}

	void OnApplicationFocus(bool focus){
		Debug.Log ("NotRightWifiController OnApplicationFocus " + focus);
        if (focus)
        {
            UpdateUI();
        }
		
	}
	// Update is called once per frame
	void Update () {
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Application.Quit ();
			}
		}
		// Time builds up each frame and resets once it passes one second, so the native speed
		// query runs roughly once a second rather than every frame.
		time += Time.deltaTime;
		if(time> 1){
			time = 0;
			mbpsText.text =  "连接速度: " + GetComponent<NativeHelper> ().GetWifiSpeed () + " Mbps";
		}
	}

	public void Quit(){
		Application.Quit ();
	}

	private bool checkWifi(){
		string wifiName = GetComponent<NativeHelper> ().GetWifiSSID ().ToLower ();
		Debug.Log ("wifiName "+wifiName);
		if (App.isJLWifi (wifiName)) {
			Debug.Log ("wifi正确，进入场景");
			return true;
		}
		return false;
	}
	public void OnNetworkStatusChanged(){
		UpdateUI ();
	}

	void UpdateUI(){
	}
}
