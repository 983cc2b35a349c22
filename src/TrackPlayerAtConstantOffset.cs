using UnityEngine;

public class TrackPlayerAtConstantOffset : MonoBehaviour {
    Vector3 offset;
    // Use this for initialization
    void Start () {
        if (Blackboard.playerCharacter == null) return;
        // With no player at Start the offset stays zero and the object sits on the player.
        offset = Blackboard.playerCharacter.transform.position - transform.position;
	}
	
	// Update is called once per frame
	void Update () {

        if (Blackboard.playerCharacter == null) return;
        // Offset was player minus self, so subtracting it restores the starting gap.
        transform.position = Blackboard.playerCharacter.transform.position - offset;
	}
}
