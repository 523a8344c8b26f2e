/*
 * On Start, makes one start call with 1 and "sample".
 */
using UnityEngine;

public class launch : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Partytrack.start(1, "sample");
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
