using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An order slot: m_Quantity more tiles of one type (and colour, for colour tiles) are wanted.
/// A slot that holds no order or is disabled counts as done. The child "Quantity" (Text) shows
/// what is left; an Animator on the slot, if any, gets the triggers Appear, Disappear and
/// Hightlight.
/// </summary>
public class Order : MonoBehaviour {
	private TileType m_Type;
	private int m_Color;
	private int m_Quantity;
	private bool m_Disabled;

	public bool Disabled {
		get { return m_Disabled; }
		set { m_Disabled = value; }
	}

	public void SetOrder(TileType type, int color, int quantity, bool reappear) {
		m_Type = type;
		m_Color = color;
		m_Quantity = quantity;
		RefreshText();
		if (reappear) Appear();
	}

	public bool WillTake(TileType type, int color) {
		return !IsCompleted() && type == m_Type && (type != TileType.COLOR || color == m_Color);
	}

	public bool Take(TileType type, int color) {
		if (!WillTake(type, color)) return false;
		m_Quantity--;
		RefreshText();
		return true;
	}

	public bool IsCompleted() {
		return m_Disabled || m_Quantity <= 0;
	}

	public int GetColor() {
		return m_Color;
	}

	public int GetQuantity() {
		return m_Quantity;
	}

	public TileType GetTileType() {
		return m_Type;
	}

	public void Appear() {
		SetTrigger("Appear");
	}

	public void Disappear() {
		SetTrigger("Disappear");
	}

	public void Hightlight() {
		SetTrigger("Hightlight");
	}

	private void RefreshText() {
		transform.FindChild("Quantity").GetComponent<Text>().text = m_Quantity.ToString();
	}

	private void SetTrigger(string trigger) {
		Animator animator = GetComponent<Animator>();
		if (animator != null) animator.SetTrigger(trigger);
	}
}
