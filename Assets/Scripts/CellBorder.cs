/*
 * Sets a cell border's Left and Right child sprites, each chosen by index into the assigned sprite
 * list.
 */
using UnityEngine;

public class CellBorder : MonoBehaviour {

    public Sprite[] m_SpriteList;

    void Start () {
	
	}

    public void SetSprite(int l, int r)
    {
        transform.FindChild("Left").GetComponent<SpriteRenderer>().sprite = m_SpriteList[l];
        transform.FindChild("Right").GetComponent<SpriteRenderer>().sprite = m_SpriteList[r];
    }
}
