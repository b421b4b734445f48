/*
 * Drives the Control screen with World's text actions (tap, stick, release, tilt, say, draw) and
 * frame steps, then checks the packet in SYSAREN_Protocol.Instance.data and the screen. Bytes 1
 * and 2 carry the left stick, 3 and 4 the right stick, 5 a trim slot and value, and 6 the speed
 * with one-shot flags; stick bytes rest at 127. Tests of what is kept open a second World on the
 * first one's folder.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Control screen's sticks, buttons, modes, trims, voice and drawing.</summary>
public class ControlInputTests
{
	/// <summary>
	/// Right-stick values a drawn square should give: centre, then its three sides flown at full
	/// deflection of 100 from 127 (right, forward, left), then centre again.
	/// </summary>
	static readonly string[] Square = { "127,127", "227,127", "127,227", "27,127", "127,127" };

	/// <summary>
	/// A copy, so a value read now stays fixed while later frames rewrite the protocol's buffer.
	/// </summary>
	static byte[] Packet() { return (byte[])SYSAREN_Protocol.Instance.data.Clone(); }

	/// <summary>The right stick's bytes: left-right, forward-backward.</summary>
	static string Right() { byte[] p = Packet(); return p[4] + "," + p[3]; }

	/// <summary>
	/// Setup actions and then tap Play each get one frame, and two more frames pass before the test
	/// acts.
	/// </summary>
	static World Control(string ssid = "home_wifi", string keepFolder = null, params string[] before)
	{
		World world = new World(ssid, "en", keepFolder);
		foreach (string action in before.Concat(new[] { "tap Play" })) { world.host.Do(action); world.Frames(1); }
		world.Frames(2);
		return world;
	}

	/// <summary>The distinct right-stick values over the next frames, in order.</summary>
	static List<string> Flown(World world, int frames)
	{
		// A value is added only when it differs from the last, so a long hold counts once and a
		// path that never moves gives one entry.
		List<string> seen = new List<string> { Right() };
		for (int i = 0; i < frames; i++) { world.Frames(1); if (seen.Last() != Right()) seen.Add(Right()); }
		return seen;
	}

	[Fact]
	public void StickDragIsSentToTheDroneAndReleaseCentresIt()
	{
		using (World world = Control("wifi_camera_1"))
		{
			// Half deflection: left-right 127 + 0.5 × 100 = 177, forward-backward 127 − 0.5 × 100
			// = 77.
			world.host.Do("stick RightJoystick 0.5 -0.5");
			Assert.Equal("177,77", Right());
			// Packets reach host.drone in real time, so each try also sleeps 10 ms; after 300
			// tries the loop stops and the assert below decides.
			for (int i = 0; i < 300 && !world.host.drone.Packets.Any(p => p.valid && p.bytes[4] == 177 && p.bytes[3] == 77); i++)
			{
				Thread.Sleep(10);
				world.Frames(1);
			}
			Assert.Contains(world.host.drone.Packets, p => p.valid && p.bytes[4] == 177 && p.bytes[3] == 77);
			world.host.Do("release RightJoystick");
			Assert.Equal("127,127", Right());
			world.host.Do("stick LeftJoystick 1 1");
			// The left stick swings only 70 either way: full deflection gives 127 + 70 = 197 in
			// both bytes.
			Assert.Equal(new byte[] { 197, 197 }, Packet().Skip(1).Take(2));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void SpeedCyclesThirtySixtyHundredIntoThePacket()
	{
		using (World world = Control())
		{
			Text label = World.Get<Button>("Speed").GetComponentInChildren<Text>();
			Assert.Equal(0, Packet()[6]);
			foreach (var step in new[] { ("60%", 1), ("100%", 2), ("30%", 0) })
			{
				world.host.Do("tap Speed");
				Assert.Equal(step.Item1, label.text);
				Assert.Equal(step.Item2, Packet()[6]);
			}
		}
	}

	[Fact]
	public void FlightButtonsHoldTheirFlagFourFramesAndCalibrationZeroesTheTrims()
	{
		using (World world = Control())
		{
			// TakeOff and Land share flag 8 and Stop sets 16; two frames after the tap the flag is
			// still set, and the next frame clears it.
			foreach (var button in new[] { ("TakeOff", 8), ("Land", 8), ("Stop", 16) })
			{
				world.host.Do("tap " + button.Item1);
				world.Frames(2);
				Assert.Equal(button.Item2, Packet()[6]);
				world.Frames(1);
				Assert.Equal(0, Packet()[6]);
			}
			world.host.Do("tap RUDDSeekbar right");
			world.host.Do("tap ELESeekbar left");
			world.host.Do("tap Gyroscope");
			// Gyroscope sets flag 4 and clears the trims: byte 5 reads 32 | 16 as with no trim,
			// and ELE is 0 in both the bar and FYDUIState.
			Assert.Equal(4, Packet()[6]);
			Assert.Equal(32 | 16, Packet()[5]);
			Assert.Equal(0, World.Get<Seekbar>("ELESeekbar").CurrentValue);
			Assert.Equal(0, FYDUIState.Instance.ELESeekbarValue);
		}
	}

	[Fact]
	public void GravityModeDrivesTheRightStickFromTheTiltAndLeavingItCentresAndFreesTheStick()
	{
		using (World world = Control())
		{
			world.host.Do("tilt 0.3 -0.4 0.9");
			world.host.Do("tap Gravity");
			Assert.Equal("157,87", Right());
			world.host.Do("stick RightJoystick 1 0");
			world.host.Do("release RightJoystick");
			Assert.Equal("157,87", Right());
			// Tilt maps like the stick (0.3 and −0.4 gave 157 and 87), and values beyond ±1 are
			// clamped: 1.5 and −2 give 227 and 27.
			world.host.Do("tilt 1.5 -2 0.9");
			Assert.Equal("227,27", Right());
			world.host.Do("tap Gravity");
			Assert.Equal("127,127", Right());
			world.host.Do("stick RightJoystick 1 0");
			Assert.Equal("227,127", Right());
		}
	}

	[Fact]
	public void TrimsStepWithinMaxValueWithTheirSoundAndAreKeptOnlyWithAutoSave()
	{
		string folder;
		using (World world = Control())
		{
			folder = world.folder;
			AudioSource sound = AudioManager.Instance.GetComponent<AudioSource>();
			world.host.Do("tap RUDDSeekbar right");
			// One step right puts 1 on top of the neutral 16, giving 17, with slot bit 32, and
			// plays the turn clip.
			Assert.Equal(32 | 17, Packet()[5]);
			Assert.Equal("turn", sound.clip.name);
			for (int i = 0; i < 10; i++) world.host.Do("tap RUDDSeekbar right");
			Assert.Equal(10, World.Get<Seekbar>("RUDDSeekbar").CurrentValue);
			Assert.Equal("middle", sound.clip.name);
		}
		using (World world = Control(keepFolder: folder))
		{
			Assert.Equal(10, World.Get<Seekbar>("RUDDSeekbar").CurrentValue);
			Assert.Equal(32 | 26, Packet()[5]);
		}
		// With AutoSave tapped in Settings the trim starts at 0, and a step to −1 leaves the
		// stored 10 unchanged.
		using (World world = Control("home_wifi", folder, "tap Settings", "tap AutoSave", "tap Back"))
		{
			Assert.Equal(0, World.Get<Seekbar>("RUDDSeekbar").CurrentValue);
			world.host.Do("tap RUDDSeekbar left");
			Assert.Equal(-1, World.Get<Seekbar>("RUDDSeekbar").CurrentValue);
			Assert.Equal(10, FYDUIState.Instance.RUDDSeekbarValue);
		}
	}

	[Fact]
	public void ShowHideTogglesTheFlightControlsAndIsKeptAndVRHidesThemAndDisablesTheButton()
	{
		string folder;
		using (World world = Control())
		{
			folder = world.folder;
			world.host.Do("tap ShowHide");
			Assert.Null(GameObject.Find("Land"));
			Assert.Equal(1, PlayerPrefs.GetInt("hide_control"));
			world.host.Do("tap ShowHide");
			Assert.NotNull(GameObject.Find("LeftJoystick"));
			Assert.Equal(0, PlayerPrefs.GetInt("hide_control"));
			world.host.Do("tap VR");
			Assert.Null(GameObject.Find("Land"));
			Assert.False(World.Get<Button>("ShowHide").interactable);
			world.host.Do("tap VR");
			Assert.True(World.Get<Button>("ShowHide").interactable);
		}
		using (World world = Control(keepFolder: folder))
		{
			Assert.Null(GameObject.Find("Land"));
		}
	}

	[Fact]
	public void VoicePhraseMovesAStickForItsTimeAndIsToasted()
	{
		using (World world = Control())
		{
			Assert.Null(GameObject.Find("SpeechText"));
			world.host.Do("tap Voice");
			Assert.NotNull(GameObject.Find("SpeechText"));
			world.host.Do("say forward");
			Assert.Equal("127,177", Right());
			Assert.Contains(Object.FindObjectsOfType<Toast>(), t => t.GetComponentInChildren<Text>().text == "forward");
			// forward set forward-backward to 127 + 50 = 177; the move lasts between 48 and 53
			// frames before the stick centres.
			world.Frames(47);
			Assert.Equal("127,177", Right());
			world.Frames(6);
			Assert.Equal("127,127", Right());
		}
	}

	[Fact]
	public void VoiceActsOnlyOnAConfirmedPhraseMatchesStopFirstAndStopsWithStaticHeight()
	{
		using (World world = Control())
		{
			world.host.Do("tap Voice");
			// stop is matched ahead of left: byte 6 gets flag 16 and the right stick stays
			// centred.
			world.host.Do("say stop left");
			Assert.Equal(16, Packet()[6]);
			Assert.Equal("127,127", Right());
			// A result posted straight to PocketSphinxObject, without the host's say, moves
			// nothing.
			Engine.PostNativeMessage("PocketSphinxObject", "OnResult", "left");
			world.Frames(1);
			Assert.Equal("127,127", Right());
			world.host.Do("say higher");
			Assert.Equal(177, Packet()[1]);
			world.Frames(22);
			Assert.Equal(177, Packet()[1]);
			world.Frames(6);
			Assert.Equal(127, Packet()[1]);
			world.host.Do("tap StaticHeight");
			Assert.Equal("(not listening)\n", world.host.Do("say left"));
		}
	}

	[Fact]
	public void DrawnPathIsFlownAlongEachStepAndThreePointsFlyNothing()
	{
		using (World world = Control())
		{
			world.host.Do("tap Drawing");
			world.host.Do("draw 800 400 900 400 900 500 800 500");
			Assert.Equal(Square, Flown(world, 60));
			world.host.Do("draw 800 400 900 400 900 500");
			Assert.Equal(new[] { "127,127" }, Flown(world, 60));
		}
	}

	[Fact]
	public void OnlyTheRightHalfDrawsUnlessRightHandModePutsTheDrawingOnTheLeft()
	{
		// RightHandMode moves the drawing area to the left half, so the right-half square flies
		// nothing and the same square at x 100 to 200 flies Square.
		using (World world = Control("home_wifi", null, "tap Settings", "tap RightHandMode", "tap Back"))
		{
			world.host.Do("tap Drawing");
			world.host.Do("draw 800 400 900 400 900 500 800 500");
			Assert.Equal(new[] { "127,127" }, Flown(world, 60));
			world.host.Do("draw 100 400 200 400 200 500 100 500");
			Assert.Equal(Square, Flown(world, 60));
		}
	}
}
