/*
 * Turns an indicator image to an angle set by the score, interpolating between the start angle and
 * the angles for three star thresholds. It also switches on each star image once its threshold is
 * reached. SetStarScore must run before SetScore, and m_StarRot needs four angles. Stars stay
 * shown after the score drops, because m_CurrentStart only increases.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScoreBar : MonoBehaviour {

    
    public float[] m_StarRot;
    public Image  m_RotImage;
    public Image[] m_StartList;

    int[]          m_StarScore = new int[3]; 
    int m_CurrentStart = -1;
	// Use this for initialization
	void Start () {
	
	}
    public void SetStarScore(int s1, int s2, int s3)
    {
        m_StarScore[0] = s1;
        m_StarScore[1] = s2;
        m_StarScore[2] = s3;
    }
    public void SetScore(int score)
    {
        float zRot = m_StarRot[0];

        int currentStar = -1;
        for (int i = 0; i < 3; i++)
        {
            if (score >= m_StarScore[i])
            {
                zRot = m_StarRot[i + 1];
                currentStar = i;
                if (i > m_CurrentStart)
                {
                    m_CurrentStart = i;
                    m_StartList[i].gameObject.SetActive(true);
                }
            }
        }

        // At or above the third threshold, the angle stays at m_StarRot[3].
        if (currentStar < 2)
        {
            if (currentStar < 0)
            {
                // Below the first threshold the angle moves linearly from the start to star 1's.
                float dScore = score;
                zRot += dScore / m_StarScore[0] * (m_StarRot[1] - m_StarRot[0]);
            }
            else
            {
                float dScore = (float)score-(float)m_StarScore[currentStar];
                // Example with thresholds 100, 200, 300 and angles 0, 30, 60, 90: a score of 150
                // gives currentStar 0, so the angle is 30 + 50/100 * 30 = 45.
                zRot += dScore / (m_StarScore[(currentStar + 1)] - m_StarScore[currentStar]) * (m_StarRot[(currentStar + 2)] - m_StarRot[currentStar+1]);
            }
        }
        
        m_RotImage.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0, 0, zRot);
    }
	// Update is called once per frame
	void Update () {
	
	}
}
