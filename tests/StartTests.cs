/*
 * Checks the start scene and the ways back to it: the version and link-speed labels, the scene
 * each button opens for a given SSID, quitting, and LoadManager's scene history.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The start screen, and every scene opened from it and left again.</summary>
public class StartTests
{
	static string Scene() { return SceneManager.GetActiveScene().name; }

	[Fact]
	public void StartScreenShowsTheVersionAndAboutOnceASecondTheLinkSpeed()
	{
		using (World world = new World())
		{
			Assert.Equal("NotRightWifiScene", Scene());
			Assert.Equal("Version: " + Application.version, World.Text("Version"));
			// The speed label starts empty and shows the set speed after 51 frames.
			Assert.Equal("", World.Text("Mbps"));
			NativeHelper.wifiSpeed = 144;
			world.Frames(51);
			Assert.Equal("连接速度: 144 Mbps", World.Text("Mbps"));
		}
	}

	[Theory]
	[InlineData("wifi_camera_1", "Play", "Control")]
	[InlineData("wifi_camera_1", "Help", "Help")]
	[InlineData("wifi_camera_1", "Media", "MediaBrowser")]
	[InlineData("wifi_camera_1", "Simulator", "Simulator")]
	[InlineData("wifi_camera_1", "Settings", "Settings")]
	[InlineData("IPCAM_2", "Settings", "RealtekSettings")]
	public void EachButtonOpensItsSceneAndBackReturnsToTheStartScreen(string ssid, string button, string scene)
	{
		using (World world = new World(ssid))
		{
			world.host.Do("tap " + button);
			world.Frames(1);
			Assert.Equal(scene, Scene());
			world.host.Do("tap Back");
			world.Frames(1);
			Assert.Equal("NotRightWifiScene", Scene());
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void QuitButtonAndTheBackKeyQuitAndWifiSettingsOpenOnThePhone()
	{
		using (World world = new World())
		{
			world.host.Do("tap WifiSetting");
			Assert.False(Engine.quitRequested);
			// The back key quits, while the Wi-Fi settings button does not.
			world.host.Do("back");
			Assert.True(Engine.quitRequested);
		}
		using (World world = new World())
		{
			world.host.Do("tap Quit");
			Assert.True(Engine.quitRequested);
		}
	}

	[Fact]
	public void BackFollowsTheHistoryOfScenesAndDoesNothingWhenItIsEmpty()
	{
		using (World world = new World())
		{
			world.host.Do("tap Media");
			world.Frames(1);
			// Help is loaded directly, so the history holds the start scene and MediaBrowser. Each
			// Back returns one step, and a third Back with an empty history leaves the start scene
			// in place.
			LoadManager.Instance.LoadSceneSync("Help");
			world.Frames(1);
			LoadManager.Instance.Back(true);
			world.Frames(1);
			Assert.Equal("MediaBrowser", Scene());
			LoadManager.Instance.Back(false);
			world.Frames(1);
			Assert.Equal("NotRightWifiScene", Scene());
			LoadManager.Instance.Back(false);
			world.Frames(1);
			Assert.Equal("NotRightWifiScene", Scene());
		}
	}
}
