/*
 * Covers one board's HTTP flight posts and video player, its photo and record files, and its
 * settings scene, where dropdown choices go to the camera and are answered with a HUD. Flight
 * posts are counted from the drone's packet log. Worlds start on the ipcam_1 SSID, except one on
 * another network. The drone's cameraMode switches the camera between answering, failing and
 * staying silent. Settings opens the settings scene and waits for its first fill before a test
 * changes anything.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandInDrone;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The Realtek board's flight posts, video, photo, record and settings screen.</summary>
public class RealtekTests
{
	// The test's thread, which plays the frames and sleeps in real-time waits, is one of the pool's
	// threads; on a two-core machine the HTTP client and the camera would otherwise wait for the pool to grow.
	static RealtekTests() { System.Threading.ThreadPool.SetMinThreads(8, 8); }

	/// <summary>
	/// Only packets that arrived by HTTP count as flight posts.
	/// </summary>
	static Packet[] Posts(World world) { return world.host.drone.Packets.Where(p => p.via == "http").ToArray(); }

	static World Settings()
	{
		World world = new World("ipcam_1");
		world.host.Do("tap Settings");
		// 0.3 s lets the dropdowns fill from the camera's replies before they are read or changed.
		world.host.Wait(0.3f);
		return world;
	}

	[Fact]
	public void FlightPostsCarryTheSharedPacketAndShowTheRoundTrip()
	{
		using (World world = new World("ipcam_1"))
		{
			world.host.Do("tap Play");
			world.host.Do("stick RightJoystick 0.5 0");
			world.host.Wait(0.5f);
			Packet[] posts = Posts(world);
			// Half a second of flight must give at least five posts, each with a valid check.
			Assert.True(posts.Length >= 5 && posts.All(p => p.valid));
			// The last post carries exactly the bytes of the shared protocol packet.
			Assert.Equal(SYSAREN_Protocol.Instance.data, posts.Last().bytes);
			// With the right stick pushed right, byte 4 of the last post is above 127.
			Assert.True(posts.Last().bytes[4] > 127);
			// UsedTime shows the round trip in whole milliseconds.
			Assert.Matches(@"^用时: \d+ms$", World.Text("UsedTime"));
		}
	}

	[Fact]
	public void UnansweredPostsStopAtMaxSendCountFailedOnesFreeTheirSlotAndNoneGoOffTheCameraWifi()
	{
		using (World world = new World("ipcam_1"))
		{
			world.host.drone.cameraMode = CameraMode.Silent;
			world.host.Do("tap Play");
			world.host.Wait(0.6f);
			// A silent camera never answers, so posts stop at five within 0.6 s.
			Assert.Equal(5, Posts(world).Length);
		}
		using (World world = new World("ipcam_1"))
		{
			world.host.drone.cameraMode = CameraMode.Error;
			world.host.Do("tap Play");
			world.host.Wait(0.6f);
			// Failing posts free their slot, so more than five go out and a Post error is logged.
			Assert.True(Posts(world).Length > 5);
			Assert.Contains(Engine.errors, e => e.StartsWith("Post error"));
		}
		using (World world = new World("HomeWifi"))
		{
			world.host.Do("tap Play");
			world.host.Wait(0.3f);
			// On a network other than the camera's, no post is sent at all.
			Assert.Empty(Posts(world));
		}
	}

	[Fact]
	public void VideoLoadsAfterATenthOfASecondPlaysPausesAndReloadsWithAToastWhenTheStreamEnds()
	{
		using (World world = new World("ipcam_1"))
		{
			world.host.Do("tap Play");
			IjkPlayer player = World.Get<IjkPlayer>("RealtekVideo");
			world.Frames(3);
			// The player is still idle after three frames and playing by seven, which brackets the
			// tenth-of-a-second load delay.
			Assert.Equal(IjkPlayer.STATE_IDLE, player.state);
			world.Frames(4);
			Assert.Equal(IjkPlayer.STATE_PLAYING, player.state);
			Assert.Equal("rtsp://127.0.0.1/live", player.videoPath);
			world.Frames(60);
			Assert.Equal("25 fps", World.Text("RtFps"));
			// The statistics labels are read after 60 frames of playing.
			Assert.Equal("v-cache: 200ms 5packets", World.Text("RtStatVcache"));
			// Preview pauses the player within five frames, and a second tap resumes it at once.
			world.host.Do("tap Preview");
			world.Frames(5);
			Assert.Equal(IjkPlayer.STATE_PAUSED, player.state);
			world.host.Do("tap Preview");
			Assert.Equal(IjkPlayer.STATE_PLAYING, player.state);
			world.host.Do("streamend");
			// When the stream ends the player reloads, so its state reads playing again, and the
			// disconnect toast is shown.
			Assert.Equal(IjkPlayer.STATE_PLAYING, player.state);
			Assert.Contains(Object.FindObjectsOfType<Toast>(), t => t.GetComponentInChildren<Text>().text == "RTSP断开，请靠近飞行器");
		}
	}

	[Fact]
	public void PhotoAndRecordWriteTheirFilesIntoTheMediaFolder()
	{
		using (World world = new World("ipcam_1"))
		{
			world.host.Do("tap Play");
			world.Frames(10);
			world.host.Do("tap Photo");
			world.host.Do("tap Record");
			// RecordGroup exists only while recording is on.
			Assert.NotNull(GameObject.Find("RecordGroup"));
			world.Frames(25);
			world.host.Do("tap Record");
			Assert.Null(GameObject.Find("RecordGroup"));
			Assert.False(World.Get<IjkPlayer>("RealtekVideo").IsRecording());
			// Both files go to Record, under the product name in the native storage folder: one
			// jpg and one non-empty mp4.
			string media = Path.Combine(NativeHelper.storageDirectory, Application.productName, "Record");
			Assert.Single(Directory.GetFiles(media, "*.jpg"));
			Assert.True(new FileInfo(Assert.Single(Directory.GetFiles(media, "*.mp4"))).Length > 0);
		}
	}

	[Fact]
	public void SettingsFillFromTheCameraAndAChangeIsSentWithASuccessHud()
	{
		using (World world = new World("ipcam_1"))
		{
			DroneStandIn drone = world.host.drone;
			// The camera's values are set before the scene opens, so that the dropdowns fill from
			// them.
			drone.resolution = "640x480";
			drone.fps = 15;
			drone.bitRate = 768 * 1024;
			drone.softapInfo["channel"] = 11;
			world.host.Do("tap Settings");
			world.host.Wait(0.3f);
			int[] values = new[] { "Resolution", "FrameRate", "BitRate", "Channel", "Protocol" }.Select(n => World.Get<Dropdown>(n).value).ToArray();
			// These are the dropdown indices for those values; channel 11 maps to index 10, just
			// as index 2 maps to channel 3 in the channel test.
			Assert.Equal(new[] { 3, 3, 1, 10, 1 }, values);
			Assert.Equal("固件版本: V1.0.3", World.Text("FwVersion"));
			// Index 1 of the frame rate list arrives at the camera as 25 fps.
			world.host.Do("select FrameRate 1");
			world.host.Wait(0.3f);
			Assert.Equal(25, drone.fps);
			Assert.Equal("设置成功", World.Text("Message"));
			// There must be exactly one HUD, of success type, and it must be gone within 50
			// frames.
			Assert.Equal(HUD.Type.Success, Object.FindObjectsOfType<HUD>().Single().type);
			world.Frames(50);
			Assert.Empty(Object.FindObjectsOfType<HUD>());
		}
	}

	[Fact]
	public void ASettingChangeEndsInErrorWhenTheCameraFailsAndTimesOutAfterTenSecondsUnanswered()
	{
		using (World world = Settings())
		{
			world.host.drone.cameraMode = CameraMode.Error;
			world.host.Do("select Resolution 1");
			world.host.Wait(0.3f);
			Assert.Equal("设置失败", World.Text("Message"));
			// A failed change leaves the camera's resolution as it was.
			Assert.Equal("1280x720", world.host.drone.resolution);
			world.Frames(50);
			// Fifty frames clear the error HUD before the camera goes silent.
			world.host.drone.cameraMode = CameraMode.Silent;
			world.host.Do("select BitRate 0");
			// The message still reads as setting after 480 frames and has timed out by 510, so the
			// ten-second limit falls between the two.
			world.Frames(480);
			Assert.Equal("正在设置", World.Text("Message"));
			world.Frames(30);
			Assert.Equal("设置超时", World.Text("Message"));
			Assert.Equal(HUD.Type.Error, Object.FindObjectsOfType<HUD>().Single().type);
		}
	}

	[Fact]
	public void AChannelChangeSendsTheSoftApSettingsBackAndReturnsToTheStartScreenAfterFourSeconds()
	{
		using (World world = Settings())
		{
			world.host.Do("select Channel 2");
			world.host.Wait(0.3f);
			// The soft AP settings go back whole, with the new channel and the SSID unchanged.
			Assert.Equal(3, (int)world.host.drone.softapInfo["channel"]);
			Assert.Equal("ipcam_1", (string)world.host.drone.softapInfo["ssid"]);
			// The scene is still the settings scene after 170 frames and has returned to the start
			// screen by 190.
			world.Frames(170);
			Assert.Equal("RealtekSettings", SceneManager.GetActiveScene().name);
			world.Frames(20);
			Assert.Equal("NotRightWifiScene", SceneManager.GetActiveScene().name);
		}
	}

	[Fact]
	public void MuteAndDelayAreStoredAndTheVideoLoadsWithThem()
	{
		using (World world = Settings())
		{
			world.host.Do("tap VoiceSwitch");
			world.host.Do("select Delay 2");
			// Both values are stored in PlayerPrefs at once: mute as 1, and delay choice 2 as 12.
			Assert.Equal(1, PlayerPrefs.GetInt("Realtek_Mute", 0));
			Assert.Equal(12, PlayerPrefs.GetInt("Realtek_Delay", 5));
			world.host.Do("tap Back");
			world.host.Do("tap Play");
			world.Frames(10);
			IjkPlayer player = World.Get<IjkPlayer>("RealtekVideo");
			Assert.Equal(IjkPlayer.STATE_PLAYING, player.state);
			// The player loads with the stored values: minFrames 12 and muted.
			Assert.Equal(12, player.minFrames);
			Assert.True(player.muted);
		}
	}

	[Fact]
	public void FirmwareIsUploadedThenBurnedWithProgressAndTheCoverHidesWhenDone()
	{
		using (World world = Settings())
		{
			// 150 KB of seeded random bytes give the same firmware on every run.
			byte[] firmware = new byte[150 * 1024];
			new System.Random(1).NextBytes(firmware);
			Directory.CreateDirectory(NativeHelper.storageDirectory);
			File.WriteAllBytes(Path.Combine(NativeHelper.storageDirectory, "firmware.bin"), firmware);
			// A one-second burn keeps the wait short while leaving time for progress readings
			// below 100.
			world.host.drone.burnSeconds = 1;
			world.host.Do("tap FwUpdate");
			RectTransform cover = World.Get<RectTransform>("Cover");
			// offsetMin.x of 0 means the cover is shown; 1344 means it has been moved aside.
			Assert.Equal(0, cover.offsetMin.x);
			List<int> burn = new List<int>();
			// Polls every 0.02 s for at most 150 steps, and stops as soon as the cover moves
			// aside.
			for (int i = 0; i < 150 && cover.offsetMin.x == 0; i++)
			{
				world.host.Wait(0.02f);
				// Percent is collected only while the burn title is shown, with the % sign
				// trimmed.
				if (World.Text("CoverTitle") == "正在升级...") burn.Add(int.Parse(World.Text("Percent").TrimEnd('%')));
			}
			Assert.Equal(1344, cover.offsetMin.x);
			Assert.Equal(firmware.Length, world.host.drone.FirmwareLength);
			// Leading readings of 100 are dropped; the rest must rise from below 100 to 100
			// without ever going down.
			int[] polled = burn.SkipWhile(p => p == 100).ToArray();
			Assert.True(polled.First() < 100 && polled.Last() == 100);
			Assert.Equal(polled.OrderBy(p => p), polled);
			// The progress slider ends full.
			Assert.Equal(1, World.Get<Slider>("Progress").value);
		}
	}

	[Fact]
	public void AnUploadErrorLeavesTheCoverShownUntilCancel()
	{
		using (World world = Settings())
		{
			RectTransform cover = World.Get<RectTransform>("Cover");
			world.host.Do("tap FwUpdate");
			// With no firmware file the cover stays shown, and only Cancel moves it aside.
			world.host.Wait(0.2f);
			Assert.Equal(0, cover.offsetMin.x);
			world.host.Do("tap Cancel");
			Assert.Equal(1344, cover.offsetMin.x);
			Directory.CreateDirectory(NativeHelper.storageDirectory);
			File.WriteAllBytes(Path.Combine(NativeHelper.storageDirectory, "firmware.bin"), new byte[1000]);
			// With a 1000-byte file and a failing camera, the upload stays at 0% under the upload
			// title and the cover stays shown.
			world.host.drone.cameraMode = CameraMode.Error;
			world.host.Do("tap FwUpdate");
			world.host.Wait(0.3f);
			Assert.Equal(0, cover.offsetMin.x);
			Assert.Equal("正在上传固件", World.Text("CoverTitle"));
			Assert.Equal("0%", World.Text("Percent"));
		}
	}
}
