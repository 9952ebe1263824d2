/*
 * Shows the player's pending requests from ProfileManager as a stacked list, or a no-message text
 * when there are none. Start fires "FBMessageUpdated" and then listens for it, so later updates
 * rebuild the list. OnFinishRequest handles one request. A sent life adds a life unless lives are
 * already full, and an ask sends a life back to the sender. The request is then finished, its card
 * shrinks away, the cards below slide up, and "AchievementChange" is fired.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using SimpleJSON;

public class UIPanelMessage : MonoBehaviour {

    public GameObject m_RequestPrefab;
    public RectTransform m_Root;
    public GameObject m_NoMessageText;
    public UIMessageBox m_MessageBox;

    List<GameObject> m_RequestList = new List<GameObject>();

    // Use this for initialization
    void Start ()
    {
        // Trigger to communicate message.
        EventManager.TriggerEvent("FBMessageUpdated");

        // Subscribed after the trigger above, so this panel's handler does not run for that first
        // trigger.
        EventManager.StartListening("FBMessageUpdated", OnFBMessageUdpated);

        CreateRequestList();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Refresh()
    {
        CreateRequestList();
    }

    void CreateRequestList()
    {
        // Clear all first.
        for(int i = 0; i < m_RequestList.Count; ++i)
        {
            GameObject.Destroy(m_RequestList[i]);
        }

        m_RequestList.Clear();

        int size = ProfileManager.Instance.GetRequestCount();
        for (int i = 0; i < size; ++i)
        {
            Request request = ProfileManager.Instance.GetRequestByIndex(i);
            int pos = i;

            GameObject go = (GameObject)GameObject.Instantiate(m_RequestPrefab, Vector3.zero, Quaternion.identity);
            RectTransform rt = go.GetComponent<RectTransform>();
            go.transform.SetParent(m_Root.transform);
            rt.localScale = new Vector3(1, 1, 1);
            // Cards are 180 units apart: i = 2 sits at y = -460, and the root height becomes 300 +
            // 360 = 660.
            rt.anchoredPosition = new Vector2(0, -100 - pos * 180);

            // After parenting, each card is forced to 705 by 180 and its z is reset to 0.
            rt.sizeDelta = new Vector2(705, 180);
            go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, 0);

            // set up content.
            go.GetComponent<UIRequest>().SetInfo(request);

            m_Root.sizeDelta = new Vector2(m_Root.sizeDelta.x, 300 + pos * 180);

            m_RequestList.Add(go);
        }

        if(size == 0)
        {
            m_NoMessageText.gameObject.SetActive(true);
        }
        else
        {
            m_NoMessageText.gameObject.SetActive(false);
        }
    }

    public void OnFinishRequest(GameObject go, Request rq)
    {
        // At full lives only a message is shown, and the request is kept for later.
        if (rq.data.Equals("SendLive"))
        {
            // This returns before FinishRequest, so both the request and its card stay in place.
            if(GameManager.Instance.GetLives() >= GameManager.Instance.m_MaxLIves)
            {
                m_MessageBox.Show("Save it for later, you lives is full already.");
                return;
            }
            else
            {
                GameManager.Instance.AddLives();
            }
        }
        else if(rq.data.Equals("AskLive"))
        {
            // An ask is answered by sending one life back to the sender's id.
            ProfileManager.Instance.SendLives(new List<string>() { rq.from });
        }

        ProfileManager.Instance.FinishRequest(rq);

        int size = m_RequestList.Count;
        for(int i = 0; i < size; ++i)
        {
            if(m_RequestList[i] == go)
            {
                iTween.ScaleTo(m_RequestList[i], iTween.Hash("scale", new Vector3(0, 0, 0), "time", 0.3f, "easeType", iTween.EaseType.easeInSine));

                for (int j = i + 1; j < size; ++j)
                {
                    // Each later card moves to the current world position of the card above it, so
                    // the whole tail shifts up one slot over 0.3 seconds.
                    iTween.MoveTo(m_RequestList[j], iTween.Hash("position", m_RequestList[j - 1].transform.position, "time", 0.3f, "easeType", iTween.EaseType.easeInSine));
                }

               
                // The card is removed from the list here, so a rebuild does not try to destroy it
                // a second time.
                m_RequestList.RemoveAt(i);
                --size;

                break;
            }
        }

        EventManager.TriggerEvent("AchievementChange");

        // The 0.5 second delay lets the 0.3 second shrink and slide tweens finish before the card
        // is destroyed.
        GameObject.Destroy(go, 0.5f);
    }

    public void PlayCloseSound()
    {
        SoundManager.Instance.PlayButtonClick();
    }

    public void OnFBMessageUdpated()
    {
        CreateRequestList();
    }
}
