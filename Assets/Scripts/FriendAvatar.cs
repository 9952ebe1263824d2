/*
 * Shows a friend's picture on whichever is present on the object, a UI Image or a SpriteRenderer.
 * SetFacebookID only stores the id and sets a flag; the next Update starts a coroutine that waits
 * frame by frame until the file at ProfileManager's path exists, then builds a texture and sprite
 * from it. The texture is kept so OnDestroy can free it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class FriendAvatar : MonoBehaviour {
    string m_FacebookID;
    
    bool needLoadAvatar;

    void Start () {
        
	}
	
	/// <summary>
	/// Starting the coroutine here means loading begins only once Update runs on an active, enabled
	/// object.
	/// </summary>
	void Update () {
        if (needLoadAvatar){
            StartCoroutine(LoadAvatar());
            needLoadAvatar = false;
        }
	}

    public void SetFacebookID(string id){
        m_FacebookID = id;
        needLoadAvatar = true;
    }

    public void SetSprite(Sprite s){
        if (GetComponent<Image>()){
            GetComponent<Image>().sprite = s;
        }
        else{
            GetComponent<SpriteRenderer>().sprite = s;
        }
    }

    public Sprite m_UnknowSprite;

    public Texture2D m_Texture;

    IEnumerator LoadAvatar(){
        // For "myAvatar" the placeholder shows at once, but the method still goes on to wait for
        // and load the file.
        if (m_FacebookID.Equals("myAvatar")){
            if (GetComponent<Image>()){
                GetComponent<Image>().sprite = m_UnknowSprite;
            }
            else{
                GetComponent<SpriteRenderer>().sprite = m_UnknowSprite;
            }
        }

        string path = ProfileManager.Instance.GetAvatarFilePathFromFacebookID(m_FacebookID);
        // If the file never appears, this loop never ends.
        while (!File.Exists(path)){
            yield return Yielders.EndOfFrame;
        }
        byte[] fileData = File.ReadAllBytes(path);
        // LoadImage resizes this empty texture to the image's own size.
        m_Texture = new Texture2D(0, 0);
        m_Texture.LoadImage(fileData);
        Sprite s = Sprite.Create(m_Texture, new Rect(0.0f, 0.0f, m_Texture.width, m_Texture.height), new Vector2(0.5f, 0.5f));
        if (GetComponent<Image>()) {
            GetComponent<Image>().sprite = s;
        }
        else {
            GetComponent<SpriteRenderer>().sprite = s;
            // Sets the sprite's width to 80 pixels' worth at the default 100 pixels per unit, and
            // the Frame child gets 2.5 × 0.4 / scale = 1 / scale; a 200-pixel picture gives 0.4
            // here and 2.5 for the frame, so the frame's size on screen stays the same.
            float scale = 80f / m_Texture.width;
            transform.localScale = new Vector3(scale, scale, scale);
            transform.FindChild("Frame").localScale = new Vector3(2.5f / scale * 0.4f, 2.5f / scale * 0.4f, 2.5f / scale * 0.4f);
        }
        
    }

    public void OnDestroy()
    {
        if (m_Texture != null)
        {
            // Passing true allows an asset to be destroyed, freeing the texture this component
            // created.
            DestroyImmediate(m_Texture, true);
        }
    }

}
