using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Driver of the ProgMap scene: opens the level popup for a tapped level button.
/// </summary>
public class UIProgMap : MonoBehaviour {
	public UILevelInfo m_LevelInfo;

	// While locked, level buttons ignore taps.
	public bool Lock { get; set; }
	// Set when a level starts and the map is being left.
	public bool IsLockBackButton { get; set; }

	void Awake () {
		GameManager.Instance.UIProgMapInstance = this;
		// Locked behind the first scene until FirstScene.OnPlay unlocks it, and while a newly
		// unlocked level animates (LevelButton.Refresh unlocks it then).
		Lock = SceneManager.GetSceneByName("FirstScene").isLoaded || Refrigerator.Instance.HaveNewLevel;
	}

	void OnDestroy () {
		if (GameManager.Instance && GameManager.Instance.UIProgMapInstance == this) {
			GameManager.Instance.UIProgMapInstance = null;
		}
	}

	public bool CanShowLevelPopup () {
		return !Lock && !IsLockBackButton && !m_LevelInfo.gameObject.activeInHierarchy;
	}

	public void UnlockAfterSeconds (float seconds) {
		StartCoroutine(coUnlock(seconds));
	}

	IEnumerator coUnlock (float seconds) {
		yield return Yielders.Get(seconds);
		Lock = false;
	}

	public void OnLevelSelect (int level) {
		// Shown first: the popup's Awake, which finds its star bar, runs when it is first activated.
		m_LevelInfo.GetComponent<UIPopup>().Show();
		m_LevelInfo.SetLevelInfo(level);
	}
}
