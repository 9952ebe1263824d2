/*
 * Runs one level node on the progression map. Start picks a Spine skin from the target type, sets
 * the label and subscribes to data-sync and friend-list events. The first Update, and each
 * DataSyncComplete event, run Refresh, which reads this level's result and the current level from
 * GameManager to choose an Animator state and fills friend avatars from ProfileManager. Update
 * also treats a mouse release near the button, close to where the press began, as a tap that
 * either spreads the avatar menu or opens the level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Spine;

public class LevelButton : MonoBehaviour {
	public int m_LevelNumber;
	/// <summary>
	/// Update starts Refresh on its first frame and then sets this, so that call happens once per
	/// component.
	/// </summary>
	private bool init = false;

	public LevelTargetType m_Type = LevelTargetType.ORDER;

	public FriendAvatar[] m_FriendAvatarList;

	/// <summary>
	/// Gates tap handling in Update; Refresh sets it to true in every branch.
	/// </summary>
	private bool m_Interactable = true;

	public Animator m_Animator;

	public SkeletonAnimator m_SkeletonAnimator;

	/// <summary>
	/// Screen-space position of the last press, compared at release so that drags are not taken as
	/// taps.
	/// </summary>
	private Vector2 m_TouchPos = Vector2.zero;
	private bool m_Touching = false;

	public ChesireLabel m_LevelText;

	/// <summary>
	/// Built once in Awake so that Start registers a single stored delegate instance for
	/// DataSyncComplete.
	/// </summary>
	private UnityEngine.Events.UnityAction m_OnDataSync;

	void Awake() {
		m_OnDataSync = new UnityEngine.Events.UnityAction (OnDataSync);
	}

	void Start () {
		switch (m_Type) {
		case LevelTargetType.ORDER:
			m_SkeletonAnimator.skeleton.SetSkin("mode1");
			break;
		case LevelTargetType.COOKIE:
			m_SkeletonAnimator.skeleton.SetSkin("mode3");
			break;
		case LevelTargetType.ICE_CREAM:
			m_SkeletonAnimator.skeleton.SetSkin("mode2");
			break;
		case LevelTargetType.BOSS:
			m_SkeletonAnimator.skeleton.SetSkin("mode4");
			break;
		default:
			break;
		}
		m_LevelText.SetTurnLeft (m_LevelNumber);

		EventManager.StartListening ("DataSyncComplete", m_OnDataSync);
		EventManager.StartListening("FriendListUpdated", OnFriendListUpdated);
	}

	// Update is called once per frame
	void Update () {
		if(!init) {
			StartCoroutine(Refresh());
			init = true;
		}
		// Any press anywhere on screen is recorded, not only presses over this button.
		if(Input.GetMouseButtonDown(0)) {
			m_Touching = true;
			m_TouchPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		}
		// Release is handled only when the map can show a level popup and the selected UI object
		// is not the one named "ButtonEvent".
		if(m_Interactable && Input.GetMouseButtonUp(0) && GameManager.Instance.UIProgMapInstance && GameManager.Instance.UIProgMapInstance.CanShowLevelPopup()) {
			if (!EventSystem.current || !EventSystem.current.currentSelectedGameObject || EventSystem.current.currentSelectedGameObject.name.Equals ("ButtonEvent") == false) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				Vector2 currentPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				Vector3 realMousePos = Camera.main.ScreenToWorldPoint(currentPos);
				// z is zeroed so that the distances below are measured in the 2D plane.
				realMousePos.z = 0.0f;

				bool canExpand = false;
				if((realMousePos - m_FriendAvatarList[0].transform.position).magnitude < 0.6f) {
					canExpand = true;
				}

				// A tap counts when the release is within 1.2 world units of the button and moved
				// less than 40 pixels since the press. For example, a press at (100,100) and
				// release at (130,120) is about 36 pixels apart and counts, while a release at
				// (100,150) is 50 pixels away and is ignored.
				if((realMousePos - transform.position).magnitude < 1.2f) {
					if((currentPos - m_TouchPos).magnitude < 40.0f) {
						int friendCount = 0;
						// Reads exactly the first four avatar slots, so the array must hold at
						// least four.
						for(int i = 0; i < 4; i++) {
							if(m_FriendAvatarList[i].gameObject.activeInHierarchy) {
								friendCount++;
							}
						}

						// With two or more visible friends and a release on the first avatar, the
						// avatar menu spreads instead of the level opening.
						if(friendCount > 1 && canExpand) {
							StartCoroutine(coOnExpandAvatar());
						}
						else {
							OnClick ();
						}
					}
				}
			}
		}
	}

	public void OnClick() {
		// Levels above the current level ignore clicks.
		if(GameManager.Instance.GetCurrentLevel() >= m_LevelNumber) {
			GameManager.Instance.UIProgMapInstance.OnLevelSelect(m_LevelNumber);
			SoundManager.Instance.PlayButtonClick ();
		}
	}

	/// <summary>
	/// Enables the Animator only for this sequence: spread out after 0.2 s, hold 3 s, close, and
	/// disable 1 s later, about 4.2 s in all.
	/// </summary>
	public IEnumerator coOnExpandAvatar() {
		GetComponent<Animator>().enabled = true;
		yield return new WaitForSeconds(0.2f);
		GetComponent<Animator>().Play ("avatarMenuSpreadOut");
		yield return new WaitForSeconds(3.0f);
		GetComponent<Animator> ().Play ("avatarMenuSpreadOff");
		yield return new WaitForSeconds(1.0f);
		GetComponent<Animator>().enabled = false;
	}

	private IEnumerator Refresh() {
		// Waits one frame before reading progress from GameManager.
		yield return Yielders.EndOfFrame;

		int result = GameManager.Instance.GetLevelResult (m_LevelNumber);
		int cur = GameManager.Instance.GetCurrentLevel ();
		if(m_LevelNumber <= cur) {
			m_Interactable = true;
			if(Refrigerator.Instance.HaveNewLevel) {
				// After a new level is reached, the previous level plays its star animation with
				// the result clamped to 1..3. A result of 0 plays "0-1" and 5 plays "0-3".
				if(m_LevelNumber == GameManager.Instance.GetCurrentLevel() - 1) {
					yield return Yielders.Get(0.5f);
					int star = GameManager.Instance.GetLevelResult(m_LevelNumber);
					star = Mathf.Clamp(star, 1, 3);
					m_Animator.Play("0-" + star);
				}
				else if(m_LevelNumber == GameManager.Instance.GetCurrentLevel()) {
					// The newly reached level plays lock then unlock. It then clears the map lock
					// and calls OnClick, which opens its popup.
					m_Animator.Play("lock");
					yield return Yielders.Get(1.5f);
					m_Animator.Play("unlock");
					yield return Yielders.Get(1.0f);
					
					GameManager.Instance.UIProgMapInstance.Lock = false;
					OnClick();
					m_Animator.Play(result + "Idle");
				}
				else {
					// Other unlocked levels play the state named by their result, for example "2",
					// while the current level plays "2Idle".
					m_Animator.Play(result.ToString());
				}
			}
			else {
				if(m_LevelNumber == cur) {
					m_Animator.Play(result + "Idle");
				}
				else {
					m_Animator.Play(result.ToString());
				}
			}
		}
		else {
			m_Interactable = true;
			m_Animator.Play ("lock");
		}
		if(ProfileManager.Instance) {
			List<string> friendIDList = ProfileManager.Instance.GetFriendOnLevel (m_LevelNumber);

			// Fills slots from index 0, so there must be at least as many slots as friend IDs.
			// Slots beyond the count are left as they are.
			for(int i = 0; i < friendIDList.Count; i++) {
				m_FriendAvatarList[i].gameObject.SetActive(true);
				m_FriendAvatarList[i].SetFacebookID(friendIDList[i]);
			}
		}

		yield return Yielders.EndOfFrame;
	}

	/// <summary>
	/// Repeats Refresh's avatar fill when the FriendListUpdated event fires.
	/// </summary>
	public void OnFriendListUpdated() {
		if (ProfileManager.Instance) {
			List<string> friendIDList = ProfileManager.Instance.GetFriendOnLevel (m_LevelNumber);

			for (int i = 0; i < friendIDList.Count; i++) {
				m_FriendAvatarList [i].gameObject.SetActive (true);
				m_FriendAvatarList [i].SetFacebookID (friendIDList [i]);
			}
		}
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Gizmos.DrawIcon (transform.position, "level_icon");
	}

	public void OnDataSync() {
		StartCoroutine(Refresh());
	}
}
