using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Cheshire cat's order: m_Quantity more tiles of one type in any of the listed colours.
/// The child "Quantity" (Text) shows what is left; an Animator, if any, gets the trigger
/// Disappear.
/// </summary>
public class CheshireOrder : MonoBehaviour {
	private TileType m_Type;
	private int[] m_Colors;
	private int m_Quantity;

	public void SetOrder(TileType type, int[] colors, int quantity) {
		m_Type = type;
		m_Colors = colors;
		m_Quantity = quantity;
		RefreshText();
	}

	public bool WillTake(TileType type, int color) {
		return !IsCompleted() && type == m_Type && Array.IndexOf(m_Colors, color) >= 0;
	}

	public bool Take(TileType type, int color) {
		if (!WillTake(type, color)) return false;
		m_Quantity--;
		RefreshText();
		return true;
	}

	public bool IsCompleted() {
		return m_Quantity <= 0;
	}

	public void Disappear() {
		Animator animator = GetComponent<Animator>();
		if (animator != null) animator.SetTrigger("Disappear");
	}

	private void RefreshText() {
		transform.FindChild("Quantity").GetComponent<Text>().text = m_Quantity.ToString();
	}
}
