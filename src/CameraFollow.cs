/*
 * Aims the camera at a followed transform and scales its field of view by distance. Start aims
 * once at the target. Each Update re-aims from the target's viewport position: the look point sits
 * at mid-height, shifted by however far the target strays outside the 0.3–0.7 vertical band. It
 * then sets the field of view.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
	public Transform following;
	private Camera camera;
	public float maxFieldView = 66;
	public float minFieldView = 30;
	public float distanceToStartScale = 30;

	// Use this for initialization
	void Start () {
		camera = GetComponent<Camera>();
		Debug.Log("pixel width: " + camera.pixelWidth);
		Debug.Log("pixel height: " + camera.pixelHeight);

		Vector3 fp = camera.WorldToViewportPoint (following.position);
		Debug.Log ("x " + fp.x + " y "  + fp.y + " z "  + fp.z);


		Vector3 lookPoint = camera.ViewportToWorldPoint(fp);

		transform.LookAt(lookPoint);
	
	}

	// Update is called once per frame
	void Update () {
		//dinamic range

		Vector3 fp = camera.WorldToViewportPoint (following.position);
		float deltaY = 0;
		float deltaX = 0;

		// For example, target at viewport y 0.8 gives deltaY 0.1, so the camera looks at 0.6.
		if (fp.y > 0.7f) {
			deltaY = fp.y - 0.7f;
		}
		else if (fp.y < 0.3f) {
			deltaY = fp.y - 0.3f;
		}

		if (fp.x > 0.6f) {
			deltaX = fp.x - 0.6f;
		}
		else if(fp.x < 0.4f) {
			deltaX = fp.y - 0.4f;
		}



		Vector3 vp = new Vector3(fp.x, 0.5f + deltaY, fp.z);
		Vector3 lookPoint = camera.ViewportToWorldPoint(vp);

		transform.LookAt (lookPoint);

		Vector3 cameraPosition = transform.position - following.position;
		float distanceToFollowing = cameraPosition.magnitude;

		// Lerp clamps t to 0..1, so being closer than distanceToStartScale gives maxFieldView.
		// With the defaults, at distance 60, t is 0.5 and the view is 48.
		float fieldValue = Mathf.Lerp (minFieldView, maxFieldView, distanceToStartScale / distanceToFollowing);
		camera.fieldOfView = fieldValue;
	}

}
