/*
 * Plays the device's live RTSP stream through an IjkPlayer. Shortly after Start it loads the
 * stream address, then Update starts playback once the player reports ready. When the stream ends,
 * Complete reloads it and shows a toast. A repeating timer refreshes the statistics labels every
 * half second from the player's decode, output and cache figures.
 */
using UnityEngine;
using UnityEngine.UI;

public class RealtekRTPlayControl : MonoBehaviour
{

    public IjkPlayer ijkPlayer;

    public RealtekRemoteDevice remoteDevice;
    public Text fpsText;
    public Text delayText;
    public GameObject toastPrefab;
    public Text statisticFps;
    public Text statisticVcache;
    public Text statisticAcache;
    public GameObject statisticObj;

    public bool IsRTStreamOpened
    {
        get { return ijkPlayer.IsPlaying(); }
    }

    public bool canPlay = false;


    private void Awake()
    {
        remoteDevice = RealtekRemoteDevice.GetInstance();
    }


    void RefreshHUD()
    {
        // Labels change only while playing; the delay shown is the cached video duration in
        // milliseconds.
        if(ijkPlayer.state == IjkPlayer.STATE_PLAYING)
        {
            float serveFrame = ijkPlayer.ijkmp_get_property_float(IjkPlayer.FFP_PROP_FLOAT_VIDEO_DECODE_FRAMES_PER_SECOND);
            float outputFrame = ijkPlayer.ijkmp_get_property_float(IjkPlayer.FFP_PROP_FLOAT_VIDEO_OUTPUT_FRAMES_PER_SECOND);

            statisticFps.text = "fps: " + string.Format("{0:F2}/{1:f2}", serveFrame, outputFrame);

            long vpackets = ijkPlayer.ijkmp_get_property_int64(IjkPlayer.FFP_PROP_INT64_VIDEO_CACHED_PACKETS);
            long vDuration = ijkPlayer.ijkmp_get_property_int64(IjkPlayer.FFP_PROP_INT64_VIDEO_CACHED_DURATION);
            statisticVcache.text = "v-cache: " + vDuration + "ms " + vpackets + "packets";

            long apackets = ijkPlayer.ijkmp_get_property_int64(IjkPlayer.FFP_PROP_INT64_AUDIO_CACHED_PACKETS);
            long aDuration = ijkPlayer.ijkmp_get_property_int64(IjkPlayer.FFP_PROP_INT64_AUDIO_CACHED_DURATION);
            statisticAcache.text = "a-cache: " + aDuration + "ms " + apackets + "packets";

            delayText.text = vDuration + "ms delay";
        }
    }

    /// <summary>
    /// Runs 0.1 s after Start. minFrames comes from the stored "Realtek_Delay" setting, 5 if unset,
    /// and loading is skipped while the player is already playing.
    /// </summary>
    void SetCanPlay()
    {
        canPlay = true;
        if(ijkPlayer.state != IjkPlayer.STATE_PLAYING)
        {
            ijkPlayer.minFrames = PlayerPrefs.GetInt("Realtek_Delay", 5);
            Debug.Log("加载RTSP 最大延迟 " + ijkPlayer.minFrames);
            ijkPlayer.videoPath = remoteDevice.rtspAddress;
            ijkPlayer.VideoLoad();
        }
    }

	// Use this for initialization
	void Start ()
    {
        InvokeRepeating("RefreshHUD", 0, 0.5f);
        Invoke("SetCanPlay", 0.1f);
    }

    // Update is called once per frame
    void Update ()
    {
        // Playback is driven only on Realtek hardware; RefreshHUD, scheduled in Start, has no such
        // check.
        if (App.hardware != HardwardType.Realtek)
        {
            return;
        }

        // Waits for both a ready player and SetCanPlay. Mute uses the stored "Realtek_Mute" value,
        // 0 if unset, and any RawImage on this object gets its rotation reset to zero.
        if (ijkPlayer.state == IjkPlayer.STATE_READY && canPlay)
        {
            Debug.Log("播放RTSP");
            ijkPlayer.SetMute(PlayerPrefs.GetInt("Realtek_Mute", 0));
            ijkPlayer.VideoStart();
            RawImage rawImage = GetComponent<RawImage>();
            if(rawImage)
            {
                rawImage.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
        }
        if(ijkPlayer.state == IjkPlayer.STATE_PLAYING)
        {
            fpsText.text = ijkPlayer.fps + " fps";
        }
    }

    void OnDisable()
    {
        // The onEnd listener is added in OnEnable and removed here, so re-enabling never registers
        // it twice.
        ijkPlayer.onEnd.RemoveListener(Complete);
    }

    void OnEnable()
    {
        Debug.Log("RealtekRTPlayControl OnEnable");
        ijkPlayer.onEnd.AddListener(Complete);
    }

    public void StopRTPlay()
    {
        ijkPlayer.VideoPause();
    }

    public void StartRTPlay()
    {
        // Acts as a toggle: pauses if playing, otherwise starts.
        if (ijkPlayer.IsPlaying())
        {
            ijkPlayer.VideoPause();
        }
        else
        {
            ijkPlayer.VideoStart();

        }
    }

    public void Complete()
    {
        Debug.Log("Complete");
        // Reconnects by loading the same address again; because canPlay stays true, Update starts
        // playback once the player is ready.
        ijkPlayer.videoPath = remoteDevice.rtspAddress;
        ijkPlayer.VideoLoad();
        GameObject toast = Instantiate(toastPrefab);
        toast.GetComponentInChildren<Text>().text = "RTSP断开，请靠近飞行器";
        Toast t = toast.GetComponent<Toast>();
        t.Show(5f);
    }
}
