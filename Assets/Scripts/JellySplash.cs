/*
 * Plays a Spine-skinned splash effect. A skin value of 1 selects the Green skin and any other
 * value selects Red. An Animator trigger then starts either an in-place explosion or a flight, and
 * during the flight a coroutine lerps the object toward a target.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class JellySplash : MonoBehaviour {

	public Animator m_Animator;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void PlayExplosion(int skin) {
		if(skin == 1) {
			this.GetComponent<SkeletonAnimator> ().skeleton.SetSkin ("Green");
		}
		else {
			this.GetComponent<SkeletonAnimator> ().skeleton.SetSkin ("Red");
		}
		m_Animator.SetTrigger ("ExplosionFX");
	}

	public void PlayExplosionEffect() {
		
	}

	public IEnumerator MoveToTarget(Vector3 target, int skin) {

		if(skin == 1) {
			this.GetComponent<SkeletonAnimator> ().skeleton.SetSkin ("Green");
		}
		else {
			this.GetComponent<SkeletonAnimator> ().skeleton.SetSkin ("Red");
		}

		m_Animator.SetTrigger("Fly");
		this.GetComponent<MeshRenderer> ().sortingOrder = 3;

		float time = 0.0f;
		Vector3 start = this.transform.position;
		// In playtest mode, time jumps by 1 each frame, so the loop ends after two frames (t = 1,
		// then 2, which Vector3.Lerp clamps to the target). Otherwise the flight lasts about one
		// second of frame time.
		while(time <= 1.0f) {
			if(GameManager.Instance.BoardInstance.IsPlaytest) {
				time++;
			}
			else {
				time += Time.deltaTime;
			}
			this.transform.position = Vector3.Lerp (start, target, time);

			yield return Yielders.EndOfFrame;
		}

		yield return Yielders.EndOfFrame;
	}
}
