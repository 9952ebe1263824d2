using UnityEngine;

public class SingleExplosion1 : MonoBehaviour
{
    public ParticleSystem ps;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}

    public void SetColor(Color c)
    {
    }
}
