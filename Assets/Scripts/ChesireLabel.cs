/*
 * Forwards a turn count to a score text, offsets that text by -0.1 on z at Start, and while the
 * reposition flag is set pins its local position every frame.
 */
using UnityEngine;

public class ChesireLabel : MonoBehaviour
{
	public ScoreText m_ScoreText;
	bool m_ForceReposition;

	// Use this for initialization
	void Start ()
	{
		m_ScoreText.transform.position = m_ScoreText.transform.position + new Vector3(0, 0, -0.1f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_ForceReposition)
		{
			m_ScoreText.transform.localPosition = new Vector3(0.3f, -0.3f, -0.1f);
		}
	}

	public void SetTurnLeft(int num)
	{
		m_ScoreText.SetScore(num);
	}

	public void SetForceReposition(bool value)
	{
		m_ForceReposition = value;
	}
}
