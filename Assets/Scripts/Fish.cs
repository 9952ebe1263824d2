/*
 * Stores a fish's footprint in board cells and derives its sprite, sprite rotation, a size
 * category, a scale range for movement and a target rotation angle from that footprint. SetSize
 * should run first: it sets the category that GetScaleDuringMovement reads, and the width and
 * height that GetTargetRotation compares.
 */
using UnityEngine;

public class Fish : MonoBehaviour {
  public int m_Width;
  public int m_Height;
  private BoardPosition m_Pos;
  /// <summary>
  /// Set only by SetSize; until then it holds the enum's default value.
  /// </summary>
  private FishSize m_Size;
  public SpriteRenderer m_Image;
  public Sprite[] m_SpriteList;

  public BoardPosition Position {
      get { return m_Pos; }
      set { m_Pos = value; }
  }

  public int Width {
    get { return m_Width; }
  }

  public int Height {
    get { return m_Height; }
  }

  // Use this for initialization
  void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

  // This width, height is the size of block occupying.
  public void SetSize(int width, int height) {
    m_Width = width;
    m_Height = height;

    float size = Board.m_CellSize;

    // Every square other than 1x1 gets the 2x2 sprite, so 3x3 becomes SQUARE22. Unmatched shapes
    // such as 1x3 leave the sprite, rotation and m_Size unchanged.
    if(width == height) {
      if(width == 1) {
        m_Size = FishSize.SQUARE11;
        m_Image.sprite = m_SpriteList[0];
        m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
      } else {
        m_Size = FishSize.SQUARE22;
        m_Image.sprite = m_SpriteList[1];
        m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
      } 
    } else if(m_Width == 1 && m_Height == 2) {
      m_Size = FishSize.RECT12;
      m_Image.sprite = m_SpriteList[2];
      m_Image.transform.rotation = Quaternion.Euler(0, 0, -90);
    } else if(m_Width == 2 && m_Height == 1) {
      m_Size = FishSize.RECT12;
      m_Image.sprite = m_SpriteList[2];
      m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
    } else if(m_Width == 2 && m_Height == 3) {
      m_Size = FishSize.RECT23;
      m_Image.sprite = m_SpriteList[3];
      m_Image.transform.rotation = Quaternion.Euler(0, 0, -90);
    } else if(m_Width == 3 && m_Height == 2) {
      m_Size = FishSize.RECT23;
      m_Image.sprite = m_SpriteList[3];
      m_Image.transform.rotation = Quaternion.Euler(0, 0, 0);
    }
  }

  /// <summary>
  /// Square categories larger than 1x1 shrink from 1 to 0.5; in the default case the caller's
  /// values pass through unchanged.
  /// </summary>
  public void GetScaleDuringMovement(ref float startScale, ref float endScale) {
    switch(m_Size) {
      case FishSize.SQUARE11:
        startScale = 1f;
        endScale = 1f;
        break;
      case FishSize.RECT12:
        startScale = 1f;
        endScale = 1f;
        break;
      case FishSize.SQUARE22:
        startScale = 1f;
        endScale = 0.5f;
        break;
      case FishSize.RECT23:
        startScale = 1f;
        endScale = 0.5f;
        break;
      default:
        break;
    }
  }

  public float GetTargetRotation() {
    // Any square returns -225, and unmatched shapes return 0.
    if(m_Width == m_Height) {
      return -225f;
    } else if(m_Width == 1 && m_Height == 2) {
      return -90f;
    } else if(m_Width == 2 && m_Height == 1) {
      return -180f;
    } else if(m_Width == 2 && m_Height == 3) {
      return -90f;
    } else if(m_Width == 3 && m_Height == 2) {
      return -180f;
    } else {
      return 0f;
    }
  }
}
