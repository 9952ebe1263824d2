/*
 * Drives a board piece's Animator through break, avatar and break-avatar triggers, and lets
 * callers poll whether the break animation has reached its "Ended" state. The same piece can be
 * set up as a virtual friend, whose skeleton skin is chosen by a type number, or as a Facebook
 * friend, whose picture is read from the file path ProfileManager gives and attached to the
 * skeleton. Both setters replace m_Animator, so triggers fired afterwards go to whichever child is
 * active. IsMatch compares the identity fields those setters write.
 */
using UnityEngine;
using System.Collections;

public class Fairy : MonoBehaviour {
	private bool m_IsAvaiable = true;
	public bool IsAvaiable {
		get { return m_IsAvaiable; }
		set { m_IsAvaiable = value; }
	}
	void Start () {
	
	}
	
	void Update () {
	
	}
    
    #region 
    public Animator m_Animator;

    /// <summary>
    /// The flag is cleared before the trigger so IsFinishBreakAnim reads false until the coroutine
    /// below sets it.
    /// </summary>
    public void Break() {
        m_AnimFinished = false;
        m_Animator.SetTrigger("Break");
        StartCoroutine(WaitAnimationEnded());
    }

    /// <summary>
    /// In a playtest the wait is skipped, and because StartCoroutine runs up to the first yield at
    /// once, the flag is already true when Break returns.
    /// </summary>
    private IEnumerator WaitAnimationEnded()
    {
        if (!GameManager.Instance.BoardInstance.IsPlaytest)
        {
            // Polls layer 0 once per frame; if the controller never enters a state named "Ended",
            // the flag stays false.
            while (!m_Animator.GetCurrentAnimatorStateInfo(0).IsName("Ended"))
            {
                yield return null;
            }
        }
        m_AnimFinished = true;
    }

    private bool m_AnimFinished;

	public bool IsFinishBreakAnim () {
        return m_AnimFinished;
	}

    public void SetAsAvatar() {
        m_Animator.SetTrigger("Avatar");
        
    }

    public void BreakAvatar() {
        m_Animator.SetTrigger("BreakAvatar");
    }
    #endregion
    #region Friend
    public bool m_IsFacebookFriend;

    public int m_Type;

    public string m_Uid;

    public SkeletonAnimator m_SkeletonAnimator;

    /// <summary>
    /// Uid is cleared so that IsMatch tells virtual friends apart by type alone; type 3, for
    /// example, picks the skin "Tile3".
    /// </summary>
    public void SetVirtualFriend(int type) {
        transform.FindChild("AvatarFB").gameObject.SetActive(false);
        transform.FindChild("Avatar").gameObject.SetActive(true);
        m_Animator = transform.FindChild("Avatar").GetComponent<Animator>();
        m_SkeletonAnimator = transform.FindChild("Avatar").GetComponent<SkeletonAnimator>();
        m_IsFacebookFriend = false;
        m_Type = type;
        m_Uid = null;
        m_SkeletonAnimator.skeleton.SetSkin("Tile" + type);
    }

    /// <summary>
    /// Type is forced to 0 so Facebook friends are told apart by uid; ReadAllBytes throws if the
    /// avatar file is not there yet.
    /// </summary>
    public void SetFacebookFriend(string uid) {
        transform.FindChild("AvatarFB").gameObject.SetActive(true);
        transform.FindChild("Avatar").gameObject.SetActive(false);
        m_Animator = transform.FindChild("AvatarFB").GetComponent<Animator>();
        m_SkeletonAnimator = transform.FindChild("AvatarFB").GetComponent<SkeletonAnimator>();

        m_IsFacebookFriend = true;
        m_Uid = uid;
        m_Type = 0;
        m_SkeletonAnimator.skeleton.SetSkin("TileManual");

        byte[] fileData = System.IO.File.ReadAllBytes(ProfileManager.Instance.GetAvatarFilePathFromFacebookID(uid));
        Texture2D tex = new Texture2D(200, 200, TextureFormat.ARGB32, false);
        tex.LoadImage(fileData);
        // LoadImage resizes the 200x200 texture to the image's own size, and pixels per unit works
        // out to the width, so a 50-pixel image gets 50 and any picture is one unit wide.
        Sprite s = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100.0f * tex.width / 100);
        m_SkeletonAnimator.skeleton.AttachUnitySprite("manualImage", s);
    }

    public bool IsMatch(Fairy fairy) {
        return m_IsFacebookFriend == fairy.m_IsFacebookFriend && m_Type == fairy.m_Type && m_Uid == fairy.m_Uid;
    }

    #endregion
}
