using UnityEngine;

public class SpinALittle : MonoBehaviour {
    Quaternion initRot;
    Transform t;
    float offset = 100f;
	// Use this for initialization
	void Awake () {
        initRot = transform.rotation;
        t = transform;
        offset *= Random.value;
	}
	
	// Update is called once per frame
	void Update () {
        var t_ = Time.time + offset;
        t.localRotation = Quaternion.AngleAxis(Mathf.Sin(t_ * 0.9f) * Mathf.Cos(t_ * 1.4f) * 50, t.up) * Quaternion.AngleAxis(Mathf.Sin(t_ * 0.8f) * Mathf.Cos(t_ * 2.0f) * 20, t.forward) * Quaternion.AngleAxis(Mathf.Sin(t_ * 0.7f) * Mathf.Cos(t_ * 1.3f) * 10 + 20, t.right);
        
   	}
}
