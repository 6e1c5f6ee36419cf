using UnityEngine;

public class Spinner : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		// The angle is computed from elapsed time rather than added each frame: 90 degrees per
		// second, so 180 degrees at two seconds.
		transform.rotation = Quaternion.AngleAxis( 90 * Time.time, Vector3.forward );
	}
}
