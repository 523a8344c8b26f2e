using UnityEngine;

/// <summary>
/// Empty component; it holds no state and does nothing at start or per frame.
/// </summary>
public class PlayerDeck : MonoBehaviour 
{
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		
		
	}//Update
	

}//PlayerDeck
