/*
 * Drives the Control scene on the camera SSID through World and its host, which taps buttons,
 * moves sticks, waits and sets the drone's card state. Each test then checks the device singleton,
 * scene objects, the drone's packet log and the static flags on NativeHelper, Engine and JLBridge.
 * Start gives every test the same opening: a new world, the dialog text cleared, an optional host
 * command, Play, then ten frames. Toasts samples the shown toast texts frame by frame, and
 * AssertNamedByTime checks phone-side media names against each file's write time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandInDrone;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Control scene on the JL board's Wi-Fi.</summary>
public class JLBoardTests
{
	/// <summary>A fresh start, an optional action, then Play and a few frames.</summary>
	static World Start(string before = null)
	{
		World world = new World("wifi_camera_1");
		// dialogText is static, so it is cleared before Play; a value left by an earlier world
		// would otherwise decide the dialog checks.
		NativeHelper.dialogText = null;
		// The optional command runs before Play, so a camera answer set here, as in the dialog
		// theory, is already in place when the connection is made.
		if (before != null) world.host.Do(before);
		world.host.Do("tap Play");
		// The first test shows that ten frames are enough for the device to be connected and
		// verified when Start returns.
		world.Frames(10);
		return world;
	}

	/// <summary>The toasts shown, in order, over the given frames.</summary>
	static List<string> Toasts(World world, int frames)
	{
		List<string> seen = new List<string>();
		for (int i = 0; i < frames; i++)
		{
			foreach (Toast t in Object.FindObjectsOfType<Toast>())
			{
				string text = t.GetComponentInChildren<Text>().text;
				// A text is recorded only when it differs from the last one recorded, so a toast
				// seen over many frames counts once; frames showing A, A, B, B, A give [A, B, A].
				if (seen.Count == 0 || seen.Last() != text) seen.Add(text);
			}
			// Toasts are read before the frame advances, so the first sample sees what Start left
			// on screen.
			world.Frames(1);
		}
		return seen;
	}

	/// <summary>
	/// Fetched through GetInstance on every access rather than kept in a static field.
	/// </summary>
	static JLRemoteDevice Device { get { return JLRemoteDevice.GetInstance(); } }

	/// <summary>A phone-side media file is named by the 24-hour time it was taken, with no colons.</summary>
	static void AssertNamedByTime(string file)
	{
		// The expected hour comes from the file's own write time in 24-hour form. The name's
		// fourth dash-separated field must equal it, followed by three two-digit fields and a jpg
		// or avi extension.
		string hour = File.GetLastWriteTime(file).ToString("HH");
		Assert.Matches(@"^\d{4}-\d\d-\d\d-" + hour + @"-\d\d-\d\d-\d\d\.(jpg|avi)$", Path.GetFileName(file));
	}

	[Fact]
	public void ConnectsVerifiesTheCameraAndToastsTheCardState()
	{
		using (World world = Start())
		{
			Assert.True(Device.isConnected);
			Assert.True(JLRemoteDevice.isVerified);
			Assert.Null(NativeHelper.dialogText);
			// The exact order over 120 frames: the card state first, then VGA, the text the
			// SizeMode button also shows.
			Assert.Equal(new[] { "SD card online", "VGA" }, Toasts(world, 120));
			Assert.Empty(Engine.errors);
		}
	}

	[Theory]
	[InlineData("camera unknown", "Error | Unknown device | [0] Close")]
	[InlineData("camera taken", " | 设备被其他人占用 | [0] 退出")]
	public void AWrongVerifyAnswerOrACameraTakenShowsADialogWhoseButtonQuits(string camera, string dialog)
	{
		using (World world = Start(camera))
		{
			Assert.Equal(dialog, NativeHelper.dialogText);
			// dialog 0 presses the dialog's only button, the one marked [0] in the expected text.
			world.host.Do("dialog 0");
			Assert.True(Engine.quitRequested);
		}
	}

	[Fact]
	public void TheStreamOpensFromTheStatusReplyAndFramesReachTheImage()
	{
		using (World world = Start())
		{
			Assert.True(World.Get<JLRTPlayControl>("JLVideo").IsRTStreamOpened);
			Texture2D texture = (Texture2D)World.Get<RawImage>("MainImage").texture;
			Assert.Equal(640, texture.width);
			// The native handle is noted so that a frame 95 steps later can be shown to carry a
			// larger one.
			long handle = (long)texture.nativeTexture;
			world.Frames(95);
			Assert.True((long)texture.nativeTexture > handle);
			// The label's first five characters are skipped, and the rest must parse to a rate
			// from 24 to 26.
			Assert.InRange(int.Parse(World.Text("Fps").Substring(5)), 24, 26);

			JLRTPlayControl video = World.Get<JLRTPlayControl>("JLVideo");
			// Disabling the component must stop the bridge stream within two frames, and enabling
			// it again must reopen it within three.
			video.enabled = false;
			world.Frames(2);
			Assert.False(JLBridge.IsStreaming);
			video.enabled = true;
			world.Frames(3);
			Assert.True(video.IsRTStreamOpened);
			Assert.True(JLBridge.IsStreaming);
		}
	}

	[Fact]
	public void SizeModeClosesTheStreamThenReopensItIn720()
	{
		using (World world = Start())
		{
			JLRTPlayControl video = World.Get<JLRTPlayControl>("JLVideo");
			List<string> events = new List<string>();
			// The listeners record the order of events; the opened entry also records the device
			// width at that moment, which is 1280 after the switch.
			video.onRTStreamClosed.AddListener(() => events.Add("closed"));
			video.onRTStreamOpened.AddListener(() => events.Add("opened " + Device.videoWidth));
			world.host.Do("tap SizeMode");
			world.Frames(3);
			Assert.Equal(new[] { "closed", "opened 1280" }, events);
			Assert.Equal("VGA", World.Get<Button>("SizeMode").GetComponentInChildren<Text>().text);
		}
	}

	static int Slot(Packet p) { return new byte[] { 0x30, 0x50, 0x90 }.ToList().IndexOf(p.bytes[5]); }

	[Fact]
	public void SticksReachTheDroneAsCheckedPacketsCyclingTheTrimSlotAndNoneWhilePaused()
	{
		using (World world = Start())
		{
			world.host.Do("stick RightJoystick 0.5 0");
			world.host.Do("wait 0.2");
			// Only packets with 0xB1 at byte 4 are the stick packets checked here.
			Packet[] sent = world.host.drone.Packets.Where(p => p.bytes[4] == 0xB1).ToArray();
			Assert.True(sent.Length >= 6);
			Assert.All(sent, p => Assert.True(p.valid));
			Assert.Equal(new byte[] { 0xF0, 127, 127, 127, 0xB1 }, sent[0].bytes.Take(5));
			// Each packet's slot must be the previous one's plus one, wrapping, so slot 2 is
			// followed by slot 0.
			for (int i = 1; i < sent.Length; i++) Assert.Equal((Slot(sent[i - 1]) + 1) % 3, Slot(sent[i]));

			World.Get<JL_SYSAREN_Controller>("JLController").pause = true;
			world.host.Do("wait 0.1");
			// Both values are read after a short wait following the pause. The next 0.2 s must
			// then add no packet and leave the trim slot unchanged.
			int count = world.host.drone.Packets.Length, slot = SYSAREN_Protocol.Instance.currentAdjust;
			world.host.Do("wait 0.2");
			Assert.Equal(count, world.host.drone.Packets.Length);
			Assert.Equal(slot, SYSAREN_Protocol.Instance.currentAdjust);
		}
	}

	[Fact]
	public void PhotoWithTheCardOnlineIsTakenByTheCameraInPhotoMode()
	{
		using (World world = Start())
		{
			world.host.Do("tap Photo");
			world.Frames(2);
			Assert.Equal(JLCommon.ARGS_PHOTO_MODE, Device.deviceMode);
			// With the card online the capture happens on the camera: the toast appears and no jpg
			// lands in the phone's media folder.
			Assert.Contains("SD Take Photo", Toasts(world, 160));
			Assert.Empty(Directory.GetFiles(Device.GetMediaPath(), "*.jpg"));
		}
	}

	[Fact]
	public void PhotoWithoutACardSavesThreePhotosOnThePhone()
	{
		using (World world = Start())
		{
			// With the card offline the phone saves the photos itself: three jpg files, each named
			// by its time.
			world.host.Do("card offline");
			world.host.Do("tap Photo");
			world.host.Do("wait 0.5");
			Assert.Equal(3, Directory.GetFiles(Device.GetMediaPath(), "*.jpg").Length);
			Assert.All(Directory.GetFiles(Device.GetMediaPath(), "*.jpg"), AssertNamedByTime);
			Assert.Equal("Take Photo", Toasts(world, 220).Last());
		}
	}

	[Fact]
	public void AfterLeavingWithAToastShowingAndComingBackAPhotoIsTakenOnceAndToastsShowOneAtATime()
	{
		using (World world = Start())
		{
			// The test leaves Control while a card-error toast is up, comes back, and then takes a
			// photo with the card offline.
			world.host.Do("wait 1");
			world.host.Do("card error");
			Assert.Single(Object.FindObjectsOfType<Toast>());
			world.host.Do("tap Back");
			world.host.Do("tap Play");
			world.host.Do("wait 0.5");
			world.host.Do("card offline");
			// Console output is redirected into log so the printed native calls can be counted.
			// The finally block restores the real writer even when an assertion inside fails.
			TextWriter console = System.Console.Out;
			StringWriter log = new StringWriter();
			HashSet<string> toasts = new HashSet<string>();
			System.Console.SetOut(log);
			try
			{
				Engine.PostNativeMessage(Device.name, "OnError", "link lost");
				world.Frames(2);
				world.host.Do("tap Photo");
				for (int i = 0; i < 300; i++)
				{
					Toast[] shown = Object.FindObjectsOfType<Toast>();
					// At no step may two toasts be on screen together.
					Assert.True(shown.Length <= 1);
					if (shown.Length == 1) toasts.Add(shown[0].GetComponentInChildren<Text>().text);
					// The first 25 steps advance through host.Wait by one frame time, and the rest
					// through world.Frames.
					if (i < 25) world.host.Wait(Host.FrameTime);
					else world.Frames(1);
				}
			}
			finally { System.Console.SetOut(console); }
			// There must be exactly three TakePhoto lines, and the injected error must be logged
			// once.
			Assert.Equal(3, log.ToString().Split('\n').Count(line => line.Trim() == "TakePhoto"));
			Assert.Single(log.ToString().Split('\n'), line => line.Trim() == "Jie Li client onError: link lost");
			Assert.Contains("Take Photo", toasts);
			// After the return to the scene only one ToastManager may exist.
			Assert.Single(Object.FindObjectsOfType<ToastManager>());
		}
	}

	[Fact]
	public void RecordStartsPhoneAndCardRecordingWithTheRecordGroupAndStopsBoth()
	{
		using (World world = Start())
		{
			world.host.Do("tap Record");
			// Sixty frames bring the timer to 00:01 and leave one avi on the phone.
			world.Frames(60);
			Assert.True(Device.IsRecording);
			Assert.Equal(JLCommon.ARGS_IN_RECORDING, Device.sdCardRecordState);
			Assert.Equal("00:01", World.Text("Time"));
			AssertNamedByTime(Assert.Single(Directory.GetFiles(Device.GetMediaPath(), "*.avi")));
			world.host.Do("tap Record");
			world.Frames(2);
			Assert.False(Device.IsRecording);
			// Stopping sets the card state to the string 0 and removes RecordGroup.
			Assert.Equal("0", Device.sdCardRecordState);
			Assert.Null(GameObject.Find("RecordGroup"));
			world.host.Do("tap Record");
			// The media folder is deleted right after the third tap, so that recording ends in a
			// Record Error toast with IsRecording false.
			Directory.Delete(Device.GetMediaPath(), true);
			Assert.Contains("Record Error", Toasts(world, 250));
			Assert.False(Device.IsRecording);
		}
	}

	[Fact]
	public void PullingTheCardStopsRecordingAndTheNextRecordStartsBothAgain()
	{
		using (World world = Start())
		{
			world.host.Do("tap Record");
			// Taking the card offline mid-recording stops phone recording too within two frames;
			// bringing it back and tapping again restarts both.
			world.host.Do("card offline");
			world.Frames(2);
			Assert.False(Device.IsRecording);
			Assert.Null(GameObject.Find("RecordGroup"));
			world.host.Do("card online");
			world.host.Do("tap Record");
			world.Frames(2);
			Assert.True(Device.IsRecording);
			Assert.Equal(JLCommon.ARGS_IN_RECORDING, Device.sdCardRecordState);
		}
	}

	[Fact]
	public void ABrokenLinkStopsTheStreamAndThePackets()
	{
		using (World world = Start())
		{
			// Breaking the bridge connection must drop isConnected and close the stream within one
			// frame. After a 0.1 s settle, no packet may arrive over the next 0.2 s.
			JLBridge.BreakConnection();
			world.Frames(1);
			Assert.False(Device.isConnected);
			Assert.False(World.Get<JLRTPlayControl>("JLVideo").IsRTStreamOpened);
			world.host.Do("wait 0.1");
			int count = world.host.drone.Packets.Length;
			world.host.Do("wait 0.2");
			Assert.Equal(count, world.host.drone.Packets.Length);
		}
	}

	[Fact]
	public void StartSendHandsThePacketToTheBridgeEachStepUntilStopSend()
	{
		using (World world = Start())
		{
			SYSAREN_Protocol protocol = SYSAREN_Protocol.Instance;
			// StartSend hands one command to the bridge per frame: three frames, three calls.
			protocol.StartSend();
			world.Frames(3);
			Assert.Equal(3, JLBridge.controlCommandCount);
			// The bridge holds the command as hex byte strings, so the protocol data is converted
			// with BitConverter and split on dashes to compare.
			Assert.Equal(System.BitConverter.ToString(protocol.data).Split('-'), JLBridge.controlCommand);
			protocol.StopSend();
			world.Frames(3);
			// After StopSend, three more frames leave the count at three.
			Assert.Equal(3, JLBridge.controlCommandCount);
		}
	}
}
