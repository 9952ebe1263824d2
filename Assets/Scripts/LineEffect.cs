using UnityEngine;

public class LineEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetColor(Color c)
    {
        // This sets the start colour, so only particles emitted after the call take the new
        // colour.
        GetComponent<ParticleSystem>().startColor = c;
    }
}
