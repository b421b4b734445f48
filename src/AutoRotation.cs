/*
 * Spins the object about its z axis ten degrees every physics step.
 */
using UnityEngine;

public class AutoRotation : MonoBehaviour {
	float z;
	// Use this for initialization
	void Start () {
	
	}

	void FixedUpdate () {
		z += 10;
		transform.rotation = Quaternion.Euler(new Vector3(0,0,z));
	}
}
