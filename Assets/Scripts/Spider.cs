using UnityEngine;

public class Spider : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public Animator m_Animator;

	/// <summary>
	/// Trigger names must match the Animator controller parameters exactly or the call does
	/// nothing.
	/// </summary>
	public void PlayShotAnimation() {
		m_Animator.SetTrigger( "NetShot" );
	}

	public void PlayAppearAnimation() {
		m_Animator.SetTrigger( "Appear" );
	}

	public void PlayHitAnimation() {
		m_Animator.SetTrigger( "Hit" );
	}

}
