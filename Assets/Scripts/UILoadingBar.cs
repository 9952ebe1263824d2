/*
 * Slides a progress image horizontally between two anchored x positions, treating progress as a
 * 0–100 percentage and starting from the configured value.
 */
using UnityEngine;

public class UILoadingBar : MonoBehaviour {

	public float m_StartPos;
	public float m_EndPos;
	private float m_Progress;
	public RectTransform m_ProgressImage;
	public int startProgres;
	// Use this for initialization
	void  Start ()
	{
	    m_Progress = startProgres;
	    SetProgress(startProgres);
	}
	
	void  Update ()
	{
}

	public void SetProgress(float progress)
	{
	    m_Progress = progress;
	    Vector2 pos = m_ProgressImage.anchoredPosition;
	    // Linear interpolation: with start 0, end 200 and progress 25, x becomes 50.
	    pos.x = m_StartPos + ((m_EndPos - m_StartPos) * progress / 100);
	    m_ProgressImage.anchoredPosition = pos;
	}
}
