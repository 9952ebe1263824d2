/*
 * Shows one incoming request: the sender's avatar, plus a message and button label chosen by the
 * request's data string. On click it plays a sound and hands the request to a UIPanelMessage.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRequest : MonoBehaviour {

    public Text m_Text;
    public FriendAvatar m_FriendAvatar;
    public StyleText m_ButtonText;

    private Request m_Request;

	

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetInfo(Request rq)
    {

        m_FriendAvatar.SetFacebookID(rq.from);
        // Data values other than these two leave the text and button label as they were.
        if (rq.data.Equals("SendLive"))
        {
            m_Text.text = rq.fromName + " send you a live!!";
            m_ButtonText.SetText("Accept");
        }
        else if (rq.data.Equals("AskLive"))
        {
            m_Text.text = rq.fromName + " ask you for a live!!";
            m_ButtonText.SetText("Send");
        }
        m_Request = rq;
       
    }
    public void OnClick()
    {
        SoundManager.Instance.PlayButtonClick();
        // The UIPanelMessage must be on the great-grandparent transform.
        this.transform.parent.parent.parent.GetComponent<UIPanelMessage>().OnFinishRequest(this.gameObject,m_Request);
    }
}
