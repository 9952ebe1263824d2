using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// In-game HUD of PlayScene: starts play once the level is loaded (through the tutorial on levels
/// 1 to 4), shows the booster counts and selection, and asks whether to continue when moves run out.
/// </summary>
public class UIIngame : MonoBehaviour {
	public UITutorial m_Tutorial;
	public UIPopup m_ContinuePopup;
	public UIPopup m_BoosterPopup;

	// Index id - 1 for boosters 1..4.
	public Text[] m_BoostLeftText;
	public GameObject[] m_BoostSelected;

	private int m_SelectedBoost = 0;

	void Awake () {
		// The mode objects read this transform in their own Awake.
		GameManager.Instance.UIIngameInstance = this;
	}

	void Start () {
		RefreshBoost();
		StartCoroutine(coStartLevel());
	}

	IEnumerator coStartLevel () {
		Board board = GameManager.Instance.BoardInstance;
		if (board.m_EditorMode)
			yield break;

		// Board.Start sets CurrentLevel once LoadLevel has built the board.
		while (board.CurrentLevel == 0)
			yield return null;
		// Play starts after the board's 0.5 s intro; GuestMode has no orders before its 0.3 s wait.
		yield return Yielders.Get(0.5f);

		if (board.IsPlaytest)
			yield break;

		if (board.CurrentLevel <= 4) {
			// Steps 11, 21, 31, 41; the tutorial's last step calls Board.StartPlay.
			m_Tutorial.ShowTutorial(board.CurrentLevel * 10 + 1);
		}
		else {
			board.StartPlay();
		}
	}

	public bool IsTutorialOn () {
		return m_Tutorial.IsOn();
	}

	public void ShowTutorial43 () {
		m_Tutorial.ShowTutorial(43);
	}

	public void AskForRebuy () {
		// Yes is UIContinue.OnYes; No is OnNoRebuy.
		m_ContinuePopup.Show();
	}

	public void OnNoRebuy () {
		SoundManager.Instance.PlayButtonClick();
		m_ContinuePopup.Hide();
		GameManager.Instance.BoardInstance.OnRebuyConfirmed(false);
	}

	public void RefreshBoost () {
		for (int i = 0; i < m_BoostLeftText.Length; ++i) {
			m_BoostLeftText[i].text = GameManager.Instance.GetBoostLeft(i + 1).ToString();
		}
	}

	/// <summary>
	/// Booster button (id 1..4): selects it when in stock, else opens the purchase popup, which
	/// selects it after buying. Tapping the selected booster again deselects it.
	/// </summary>
	public void OnBoosterSelect (int id) {
		Board board = GameManager.Instance.BoardInstance;
		if (id == m_SelectedBoost) {
			board.ClearBoostSelect();
		}
		else if (GameManager.Instance.GetBoostLeft(id) > 0) {
			DeSelectBoost();
			m_SelectedBoost = id;
			m_BoostSelected[id - 1].SetActive(true);
			board.OnBoosterSelecte(id);
		}
		else {
			m_BoosterPopup.Show();
			m_BoosterPopup.GetComponent<UIPanelBooster>().SetBoostID(0, id);
		}
	}

	public void DeSelectBoost () {
		m_SelectedBoost = 0;
		for (int i = 0; i < m_BoostSelected.Length; ++i) {
			m_BoostSelected[i].SetActive(false);
		}
	}
}
