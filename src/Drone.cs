/*
 * Flies a Rigidbody drone from byte-valued control channels. Awake caches the body and the
 * gravity-cancelling force. FixedUpdate refreshes the offset from a point 15 units up and a
 * raycast height. SendSignal turns the protocol's four channels into lift, yaw, horizontal force
 * and tilt, and drives the animation, rotor sound and ground smoke.
 */
using UnityEngine;

public class Drone : MonoBehaviour {
	public float speed
	{
		get
		{
			// A falling drone reports negative speed even when mostly moving sideways.
			if (rigidBody.velocity.y < 0) {
				return -rigidBody.velocity.magnitude;
			}
			else {
				return rigidBody.velocity.magnitude;
			}
		}
	}
	public Animation droneAnimation;

	public float maxForce = 20;
	public float forceScale = 1;
	public float minSpeed = -20;
	public float maxSpeed = 20;
	public float speedScale = 1;

	Rigidbody rigidBody;
	float balanceForce;
	public AudioSource audioLoopSource;
	public AudioSource audioHitGrassSource;

	public ParticleSystem smokeParticle;
	public Transform terrainTransform;
	public float heightFromLand = 0;
	public Vector3 distance;

	// Use this for initialization
	void Awake () {
		rigidBody = GetComponent<Rigidbody> ();

		Debug.Log ("Gravity " + Physics.gravity.y);
		// Mass 1 with gravity -9.81 gives 9.81; full lift is twice this.
		balanceForce = rigidBody.mass * -Physics.gravity.y;
		audioLoopSource = GetComponent<AudioSource>();
	}

	void FixedUpdate() {
		distance = transform.position - new Vector3 (0, 15, 0);

		RaycastHit hit;
		if (Physics.Raycast (transform.position, transform.TransformDirection (Vector3.down), out hit)) {
			heightFromLand = hit.distance -1;
		}
	}
		
	public void SendSignal(SYSAREN_Protocol protocol) {
		
		float maxUpForce = balanceForce * 2;

		//send signal upDown 

		float upF = (float)protocol.upDown / 255;
		// upDown 0..255 scales lift to 0..2× hover force, so 128 gives about 1.004× hover.
		float finalUpForce = upF * maxUpForce ;
		rigidBody.AddForce(Vector3.up *finalUpForce );


		audioLoopSource.volume = upF;


		if (finalUpForce > 0) {
			droneAnimation.CrossFade ("Fly");

			if (!audioLoopSource.isPlaying) {
				audioLoopSource.Play();
			}
		}
		else {
			droneAnimation.CrossFade ("Stop");

			if (audioLoopSource.isPlaying) {
				audioLoopSource.Stop();
			}
		}

		//save  old Rotate

		float rotateY = rigidBody.rotation.eulerAngles.y;

		// Neutral 127 keeps heading; any other value turns one degree per call.
		if (protocol.rotate > 127) {
			rotateY ++;
		} else if (protocol.rotate < 127) {
			rotateY --;
		}



		if (finalUpForce > 0) {
			// Centred on 127: 0 gives -1, 255 gives about 1.008.
			float leftRightF = ((float)protocol.leftRight  - 127) / 127;
			float forwardBackwardF  = ((float)protocol.forwardBackward - 127) / 127;

			// A secondary axis under 0.2 is zeroed when the other dominates, so near-straight
			// sticks give pure motion.
			if (Mathf.Abs(leftRightF) > Mathf.Abs(forwardBackwardF) && Mathf.Abs(forwardBackwardF) < 0.2f) {
				forwardBackwardF = 0;
			}

			if (Mathf.Abs(forwardBackwardF) > Mathf.Abs(leftRightF) && Mathf.Abs(leftRightF) < 0.2f) {
				leftRightF = 0;
			}


			float finalForwardF = balanceForce*0.5f;

			Vector3 x = new Vector3 (leftRightF * finalForwardF, 0, 0);
			Vector3 z = new Vector3 ( 0,0,forwardBackwardF * finalForwardF);


			// Rotated by heading so stick directions are relative to the drone.
			x = Quaternion.AngleAxis(rotateY, Vector3.up) * x;
			z = Quaternion.AngleAxis(rotateY, Vector3.up) * z;

			rigidBody.freezeRotation = true;

			rigidBody.AddForce(x);
			rigidBody.AddForce(z);

			// Tilt is force over finalForwardF times 20 degrees, with signs flipped for headings
			// above 90 up to 270.
			if (rotateY <= 90 || rotateY > 270) {
				rigidBody.MoveRotation(Quaternion.Euler(z.z /finalForwardF  * 20 ,rotateY , -x.x /finalForwardF *20));
			}
			else {
				rigidBody.MoveRotation(Quaternion.Euler(-z.z /finalForwardF  * 20 ,rotateY , x.x /finalForwardF *20));
			}

			smokeParticle.transform.position = new Vector3 (transform.position.x, smokeParticle.transform.position.y, transform.position.z);

			float distanceFromLand = float.PositiveInfinity;
			RaycastHit hit;
			if (Physics.Raycast (transform.position, transform.TransformDirection (Vector3.down), out hit)) {
				distanceFromLand = hit.distance;
			}

			// Smoke runs only within 5 units of ground while lifting.
			if (distanceFromLand < 5.0f) {
				if (!smokeParticle.isPlaying) {
					smokeParticle.Play ();
				}
			}
			else {
				if (smokeParticle.isPlaying) {
					smokeParticle.Stop ();
				}
			}
		}
		else {
			if (smokeParticle.isPlaying) {
				smokeParticle.Stop ();
			}
		}

	}

	void OnCollisionEnter(Collision collision) {
		Debug.Log ("v: " + collision.relativeVelocity);
	
		// Lerp clamps, so upward impact speeds of 1 or more play at full volume.
		audioHitGrassSource.volume = Mathf.Lerp(0,1,collision.relativeVelocity.y);
		audioHitGrassSource.Play();
	}
}
