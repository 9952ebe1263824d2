/*
 * Shows an image stored as raw bytes in Resources under "Textures/", on a SpriteRenderer or a UI
 * Image depending on m_Type. Decoded textures sit in a static cache that every loader shares,
 * keyed by path, with a reference count. Each successful load takes a reference and OnDestroy
 * gives one back, destroying the texture when none remain. Start and Refresh release the loader's
 * previous texture before loading m_Path again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MyImageLoader : MonoBehaviour {


    public LoaderType                               m_Type;
    public string                                   m_Path;
    public bool                                     m_NativeSize;

    private bool                                    m_Loaded;
    private string                                  m_LoadedPath;
    private Sprite                                  m_Sprite;

    /// <summary>
    /// Static, so all loaders share one texture per path.
    /// </summary>
    private static List<ExternalTexture>            m_TextureList = new List<ExternalTexture>();

	// Use this for initialization
	void Awake()
    {
	
	}

	void Start () {
        if (m_Loaded)
        {
            OnDestroy();
        }

        LoadTextureFromBytesFile(m_Path);

	}

    public void Refresh()
    {
        if (m_Loaded)
        {
            OnDestroy();
        }

        LoadTextureFromBytesFile(m_Path);
    }

    /// <summary>
    /// A cache hit increments the count and returns the shared texture. A miss decodes the bytes
    /// into a new RGBA32 texture, whose size becomes the image's, and stores it with count 1.
    /// Returns null and caches nothing when no asset exists at the path.
    /// </summary>
    public Texture2D GetTextureFromCache(string path)
    {
        for(int i = 0; i < m_TextureList.Count; i++)
        {
            if (m_TextureList[i].path.Equals(path))
            {
                m_TextureList[i].refCount++;
                return m_TextureList[i].texture;
            }
        }

        TextAsset imageAsset = Resources.Load<TextAsset>("Textures/" + path);

        if (imageAsset != null)
        {
            Texture2D tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            tex.LoadImage(imageAsset.bytes);
            tex.name = path;

            ExternalTexture eText = new ExternalTexture();
            eText.texture = tex;
            eText.path = path;
            eText.refCount = 1;
            m_TextureList.Add(eText);

            return tex;
        }

        return null;
    }

    /// <summary>
    /// Only the first entry for the path is touched; an unknown path is ignored.
    /// </summary>
    public void RemoveTexture(string path)
    {
        for (int i = 0; i < m_TextureList.Count; i++)
        {
            if (m_TextureList[i].path.Equals(path))
            {
                m_TextureList[i].refCount--;
                if (m_TextureList[i].refCount <= 0 )
                {
                    GameObject.Destroy(m_TextureList[i].texture);
                    m_TextureList.RemoveAt(i);
                }
                break;
            }
        }
            
    }

    public void LoadTextureFromBytesFile(string path)
    {
        // Each loader makes its own Sprite over the full texture with a centred pivot, so the
        // shared texture outlives any one sprite.
        Texture2D tex = GetTextureFromCache(path);
        if (tex != null)
        {
            if (m_Type == LoaderType.SPRITE)
            {
                m_Sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f));
                GetComponent<SpriteRenderer>().sprite = m_Sprite;
            } else if (m_Type == LoaderType.IMAGE)
            {
                m_Sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                GetComponent<UnityEngine.UI.Image>().sprite = m_Sprite;

                if (m_NativeSize)
                {
                    GetComponent<UnityEngine.UI.Image>().SetNativeSize();
                }
            }

            // Set only on success, so a missing asset leaves nothing for OnDestroy to release.
            m_Loaded = true;
            m_LoadedPath = path;
        }

    }

    /// <summary>
    /// Clears only the displayed sprite; the texture reference and sprite are kept until OnDestroy.
    /// </summary>
    public void Clear()
    {
        if (m_Type == LoaderType.SPRITE)
        {
            GetComponent<SpriteRenderer>().sprite = null;
        }
        else if (m_Type == LoaderType.IMAGE)
        {
            GetComponent<UnityEngine.UI.Image>().sprite = null;
        }
    }

    // Releases only what this loader holds: the path it loaded (m_Path may have changed since) and
    // the sprite made from it.
    public void OnDestroy()
    {
        if (m_Loaded)
        {
            RemoveTexture(m_LoadedPath);
            Destroy(m_Sprite);
            m_Loaded = false;
        }
    }
}
