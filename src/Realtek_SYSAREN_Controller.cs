/*
 * Flight-control screen for the remote device. On a fixed-step timer it wraps the shared protocol
 * packet in a setParam JSON command and posts it to the device. It also handles the photo, record
 * and preview buttons through the video player component. Start sets protocol, remoteDevice and
 * mainController, and Unity runs it before the first FixedUpdate uses them. A packet is sent only
 * while the SSID matches, the screen is not paused and fewer than maxSendCount posts are awaiting
 * a reply.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Realtek 720 控制器.
/// </summary>
public class Realtek_SYSAREN_Controller : ProtocolController
{
    private static int TAKE_OFF = 1;
    private static int LAND = TAKE_OFF << 1;
    private static int STOP = TAKE_OFF << 2;
    private static int TURN_OUT = TAKE_OFF << 3;
    private static int NO_HEAD = TAKE_OFF << 4;
    private static int CORRECTION = TAKE_OFF << 7;

    /// <summary>
    /// Seconds between sends. With a 0.02 s fixed step, 0.04 means one send every second step.
    /// </summary>
    public float duration = 0.04f;
    /// <summary>
    /// Cap on posts awaiting a reply. usedSendCount rises before each post and falls in its
    /// callback, whether or not the post failed.
    /// </summary>
    public int maxSendCount = 5;
    public RealtekRemoteDevice remoteDevice;
    public RealtekRTPlayControl rtPlayControl;
    public Joystick leftJoystick;
    public Joystick rightJoystick;
    public GameObject toastPrefab;
    public GameObject recodingGroup;

    private float cost;
    public Text usedTimeText;
    private int usedSendCount = 0;
    private float startTime = 0;
    private float endTime = 0;

    private SYSAREN_Protocol protocol;
    private ControlController mainController;

	void Start ()
    {
        Umeng.GA.StartLevel("720模式");
        protocol = SYSAREN_Protocol.Instance;
        recodingGroup.SetActive(false);
        usedTimeText.gameObject.SetActive(true);

        Debug.Log("Realtek_SYSAREN_Controller Start");
        remoteDevice = RealtekRemoteDevice.GetInstance();
        GameObject controller = GameObject.Find("MainController");
        mainController = controller.GetComponent<ControlController>();
	}
	
	void Update ()
    {
        
	}

    void FixedUpdate()
    {
        // cost resets to zero rather than to the remainder, so any time past duration is dropped.
        cost += Time.fixedDeltaTime;
        if (cost >= duration)
        {
            cost = 0;
            
            Dictionary<string, object> root = new Dictionary<string, object>();
            root.Add("command", "setParam");
            root.Add("data", protocol.data);
			string json = Json.Serialize(root);
			// The SSID is lowercased, so realtekWifiName must be lowercase for Contains to match.
			// A NativeHelper must sit on this same GameObject.
			string ssid = GetComponent<NativeHelper>().GetWifiSSID().ToLower();
			if (ssid.Contains(mainController.realtekWifiName) && !pause && usedSendCount < maxSendCount)
            {
                Debug.Log("发送数据");
                usedSendCount++;
                // startTime is shared, so with several posts in flight the shown time is measured
                // from the most recent send, not from the one that answered.
                startTime = Time.timeSinceLevelLoad;
                remoteDevice.Post("/cgi-bin/ufoCtrl.cgi", json, delegate (string error, string msg) {
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError("Post error: " + error);
                    }
                    endTime = Time.timeSinceLevelLoad;
                    float usedTime = endTime - startTime;
                    usedTimeText.text = "用时: " + (int)(usedTime * 1000) + "ms";
                    usedSendCount--;
                });
            }
        }
    }

    IEnumerator AddFlag(int flag)
    {
        yield return null;   
    }

    public void TakeOff()
    {
        StartCoroutine(AddFlag(TAKE_OFF));
    }

    public void Land()
    {
        StartCoroutine(AddFlag(LAND));
    }

    public void TurnOut()
    {
        StartCoroutine(AddFlag(TURN_OUT));
    }

    public void ShowToast()
    {
        GameObject toast = Instantiate(toastPrefab);
        Toast script = toast.GetComponent<Toast>();
        script.Show(1);
    }

    public void ShowStartRecordToast()
    {
        GameObject toast = Instantiate(toastPrefab);
        Toast script = toast.GetComponent<Toast>();
        toast.GetComponentInChildren<Text>().text = "开始录像";
        script.Show(1);
    }

    public void ShowStopRecordToast()
    {
        GameObject toast = Instantiate(toastPrefab);
        Toast script = toast.GetComponent<Toast>();
        toast.GetComponentInChildren<Text>().text = "停止录像";
        script.Show(1);
    }
    
    public void ShowToast(string text)
    {
        GameObject toast = Instantiate(toastPrefab);
        Toast script = toast.GetComponent<Toast>();
        toast.GetComponentInChildren<Text>().text = text;
        script.Show(1);
    }

    public void OnRecordError(int state, string text)
    {
        ShowToast("录像出错");
        Debug.Log("state " +  state + " text " + text);
    }

    public void OnDeviceConnected()
    {
    }

    public override void OnPhotoClick(Button button)
    {
        base.OnPhotoClick(button);
        // The save path is set before every capture so that files go to the device's media path.
        IjkPlayer ijk = rtPlayControl.GetComponent<IjkPlayer>();
        ijk.SetRecordSavePath(remoteDevice.GetMediaPath());
        ijk.TakePhoto();
        ShowToast("拍照成功");
    }

    public override void OnRecordClick(Button button)
    {
        base.OnRecordClick(button);
        IjkPlayer ijk = rtPlayControl.GetComponent<IjkPlayer>();
        ijk.SetRecordSavePath(remoteDevice.GetMediaPath());

        // The player's current state decides the branch: Record(0) stops and Record(1) starts. The
        // indicator group is shown or hidden, and its timer is started or stopped, at the same
        // time.
        if (ijk.IsRecording())
        {
            ijk.Record(0);
            ShowStopRecordToast();
            recodingGroup.SetActive(false);
            RecordGroup script = recodingGroup.GetComponent<RecordGroup>();
            script.StopRecord();
        }
        else
        {
            ijk.Record(1);
            ShowStartRecordToast();
            recodingGroup.SetActive(true);
            RecordGroup script = recodingGroup.GetComponent<RecordGroup>();
            script.StartRecord();
        }
        
    }

    public override void OnPreviewClick(Button button)
    {
        base.OnPreviewClick(button);

        // The sprite follows the new stream state: closed after stopping, open after starting.
        if (rtPlayControl.IsRTStreamOpened)
        {
            rtPlayControl.StopRTPlay();
            button.GetComponent<Image>().sprite = closePreviewSprite;
        }
        else
        {
            rtPlayControl.StartRTPlay();
            button.GetComponent<Image>().sprite = openPreviewSprite;
        }
    }
}
