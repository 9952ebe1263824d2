/*
 * Shows a quest's description, its collected/target count, and a progress bar whose width grows
 * from 0 to 600 with the collected fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQuest : MonoBehaviour {

    public RectTransform m_ImageProgress;
    public Text m_TextProgress;
    public Text m_TextDescription;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetQuest(Quest q)
    {
        m_TextDescription.text = q.GetDescription();
        m_TextProgress.text = q.collected + "/" + q.targetNumber;
        // For example, 3 collected of 10 gives a width of 180, and the height is kept.
        m_ImageProgress.sizeDelta = new Vector2((600 * (float)(q.collected)) /(q.targetNumber),m_ImageProgress.sizeDelta.y );
    }
}
