/*
 * Drives the app from text: the constructor points Scenes at a DroneStandIn on free local ports
 * and loads the start scene, then Main reads one action per line and prints what Do returns. Each
 * action targets a GameObject found by name and becomes pointer events, a click or an input
 * change. One Engine frame follows each action, and Frame prints a line whenever the active scene
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using StandInDrone;

/// <summary>
/// The Unity player's part: starts the stand-in drone on 127.0.0.1, builds the scenes, loads the
/// first one and plays a frame after each action.
/// </summary>
public sealed class Host : IDisposable
{
	public const float FrameTime = 0.02f;
	public readonly DroneStandIn drone;
	string scene;

	/// <summary>
	/// Scenes gets the drone's UDP port and HTTP address before the first scene loads, because the
	/// scene builders read those fields when they run. A language of "zh" selects
	/// ChineseSimplified, and anything else selects English.
	/// </summary>
	public Host(string ssid, string language = "en", Action<string> report = null)
	{
		Engine.Reset();
		JLBridge.Reset();
		NativeHelper.wifiSSID = ssid;
		Application.systemLanguage = language == "zh" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
		drone = new DroneStandIn(report ?? Console.WriteLine);
		Scenes.droneUdpPort = drone.UdpPort;
		Scenes.cameraAddress = drone.HttpAddress;
		Scenes.Register();
		Engine.LoadScene("NotRightWifiScene");
		Frame();
	}

	public static void Main(string[] args)
	{
		string ssid = "wifi_camera_1", language = "en";
		// Arguments are read in pairs, so "--lang zh --ssid cam" sets both. An unknown flag is
		// skipped along with its value, and an odd last argument is ignored.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--ssid") ssid = args[i + 1];
			else if (args[i] == "--lang") language = args[i + 1];
		}
		using (Host host = new Host(ssid, language))
		{
			string line;
			// The loop stops on the app's quit request, at end of input or on a "quit" line. An
			// action that throws, such as one missing its arguments, is printed after "! " and the
			// loop goes on.
			while (!Engine.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				if (line.Trim().Length == 0) continue;
				try { Console.Write(host.Do(line)); }
				catch (Exception e) { Console.WriteLine("! " + e.Message); }
			}
		}
	}

	public void Frame()
	{
		Engine.Frame(FrameTime);
		string now = SceneManager.GetActiveScene().name;
		if (now != scene) Console.WriteLine("[scene] " + (scene = now));
	}

	/// <summary>Plays frames in real time, so that the network can answer.</summary>
	public void Wait(float seconds)
	{
		// The 1e-4 margin absorbs rounding in t, so Wait(1) plays 50 frames of 20 ms each, not 51.
		for (float t = 0; t < seconds - 1e-4f; t += FrameTime)
		{
			Thread.Sleep(20);
			Frame();
		}
	}

	/// <summary>One action, then one frame. Returns what the action prints.</summary>
	public string Do(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string output = "";
		switch (w[0])
		{
			case "tap": Tap(Find(w[1]), w.Length > 2 ? w[2] : null); break;
			// Stick presses without releasing, so the joystick stays pushed until a release on the
			// same object sends the pointer-up at its centre. An unknown action returns early and
			// plays no frame.
			case "stick": Press(Find(w[1]), F(w[2]), F(w[3]), true); break;
			case "release": Send<IPointerUpHandler>(Find(w[1]), Event(Find(w[1]), 0, 0), (h, e) => h.OnPointerUp(e)); break;
			case "draw": Draw(w.Skip(1).Select(F).ToArray()); break;
			case "tilt": Input.acceleration = new Vector3(F(w[1]), F(w[2]), F(w[3])); break;
			case "say": output = PocketSphinxPlugin.Say(string.Join(" ", w.Skip(1))) ? "" : "(not listening)\n"; break;
			case "dialog": NativeHelper.ClickDialog(int.Parse(w[1])); break;
			case "select": Find(w[1]).GetComponent<Dropdown>().value = int.Parse(w[2]); break;
			case "back": Input.PressKey(KeyCode.Escape); break;
			case "wait": Wait(F(w[1])); break;
			case "texts":
				foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>()) output += t.name + ": " + t.text + "\n";
				break;
			case "card": JLBridge.SetSDCardState(w[1] == "online" ? JLCommon.ARGS_SDCARD_ONLINE : w[1] == "offline" ? JLCommon.ARGS_SDCARD_OFFLINE : JLCommon.ARGS_SDCARD_ERROR); break;
			case "camera":
				if (w[1] == "taken") JLBridge.takenByAnotherPhone = true;
				else if (w[1] == "unknown") JLBridge.key1 = 0x00;
				else return "unknown action camera " + w[1] + "\n";
				break;
			case "streamend": UnityEngine.Object.FindObjectsOfType<IjkPlayer>()[0].EndStream(); break;
			default: return "unknown action " + w[0] + "\n";
		}
		Frame();
		return output;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) throw new ArgumentException("no active object " + name);
		return go;
	}

	/// <summary>A pointer at (x, y) of the object's half size from its centre, in screen space.</summary>
	static PointerEventData Event(GameObject go, float x, float y)
	{
		RectTransform rt = go.GetComponent<RectTransform>();
		Vector3 centre = rt.position;
		// x and y are fractions of the half size. For example, an object centred at (640, 360)
		// that is 200 wide, with x = 0.5, gets a pointer at x 690.
		return new PointerEventData { position = new Vector2(centre.x + x * rt.sizeDelta.x / 2, centre.y + y * rt.sizeDelta.y / 2) };
	}

	static void Send<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> call)
	{
		foreach (T handler in go.GetComponents<T>()) call(handler, e);
	}

	static void Press(GameObject go, float x, float y, bool hold)
	{
		PointerEventData e = Event(go, x, y);
		Send<IPointerDownHandler>(go, e, (h, d) => h.OnPointerDown(d));
		Send<IDragHandler>(go, e, (h, d) => h.OnDrag(d));
		if (!hold) Send<IPointerUpHandler>(go, e, (h, d) => h.OnPointerUp(d));
	}

	/// <summary>A Button's onClick, a Switch, or a press on the object's left, right or centre.</summary>
	static void Tap(GameObject go, string side)
	{
		Button button = go.GetComponent<Button>();
		Switch toggle = go.GetComponent<Switch>();
		// A Switch wins over a Button. A Button with no side gets onClick only while interactable
		// and active. A side, or an object that is neither, gets a full press at -0.5, 0.5 or the
		// centre.
		if (toggle != null) toggle.OnTouched();
		else if (button != null && side == null)
		{
			if (button.interactable && button.isActiveAndEnabled) button.onClick.Invoke();
		}
		else Press(go, side == "left" ? -0.5f : side == "right" ? 0.5f : 0, 0, false);
	}

	/// <summary>A path drawn with a finger over the drawing surface, in screen points.</summary>
	static void Draw(float[] xy)
	{
		GameObject surface = Find("DrawingSurface");
		List<PointerEventData> points = new List<PointerEventData>();
		// Numbers are taken as (x, y) pairs, and an odd last one is dropped. The first point is
		// the pointer-down, the rest are drags, and the pointer-up repeats the last point.
		for (int i = 0; i + 1 < xy.Length; i += 2) points.Add(new PointerEventData { position = new Vector2(xy[i], xy[i + 1]) });
		Send<IPointerDownHandler>(surface, points[0], (h, d) => h.OnPointerDown(d));
		foreach (PointerEventData p in points.Skip(1)) Send<IDragHandler>(surface, p, (h, d) => h.OnDrag(d));
		Send<IPointerUpHandler>(surface, points[points.Count - 1], (h, d) => h.OnPointerUp(d));
	}

	public void Dispose()
	{
		drone.Dispose();
	}
}
