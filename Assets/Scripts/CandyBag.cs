/*
 * Sets a candy bag's skin from a color index and fires its explosion animation. Each index from 0
 * to 5 picks one skin, and any other value leaves the current skin unchanged.
 */
using UnityEngine;

public class CandyBag : MonoBehaviour {

    public Animator m_Animator;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// The SkeletonAnimator is looked up on each call, so it must sit on this same GameObject.
    /// </summary>
    public void SetColor(int color)
    {
        switch(color)
        {
            case 0:
                GetComponent<SkeletonAnimator>().skeleton.SetSkin("B");
                break;
            case 1:
                GetComponent<SkeletonAnimator>().skeleton.SetSkin("O");
                break;
            case 2:
                GetComponent<SkeletonAnimator>().skeleton.SetSkin("P");
                break;
            case 3:
                GetComponent<SkeletonAnimator>().skeleton.SetSkin("G");
                break;
            case 4:
                GetComponent<SkeletonAnimator>().skeleton.SetSkin("R");
                break;
            case 5:
                GetComponent<SkeletonAnimator>().skeleton.SetSkin("Y");
                break;
            default:
                break;
        }
    }

    public void PlayExplosion()
    {
        m_Animator.SetTrigger("Explosion");
    }
}
