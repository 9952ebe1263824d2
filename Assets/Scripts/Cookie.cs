using UnityEngine;

/// <summary>
/// Holds no logic; the component exists only to be attached to a game object.
/// </summary>
public class Cookie : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
