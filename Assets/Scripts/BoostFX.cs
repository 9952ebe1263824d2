/*
 * Plays one booster animation and exposes its moving ball bone. Board reads the ball's position
 * each frame to decide which tiles to explode. Play places the effect, picks the ball bone by
 * variant, attaches an FxBoost effect to the ball and returns the object to the pool once the
 * animator reaches its Ended state.
 */
using UnityEngine;
using System.Collections;

public class BoostFX : MonoBehaviour
{
	public Animator m_Animator;
	public MeshRenderer m_Renderer;
	
	public Transform m_BallTransform;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void Play(Vector3 position, int type)
	{
		transform.position = position;
		m_Animator.SetInteger("Type", type);
		m_Animator.SetTrigger("Play");

		if (type == 2)
		{
			// Variant 3 uses the ball2 bone and every other variant uses ball; the bone must exist
			// or later position reads fail.
			m_BallTransform = transform.FindChild("SkeletonUtility-Root/root/ball");
		}
		else if (type == 3)
		{
			m_BallTransform = transform.FindChild("SkeletonUtility-Root/root/ball2");
		}
		else
		{
			m_BallTransform = transform.FindChild("SkeletonUtility-Root/root/ball");
		}

		StartCoroutine(AvoidGlitching());
		StartCoroutine(WaitAnimationEnded());

		var prefab = Resources.Load<GameObject>("Effect/FxBoost");
		var e = (GameObject)Instantiate(prefab, m_BallTransform.position, Quaternion.identity);
		e.transform.parent = m_BallTransform;
	}

	private IEnumerator AvoidGlitching()
	{
		// The renderer stays hidden for the first frame of the animation.
		m_Renderer.enabled = false;
		yield return Yielders.EndOfFrame;
		m_Renderer.enabled = true;
	}

	public Vector3 GetRealPosition()
	{
		return m_BallTransform.position;
	}

	private IEnumerator WaitAnimationEnded()
	{
		// In playtest this wait is skipped and the object is despawned before Play finishes.
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			while (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Ended"))
			{
				yield return null;
			}
		}

		SimplePool.Despawn(gameObject);
	}
}
