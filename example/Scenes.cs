/*
 * Builds every scene from code when Engine loads it by name. Register makes the shared toast and
 * HUD prefabs and the ToastManager, then maps each scene name to a builder. Builders create
 * GameObjects through Go and Ui, set the fields a scene file would hold, and wire button listeners
 * to controller methods. Object names matter beyond display, because Host finds its targets with
 * GameObject.Find; renaming DrawingSurface or a button changes the commands that reach it.
 * droneUdpPort and cameraAddress are read only when Control and RealtekCamera run, so they must be
 * set before those scenes load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The app's scenes, built in code as their scene files would be: objects, components, Inspector
/// values and each button's onClick target. The toast and HUD prefabs are built once.
/// </summary>
public static class Scenes
{
	public static GameObject toastPrefab, hudPrefab;
	/// <summary>Where the scenes point the app: the stand-in drone on this machine.</summary>
	public static string droneAddress = "127.0.0.1";
	/// <summary>
	/// This default is replaced by Host with DroneStandIn's UdpPort before any scene loads.
	/// </summary>
	public static int droneUdpPort = 5013;
	/// <summary>
	/// Host replaces this with DroneStandIn's HttpAddress, which includes the port, and
	/// RealtekCamera copies it into RealtekRemoteDevice.address.
	/// </summary>
	public static string cameraAddress = "http://127.0.0.1";

	public static void Register()
	{
		toastPrefab = Prefab("Toast", typeof(Toast));
		Label("Text", toastPrefab.transform, "", 0, 0);
		hudPrefab = Prefab("HUD", typeof(HUD));
		hudPrefab.GetComponent<HUD>().messageText = Label("Message", hudPrefab.transform, "", 0, 0);
		// The launch scene's one object, made before the first scene loads and kept across loads.
		Go("ToastManager", null, typeof(ToastManager)).GetComponent<ToastManager>().toastPrefab = toastPrefab;
		Engine.RegisterScene("NotRightWifiScene", StartScreen);
		Engine.RegisterScene("Control", Control);
		Engine.RegisterScene("Settings", Settings);
		Engine.RegisterScene("RealtekSettings", RealtekSettings);
		// Help needs no controller, only a canvas and a toolbar whose back button leads to
		// NotRightWifiScene.
		Engine.RegisterScene("Help", () => BackBar(Canvas(), "NotRightWifiScene"));
		Engine.RegisterScene("MediaBrowser", MediaBrowser);
		Engine.RegisterScene("Simulator", Simulator);
	}

	// ---- building blocks ----

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = Engine.NewPrefab(name);
		go.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 80);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>A GameObject placed under its parent before its components are added.</summary>
	public static GameObject Go(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static T Ui<T>(string name, Transform parent, float x, float y, float w, float h) where T : Component
	{
		GameObject go = Go(name, parent, typeof(RectTransform));
		RectTransform rt = go.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(x, y);
		rt.sizeDelta = new Vector2(w, h);
		// A component of type T that the object already has is reused. So Ui<RectTransform>
		// returns the RectTransform added above instead of adding a second one.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static Text Label(string name, Transform parent, string text, float x, float y)
	{
		// Every label is 200 by 40; only its position varies.
		Text t = Ui<Text>(name, parent, x, y, 200, 40);
		t.text = text;
		return t;
	}

	static Button Btn(string name, Transform parent, float x, float y, Action<Button> onClick, string label = null)
	{
		Button b = Ui<Button>(name, parent, x, y, 120, 60);
		b.gameObject.AddComponent<Image>();
		if (label != null) Label("Text", b.transform, label, 0, 0);
		// The listener passes the Button itself, which is what handlers such as
		// control.OnPhotoClick take. A null onClick leaves the button with no listener, as with
		// FwUpdate in RealtekSettings.
		if (onClick != null) b.onClick.AddListener(() => onClick(b));
		return b;
	}

	static Sprite Art(string name)
	{
		// Every sprite is the same blank 1 by 1 image with a centred pivot; the name is the only
		// thing that differs between them.
		Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	public static Transform Canvas()
	{
		// The anchored position is the screen centre and the size is the whole screen: for a 1280
		// by 720 screen, (640, 360) and 1280 by 720.
		RectTransform canvas = Ui<RectTransform>("Canvas", null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);
		return canvas;
	}

	static Joystick Stick(string name, Transform parent, float x, float y)
	{
		Joystick stick = Ui<Joystick>(name, parent, x, y, 200, 200);
		stick.gameObject.AddComponent<Image>();
		// The knob is an 80 by 80 child RectTransform that starts at the centre of the 200 by 200
		// stick.
		stick.knob = Ui<Image>("Knob", stick.transform, 0, 0, 80, 80).GetComponent<RectTransform>();
		return stick;
	}

	static Seekbar Trim(string name, Transform parent, float x, float y)
	{
		Seekbar bar = Ui<Seekbar>(name, parent, x, y, 300, 40);
		bar.knob = Ui<Image>("Knob", bar.transform, 0, 0, 20, 40).GetComponent<RectTransform>();
		return bar;
	}

	static Switch Toggle(string name, Transform parent, float x, float y)
	{
		Switch sw = Ui<Switch>(name, parent, x, y, 120, 50);
		sw.thumb = Ui<Image>("Thumb", sw.transform, -31, 0, 50, 50);
		sw.text = Label("Text", sw.transform, "OFF", 0, 0);
		return sw;
	}

	static Dropdown Options(string name, Transform parent, float x, float y)
	{
		return Ui<Dropdown>(name, parent, x, y, 240, 50);
	}

	static void BackBar(Transform canvas, string backScene)
	{
		Toolbar bar = Ui<Toolbar>("Toolbar", canvas, 0, 340, Screen.width, 80);
		bar.backSceneName = backScene;
		// With a back scene the button calls OnBackButtonTouched, as Help does to return to
		// NotRightWifiScene. With null it calls GoBack, as Control, RealtekSettings and
		// MediaBrowser do.
		if (backScene != null) Btn("Back", bar.transform, -600, 0, b => bar.OnBackButtonTouched(), "<");
		else Btn("Back", bar.transform, -600, 0, b => bar.GoBack(), "<");
	}

	/// <summary>The Realtek camera's client, pointed at the stand-in drone.</summary>
	static void RealtekCamera()
	{
		// NativeHelper sits on the same object because RealtekRemoteDevice looks it up with
		// GetComponent for its storage directory. Control and RealtekSettings both build one, and
		// RealtekRemoteDevice.Awake keeps only the first instance, which survives scene loads.
		RealtekRemoteDevice realtek = Go("RealtekRemoteDevice", null, typeof(NativeHelper), typeof(RealtekRemoteDevice)).GetComponent<RealtekRemoteDevice>();
		realtek.address = cameraAddress;
		realtek.rtspAddress = "rtsp://" + droneAddress + "/live";
	}

	// ---- scenes ----

	public static void StartScreen()
	{
		Transform canvas = Canvas();
		// The controller and NativeHelper sit on a root object, while its labels and button group
		// hang off the canvas.
		GameObject main = Go("Main", null, typeof(NativeHelper), typeof(NotRightWifiController));
		NotRightWifiController c = main.GetComponent<NotRightWifiController>();
		c.titleText = Label("Title", canvas, "WiFi UFO", 0, 300);
		c.versionText = Label("Version", canvas, "", 0, -340);
		c.mbpsText = Label("Mbps", canvas, "", 400, -340);
		c.buttonGroup = Ui<RectTransform>("Buttons", canvas, 0, 0, 1000, 200).gameObject;
		Transform group = c.buttonGroup.transform;
		// The five lower buttons sit 200 apart at y -150 inside the group, with Play above them at
		// its centre. Quit is placed on the canvas, outside buttonGroup.
		c.playButton = Btn("Play", group, 0, 0, b => c.play(), "Play");
		Btn("Help", group, -400, -150, b => c.openHelp(), "Help");
		Btn("Media", group, -200, -150, b => c.openMedia(), "Media");
		Btn("Simulator", group, 0, -150, b => c.openSimulator(), "Simulator");
		Btn("Settings", group, 200, -150, b => c.openSetting(), "Settings");
		Btn("WifiSetting", group, 400, -150, b => c.openWifiSetting(), "Wi-Fi");
		Btn("Quit", canvas, 600, 340, b => c.Quit(), "Quit");
	}

	public static void Control()
	{
		Transform canvas = Canvas();
		GameObject native = Go("NativeHelper", null, typeof(NativeHelper), typeof(JLRemoteDevice));
		native.GetComponent<JLRemoteDevice>().allowVerifyDevice = true;
		RealtekCamera();

		// JL video
		JLRTPlayControl jlVideo = Go("JLVideo", canvas, typeof(RectTransform), typeof(JLRTPlayControl)).GetComponent<JLRTPlayControl>();
		jlVideo.autoPlayWhenConnected = true;
		// The main image fills the screen, and the left and right images each fill half, centred a
		// quarter width from the middle. On a 1280-wide screen that is x -320 and 320, each 640
		// wide.
		jlVideo.mainImage = Ui<RawImage>("MainImage", jlVideo.transform, 0, 0, Screen.width, Screen.height);
		jlVideo.leftImage = Ui<RawImage>("LeftImage", jlVideo.transform, -Screen.width / 4f, 0, Screen.width / 2f, Screen.height);
		jlVideo.rightImage = Ui<RawImage>("RightImage", jlVideo.transform, Screen.width / 4f, 0, Screen.width / 2f, Screen.height);
		Transform stats = Ui<RectTransform>("Statistics", jlVideo.transform, -500, 200, 300, 400);
		// The ten statistics labels run down the Statistics panel 40 apart, from y 180 to -180.
		jlVideo.fpsText = Label("Fps", stats, "", 0, 180);
		jlVideo.rssiText = Label("Rssi", stats, "", 0, 140);
		jlVideo.dataCacheText = Label("DataCache", stats, "", 0, 100);
		jlVideo.imageCacheText = Label("ImageCache", stats, "", 0, 60);
		jlVideo.reuseImageCacheText = Label("ReuseImageCache", stats, "", 0, 20);
		jlVideo.resolutionText = Label("Resolution", stats, "", 0, -20);
		jlVideo.wifiSpeedText = Label("WifiSpeed", stats, "", 0, -60);
		jlVideo.dataSpeedText = Label("DataSpeed", stats, "", 0, -100);
		jlVideo.packageCountText = Label("PackageCount", stats, "", 0, -140);
		jlVideo.zhenlvText = Label("ControlRate", stats, "", 0, -180);

		// Realtek video
		GameObject rtVideo = Go("RealtekVideo", canvas, typeof(RectTransform), typeof(RawImage), typeof(IjkPlayer), typeof(RealtekRTPlayControl));
		RealtekRTPlayControl rtPlay = rtVideo.GetComponent<RealtekRTPlayControl>();
		rtPlay.ijkPlayer = rtVideo.GetComponent<IjkPlayer>();
		rtPlay.toastPrefab = toastPrefab;
		rtPlay.fpsText = Label("RtFps", rtVideo.transform, "", 500, 300);
		rtPlay.delayText = Label("RtDelay", rtVideo.transform, "", 500, 260);
		rtPlay.statisticObj = Ui<RectTransform>("RtStatistics", rtVideo.transform, 500, 150, 300, 150).gameObject;
		rtPlay.statisticFps = Label("RtStatFps", rtPlay.statisticObj.transform, "", 0, 40);
		rtPlay.statisticVcache = Label("RtStatVcache", rtPlay.statisticObj.transform, "", 0, 0);
		rtPlay.statisticAcache = Label("RtStatAcache", rtPlay.statisticObj.transform, "", 0, -40);

		// controllers
		GameObject main = Go("MainController", null, typeof(NativeHelper), typeof(ControlController));
		ControlController control = main.GetComponent<ControlController>();
		// JL_SYSAREN_Controller gets its own CustomDataClient, aimed below at droneAddress and
		// droneUdpPort, the port where DroneStandIn receives UDP packets.
		JL_SYSAREN_Controller jl = Go("JLController", null, typeof(NativeHelper), typeof(CustomDataClient), typeof(JL_SYSAREN_Controller)).GetComponent<JL_SYSAREN_Controller>();
		Realtek_SYSAREN_Controller rt = Go("RealtekController", null, typeof(NativeHelper), typeof(Realtek_SYSAREN_Controller)).GetComponent<Realtek_SYSAREN_Controller>();
		control.jlController = jl;
		control.realtekController = rt;
		jl.dataClient = jl.GetComponent<CustomDataClient>();
		jl.dataClient.address = droneAddress;
		jl.dataClient.port = droneUdpPort;
		jl.rtPlayControl = jlVideo;
		rt.rtPlayControl = rtPlay;
		jl.toastPrefab = rt.toastPrefab = toastPrefab;
		// These positions match the centres given to GasJoystickGroup and DirJoystickGroup below:
		// (-450, -200) and (450, -200).
		jl.leftJoystickPostion = new Vector2(-450, -200);
		jl.rightJoystickPostion = new Vector3(450, -200);

		Transform flight = (control.flightControls = Ui<RectTransform>("FlightControls", canvas, 0, 0, Screen.width, Screen.height).gameObject).transform;
		jl.gasJoystickGroup = Ui<RectTransform>("GasJoystickGroup", flight, -450, -200, 300, 300).gameObject;
		jl.dirJoystickGroup = Ui<CanvasGroup>("DirJoystickGroup", flight, 450, -200, 300, 300).gameObject;
		// Both controllers share the two joysticks, the record group and the preview sprites, so
		// only one set of these controls is built.
		jl.leftJoystick = rt.leftJoystick = Stick("LeftJoystick", jl.gasJoystickGroup.transform, 0, 0);
		jl.rightJoystick = rt.rightJoystick = Stick("RightJoystick", jl.dirJoystickGroup.transform, 0, 0);
		jl.AILSeekbar = Trim("AILSeekbar", flight, 0, -330);
		jl.ELESeekbar = Trim("ELESeekbar", flight, -250, -60);
		jl.RUDDSeekbar = Trim("RUDDSeekbar", flight, 0, -270);

		jl.recodingGroup = rt.recodingGroup = Ui<RecordGroup>("RecordGroup", canvas, 0, 300, 160, 40).gameObject;
		RecordGroup record = jl.recodingGroup.GetComponent<RecordGroup>();
		record.image = Ui<Image>("Dot", record.transform, -60, 0, 20, 20);
		record.text = Label("Time", record.transform, "00:00", 20, 0);
		jl.speechText = Label("SpeechText", canvas, "请说出指令", 0, 100);
		jl.speechText.gameObject.SetActive(false);
		rt.usedTimeText = Label("UsedTime", canvas, "", 500, 340);

		// Photo, Record and Preview pass the clicked Button to ControlController and have no label
		// text.
		Btn("Photo", canvas, 600, 100, control.OnPhotoClick);
		jl.recordButton = Btn("Record", canvas, 600, 0, control.OnRecordClick);
		Btn("Preview", canvas, 600, -100, control.OnPreviewClick);
		jl.openPreviewSprite = Art("preview_on");
		jl.closePreviewSprite = Art("preview_off");
		rt.openPreviewSprite = jl.openPreviewSprite;
		rt.closePreviewSprite = jl.closePreviewSprite;
		jl.takeOffButton = Btn("TakeOff", flight, -600, 200, b => jl.TakeOff());
		jl.landButton = Btn("Land", flight, -600, 100, b => jl.Land());
		jl.stopButton = Btn("Stop", flight, -600, 0, b => jl.Stop());
		jl.turnOutButton = Btn("TurnOut", flight, -600, -100, b => jl.TurnOut());
		jl.showHideButton = Btn("ShowHide", canvas, 600, 300, control.OnShowHideClick);
		jl.revButton = Btn("Rev", canvas, -450, 300, jl.OnRevButtonClick);
		jl.vrButton = Btn("VR", canvas, -350, 300, jl.OnVRButtonClick);
		jl.noHeadButton = Btn("NoHead", canvas, -250, 300, jl.OnNoHeadButtonClick);
		jl.gyroscopeButton = Btn("Gyroscope", canvas, -150, 300, jl.OnGyroscopeButtonClick);
		// Speed and SizeMode start with the labels 30% and 720; the other buttons in this row have
		// no label.
		jl.speedButton = Btn("Speed", canvas, -50, 300, jl.OnSpeedButtonClick, "30%");
		jl.gravityButton = Btn("Gravity", canvas, 50, 300, jl.OnGravityClick);
		jl.staticHeightButton = Btn("StaticHeight", canvas, 150, 300, jl.OnStaticHeightClick);
		jl.sizeModeButton = Btn("SizeMode", canvas, 250, 300, jl.OnSizeModeButtonClick, "720");
		jl.voiceButton = Btn("Voice", canvas, 350, 300, jl.OnVoiceButtonClick);
		jl.drawingButton = Btn("Drawing", canvas, 450, 300, jl.OnDrawingModeButtonClick);
		foreach (Button b in new[] { jl.noHeadButton, jl.gyroscopeButton, jl.staticHeightButton }) Ui<Image>("Icon", b.transform, 0, 0, 40, 40);
		jl.openStaticHeightSprite = Art("static_height_on");
		jl.closeStaticHeightSprite = Art("static_height_off");
		jl.openGravitySprite = Art("gravity_on");
		jl.closeGravitySprite = Art("gravity_off");
		jl.openTurnOut = Art("turn_out_on");
		jl.closeTurnOut = Art("turn_out_off");
		jl.openNoHeadSprite = Art("no_head_on");
		jl.closeNoHeadSprite = Art("no_head_off");
		jl.openGyroscopeSprite = Art("gyroscope_on");
		jl.closeGyroscopeSprite = Art("gyroscope_off");
		jl.openDrawingSprite = Art("drawing_on");
		jl.closeDrawingSprite = Art("drawing_off");
		jl.openSpeechSprite = Art("speech_on");
		jl.closeSpeechSprite = Art("speech_off");

		// This object must stay named DrawingSurface, because Host.Draw finds it by that name to
		// send its pointer events.
		jl.uiLineRenderer = Ui<UILineRenderer>("DrawingSurface", canvas, 0, 0, Screen.width, Screen.height);
		jl.littleDrone = Ui<Image>("LittleDrone", jl.uiLineRenderer.transform, 0, 0, 40, 40);
		// LittleDrone is a child of the drawing surface, and its MoveOnPath reads the same line
		// renderer the drawing goes into.
		jl.littleDrone.gameObject.AddComponent<MoveOnPath>().lineRender = jl.uiLineRenderer;
		BackBar(canvas, null);
	}

	public static void Settings()
	{
		Transform canvas = Canvas();
		SettingController c = Go("SettingController", null, typeof(SettingController)).GetComponent<SettingController>();
		c.hudPrefabs = hudPrefab;
		c.spriteSwitchOn = Art("switch_on");
		c.spriteSwitchOff = Art("switch_off");
		c.preview720pBtn = Btn("Preview720p", canvas, 300, 200, b => c.OnPreviewBtnClick());
		c.saveParamtersBtn = Btn("AutoSave", canvas, 300, 100, b => c.OnAutoSaveBtnClick());
		c.rightHandModeBtn = Btn("RightHandMode", canvas, 300, 0, b => c.OnRightHandModeBtnClick());
		Btn("Reset", canvas, 300, -100, b => c.OnResetParamtersClick(), "Reset");
		// The voice switch is not stored on SettingController; only its onValueChanged listener
		// links the two.
		Toggle("VoiceSwitch", canvas, 300, -200).onValueChanged.AddListener(c.OnRTSVoiceValueChanged);
		// Settings uses a plain Back button wired to SettingController.Back instead of a Toolbar.
		Btn("Back", canvas, -600, 340, b => c.Back(), "<");
	}

	public static void RealtekSettings()
	{
		Transform canvas = Canvas();
		RealtekCamera();
		RealtekSettingController c = Go("RealtekSettingController", null, typeof(RealtekSettingController)).GetComponent<RealtekSettingController>();
		c.toastPrefab = toastPrefab;
		c.hudPrefab = hudPrefab;
		// The six dropdowns stand in a column 70 apart, from y 250 down to -100, with the voice
		// switch 70 lower at -170.
		c.resolutionDropdown = Options("Resolution", canvas, 300, 250);
		c.frameRatesDropdown = Options("FrameRate", canvas, 300, 180);
		c.bitRatesDropdown = Options("BitRate", canvas, 300, 110);
		c.channelDropdown = Options("Channel", canvas, 300, 40);
		c.protocolDropdown = Options("Protocol", canvas, 300, -30);
		c.delayDropdown = Options("Delay", canvas, 300, -100);
		c.voiceSwitch = Toggle("VoiceSwitch", canvas, 300, -170);
		c.versionText = Label("FwVersion", canvas, "", -300, -250);
		c.fwUpdateButton = Btn("FwUpdate", canvas, 300, -250, null, "Update");
		// Cover starts with zero size at x 1344 and holds the update title, the percentage, the
		// progress slider and a Cancel button wired to CancelFwUpdate.
		RectTransform cover = Ui<RectTransform>("Cover", canvas, 1344, 0, 0, 0);
		c.coverRect = cover;
		c.titleText = Label("CoverTitle", cover, "", 0, 60);
		c.percentText = Label("Percent", cover, "0%", 0, 0);
		c.slider = Ui<Slider>("Progress", cover, 0, -60, 600, 30);
		Btn("Cancel", cover, 0, -150, b => c.CancelFwUpdate(), "Cancel");
		BackBar(canvas, null);
	}

	public static void MediaBrowser()
	{
		Transform canvas = Canvas();
		BackBar(canvas, null);
		TableLayoutManager table = Ui<TableLayoutManager>("MediaTable", canvas, 0, -40, Screen.width, 600);
		table.scrollContent = Ui<RectTransform>("ScrollContent", table.transform, 0, 0, Screen.width, 0);
	}

	public static void Simulator()
	{
		Transform canvas = Canvas();
		GameObject terrain = Go("Terrain", null);
		GameObject smoke = Go("Smoke", null, typeof(ParticleSystem));
		GameObject droneGo = Go("Drone", null, typeof(Rigidbody), typeof(BoxCollider), typeof(Animation), typeof(AudioSource), typeof(AudioSource), typeof(Drone));
		// The drone starts at height 6 and 20 units along z, while the camera starts at height 8
		// at the origin.
		droneGo.transform.position = new Vector3(0, 6, 20);
		// The drone's centre is 1 unit above the ground when it has landed.
		droneGo.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		Drone drone = droneGo.GetComponent<Drone>();
		drone.droneAnimation = droneGo.GetComponent<Animation>();
		// Two AudioSources are added to the drone; the second, index 1, becomes
		// audioHitGrassSource.
		drone.audioHitGrassSource = droneGo.GetComponents<AudioSource>()[1];
		drone.smokeParticle = smoke.GetComponent<ParticleSystem>();
		drone.terrainTransform = terrain.transform;
		for (int i = 0; i < 4; i++)
		{
			GameObject propeller = Go("Propeller" + i, droneGo.transform, typeof(AutoRotation));
			// Propellers sit at the four corners, 1 unit out and 0.2 up. i 0 and 2 are at x -1, 1
			// and 3 at x 1; 0 and 1 are at z -1, 2 and 3 at z 1.
			propeller.transform.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, 0.2f, i < 2 ? -1 : 1);
		}
		GameObject cam = Go("Main Camera", null, typeof(Camera), typeof(CameraFollow));
		cam.transform.position = new Vector3(0, 8, 0);
		cam.GetComponent<CameraFollow>().following = droneGo.transform;

		DroneInputControl input = Go("DroneInputControl", null, typeof(DroneInputControl)).GetComponent<DroneInputControl>();
		input.drone = drone;
		input.leftJoystick = Stick("LeftJoystick", canvas, -450, -200);
		input.rightJoystick = Stick("RightJoystick", canvas, 450, -200);
		input.speedText = Label("Speed", canvas, "", -500, 300);
		input.heightText = Label("Height", canvas, "", -300, 300);
		input.distanceText = Label("Distance", canvas, "", -100, 300);
		input.timeText = Label("Time", canvas, "", 100, 300);
		input.warningText = Label("Warning", canvas, "超出控制范围", 0, 150);
		input.warningText.color = new Color(1, 0, 0, 1);
		// Reset and Back call DroneInputControl directly, since this scene has no Toolbar.
		Btn("Reset", canvas, 500, 300, b => input.Reset(), "Reset");
		Btn("Back", canvas, -600, 340, b => input.Back(), "<");
	}
}
