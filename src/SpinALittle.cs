/*
 * Wobbles an object around its starting local rotation with sine-cosine products at different
 * rates; each instance gets a random phase offset of up to 100 seconds, so copies don't move in
 * step.
 */
using UnityEngine;

public class SpinALittle : MonoBehaviour {
    Quaternion initRot;
    Transform t;
    float offset = 100f;
	// Use this for initialization
	void Awake () {
        initRot = transform.localRotation;
        t = transform;
        offset *= Random.value;
	}
	
	// Update is called once per frame
	void Update () {
        var time = Time.time + offset;
        t.localRotation = initRot * Quaternion.AngleAxis(Mathf.Sin(time * 0.9f) * Mathf.Cos(time * 1.4f) * 50, Vector3.up) * Quaternion.AngleAxis(Mathf.Sin(time * 0.8f) * Mathf.Cos(time * 2.0f) * 20, Vector3.forward) * Quaternion.AngleAxis(Mathf.Sin(time * 0.7f) * Mathf.Cos(time * 1.3f) * 10 + 20, Vector3.right);
        
   	}
}
