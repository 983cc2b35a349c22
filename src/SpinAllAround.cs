/*
 * Tumbles the object 2 degrees per frame about an axis drifting with time, so speed follows frame
 * rate.
 */
using UnityEngine;

public class SpinAllAround : MonoBehaviour {
	Vector3 spinAxis = Vector3.zero;
	void Awake () {
	}
	
	// Update is called once per frame
	void Update () {
		spinAxis = new Vector3(Time.time, Time.time * 2 + 120, Time.time * 3 + 240);
        transform.rotation *= Quaternion.AngleAxis(2f, spinAxis);
        
   	}
}
