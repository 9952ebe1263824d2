/*
 * Drives a character's animator. After more than 15 seconds idle it picks a random idle status
 * from 1 to 3, and Feed resets that timer. FinishOrder plays the finish animation once per Reset.
 * When the animator reaches the Ended state, it reports m_ID to the parent's CheshireMode.
 */
using System.Collections;
using UnityEngine;

	public class Cheshire : MonoBehaviour
	{
		private float m_IdleTime;
		public Animator m_Animator;
		private bool m_Finished;
		public int m_ID;
		private int count;
		private int m_IdleStatus;
		
		// Use this for initialization
		private void Start()
		{
			m_IdleStatus=1;
		}

		public void Reset()
		{
			SoundManager.Instance.PlayCheshireAppear();
			m_Finished = false;
		}

		// Update is called once per frame
		private void Update()
		{
			m_IdleTime += Time.deltaTime;
			if (m_IdleTime > 15)
			{
				// Int Range excludes the upper bound, so the status is 1, 2 or 3.
				m_IdleStatus = Random.Range(1, 4);
				m_IdleTime = 0;
				m_Animator.SetInteger("IdleStatus", m_IdleStatus);
			}
			// The mesh renderer is enabled on the second Update of this object's life; count is
			// never reset here.
			if(count<2)
			{
				count++;		
				if(count==2 && m_Animator!=null)
				{
					m_Animator.GetComponent<MeshRenderer>().enabled=true;
				}
			}
		}

		public void SetIdle1Trigger()
		{
		}

		public void SetIdle2Trigger()
		{
			if(m_Animator)
			{
				m_Animator.SetTrigger("Idle2");
				// Clearing the opposite trigger stops a pending Sleep from firing after Idle2.
				m_Animator.ResetTrigger("Sleep");
			}
		}

		public void SetSleepTrigger()
		{
			if(m_Animator)
			{
				m_Animator.SetTrigger("Sleep");
				m_Animator.ResetTrigger("Idle2");
			}
		}

		public void SetAppearTrigger()
		{
			if(m_Animator)
			{
				m_Animator.SetTrigger("Appear");
			}
		}

		public void SetFinishTrigger()
		{
			if(m_Animator)
			{
				m_Animator.SetTrigger("Finish");
			}
		}

		public void Feed()
		{
			SetIdle2Trigger();
			m_IdleTime = 0;	
		}

		public void FinishOrder()
		{
			if (!m_Finished)
			{
				m_Finished = true;
				SetFinishTrigger();
				
				StartCoroutine(WaitFinishComplete());
			}
		}

		public void FailOrder()
		{	
		}

		private IEnumerator WaitFinishComplete()
		{			
			// Polls base layer 0 once per frame until the Ended state is reached.
			while (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Ended"))
			{
				yield return null;
			}
			transform.parent.GetComponent<CheshireMode>().OnOrderEndFinishAnim(m_ID);
		}

		public void SetFailTrigger()
		{
			m_Animator.SetTrigger("Fail");
		}
	}
