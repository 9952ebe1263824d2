/*
 * Shows up to three result stars, either at once or one by one with a bounce, a burst effect and
 * sounds. Both arrays need at least three entries, and star must lie between 0 and 3.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class UIStarBar : MonoBehaviour
{
    public GameObject[] m_Stars;
    public GameObject[] m_StarsEffect;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    public void PlayEffect(int star)
    {
        StartCoroutine(coStarEffect(star));
    }

    /// <summary>
    /// All three stars first shrink to zero scale with their effects off. Then each earned star
    /// tweens to 1.33 scale over 0.5 s, and its effect and sounds start when the wait ends. For
    /// example, star 2 takes about one second.
    /// </summary>
    IEnumerator coStarEffect(int star)
    {
        for(int i= 0; i< 3; i++)
        {
            m_Stars[i].transform.localScale = Vector3.zero;
            m_StarsEffect[i].gameObject.SetActive(false);
        }

        for(int i = 0; i < star; i++)
        {
            LeanTween.scale(m_Stars[i], new Vector3(1.33f, 1.33f, 1.33f), 0.5f).setEase(LeanTweenType.easeOutBounce);
            yield return Yielders.Get(0.5f);
            m_StarsEffect[i].gameObject.SetActive(true);
            SoundManager.Instance.PlayStarEffect();
            SoundManager.Instance.PlayStarUp();
        }
    }

    public void ShowStar(int star)
    {
        // This uses active state rather than scale, so it does not undo or need the tween's
        // scaling.
        for (int i = 0; i < 3; i++)
		{
            m_Stars[i].gameObject.SetActive(false);
		}
        Debug.Log("STAR: " + star);
        for (int i = 0; i < star; i++)
        {
            m_Stars[i].gameObject.SetActive(true);
        }
    }
}
