/*
 * Checks Toast's queue, Seekbar, Switch, RecordGroup, TableLayoutManager, NotificationCenter and
 * the SYSAREN_Protocol packet. Controls are reached by opening a screen through host.Do and
 * looking them up by name; RecordGroup is built by hand, and NotificationCenter runs with no
 * World.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The toast queue, and the controls and helpers the screens use.</summary>
public class ControlsTests
{
	static string[] ShownToasts()
	{
		return Object.FindObjectsOfType<Toast>().Select(t => t.GetComponentInChildren<Text>().text).ToArray();
	}

	[Fact]
	public void ToastsShowOneAtATimeInOrderAndAWaitingTextIsNotQueuedTwice()
	{
		using (World world = new World())
		{
			Toast.ShowToast("one", 1);
			Toast.ShowToast("two", 1);
			// A second two while the first still waits is dropped.
			Toast.ShowToast("two", 1);
			world.Frames(1);
			// one is no longer waiting after a frame, so asking again shows it a second time,
			// third in order.
			Toast.ShowToast("one", 1);
			List<string> seen = new List<string>();
			for (int i = 0; i < 200; i++)
			{
				string[] shown = ShownToasts();
				Assert.True(shown.Length <= 1);
				if (shown.Length == 1 && (seen.Count == 0 || seen.Last() != shown[0])) seen.Add(shown[0]);
				world.Frames(1);
			}
			Assert.Equal(new[] { "one", "two", "one" }, seen);
			Assert.Empty(ShownToasts());
		}
	}

	[Fact]
	public void SeekbarStepsBySideClampsAtMaxValueAndRaisesEveryTap()
	{
		using (World world = new World())
		{
			world.host.Do("tap Play");
			world.Frames(2);
			Seekbar bar = World.Get<Seekbar>("AILSeekbar");
			List<int> raised = new List<int>();
			bar.onValueChanged.AddListener(raised.Add);
			// One step right puts the knob 15 px from centre; twelve left steps stop at −10, or
			// −150 px, so each step is 15 px.
			world.host.Do("tap AILSeekbar right");
			Assert.Equal(1, bar.CurrentValue);
			Assert.Equal(15, bar.knob.anchoredPosition.x, 3);
			for (int i = 0; i < 12; i++) world.host.Do("tap AILSeekbar left");
			Assert.Equal(-10, bar.CurrentValue);
			Assert.Equal(-150, bar.knob.anchoredPosition.x, 3);
			// Every tap raises, even at the clamp: 1 + 12 = 13 calls, the last with −10.
			Assert.Equal(13, raised.Count);
			Assert.Equal(-10, raised.Last());
		}
	}

	[Fact]
	public void SwitchFlipsThumbAndLabelBeforeItsListeners()
	{
		using (World world = new World())
		{
			world.host.Do("tap Settings");
			world.Frames(1);
			Switch voice = World.Get<Switch>("VoiceSwitch");
			string seen = null;
			// The listener reads the label when called, so True ON shows both value and text are
			// set before listeners run.
			voice.onValueChanged.AddListener(on => seen = on + " " + voice.text.text);
			world.host.Do("tap VoiceSwitch");
			Assert.Equal("True ON", seen);
			Assert.Equal(31, voice.thumb.GetComponent<RectTransform>().anchoredPosition.x);
			world.host.Do("tap VoiceSwitch");
			Assert.Equal("OFF", voice.text.text);
			Assert.Equal(-31, voice.thumb.GetComponent<RectTransform>().anchoredPosition.x);
		}
	}

	[Fact]
	public void RecordGroupBlinksAndCountsMinutesAndSecondsUntilStopped()
	{
		using (World world = new World())
		{
			RecordGroup group = new GameObject("Group", typeof(RecordGroup)).GetComponent<RecordGroup>();
			group.image = new GameObject("Dot", typeof(Image)).GetComponent<Image>();
			group.text = new GameObject("Time", typeof(Text)).GetComponent<Text>();
			group.StartRecord();
			Assert.Equal(0, group.image.canvasAlpha);
			world.Frames(26);
			Assert.Equal(1, group.image.canvasAlpha);
			// 125 × 50 frames read as 125 seconds, shown as 02:05, so the count takes 50 frames to
			// a second.
			world.Frames(125 * 50);
			Assert.Equal("02:05", group.text.text);
			group.StopRecord();
			world.Frames(200);
			Assert.Equal("02:05", group.text.text);
		}
	}

	[Fact]
	public void TableLayoutPlacesSquareCellsRowByRowAndOnlyGrowsTheContent()
	{
		using (World world = new World())
		{
			world.host.Do("tap Media");
			world.Frames(1);
			TableLayoutManager table = World.Get<TableLayoutManager>("MediaTable");
			// With 100-wide cells and gaps of 10, columns in a 450-wide content start at x 10,
			// 120, 230 and 340, so four fit.
			table.scrollContent.sizeDelta = new Vector2(450, 0);
			RectTransform item = new GameObject("Item", typeof(RectTransform)).GetComponent<RectTransform>();
			table.SetPosition(item, 5);
			Assert.Equal(new Vector2(100, 100), item.sizeDelta);
			// Index 5 is row 1, column 1: (10 + 110, −(10 + 110)) = (120, −120); content height
			// becomes 10 + 2 × 110 = 230.
			Assert.Equal(new Vector2(120, -120), item.anchoredPosition);
			Assert.Equal(230, table.scrollContent.sizeDelta.y);
			// Index 0 moves the item but the height stays 230: the content only grows.
			table.SetPosition(item, 0);
			Assert.Equal(new Vector2(10, -10), item.anchoredPosition);
			Assert.Equal(230, table.scrollContent.sizeDelta.y);
		}
	}

	[Fact]
	public void NotificationCenterKeepsOneEntryPerObserverAndRemovesByObserverOrName()
	{
		NotificationCenter center = new NotificationCenter();
		List<string> calls = new List<string>();
		NotificationCenter.Observer observer = (name, data) => calls.Add(name + ":" + data);
		center.AddObserver("a", observer);
		center.AddObserver("a", observer);
		center.AddObserver("b", observer);
		center.Post("a", 1);
		center.Post("none", 2);
		Assert.Equal(new[] { "a:1" }, calls);
		// Removing by observer clears it from a and b alike; removing by name clears every entry
		// under that name.
		center.RemoveObserver(observer);
		center.Post("a", 3);
		center.Post("b", 3);
		Assert.Single(calls);
		center.AddObserver("b", observer);
		center.RemoveObserver("b");
		center.Post("b", 4);
		Assert.Single(calls);
	}

	[Fact]
	public void ProtocolPacketCarriesSticksTrimSlotFlagsAndChecksumAndHoldsAFlagFourFrames()
	{
		using (World world = new World())
		{
			SYSAREN_Protocol protocol = SYSAREN_Protocol.Instance;
			protocol.upDown = 200;
			protocol.rotate = 127;
			protocol.forwardBackward = 27;
			protocol.leftRight = 127;
			protocol.currentAdjust = 1;
			protocol.speed = SYSAREN_Protocol.FLAG_SPEED2;
			protocol.AddFunctionFlag(SYSAREN_Protocol.FLAG_LAND_OR_TAKE_OFF);
			byte[] data = (byte[])protocol.data.Clone();
			// 0xF0 leads; byte 5 is slot bit 64 for currentAdjust 1 with the neutral 16; byte 6 is
			// flag 8 with speed 1; byte 7 is the low byte of bytes 1 to 6 summed: 200 + 127 + 27 +
			// 127 + 80 + 9 = 570, giving 58.
			Assert.Equal(new byte[] { 0xF0, 200, 127, 27, 127, 64 | 16, 8 | 1, (570 & 0xFF) }, data);
			world.Frames(3);
			Assert.Equal(9, protocol.data[6]);
			world.Frames(1);
			Assert.Equal(1, protocol.data[6]);
			protocol.currentAdjust = 2;
			Assert.Equal(128 | 16, protocol.data[5]);
		}
	}
}
