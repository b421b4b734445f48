/*
 * Walks the settings scene and the flight simulator through the host's taps and sticks. Each
 * settings test spans two worlds. The second world is built with keepFolder set to the first one's
 * folder, so values stored before are read back on the next start. Shown reads a button's sprite
 * name to tell a switch's state, and Metres turns a height or speed label into a number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The JL settings screen and the flight simulator, through the scenes as built.</summary>
public class SettingsSimulatorTests
{
	static string Shown(string button) { return World.Get<Image>(button).sprite.name; }

	/// <summary>
	/// Trailing m, / and s characters are trimmed, so 0.00m gives 0 and a speed such as 3.5m/s
	/// gives 3.5.
	/// </summary>
	static float Metres(string text) { return float.Parse(World.Text(text).TrimEnd('m', '/', 's')); }

	[Fact]
	public void SettingsSwitchesAreStoredShownOnTheNextStartAndHonouredByControl()
	{
		string folder;
		using (World world = new World())
		{
			folder = world.folder;
			world.host.Do("tap Settings");
			// Preview720p is tapped once here and again in the loop, so it ends on; AutoSave ends
			// off, and RightHandMode and VoiceSwitch end on.
			world.host.Do("tap Preview720p");
			Assert.Equal("switch_off", Shown("Preview720p"));
			foreach (string name in new[] { "Preview720p", "AutoSave", "RightHandMode", "VoiceSwitch" }) world.host.Do("tap " + name);
			Assert.Equal(1, PlayerPrefs.GetInt("JL_RTSVoiceOpened"));
			world.host.Do("tap Back");
			world.Frames(1);
			// One frame after Back the start scene is active again.
			Assert.Equal("NotRightWifiScene", SceneManager.GetActiveScene().name);
		}
		// Reusing the folder carries the stored switches into this start.
		using (World world = new World(keepFolder: folder))
		{
			world.host.Do("tap Settings");
			world.Frames(1);
			Assert.Equal(new[] { "switch_on", "switch_off", "switch_on" }, new[] { Shown("Preview720p"), Shown("AutoSave"), Shown("RightHandMode") });
			world.host.Do("tap Back");
			world.host.Do("tap Play");
			world.Frames(2);
			// In the Control scene the joystick groups, the ELE seekbar and the 720p size mode
			// follow the stored switches.
			Assert.Equal(new Vector2(450, -200), World.Get<RectTransform>("GasJoystickGroup").anchoredPosition);
			Assert.Equal(new Vector2(-450, -200), World.Get<RectTransform>("DirJoystickGroup").anchoredPosition);
			Assert.Equal(250, World.Get<RectTransform>("ELESeekbar").anchoredPosition.x);
			Assert.Equal(JLCommon.ARGS_RT_STREAM_720P, World.Get<JLRTPlayControl>("JLVideo").SizeMode);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void AutoSaveRestoresTrimsOnTheNextStartUnlessOffAndResetClearsThemWithAHud()
	{
		string folder;
		using (World world = new World())
		{
			folder = world.folder;
			world.host.Do("tap Play");
			world.host.Do("tap AILSeekbar right");
			// Two right taps put AIL at 2, to be saved for the next start.
			world.host.Do("tap AILSeekbar right");
		}
		using (World world = new World(keepFolder: folder))
		{
			world.host.Do("tap Play");
			world.Frames(1);
			// The trim comes back because AutoSave was left on.
			Assert.Equal(2, World.Get<Seekbar>("AILSeekbar").CurrentValue);
			world.host.Do("tap Back");
			world.host.Do("tap Settings");
			world.host.Do("tap AutoSave");
			world.host.Do("tap Back");
			world.host.Do("tap Play");
			world.Frames(1);
			// With AutoSave off, the next start begins at 0.
			Assert.Equal(0, World.Get<Seekbar>("AILSeekbar").CurrentValue);
			world.host.Do("tap Back");
			world.host.Do("tap Settings");
			world.host.Do("tap Reset");
			// Reset zeroes the shared UI state and shows a message that is gone within 100 frames.
			Assert.Equal("Reset successful", World.Text("Message"));
			Assert.Equal(0, FYDUIState.Instance.AILSeekbarValue);
			world.Frames(100);
			Assert.Null(GameObject.Find("Message"));
		}
	}

	[Fact]
	public void SimulatorFullThrottleRaisesTheDroneAndItsHeightAndBackReturns()
	{
		using (World world = new World())
		{
			world.host.Do("tap Simulator");
			world.Frames(1);
			Drone drone = World.Get<Drone>("Drone");
			Transform propeller = World.Get<Transform>("Propeller0");
			// The height label and propeller angle are read as a baseline before the throttle is
			// applied.
			float height = Metres("Height"), spin = propeller.rotation.eulerAngles.z;
			world.host.Do("stick LeftJoystick 0 1");
			world.Frames(50);
			// Fifty frames of full throttle lift the drone above 10 and raise the label by more
			// than a metre. They also play Fly and turn the propeller.
			Assert.True(drone.transform.position.y > 10);
			Assert.True(Metres("Height") > height + 1);
			Assert.True(Metres("Speed") > 2);
			Assert.True(drone.droneAnimation.IsPlaying("Fly"));
			Assert.NotEqual(spin, propeller.rotation.eulerAngles.z);
			world.host.Do("tap Back");
			world.Frames(1);
			Assert.Equal("NotRightWifiScene", SceneManager.GetActiveScene().name);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void NoThrottleLetsTheDroneFallAndStopWithTheHitSoundAndCentredLiftSmokesOnTheGround()
	{
		using (World world = new World())
		{
			world.host.Do("tap Simulator");
			world.host.Do("stick RightJoystick 0 1");
			world.Frames(50);
			// The right stick is released and the left one is held fully down for 80 frames.
			world.host.Do("release RightJoystick");
			world.host.Do("stick LeftJoystick 0 -1");
			world.Frames(80);
			Drone drone = World.Get<Drone>("Drone");
			Vector3 landed = drone.transform.position;
			// 25 more frames must leave the landed position unchanged at height 1.
			world.Frames(25);
			Assert.Equal(1, landed.y);
			Assert.Equal(landed, drone.transform.position);
			Assert.Equal(0, Metres("Speed"));
			Assert.Equal("0.00m", World.Text("Height"));
			Assert.True(drone.droneAnimation.IsPlaying("Stop"));
			// The loop sound stops, and the hit sound plays at full volume.
			Assert.False(drone.audioLoopSource.isPlaying);
			Assert.True(drone.audioHitGrassSource.isPlaying);
			Assert.Equal(1, drone.audioHitGrassSource.volume);
			// Centring the left stick on the ground starts the smoke without lifting the drone.
			world.host.Do("release LeftJoystick");
			Assert.True(drone.smokeParticle.isPlaying);
			Assert.Equal(1, drone.transform.position.y);
		}
	}

	[Fact]
	public void LeftStickTurnsOneDegreeAStepAndRightStickTiltsAndPushesAlongTheHeading()
	{
		using (World world = new World())
		{
			world.host.Do("tap Simulator");
			world.host.Do("stick LeftJoystick 1 0");
			// Nine frames of full left stick must leave the yaw at 10 degrees, to two decimals.
			world.Frames(9);
			Rigidbody body = World.Get<Rigidbody>("Drone");
			Assert.Equal(10, body.rotation.eulerAngles.y, 2);
			world.host.Do("release LeftJoystick");
			world.host.Do("stick RightJoystick 0 1");
			world.Frames(25);
			// The right stick keeps the heading and tilts the drone by about 20 degrees. It also
			// moves the drone along the 10-degree heading, found from atan2 of its x and z
			// velocity.
			Assert.Equal(10, body.rotation.eulerAngles.y, 2);
			Assert.InRange(body.rotation.eulerAngles.x, 19, 21);
			Assert.Equal(10, Mathf.Rad2Deg * System.Math.Atan2(body.velocity.x, body.velocity.z), 1);
		}
	}

	[Fact]
	public void BeyondControlDistanceTheWarningFadesInAndInputStopsUntilResetPutsTheDroneBack()
	{
		using (World world = new World())
		{
			world.host.Do("tap Simulator");
			DroneInputControl input = World.Get<DroneInputControl>("DroneInputControl");
			Drone drone = input.drone;
			Camera camera = Camera.main;
			// The limit is cut to 40 so that the loop below can stop once the drone is past it.
			input.controlDistance = 40;
			world.host.Do("stick RightJoystick 0.6 0.8");
			// Advances one frame at a time until the drone is more than 40 away or 400 frames have
			// passed.
			for (int i = 0; i < 400 && drone.distance.magnitude <= 40; i++) world.Frames(1);
			world.host.Do("stick LeftJoystick 0 1");
			world.Frames(40);
			// Past the limit, upDown stays 127 despite full throttle and the drone falls. The
			// warning shows, and the camera zooms in with the drone at the centre of the view.
			Assert.Equal(127, SYSAREN_Protocol.Instance.upDown);
			Assert.True(drone.GetComponent<Rigidbody>().velocity.y < -4);
			Assert.True(input.warningText.color.a > 0.9f);
			Assert.True(camera.fieldOfView < 60);
			Assert.Equal(0.5f, camera.WorldToViewportPoint(drone.transform.position).x, 2);
			// Reset puts the drone at (0, 6, 20) with no rotation and clears upDown; the warning
			// then fades within 50 frames.
			world.host.Do("tap Reset");
			Assert.True((drone.transform.position - new Vector3(0, 6, 20)).magnitude < 0.01f);
			Assert.Equal(Quaternion.identity.eulerAngles, drone.transform.rotation.eulerAngles);
			Assert.Equal(0, SYSAREN_Protocol.Instance.upDown);
			world.Frames(50);
			Assert.True(input.warningText.color.a < 0.1f);
		}
	}
}
