// Stand-in for the JL camera's native SDK (libjlbridge) and the Wi-Fi camera behind it (a device):
// a simulated camera whose every reply is computed from its state and sent back to the GameObject
// named in Init as a native message ("OnReceive" with "NAME:arg0,arg1,..."). The host or a test sets
// its SD card, its keys and whether another phone holds it, and can break the link.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public static class JLBridge
{
	public static string ssidPrefix = "wifi_camera";
	public static int connectTimeoutMs = 3000;
	/// <summary>Real time the SDK takes to save a photo before it signals it.</summary>
	const int photoMs = 30;
	public static bool takenByAnotherPhone;
	/// <summary>The keys of a genuine camera; other keys answer the device check wrongly.</summary>
	public static byte key1 = 0x13, key2 = 0x51;
	public static string sdCardState = JLCommon.ARGS_SDCARD_ONLINE;
	/// <summary>The latest flight-control command handed to the SDK, and how many have been.</summary>
	public static string[] controlCommand;
	public static int controlCommandCount;

	static string unityObject;
	static bool connected, streamOpen, rtPlayOn, silence, sdRecording, controlling;
	static string quality = JLCommon.ARGS_RT_STREAM_OPEN_FLUENCY, size = JLCommon.ARGS_RT_STREAM_VGA;
	static string mode = JLCommon.ARGS_VIDEO_MODE;
	static string recordFile;
	static int bufferSize = 1, pendingFrames, droppedFrames, textureId, packageCount, receiveDataCount;
	static double lastFrame;

	public static bool IsStreaming { get { return connected && streamOpen && rtPlayOn; } }

	public static void Init(string gameObjectName) { unityObject = gameObjectName; }
	public static void SetHeartTime(int interval, int timeout) { }
	public static void SetBufferSize(int size) { bufferSize = Math.Max(1, size); }

	static void Post(string method, string message) { Engine.PostNativeMessage(unityObject, method, message); }
	static void Reply(string name, params string[] args) { Post("OnReceive", name + ":" + string.Join(",", args)); }

	/// <summary>Connects when the phone is on the camera's Wi-Fi; otherwise fails after the connect timeout.</summary>
	public static void CreateClient()
	{
		if (NativeHelper.wifiSSID.ToLower().StartsWith(ssidPrefix))
		{
			connected = true;
			Post("OnConnected", "");
			if (takenByAnotherPhone) Reply(JLCommon.CMD_APP_REQUEST_CONNECTION, JLCommon.ARGS_DEVICE_HAS_TAKEN);
			return;
		}
		Task.Delay(connectTimeoutMs).ContinueWith(t => Post("OnError", "connect timeout"));
	}

	public static void CloseClient() { connected = streamOpen = false; }

	/// <summary>The Wi-Fi link to the camera drops.</summary>
	public static void BreakConnection()
	{
		connected = streamOpen = false;
		Post("OnDisconnected", "");
	}

	/// <summary>The card is put in, pulled out or fails; a connected app is told.</summary>
	public static void SetSDCardState(string state)
	{
		sdCardState = state;
		bool stopped = sdRecording && state != JLCommon.ARGS_SDCARD_ONLINE;
		if (stopped) sdRecording = false;
		if (connected) Reply(JLCommon.CMD_SDCARD_STATE, state);
		if (connected && stopped) Reply(JLCommon.CMD_GET_RECORDING_STATUS, "0");
	}

	static string[] StreamStatus()
	{
		bool hd = size == JLCommon.ARGS_RT_STREAM_720P;
		return new[] { JLCommon.ARGS_RT_STREAM_OPEN_SUCCESS, quality, streamOpen ? JLCommon.ARGS_RT_STREAM_OPENED : JLCommon.ARGS_RT_STREAM_CLOSED,
			hd ? "1280" : "640", hd ? "720" : "480", "3", hd ? "50000" : "40000", "1" };
	}

	public static void RequestStatus(string id, string cmd)
	{
		if (!connected) return;
		if (cmd == JLCommon.CMD_SDCARD_STATE) Reply(cmd, sdCardState);
		else if (cmd == JLCommon.CMD_GET_RECORDING_STATUS) Reply(cmd, sdRecording ? JLCommon.ARGS_IN_RECORDING : "0");
		else if (cmd == JLCommon.CMD_DEVICE_MODE) Reply(cmd, mode);
		else if (cmd == JLCommon.CMD_RT_STREAM_OPEN) Reply(cmd, StreamStatus());
	}

	public static void SendCommand(string id, string cmd, string[] args)
	{
		if (!connected) return;
		Debug.Log("[JL camera] " + cmd + " " + string.Join(",", args));
		bool sdOnline = sdCardState == JLCommon.ARGS_SDCARD_ONLINE;
		if (cmd == JLCommon.CMD_RT_STREAM_OPEN)
		{
			quality = args[0];
			size = args[1];
			streamOpen = true;
			Reply(cmd, StreamStatus());
		}
		else if (cmd == JLCommon.CMD_RT_STREAM_CLOSE)
		{
			streamOpen = false;
			Reply(cmd, "0");
		}
		else if (cmd == JLCommon.CMD_CONTROL_RTS_VOICE)
		{
			Reply(cmd, args[0]);
		}
		else if (cmd == JLCommon.CMD_DEVICE_MODE)
		{
			mode = args[0];
			Reply(cmd, mode);
		}
		else if (cmd == JLCommon.CMD_TAKE_PHOTO)
		{
			if (sdOnline && mode == JLCommon.ARGS_PHOTO_MODE) Reply(cmd, JLCommon.ARGS_TAKE_PHOTO_SUCCESS);
			else Reply(cmd, "1", sdOnline ? "not in photo mode" : "no card");
		}
		else if (cmd == JLCommon.CMD_START_RECORD)
		{
			sdRecording = sdOnline && mode == JLCommon.ARGS_VIDEO_MODE;
			if (sdRecording) Reply(cmd, JLCommon.ARGS_START_RECORD_SUCCESS);
			else Reply(cmd, "1", sdOnline ? "not in video mode" : "no card");
		}
		else if (cmd == JLCommon.CMD_STOP_RECORD)
		{
			sdRecording = false;
			Reply(cmd, JLCommon.ARGS_STOP_RECORD_SUCCESS);
		}
		else if (cmd == JLCommon.CMD_CUSTOM_VERIFY)
		{
			byte[] data = new byte[args.Length];
			for (int i = 0; i < args.Length; i++) data[i] = Convert.ToByte(args[i], 16);
			byte[] plain = new Cipher(key1, key2).Decrypt(data);
			Reply(cmd, Array.ConvertAll(plain, b => b.ToString()));
		}
	}

	/// <summary>Frames arrive at the stream's rate while it is open and RT play is on.</summary>
	static void Advance()
	{
		double now = Time.time;
		if (!IsStreaming)
		{
			lastFrame = now;
			return;
		}
		double interval = size == JLCommon.ARGS_RT_STREAM_720P ? 0.05 : 0.04;
		while (now - lastFrame >= interval)
		{
			lastFrame += interval;
			packageCount++;
			receiveDataCount += size == JLCommon.ARGS_RT_STREAM_720P ? 40960 : 20480;
			if (pendingFrames < bufferSize) pendingFrames++; else droppedFrames++;
			if (recordFile != null) WriteRecord(() => File.AppendAllText(recordFile, "frame\n"));
		}
	}

	public static void SetRTPlayOn(bool isOn)
	{
		Advance();
		rtPlayOn = isOn;
		lastFrame = Time.time;
	}

	public static bool HasFrameUpdated()
	{
		Advance();
		return pendingFrames > 0;
	}

	/// <summary>Takes the newest frame into a texture and returns its handle, or 0 when none waits.</summary>
	public static int CreateTexture()
	{
		Advance();
		if (pendingFrames == 0) return 0;
		pendingFrames--;
		return ++textureId;
	}

	public static int GetRTDataCaches() { Advance(); return pendingFrames; }
	public static int GetImageCaches() { Advance(); return pendingFrames; }
	public static int GetReuseImageCaches() { return droppedFrames; }
	public static int GetReceiveDataCount() { Advance(); return receiveDataCount; }
	public static int GetPackageCount() { Advance(); return packageCount; }
	public static void SetPackageCount(int count) { packageCount = count; }
	public static void SetReceiveDataCount(int count) { receiveDataCount = count; }
	public static int GetImageWidth() { return size == JLCommon.ARGS_RT_STREAM_720P ? 1280 : 640; }
	public static int GetImageHeight() { return size == JLCommon.ARGS_RT_STREAM_720P ? 720 : 480; }

	/// <summary>Saves the current frame as a placeholder image, then tells the app, photoMs later.</summary>
	public static void TakePhoto(string path)
	{
		new Thread(() =>
		{
			Thread.Sleep(photoMs);
			File.WriteAllBytes(path, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
			Post("OnTakePhoto", path);
		}) { IsBackground = true }.Start();
	}

	public static void StartNoCardRecord(string path, string fileName, int frameRate, int width, int height, int intervalTime)
	{
		recordFile = Path.Combine(path, fileName);
		WriteRecord(() => File.WriteAllText(recordFile, "AVI " + width + "x" + height + "@" + frameRate + "\n"));
	}

	/// <summary>A phone-side recording whose file can't be written stops, and the app is told.</summary>
	static void WriteRecord(Action write)
	{
		try { write(); }
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
		{
			recordFile = null;
			Post("OnNoCardRecordError", "1," + e.Message);
		}
	}

	public static void StopNoCardRecord() { recordFile = null; }
	public static bool IsRecording() { return recordFile != null; }

	public static void StartControl(int interval) { controlling = true; }
	public static void EndControl() { controlling = false; }

	public static void CommandChanged(string id, string key, string[] args)
	{
		if (!connected || !controlling) return;
		controlCommand = args;
		controlCommandCount++;
	}

	public static void SetIsSilence(bool isSilence) { silence = isSilence; }
	public static bool IsSilence() { return silence; }

	/// <summary>A new camera, as after the device is switched off and on.</summary>
	public static void Reset()
	{
		connected = streamOpen = rtPlayOn = silence = sdRecording = controlling = takenByAnotherPhone = false;
		quality = JLCommon.ARGS_RT_STREAM_OPEN_FLUENCY;
		size = JLCommon.ARGS_RT_STREAM_VGA;
		mode = JLCommon.ARGS_VIDEO_MODE;
		sdCardState = JLCommon.ARGS_SDCARD_ONLINE;
		key1 = 0x13;
		key2 = 0x51;
		recordFile = null;
		controlCommand = null;
		pendingFrames = droppedFrames = packageCount = receiveDataCount = controlCommandCount = 0;
	}
}
