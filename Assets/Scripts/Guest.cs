/*
 * Runs a customer character whose visual is a pooled prefab. SetCharacter picks the prefab,
 * parents it under this object and takes its Animator. SetCharacter also hides the prefab's mesh
 * renderer and resets count, and Update shows it again on the second frame after that. After 15
 * seconds without Feed, the guest is sent to its sleep animation. FinishOrder plays the finish
 * animation and sound once per Reset. A coroutine then waits for the Ended state, destroys the
 * character object and reports m_ID to the parent GuestMode, with finishedAnim marking the
 * sequence done.
 */
using System.Collections;
using UnityEngine;

	public class Guest : MonoBehaviour
	{
		private float m_IdleTime;
		private Animator m_Animator;
		public bool finishedAnim {get;set;}
		private bool m_Finished;
		public int m_ID;
		
		private int count;
		
		// Use this for initialization
		private void Start()
		{
		}

		public void Reset()
		{
			m_Finished = false;
		}

		// Update is called once per frame
		private void Update()
		{
			m_IdleTime += Time.deltaTime;
			// Sleep repeats every 15 seconds while the guest goes unfed.
			if (m_IdleTime > 15)
			{
				m_IdleTime = 0;
				SetSleepTrigger();
			}
			// The freshly spawned character stays hidden for one Update; its renderer is enabled
			// on the second.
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
				// Clearing Sleep stops a pending sleep from overriding the fed reaction.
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
			SoundManager.Instance.PlayCharacterAppear();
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
			// Guard so repeated calls before the next Reset start only one finish sequence.
			if (!m_Finished)
			{
				m_Finished = true;	
				SetFinishTrigger();
				
				SoundManager.Instance.PlayAfterEat();

				StartCoroutine(WaitFinishComplete());
			}
		}

		public void FailOrder()
		{	
		}

		private IEnumerator WaitFinishComplete()
		{
			// With no animator, or in playtest, the guest is marked finished and reported at once,
			// without waiting.
			if (m_Animator != null && !GameManager.Instance.BoardInstance.IsPlaytest)
			{
				while (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Ended"))
				{
					yield return null;
				}
				
				// Clearing m_Animator makes the guarded triggers do nothing until SetCharacter
				// runs again.
				Destroy(m_Animator.gameObject);
				m_Animator = null;
				finishedAnim = true;
				transform.parent.GetComponent<GuestMode>().OnOrderEndFinishAnim(m_ID);
			}
			else
			{	
				finishedAnim = true;
				transform.parent.GetComponent<GuestMode>().OnOrderEndFinishAnim(m_ID);
			}
			

		}

		public void SetFailTrigger()
		{
			m_Animator.SetTrigger("Fail");
		}

		/// <summary>
		/// Each case spawns its prefab by pool name, parents it here with zero local position and
		/// rotation and unit scale, then takes its Animator. JOCKER reuses the UglyFrog prefab with
		/// the CreamCake skin.
		/// </summary>
		public void SetCharacter(Character character)
		{
			switch (character)
			{
				case Character.PURPLE_DODO:
					GameObject go = SimplePool.Spawn("PurpleDodo", transform.position, Quaternion.identity);
					go.transform.parent = transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = new Vector3(1, 1, 1);
					go.transform.localRotation = Quaternion.identity;
					m_Animator = go.GetComponent<Animator>();
					break;
				case Character.RED_RABBIT:
					GameObject go2 = SimplePool.Spawn("RedRabbit", transform.position, Quaternion.identity);
					go2.transform.parent = transform;
					go2.transform.localPosition = Vector3.zero;
					go2.transform.localScale = new Vector3(1, 1, 1);
					go2.transform.localRotation = Quaternion.identity;
					m_Animator = go2.GetComponent<Animator>();
					break;
				case Character.BLUE_ABSOLEM:
					GameObject go3 = SimplePool.Spawn("BlueAbsolem", transform.position, Quaternion.identity);
					go3.transform.parent = transform;
					go3.transform.localPosition = Vector3.zero;
					go3.transform.localScale = new Vector3(1, 1, 1);
					go3.transform.localRotation = Quaternion.identity;
					m_Animator = go3.GetComponent<Animator>();
					break;
				case Character.ORANGE_FLOWER:
					GameObject go4 = SimplePool.Spawn("OrangeFlower", transform.position, Quaternion.identity);
					go4.transform.parent = transform;
					go4.transform.localPosition = Vector3.zero;
					go4.transform.localScale = new Vector3(1, 1, 1);
					go4.transform.localRotation = Quaternion.identity;
					m_Animator = go4.GetComponent<Animator>();
					break;
				case Character.YELLOW_MOUSE:
					GameObject go5 = SimplePool.Spawn("YellowMouse", transform.position, Quaternion.identity);
					go5.transform.parent = transform;
					go5.transform.localPosition = Vector3.zero;
					go5.transform.localScale = new Vector3(1, 1, 1);
					go5.transform.localRotation = Quaternion.identity;
					m_Animator = go5.GetComponent<Animator>();
					break;
				case Character.GREEN_HATMAKER:
					GameObject go6 = SimplePool.Spawn("GreenHatMaker", transform.position, Quaternion.identity);
					go6.transform.parent = transform;
					go6.transform.localPosition = Vector3.zero;
					go6.transform.localScale = new Vector3(1, 1, 1);
					go6.transform.localRotation = Quaternion.identity;
					m_Animator = go6.GetComponent<Animator>();
					break;
				case Character.UGLY_FROG:
					GameObject go7 = SimplePool.Spawn("UglyFrog", transform.position, Quaternion.identity);
					go7.transform.parent = transform;
					go7.transform.localPosition = Vector3.zero;
					go7.transform.localScale = new Vector3(1, 1, 1);
					go7.transform.localRotation = Quaternion.identity;
					m_Animator = go7.GetComponent<Animator>();
					break;
				case Character.JOCKER:
					GameObject go8 = SimplePool.Spawn("UglyFrog", transform.position, Quaternion.identity);
					go8.GetComponent<SkeletonAnimator>().skeleton.SetSkin("CreamCake");
					go8.transform.parent = transform;
					go8.transform.localPosition = Vector3.zero;
					go8.transform.localScale = new Vector3(1, 1, 1);
					go8.transform.localRotation = Quaternion.identity;
					m_Animator = go8.GetComponent<Animator>();
					break;
			}
			// Hides the new character until Update's second frame, and clears finishedAnim for the
			// new order.
			m_Animator.GetComponent<MeshRenderer>().enabled=false;		
			count=0;
			finishedAnim = false;
		}
	}
