/*
 * Drives a settings panel for the remote device. On Awake it asks the device for its stream
 * profile, status and soft-AP settings, fills the dropdowns and version text from the JSON
 * replies, and only then wires the listeners that push changes back. Each push shows a HUD, which
 * the reply marks as success or error and a 10-second coroutine marks as timed out. Mute and delay
 * live only in PlayerPrefs. A firmware update runs in two phases, upload then burn, with a cover
 * panel and progress bar.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MiniJSON;
using System.Collections.Generic;

public class RealtekSettingController : MonoBehaviour
{
    public Dropdown resolutionDropdown;
    public Dropdown frameRatesDropdown;
    public Dropdown bitRatesDropdown;
    public Dropdown channelDropdown;
    public Dropdown protocolDropdown;
    public Dropdown delayDropdown;
    public Switch voiceSwitch;
    public GameObject toastPrefab;
    public Text versionText;
    public Button fwUpdateButton;
    public RectTransform coverRect;
    public Slider slider;
    public Text percentText;
    public Text titleText;
    public GameObject hudPrefab;

    /// <summary>
    /// Dropdown options must be listed in the same order as these arrays, because the selected
    /// index is used directly as an array index. For example, resolution option 1 sends 800x640 and
    /// bit-rate option 0 sends 524288.
    /// </summary>
    private string[] resolutions = new string[] { "1280x720", "800x640", "720x480", "640x480", "320x240" };
    private long[] frameRates = new long[] { 30, 25, 20, 15, 10 };
    private long[] bitRates = new long[] { 512 * 1024, 768 * 1024, 1024 * 1024 };
    private int[] delays = new int[] { 5, 9, 12, 15 };
    private RealtekRemoteDevice remoteDevice;

    void Awake()
    {
        Debug.Log("RealtekSettingController Awake");
        remoteDevice = RealtekRemoteDevice.GetInstance();

        // The reply must be a JSON object with a status key and a data object, or the indexing
        // throws. Each value is matched against the local arrays, and a value not found leaves
        // that dropdown where it was.
        remoteDevice.GetStreamProfile1(delegate (string error, string msg)
        {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log(msg);
                Dictionary<string, object> root = Json.Deserialize(msg) as Dictionary<string, object>;
                if (root["status"].Equals("succeed"))
                {
                    Dictionary<string, object> data = root["data"] as Dictionary<string, object>;
                    string resolution = data["resolution"] as string;
                    long fps = (long)data["fps"];
                    long bitRate = (long)data["bitRate"];
                    Debug.Log("resolution " + resolution);
                    Debug.Log("FPS " + fps);
                    Debug.Log("bitRate " + bitRate);

                    // The loop does not break, so a repeated entry would select its last index.
                    for (int i = 0; i < resolutions.Length; i++)
                    {
                        if (resolutions[i].Equals(resolution))
                        {
                            resolutionDropdown.value = i;
                        }
                    }

                    for (int i = 0; i < frameRates.Length; i++)
                    {
                        if (frameRates[i] == fps)
                        {
                            frameRatesDropdown.value = i;
                        }
                    }

                    for (int i = 0; i < bitRates.Length; i++)
                    {
                        if (bitRates[i] == bitRate)
                        {
                            bitRatesDropdown.value = i;
                        }
                    }

                    // Listeners are attached only after the values are set from the device, so
                    // filling the dropdowns does not send the same settings back. If the request
                    // fails, these three dropdowns never send changes.
                    resolutionDropdown.onValueChanged.AddListener(OnResolutionOptionChanged);
                    frameRatesDropdown.onValueChanged.AddListener(OnFrameRateOptionChanged);
                    bitRatesDropdown.onValueChanged.AddListener(OnBitRateOptionChanged);

                }
            }
            else
            {
                Debug.LogError(error);
            }
        });

        // Errors here are neither logged nor shown, and the version text keeps its previous
        // content.
        remoteDevice.GetStatus(delegate (string error, string msg)
        {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log(msg);
                Dictionary<string, object> root = Json.Deserialize(msg) as Dictionary<string, object>;
                if (root["status"].Equals("succeed"))
                {
                    Dictionary<string, object> data = root["data"] as Dictionary<string, object>;
                    Dictionary<string, object> sysInfo = data["sysInfo"] as Dictionary<string, object>;
                    string fwVersion = sysInfo["fwVersion"] as string;
                    versionText.text = "固件版本: " + fwVersion;
                    Debug.Log("version " + fwVersion);
                }
            }
        });

        remoteDevice.GetSoftApInfo(delegate (string error, string msg)
        {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log(msg);
                Dictionary<string, object> root = Json.Deserialize(msg) as Dictionary<string, object>;
                if (root["status"].Equals("succeed"))
                {
                    Dictionary<string, object> data = root["data"] as Dictionary<string, object>;
                    // The whole soft-AP object is kept so that the channel and protocol handlers
                    // can change one key and send it back with the other keys unchanged.
                    softapInfo = data["softapInfo"] as Dictionary<string, object>;
                    long channel = (long)softapInfo["channel"];
                    long protocol = (long)softapInfo["protocol"];
                    Debug.Log("channel " + channel);
                    Debug.Log("protocol " + protocol);

                    // The device numbers channels from 1 while the dropdown starts at 0, so
                    // channel 6 selects option 5. The protocol value is used as the index with no
                    // offset.
                    channelDropdown.value = (int)(channel - 1);
                    protocolDropdown.value = (int)protocol;

                    channelDropdown.onValueChanged.AddListener(OnChannelOptionChanged);
                    protocolDropdown.onValueChanged.AddListener(OnProtocolOptionChanged);
                }
            }
        });

        // Mute
        int mute = PlayerPrefs.GetInt("Realtek_Mute", 0);
        // A stored 1 means muted, so a 0 or a missing key shows the switch on, and turning the
        // switch on writes 0.
        voiceSwitch.isOn = mute != 1;
        voiceSwitch.onValueChanged.AddListener(delegate(bool on) {
            PlayerPrefs.SetInt("Realtek_Mute", on ? 0 : 1);
        });
        // delay
        int delay = PlayerPrefs.GetInt("Realtek_Delay", 5);
        // The delay defaults to 5 and is mapped back to its index, and a stored value not in
        // delays leaves the dropdown unchanged. Picking index 2 stores 12.
        for (int i = 0; i < delays.Length; i++)
        {
            if (delays[i] == delay)
            {
                delayDropdown.value = i;
                break;
            }
        }
        delayDropdown.onValueChanged.AddListener(delegate (int index)
        {
            PlayerPrefs.SetInt("Realtek_Delay", delays[index]);
        });
    }

    void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}

    /// <summary>
    /// Adding the listener here and removing it in OnDisable keeps one runtime listener across
    /// repeated enable cycles. RemoveAllListeners clears every runtime listener on this button but
    /// not those set in the Inspector.
    /// </summary>
    void OnEnable()
    {
        fwUpdateButton.onClick.AddListener(OnFwUpdateButtonClick); 
    }

    void OnDisable()
    {
        fwUpdateButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// ShowHUD runs after the request is issued. The callback then completes that HUD as success or
    /// error, and if no reply comes within 10 seconds the timeout marks it as failed.
    /// </summary>
    public void OnResolutionOptionChanged(int option)
    {
        Debug.Log("option: " + option);
        remoteDevice.SetResolution(resolutions[option], delegate(string error, string msg) {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log("Success!");
                Debug.Log(msg);
                HUDSuccess("设置成功");
            }
            else
            {
                Debug.LogError(error);
                HUDError("设置失败");
            }
        });

        ShowHUD("正在设置");
    }

    public void OnFrameRateOptionChanged(int option)
    {
        remoteDevice.SetFrameRate(frameRates[option], delegate (string error, string msg) {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log("设置成功 " + msg);
                HUDSuccess("设置成功");
            }
            else
            {
                Debug.LogError(error);
                HUDError("设置失败");
            }
        });
        ShowHUD("正在设置");
    }

    public void OnBitRateOptionChanged(int option)
    {
        remoteDevice.SetBitRate(bitRates[option], delegate (string error, string msg) {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log("设置成功");
                HUDSuccess("设置成功");
            }
            else
            {
                Debug.LogError(error);
                HUDError("设置失败");
            }
        });
        ShowHUD("正在设置");
    }

    public void OnChannelOptionChanged(int option)
    {
        // The 0-based index goes back to a 1-based channel, so option 10 sets channel 11, and the
        // stored object is sent whole.
        softapInfo["channel"] = option + 1;
        remoteDevice.SetSoftApInfo(softapInfo, delegate (string error, string msg) {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log("设置成功");
                HUDSuccess("设置成功");
            }
            else
            {
                Debug.LogError(error);
                HUDError("设置失败");
            }
        });
        // The HUD is shown and at once completed as a success, which clears hud, so the request's
        // own callback finds no HUD to update. Four seconds later the scene changes whatever the
        // reply was.
        ShowHUD("设置信道成功");
        HUDSuccess("设置信道成功");
        Invoke("LoadNotRightWifiScene", 4);
    }

    public void OnProtocolOptionChanged(int option)
    {
         softapInfo["protocol"] = option;
        remoteDevice.SetSoftApInfo(softapInfo, delegate (string error, string msg) {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log("设置成功");
                ShowHUD("设置成功");
            }
            else
            {
                Debug.LogError(error);
                ShowHUD("设置失败");
            }
        });
        ShowHUD("设置信道成功");
        HUDSuccess("设置信道成功");
        Invoke("LoadNotRightWifiScene", 4);
    }
    
    private void LoadNotRightWifiScene()
    {
        Application.LoadLevel("NotRightWifiScene");
    }

    /// <summary>
    /// Only one HUD is tracked. Any earlier one is hidden, a new one is made from the prefab, and
    /// the timeout coroutine restarts so that an older timer cannot fail the new HUD.
    /// </summary>
    void ShowHUD(string text)
    {
        if (hud != null)
        {
            hud.Hide();
        }
        GameObject hudObject = Instantiate(hudPrefab);
        hud = hudObject.GetComponent<HUD>();
        hud.message = text;
        hud.Show();

        if (timeoutCheck != null)
        {
            StopCoroutine(timeoutCheck);
            timeoutCheck = null;
        }
        timeoutCheck = StartCoroutine(TimeOutCheck());
    }

    #region 获取按钮设置成功或者失败
    /// <summary>
    /// Stays null until the soft-AP reply in Awake succeeds.
    /// </summary>
    private Dictionary<string, object> softapInfo;
    private static UnityEngine.Events.UnityAction<bool> dw;
    private HUD hud;
    private Coroutine timeoutCheck;

    private IEnumerator TimeOutCheck()
    {
        yield return new WaitForSeconds(10);
        SetTimeOut();
    }

    /// <summary>
    /// Acts only while a HUD is still pending; if success or error already cleared hud, the timer
    /// firing does nothing.
    /// </summary>
    private void SetTimeOut()
    {
        if (hud != null)
        {
            HUDError("设置超时");
        }
    }

    /// <summary>
    /// Setting hud to null marks the operation finished, so a later reply or the timeout cannot
    /// overwrite this result.
    /// </summary>
    void HUDSuccess(string text)
    {
        if (hud != null)
        {
            hud.message = text;
            hud.type = HUD.Type.Success;
            hud.Hide(1);
            hud = null;
        }
    }

    void HUDError(string text)
    {
        if (hud != null)
        {
            hud.message = text;
            hud.type = HUD.Type.Error;
            hud.Hide(1);
            hud = null;
        }
    }
    #endregion

    /// <summary>
    /// Progress is sent divided by total: 300 of 1200 bytes gives 0.25, shown as 25% with the
    /// slider at 0.25. Only a successful upload moves on to Burning; on error the cover stays up.
    /// </summary>
    public void OnFwUpdateButtonClick()
    {
        titleText.text = "正在上传固件";
        remoteDevice.StartOTAUpdate(delegate (long sent, long total) {
            float progress = (float)sent / total;
            percentText.text = string.Empty + (int)(progress * 100) + "%";
            slider.value = progress;
        }, delegate (string error, string msg) {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log(msg);
                Burning();
            }
        });

        // Zero offsets make the cover fill its anchor area.
        coverRect.offsetMax = new Vector2(0, 0);
        coverRect.offsetMin = new Vector2(0, 0);
    }

    /// <summary>
    /// The second phase reuses the same progress display and hides the cover when it ends, whether
    /// or not an error was reported.
    /// </summary>
    void Burning()
    {
        titleText.text = "正在升级...";
        remoteDevice.Burning(delegate (long sent, long total) {
            float progress = (float)sent / total;
            percentText.text = string.Empty + (int)(progress * 100) + "%";
            slider.value = progress;
        }, delegate (string error, string msg) {
            if (string.IsNullOrEmpty(error))
            {
                Debug.Log(msg);
            }

            HideFwUpdateCover();
        });
    }

    public void HideFwUpdateCover()
    {
        // Both offsets move by the same amount, so the cover shifts sideways without changing
        // size.
        coverRect.offsetMin = new Vector2(1344, 0);
        coverRect.offsetMax = new Vector2(1344, 0);
    }

    /// <summary>
    /// This only hides the cover and makes no call to the remote device.
    /// </summary>
    public void CancelFwUpdate()
    {
        HideFwUpdateCover();
    }
}
