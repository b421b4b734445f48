// Stand-in for the ijkplayer native RTSP player plug-in (a video decoder on the phone): it plays a
// simulated stream at streamFps once loaded and started, counts its statistics from that playback,
// and writes photos and recordings as placeholder files into the save path. EndStream (the host or a
// test) ends the stream, which raises onEnd.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public class IjkPlayer : MonoBehaviour
{
	public const int STATE_IDLE = 0;
	public const int STATE_READY = 1;
	public const int STATE_PLAYING = 2;
	public const int STATE_PAUSED = 3;
	public const int STATE_END = 4;
	public const int FFP_PROP_FLOAT_VIDEO_DECODE_FRAMES_PER_SECOND = 10001;
	public const int FFP_PROP_FLOAT_VIDEO_OUTPUT_FRAMES_PER_SECOND = 10002;
	public const int FFP_PROP_INT64_VIDEO_CACHED_DURATION = 20005;
	public const int FFP_PROP_INT64_AUDIO_CACHED_DURATION = 20006;
	public const int FFP_PROP_INT64_VIDEO_CACHED_PACKETS = 20011;
	public const int FFP_PROP_INT64_AUDIO_CACHED_PACKETS = 20012;

	[Serializable]
	public class OnEndEvent : UnityEvent { }

	public OnEndEvent onEnd;
	public string videoPath;
	public int minFrames;
	public int fps;
	public int state = STATE_IDLE;
	public bool muted;
	public static float streamFps = 25;

	string savePath;
	string recordFile;
	float second, frameClock;
	int framesThisSecond;

	public void VideoLoad()
	{
		Debug.Log("[ijk] load " + videoPath);
		state = string.IsNullOrEmpty(videoPath) ? STATE_IDLE : STATE_READY;
	}

	public void VideoStart() { if (state == STATE_READY || state == STATE_PAUSED) state = STATE_PLAYING; }
	public void VideoPause() { if (state == STATE_PLAYING) state = STATE_PAUSED; }
	public bool IsPlaying() { return state == STATE_PLAYING; }
	public void SetMute(int mute) { muted = mute == 1; }

	public float ijkmp_get_property_float(int property)
	{
		return property == FFP_PROP_FLOAT_VIDEO_DECODE_FRAMES_PER_SECOND ? streamFps : fps;
	}

	/// <summary>The cache holds minFrames frames of video and the audio of the same span.</summary>
	public long ijkmp_get_property_int64(int property)
	{
		long duration = (long)(minFrames * 1000 / streamFps);
		switch (property)
		{
			case FFP_PROP_INT64_VIDEO_CACHED_PACKETS: return minFrames;
			case FFP_PROP_INT64_AUDIO_CACHED_PACKETS: return duration / 20;
			default: return duration;
		}
	}

	public void SetRecordSavePath(string path) { savePath = path; }

	public void TakePhoto()
	{
		string file = Path.Combine(savePath, DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".jpg");
		File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
		Debug.Log("[ijk] photo " + file);
	}

	public void Record(int on)
	{
		if (on == 1)
		{
			recordFile = Path.Combine(savePath, DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".mp4");
			File.WriteAllText(recordFile, "");
		}
		else
		{
			recordFile = null;
		}
	}

	public bool IsRecording() { return recordFile != null; }

	/// <summary>The camera's stream stops.</summary>
	public void EndStream()
	{
		state = STATE_END;
		onEnd.Invoke();
	}

	void Update()
	{
		if (state != STATE_PLAYING) return;
		frameClock += Time.deltaTime;
		second += Time.deltaTime;
		while (frameClock >= 1 / streamFps)
		{
			frameClock -= 1 / streamFps;
			framesThisSecond++;
			if (recordFile != null) File.AppendAllText(recordFile, "frame\n");
		}
		if (second >= 1)
		{
			fps = framesThisSecond;
			framesThisSecond = 0;
			second = 0;
		}
	}
}
