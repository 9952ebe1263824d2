/*
 * Shows a score split as a green and a red bar. SetScore turns two counts into a target green
 * share, and Update eases toward that share, adds a random wobble kept within plus or minus
 * m_Bound, and redraws both rects.
 */
using UnityEngine;

public class UIBossBar : MonoBehaviour
{
	public RectTransform m_Green;
	public RectTransform m_Red; 
	public float m_Current;
	public float m_Target; 
	public float m_Offset; 
	public float m_Delta; 
	public float m_Bound;
	void Start () 
	{
		m_Current = 0.5f; 
		m_Target = 0.5f;
		SetGreenPercentage ( 0.5f ); 
	}
	
	void Update () 
	{
		// Each frame closes a deltaTime*5 fraction of the gap to the target, so the bar slows as
		// it nears it.
		m_Current = Mathf.Lerp ( m_Current, m_Target, Time.deltaTime * 5.0f );  

		SetGreenPercentage ( m_Current + m_Offset );

		if( Random.Range ( 0, 2) == 0 ) 
		{
			m_Offset = m_Offset + m_Delta; 
		}
		else 
		{
			m_Offset = m_Offset - m_Delta; 
		}//end if()

		m_Offset = Mathf.Clamp ( m_Offset , -m_Bound , m_Bound ); 
	}

	public void SetScore( int green, int red ) 
	{
		if( green + red == 0 )
		{
			m_Target = 0.5f;
			return;
		}
		// The target is green's share of the total, e.g. 3 green and 1 red gives 0.75.
		m_Target = ( float ) green / ( float ) ( green + red ); 
	}

	private void SetGreenPercentage( float percent ) 
	{
		float startPos = 492.0f; 
		float fullSize = 984.0f; 
		// A share of 0.75 gives xPos 246, a green width of 738 and a red width of 246.
		float xPos = percent * fullSize - startPos; 
		m_Green.anchoredPosition = new Vector2 ( xPos, 0.0f );  
		m_Red.anchoredPosition = new Vector2 ( xPos, 0.0f );  
		m_Green.sizeDelta = new Vector2 ( percent * fullSize  , 100.0f );  
		m_Red.sizeDelta = new Vector2 ( fullSize - percent * fullSize  , 100.0f );  
	}//end SetGreenPercentage(); 
}
