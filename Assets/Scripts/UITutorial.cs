/*
 * Runs the tutorial overlay, whose children are named by step number. ShowTutorial turns the
 * overlay on and swaps the visible step. HideTutorial turns it off and restarts board play. The
 * OnEnd handlers are button callbacks: some chain to the next step (11→12→13→14, 41→42), while
 * others close the overlay and make a scripted move on one board cell to show the player what to
 * do.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UITutorial : MonoBehaviour
{
	private GameObject m_ActiveStep;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void OnEnd11 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		ShowTutorial (12);
	}

	public void OnEnd12 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		ShowTutorial (13);
	}

	public void OnEnd13 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		ShowTutorial (14);
	}
	
	public void OnEnd211 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		HideTutorial ();
	}
		
	public void OnEnd14 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		HideTutorial ();
		// The move comes after HideTutorial, which has already called StartPlay.
		Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn (5, 4);
		GameManager.Instance.BoardInstance.MoveCellDown (cell);
	}

	public void OnEnd21 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		HideTutorial ();
		Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn (4, 2);
		GameManager.Instance.BoardInstance.MoveCellDown (cell);
	}

	public void OnEnd31 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		HideTutorial ();
		Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn (4, 3);
		GameManager.Instance.BoardInstance.MoveCellDown (cell);
	}

	public void OnEnd32 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		HideTutorial ();
	}

	public void OnEnd41 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		ShowTutorial (42);
	}

	public void OnEnd43 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		HideTutorial ();
		Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn (5, 7);
		GameManager.Instance.BoardInstance.MoveCellDown (cell);
	}

    /// <summary>
    /// Unlike the other handlers it plays no click; it moves its cell right and starts slow motion.
    /// </summary>
    public void OnEnd42()
    {
        HideTutorial();
        Cell cell = GameManager.Instance.BoardInstance.GetCellByRowAndColumn(5, 1);
        GameManager.Instance.BoardInstance.MoveCellRight(cell);
        GameManager.Instance.BoardInstance.PlaySlowMotion();
    }

	public void ShowTutorial (int step)
	{
		gameObject.SetActive (true);
		// The previous step is hidden first so only one step shows at a time.
		if (m_ActiveStep != null) {
			m_ActiveStep.SetActive (false);
		}
		// This needs a direct child named exactly by the number; for example, step 12 uses child
		// "12".
		m_ActiveStep = transform.FindChild (step.ToString()).gameObject;
		m_ActiveStep.SetActive (true);
	}

	public void HideTutorial ()
	{
		if (m_ActiveStep != null) {
			m_ActiveStep.SetActive (false);
			m_ActiveStep = null;
		}
		gameObject.SetActive (false);
		// Play restarts on every close, even when no step was showing.
		GameManager.Instance.BoardInstance.StartPlay ();
	}

	public bool IsOn ()
	{
		// This reports whether a step is showing, not whether the overlay object is active.
		return m_ActiveStep != null;
	}
}
