/*
 * Controls a flamingo character that waits, plays random idle animations and eats fish handed to
 * it. EatFish sets EATING and runs a coroutine that bounces the fish, tweens it to a point above
 * the flamingo, plays the eating animation and destroys the fish. It then waits for the Ended
 * state before notifying the parent FishMode. The board's FishFlying counter is raised at the
 * start of that coroutine and lowered at its end. In playtest mode the animator triggers are
 * skipped, and so is the wait for the Ended state.
 */
using System.Collections;
using UnityEngine;


	public class Flamingo : MonoBehaviour
	{
		public float m_ScaleSisze;
		public Animator m_Animator;
		/// <summary>
		/// Offset where the fish ends its flight, scaled by the flamingo's y scale in
		/// FlyToMountBeforeEat.
		/// </summary>
		private Vector3 m_Ofsset = new Vector3(0, 2.2f, 0);

		private FlamingoState m_State;
		private float m_IdleTime;
		public int m_ID;

		public Renderer m_Renderer;
		
		// Use this for initialization
		private void Start()
		{
			m_Animator.transform.localScale = new Vector3(m_ScaleSisze, m_ScaleSisze, m_ScaleSisze);
			m_State = FlamingoState.WAITING;
			// The first idle animation fires after 15 to 20 seconds; later ones fire every 5 to 10
			// seconds.
			m_IdleTime = Random.Range(15f, 20);
			StartCoroutine(AvoidGlitching());
		}

		public void Reset()
		{
			m_State = FlamingoState.WAITING;
			SetAppearTrigger();
			
			SoundManager.Instance.PlayCharacterAppear();
		}

		public void SetWaiting()
		{
			m_State = FlamingoState.WAITING;
		}

		// Update is called once per frame
		private void Update()
		{
			m_IdleTime -= Time.deltaTime;
			// Idles fire only while WAITING. The timer keeps counting down in other states, so an
			// idle can fire as soon as the state returns to WAITING.
			if (m_IdleTime <= 0 && m_State == FlamingoState.WAITING)
			{
				m_IdleTime = Random.Range(5f, 10f);
				SetRandomIdleTrigger();
			}
		}

		public bool IsWating()
		{
			return m_State == FlamingoState.WAITING;
		}
		
		public void EatFish(Fish fish)
		{
			m_State = FlamingoState.EATING;
			StartCoroutine(FlyToMountBeforeEat(fish));
		}

		private IEnumerator FlyToMountBeforeEat(Fish fish)
		{
			GameManager.Instance.BoardInstance.FishFlying = GameManager.Instance.BoardInstance.FishFlying + 1;
			var start = fish.transform.position;
			var end = transform.position + m_Ofsset * transform.localScale.y;
			var time = 0f;
			var startScale = 1.0f;
			var endScale = 1.2f;
				
			fish.transform.Find("Image").GetComponent<SpriteRenderer>().sortingOrder = 1; //fly on top flamingo
			
			//bounce
			float scaleTime = 0.5f;
			iTween.ScaleTo(fish.gameObject, 
				iTween.Hash(
				"scale",new Vector3(endScale,endScale,endScale), 
				"time",scaleTime, 
				"easeType","easeOutBack"));
			
			// The bounce has already used the 1.2 scale. These values are cleared and then filled
			// by the fish; only endScale is used for the flight below.
			startScale = 0;
			endScale = 0;
				
			fish.GetScaleDuringMovement(ref startScale , ref endScale);
				
			yield return Yielders.Get(scaleTime );
			
			// iTween RotateBy takes its amount in whole turns, so dividing by 360 turns the fish
			// by rot degrees.
			float rot = fish.GetTargetRotation();
			
			float moveTime = 0.75f;
			float delta = 0.15f;
			{	
				iTween.MoveTo(fish.gameObject,
				iTween.Hash("position",end,
				            "time",moveTime,
				            "easeType","easeInSine"));
				
				iTween.ScaleTo(fish.gameObject, 
				iTween.Hash(
				"scale",new Vector3(endScale,endScale,endScale), 
				"time",moveTime, 
				"easeType","easeInSine"));
				
				iTween.RotateBy(fish.gameObject,
                    iTween.Hash("amount", new Vector3(0, 0, (rot / 360)),
                        "time", moveTime,
                        "easeType", "easeInSine"));	
			}
		
			// The eat sound and finish animation start delta (0.15 s) before the 0.75 s flight
			// ends. The fish is destroyed once the full flight time has passed.
			yield return Yielders.Get(moveTime-delta );
						
			SoundManager.Instance.PlayFlamingoEat();
			SetFinishTrigger();
					
			yield return Yielders.Get(delta);
			Destroy(fish.gameObject);
			yield return StartCoroutine(WaitFinishComplete());
		}
		private void SetRandomIdleTrigger()
		{
			if (!GameManager.Instance.BoardInstance.IsPlaytest)
			{
				// Int Range excludes the upper bound, so this picks a trigger from Idle1 to Idle4.
				m_Animator.SetTrigger("Idle" + Random.Range(1, 5));
			}
		}

		private void SetFinishTrigger()
		{
			if (!GameManager.Instance.BoardInstance.IsPlaytest)
			{
				m_Animator.GetComponent<SkeletonAnimator>().skeleton.SetSkin("fish11");
				m_Animator.SetTrigger("Finish");
			}
		}

		private void SetAppearTrigger()
		{
			if (!GameManager.Instance.BoardInstance.IsPlaytest)
			{
				m_Animator.GetComponent<SkeletonAnimator>().skeleton.SetSkin("default");
				m_Animator.SetTrigger("Appear");
			}
		}

		public void SetFailTrigger()
		{
			// Leaving WAITING stops Update from firing further idle animations.
			m_State = FlamingoState.FINISH;
			if (!GameManager.Instance.BoardInstance.IsPlaytest)
			{
				// Even odds between the two fail animations.
				if (Random.Range(0, 2) == 0)
				{
					m_Animator.SetTrigger("Fail1");
				}
				else
				{
					m_Animator.SetTrigger("Fail2");
				}
			}
		}

		private IEnumerator WaitFinishComplete()
		{
			if (!GameManager.Instance.BoardInstance.IsPlaytest)
			{
				while (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Ended"))
				{
					yield return Yielders.EndOfFrame;
				}
			}
			
			yield return Yielders.Get(0.5f);
			m_Animator.ResetTrigger("Appear");
			transform.parent.GetComponent<FishMode>().OnFlamingoEndFinishAnim(this);
			
			// Matches the increment at the start of FlyToMountBeforeEat, and runs only after the
			// parent has been notified.
			GameManager.Instance.BoardInstance.FishFlying = GameManager.Instance.BoardInstance.FishFlying - 1;
		}
		
		private IEnumerator AvoidGlitching()
		{
			m_Renderer.enabled = false;
			yield return Yielders.EndOfFrame;
			m_Renderer.enabled = true;
		}
	}
