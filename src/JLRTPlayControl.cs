/*
 * Drives a remote device's real-time video stream from a Unity scene. While enabled, it listens to
 * the device's connection, verification and message events. It asks the device for stream status
 * and sends open or close commands. Status replies are parsed in OnReceive, which updates the open
 * flag and the video size and can send the open command. Update paces texture fetches from the
 * native bridge, wraps each frame handle in an external Texture2D shown on one or two RawImages,
 * and refreshes statistics text once a second.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class JLRTPlayControl : MonoBehaviour {
	#region events
	[System.Serializable]
	public class RTStreamOpenEvent : UnityEvent { };
	[System.Serializable]
	public class RTStreamCloseEvent : UnityEvent { };
	[System.Serializable]
	public class RTSettingChangedEvent : UnityEvent { };
	[System.Serializable]
	public class RTStreamBrokenEvent : UnityEvent { };
	#endregion

	#region public field
	public RTStreamOpenEvent onRTStreamOpened;
	public RTStreamCloseEvent onRTStreamClosed;
	public RTSettingChangedEvent onSettingChanged;
	public RTStreamBrokenEvent onStreamBroken;
	public bool autoPlayWhenConnected;
	private JLRemoteDevice remoteDevice;
	/// <summary>
	/// Latest first argument of each received message, keyed by message name; a repeated name
	/// overwrites the earlier value.
	/// </summary>
	private Dictionary<string, string> status = new Dictionary<string, string> ();
	/// <summary>
	/// wantToPlay is consumed by the next open-status reply, which then sends the open command;
	/// wantToRePlay is consumed by the next successful close reply, which then reopens with the
	/// current settings.
	/// </summary>
	private bool wantToPlay, wantToRePlay;
	/// <summary>
	/// These defaults are replaced in OnEnable by the values stored in PlayerPrefs.
	/// </summary>
	private string videoQuality = JLCommon.ARGS_RT_STREAM_OPEN_FLUENCY;
	private string sizeMode = JLCommon.ARGS_RT_STREAM_VGA;

	/// <summary>
	/// Taken from arguments 3 and 4 of each status reply and used when the external texture is
	/// first created.
	/// </summary>
	private int width, height;
	private bool isRTStreamOpened;
	private int lightLevel, frameRate;
	private bool isSupportHD;
	private Texture2D videoTexture;
	public bool isVoiceOpened;
	private int videoTextureID;
	/// <summary>
	/// Set by OnVerified so that the first status reply after verification adopts the device's
	/// reported quality and saves it.
	/// </summary>
	private bool initState;

	private NativeHelper nativeHelper;
	/// <summary>
	/// Counts textures shown, not frames received; Update copies it into fps and zeroes it every
	/// second.
	/// </summary>
	private long frames;
	private float timeUsed;
	private float frameTime;
	#endregion

	#region frame counter
	/*
		fps: display current fps
	 */
	public long fps;
	public Text fpsText;
	/// <summary>
	/// Update rewrites this every second: 0.04 when more than 15 packages arrived, otherwise 0.066.
	/// </summary>
	public float refreshInterval = 0.04f; // 40ms <==> 25fps

	public bool reverse;
	public bool vrMode;
	public bool VRMode {
		// All three images are dereferenced, so they must be assigned before this setter runs;
		// Start reapplies the inspector value through it.
		set {
			vrMode = value;
			if (vrMode) {
				leftImage.gameObject.SetActive (true);
				rightImage.gameObject.SetActive (true);
				mainImage.gameObject.SetActive (false);
			} else {
				leftImage.gameObject.SetActive (false);
				rightImage.gameObject.SetActive (false);
				mainImage.gameObject.SetActive (true);
			}
		}
		get {
			return vrMode;
		}
	}
	public RawImage leftImage;
	public RawImage rightImage;
	public RawImage mainImage;

	public Text rssiText;
	public Text dataCacheText;
	public Text imageCacheText;
	public Text reuseImageCacheText;
	public Text resolutionText;
	public Text wifiSpeedText;
	public Text dataSpeedText;
	public Text packageCountText;
	public Text zhenlvText;
	#endregion

	#region public property
	public bool IsRTStreamOpened {
		get { return isRTStreamOpened; }
	}

	public string VideoQuality {
		// Only stores and persists the value under JL_VideoQuality, where OnEnable reads it back;
		// call UpdateChanged to send it to the device.
		set {
			videoQuality = value;
            Debug.Log("videoQuality " + videoQuality);
			PlayerPrefs.SetString("JL_VideoQuality", value);
		}
		get { return videoQuality; }
	}

	public string SizeMode {
		set {
			sizeMode = value;
			PlayerPrefs.SetString("JL_SizeMode", value);
		}
		get { return sizeMode; }
	}

	public bool IsSupportHD {
		get {
			return isSupportHD;
		}
	}
	#endregion

	#region private function
    /*
     如果当前SDK处于实时流播放状态，发送关闭命令，在收到关闭命令的响应OnClose事件之后再开启流播放。
     如果当前SDK处于停止播放状态，在收到开启命令后开启实时流播放。

     */
	public void UpdateChanged() {
		// Does nothing when disconnected. An open stream is closed first, and the close reply in
		// OnReceive sends the open command with the current quality and size. A closed stream is
		// opened at once, along with the voice setting; isRTStreamOpened stays unchanged until a
		// status reply sets it.
		if (remoteDevice.isConnected) {
				if (isRTStreamOpened) {
					wantToRePlay = true;
					StopRTPlay ();
				} else {
					remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_OPEN, videoQuality, sizeMode);
					if (isVoiceOpened) {
						remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_CONTROL_RTS_VOICE, JLCommon.ARGS_OPEN_RTS_VOICE);
					} else {
						remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_CONTROL_RTS_VOICE, JLCommon.ARGS_CLOSE_RTS_VOICE);
					}
				}
		}
	}

    /*
        检查播放状态，查询录像状态。
     */
    public void ScheduleCheckStreamState() {
        // Only asks for status; if the reply says closed while isRTStreamOpened is true, OnReceive
        // sets wantToPlay and reopens the stream.
        Debug.Log("检查播放状态");
        NotificationCenter.Instance.Post("Message", "检查播放状态");
        remoteDevice.RequestStatus(JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_OPEN);
    }
	#endregion

	#region public function
	public void StartRTPlay() {
		// The open command is not sent here: the status reply reaches OnReceive, which sends it if
		// the device reports the stream closed.
		if (!isRTStreamOpened) {
			wantToPlay = true;
            //此命令可以得到实时流状态，rts_voice状态
			remoteDevice.RequestStatus (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_OPEN);
		}
	}

    public void StopRTPlay() {
		// The flag is cleared when the close reply arrives in OnReceive, not here.
		if (isRTStreamOpened) {
			remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_CLOSE, JLCommon.ARGS_RT_STREAM_CLOSE);
			remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_CONTROL_RTS_VOICE, JLCommon.ARGS_CLOSE_RTS_VOICE);
		}
	}
	#endregion

	#region mono function
	void Awake () {
		// All nine debug texts must be assigned, since each is dereferenced when the debug view is
		// off.
		if (!App.showDebugView) {
			rssiText.gameObject.SetActive (false);
			dataCacheText.gameObject.SetActive (false);
			imageCacheText.gameObject.SetActive (false);
			reuseImageCacheText.gameObject.SetActive (false);
			resolutionText.gameObject.SetActive (false);
			wifiSpeedText.gameObject.SetActive (false);
			dataSpeedText.gameObject.SetActive (false);
			packageCountText.gameObject.SetActive (false);
			zhenlvText.gameObject.SetActive (false);
		}
	}
	void Start () {
		Debug.Log ("JLRTPlayControl Start");
		VRMode = vrMode;
		nativeHelper = GameObject.Find ("NativeHelper").GetComponent<NativeHelper> ();
		JLBridge.SetBufferSize (1);
	}

	void OnEnable () {
		// Each listener added here is removed in OnDisable, so repeated enable cycles do not
		// register duplicates.
		remoteDevice = JLRemoteDevice.GetInstance ();
		remoteDevice.onConnect.AddListener (OnConnect);
		remoteDevice.onError.AddListener (OnError);
		remoteDevice.onReceive.AddListener (OnReceive);
		remoteDevice.onVerifyDevcie.AddListener (OnVerified);
		remoteDevice.onConnectionBroken.AddListener (OnConnectionBroken);

		// Defaults are written first so the reads below never return an empty string.
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("JL_SizeMode"))) {
			PlayerPrefs.SetString ("JL_SizeMode", JLCommon.ARGS_RT_STREAM_VGA);
		}
		if (string.IsNullOrEmpty (PlayerPrefs.GetString ("JL_VideoQuality"))) {
			PlayerPrefs.SetString ("JL_VideoQuality", JLCommon.ARGS_RT_STREAM_OPEN_FLUENCY);
		}
		isVoiceOpened = PlayerPrefs.GetInt ("JL_RTSVoiceOpened", 0) == 1;
		sizeMode = PlayerPrefs.GetString ("JL_SizeMode");
		videoQuality = PlayerPrefs.GetString ("JL_VideoQuality");
		Debug.Log ("videoQuality=" + videoQuality);
		Debug.Log ("isVoiceOpened=" + isVoiceOpened);

		// If not yet connected and verified, OnVerified starts playback instead.
		if (autoPlayWhenConnected && remoteDevice.isConnected && JLRemoteDevice.isVerified) {
			StartRTPlay ();
		}
	}

	void OnDisable () {
		remoteDevice.onConnect.RemoveListener (OnConnect);
		remoteDevice.onError.RemoveListener (OnError);
		remoteDevice.onReceive.RemoveListener (OnReceive);
		remoteDevice.onVerifyDevcie.RemoveListener (OnVerified);
		remoteDevice.onConnectionBroken.RemoveListener (OnConnectionBroken);

		// Listeners are removed first, so the close reply is not handled here: the open flag is
		// cleared here instead, so that OnEnable opens the stream again.
		StopRTPlay ();
		isRTStreamOpened = false;
		remoteDevice.SetRTPlayOn (false);
	}

	void Update () {
		timeUsed += Time.deltaTime;
		// Once per second: publish the frame count, refresh the debug texts, pick the refresh
		// interval from the package count and zero the native counters.
		if (timeUsed > 1) {
			fps = frames;
			frames = 0;
			timeUsed = 0;
			if (fpsText != null) {
				fpsText.text = "fps: " + fps;
			}
			if (rssiText != null) {
				int rssi = nativeHelper.GetWifiRssi();
				rssiText.text = "Rssi: " + rssi + "dB";
			}

			if (dataCacheText != null) {
				int dataCaches = JLBridge.GetRTDataCaches ();
				// Each cached item is counted as 40 ms, so 3 cached items show 120 ms.
				dataCacheText.text = "JPEG数据缓存: " + dataCaches + " 延迟: " + dataCaches * 40 + " ms";
			}

			if (imageCacheText != null) {
				imageCacheText.text = "图像缓存: " + JLBridge.GetImageCaches ();
			}

			if (reuseImageCacheText != null) {
				reuseImageCacheText.text = "重用图像缓存: " + JLBridge.GetReuseImageCaches ();
			}

			if (wifiSpeedText != null) {
				wifiSpeedText.text = "Wifi速度: " + nativeHelper.GetWifiSpeed() + "Mbps";
			}

			if (dataSpeedText != null) {
				// The counter is zeroed below each second, so dividing by 1024 gives the label's
				// per-second figure; a count of 51200 shows 50.
				dataSpeedText.text = "数据传输速率: " + JLBridge.GetReceiveDataCount() * 1.0f / 1024 + "KB/s";
			}

			if (resolutionText != null) {
				resolutionText.text = "分辨率: " + JLBridge.GetImageWidth() + "x" + JLBridge.GetImageHeight();
			}

			if (packageCountText != null) {
				packageCountText.text = "收到数据包: " + JLBridge.GetPackageCount() + "/s";
			}

			// More than 15 packages per second selects 25 fps pacing; fewer selects about 15 fps.
			if (JLBridge.GetPackageCount () > 15) {
                refreshInterval = 0.04f;
                zhenlvText.text = "控制帧率: 25";
            } else {
                refreshInterval = 0.066f;
				zhenlvText.text = "控制帧率: 15";
			}

			JLBridge.SetPackageCount (0);
			JLBridge.SetReceiveDataCount (0);
		}
		
		frameTime += Time.deltaTime;

		// A texture is fetched only when the interval has elapsed, the stream is open and the
		// device has a new frame.
		if (frameTime >= refreshInterval && isRTStreamOpened && remoteDevice.HasFrameUpdated ()) {
			frameTime = 0;
			int textureID = remoteDevice.GetRTVideoTexture ();
			frames++;
			// A zero handle leaves the previous image on screen.
			if (textureID != 0) {
				videoTextureID = textureID;
				if (videoTexture == null) {
					// Created once with the size from the last status reply; later frames only
					// replace the native handle.
					videoTexture = Texture2D.CreateExternalTexture (width, height, TextureFormat.RGB24, false, false, (IntPtr)textureID);
				} else {
					videoTexture.UpdateExternalTexture ((IntPtr)textureID);
				}
				videoTexture.wrapMode = TextureWrapMode.Repeat;
				// Without reverse, each image is rotated 180 degrees about X, which turns it
				// upside down.
				if (vrMode) {
					leftImage.texture = videoTexture;
					leftImage.color = Color.white;
					if (reverse) {
						leftImage.gameObject.transform.rotation = Quaternion.Euler (0, 0, 0);
					} else {
						leftImage.gameObject.transform.rotation = Quaternion.Euler (180, 0, 0);
					}

					rightImage.texture = videoTexture;
					rightImage.color = Color.white;
					if (reverse) {
						rightImage.gameObject.transform.rotation = Quaternion.Euler (0, 0, 0);
					} else {
						rightImage.gameObject.transform.rotation = Quaternion.Euler (180, 0, 0);
					}
				} else {
					mainImage.texture = videoTexture;
					mainImage.color = Color.white;
					if (reverse) {
						mainImage.gameObject.transform.rotation = Quaternion.Euler (0, 0, 0);
					} else {
						mainImage.gameObject.transform.rotation = Quaternion.Euler (180, 0, 0);
					}
				}
			}
		}
	}
	#endregion

	#region connect event
	public void OnReceive(JLMessage message) {
		status [message.name] = message.args [0];
		Debug.Log ("OnReceive" + message.ToString ());


		// In a successful open-status reply, argument 1 is quality, 2 stream state, 3 and 4 width
		// and height, 5 light level, 6 frame interval, 7 HD support.
		if (message.name.Equals (JLCommon.CMD_RT_STREAM_OPEN) && message.args [0].Equals (JLCommon.ARGS_RT_STREAM_OPEN_SUCCESS)) {
			// The app believes the stream is playing while the device reports it closed, so an
			// open is forced through wantToPlay below.
			if (isRTStreamOpened && message.args [2].Equals (JLCommon.ARGS_RT_STREAM_CLOSED)) {
				NotificationCenter.Instance.Post("Message", "重新打开实时播放");
				//手机是播放中状态，查询命令返回没播，实际上是录像中状态
				wantToPlay = true;
			}
            if (message.args[2].Equals(JLCommon.ARGS_RT_STREAM_OPENED))
            {
                NotificationCenter.Instance.Post("Message", "播放中");
                isRTStreamOpened = true;
            }
			else {
				NotificationCenter.Instance.Post("Message", "没播放");
				isRTStreamOpened = false;
			}
			Debug.Log ("isRTStreamOpened " + isRTStreamOpened);

			width = int.Parse (message.args [3]);
			height = int.Parse (message.args [4]);
			lightLevel = int.Parse (message.args [5]);
			// The interval is divided into one million, so 40000 gives 25; a zero raises
			// DivideByZeroException.
			frameRate = 1000000 / int.Parse (message.args [6]);
			isSupportHD = message.args [7] != JLCommon.ARGS_NO_SUPPORT_720P;

			PlayerPrefs.SetInt ("JL_SupportHD", isSupportHD ? 1 : 0);

			// Only the first reply after verification adopts the device's quality; sizeMode keeps
			// the local value and is persisted as is.
			if (initState) {
				Debug.Log ("初始化状态");
				videoQuality = message.args [1];
				Debug.Log ("sizeMode: " + sizeMode + "videoQuality: " + videoQuality);
				PlayerPrefs.SetString ("JL_SizeMode", sizeMode);
				PlayerPrefs.SetString ("JL_VideoQuality", videoQuality);
				initState = false;
			}

			remoteDevice.frameRate = frameRate;
			remoteDevice.videoWidth = width;
			remoteDevice.videoHeight = height;
			Debug.Log ("width: " + width + " height: " + height);
			resolutionText.text = "分辨率: " + width + "x"+height;

			// The flag is cleared and isRTStreamOpened set before sending, so later replies do not
			// send the command again.
			if (wantToPlay) {
				wantToPlay = false;
				if (!isRTStreamOpened) {
					isRTStreamOpened = true;
					remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_OPEN, videoQuality, sizeMode);
					if(isVoiceOpened) {
						Debug.Log("open voice");
						remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_CONTROL_RTS_VOICE, JLCommon.ARGS_OPEN_RTS_VOICE);
					}
				}
			}

			// Runs on every reply that leaves the stream open, not only on a change, so listeners
			// can be called repeatedly.
			if (isRTStreamOpened) {
				remoteDevice.SetRTPlayOn (true);
				onRTStreamOpened.Invoke ();
			}
			onSettingChanged.Invoke ();
		}

		// A close reply counts only when its first argument is "0".
		if (message.name.Equals (JLCommon.CMD_RT_STREAM_CLOSE) && message.args [0].Equals ("0")) {
            Debug.Log ("实时流关闭");

            isRTStreamOpened = false;
			remoteDevice.SetRTPlayOn (false);
			onRTStreamClosed.Invoke ();

			// Completes the restart begun in UpdateChanged; isRTStreamOpened stays false until a
			// later status reply reports the stream open.
			if (wantToRePlay) {
				wantToRePlay = false;
				Debug.Log ("videoQuality " + videoQuality);
				remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_RT_STREAM_OPEN, videoQuality, sizeMode);
				if(isVoiceOpened) {
					Debug.Log("open voice");
					remoteDevice.SendCommand (JLCommon.CTP_ID_DEFAULT, JLCommon.CMD_CONTROL_RTS_VOICE, JLCommon.ARGS_OPEN_RTS_VOICE);
				}
			}
		}
	}

	public void OnError(string error) {
		
	}
		
	public void OnConnect() {
		Debug.Log ("OnConnect");
	}

	public void OnVerified(bool isVerified) {
		Debug.Log ("OnVerified");
		// The flag is reset because the stream state is unknown until a status reply arrives; with
		// auto-play, initState makes that reply set the quality.
		isRTStreamOpened = false;

		if (isVerified && autoPlayWhenConnected) {
			initState = true;
			StartRTPlay ();
		}
	}

	public void OnConnectionBroken() {
		Debug.Log ("JLRTPlayControl OnConnectionBroken");
		// No command is sent; clearing the flag stops Update from fetching frames.
		isRTStreamOpened = false;
		onStreamBroken.Invoke ();
	}
	#endregion

}
