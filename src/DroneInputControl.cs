/*
 * Connects two on-screen joysticks to the drone and shows flight stats. Each physics step it
 * checks the range. Beyond controlDistance it fades a warning in. Otherwise it fades the warning
 * out, packs the joystick axes into the shared protocol object and sends it to the drone. Update
 * fills the time, speed, height and distance texts, dividing drone units by 4.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DroneInputControl : MonoBehaviour {

	public Drone drone;
	public Joystick rightJoystick;
	public Joystick leftJoystick;

	public float controlDistance = 300;

	public Text speedText;
	public Text heightText;
	public Text distanceText;
	public Text timeText;
	public Text warningText;

	DateTime startTime;

	Color warningColor;
	// Use this for initialization
	void Start () {
		protocol = SYSAREN_Protocol.Instance;
		startTime = DateTime.Now;

		warningColor = warningText.color;

		// The warning starts transparent; its original colour is kept so fades can restore full
		// alpha.
		warningText.color = new Color(warningColor.r, warningColor.g, warningColor.b, 0);
	}

	public void Reset() {
		startTime = DateTime.Now;

		// Left stick goes to (0,-1) so upDown packs to 0, meaning no lift.
		leftJoystick.inputVector = new Vector2 (0, -1);
		leftJoystick.UpdatePosition (new Vector2 (0, -1));
		rightJoystick.inputVector = new Vector2 (0, 0);
		// Kinematic during the teleport so the body is moved without physics, then released.
		drone.GetComponent<Rigidbody> ().isKinematic = true;
		drone.gameObject.transform.position = new Vector3 (0, 6, 20);
		drone.gameObject.transform.rotation = Quaternion.identity;
		drone.GetComponent<Rigidbody> ().AddForce(new Vector3(0,0,0));
		drone.GetComponent<Rigidbody> ().isKinematic = false;

		Camera.main.transform.position = new Vector3 (0, Camera.main.transform.position.y, 0);
	}

	SYSAREN_Protocol protocol;

	void Update () {
		TimeSpan timeSpan = DateTime.Now.Subtract (startTime);

		timeText.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours , timeSpan.Minutes ,timeSpan.Seconds);
		speedText.text = string.Format ("{0:F2}m/s", drone.speed /4);
		heightText.text = string.Format ("{0:F2}m",drone.heightFromLand /4);
		distanceText.text = string.Format("{0:F2}m",drone.distance.magnitude /4);
	}

	void FixedUpdate() {

		if (drone.distance.magnitude > controlDistance) {
			LeanTween.textColor (warningText.GetComponent<RectTransform> (), warningColor, 0.3f);
		}
		else {
		
			LeanTween.textColor(warningText.GetComponent<RectTransform>(), new Color(warningColor.r, warningColor.g, warningColor.b, 0), 0.3f);
	
		// Axis -1..1 maps to 0..255; centre 0 gives 127 after the byte cast truncates 127.5.
		protocol.leftRight = (byte)((rightJoystick.Horizontal() + 1) / 2 * 255);
		protocol.forwardBackward = (byte)((rightJoystick.Vertical() + 1) / 2 * 255);
		protocol.upDown = (byte) ((leftJoystick.Vertical() + 1) / 2 * 255);
		protocol.rotate = (byte)((leftJoystick.Horizontal() + 1) / 2 * 255);
	
		drone.SendSignal(protocol);
		}
	}

	public void Back()
	{
		LoadManager.instance.Back (true);
	}
}
