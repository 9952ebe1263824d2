/*
 * Purchase popup for one booster. SetBoostID picks the in-game tables (type 0) or the start-boost
 * tables (type 1) and shows the sprite, the description, the price for a pack of three and the
 * current coins. OnBuy either opens the shop when coins are short, or plays a one-second
 * flying-coin animation. After that, the coroutine grants three boosters, closes the popup,
 * updates the screen that owns the booster, charges the coins and records the purchase. The coin
 * text follows the "CoinChanged" event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;

public class UIPanelBooster : MonoBehaviour
{
	public Image m_BoostImage;

	public Sprite[] m_BoostSprites;
	public Sprite[] m_StartBoostSprites;

	private int m_BoostID;
	private int m_Type;

	public Text m_BoostDescription;
	public StyleText m_BuyText;
	public Text m_CurrentCoinText;

	private int m_RequiredCoin;

	public UIPopup m_ShopPopup;
	public UILevelInfo m_UILevelInfo;

	private UnityAction m_CoinChangeListener;

    public FlyCoin m_FlyCoin;
	// Use this for initialization
	void Start ()
	{
		m_CoinChangeListener = new UnityAction(OnCoinChange);
		EventManager.StartListening("CoinChanged", m_CoinChangeListener);
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// id counts from 1: id 1 reads index 0 of the sprite, description and price arrays. A type
	/// other than 0 or 1 changes no text or price, but is still stored.
	/// </summary>
	public void SetBoostID(int type, int id)
	{
		if(type == 0)
		{
			m_BoostImage.sprite = m_BoostSprites[id - 1];

			m_BoostDescription.text = GlobalConfig.BOOST_DES[id - 1];
			m_CurrentCoinText.text = GameManager.Instance.GetCoin().ToString();

			m_BuyText.SetText("Buy 3 for " + GlobalConfig.BOOST[id - 1]);
			m_RequiredCoin = GlobalConfig.BOOST[id - 1];
		}
		else if(type == 1)
		{
			m_BoostImage.sprite = m_StartBoostSprites[id - 1];

			m_BoostDescription.text = GlobalConfig.START_BOOST_DES[id - 1];
			m_CurrentCoinText.text = GameManager.Instance.GetCoin().ToString();

			m_BuyText.SetText("Buy 3 for " + GlobalConfig.START_BOOST[id - 1]);
			m_RequiredCoin = GlobalConfig.START_BOOST[id - 1];
		}

		m_BoostImage.SetNativeSize();

		m_BoostID = id;
		m_Type = type;
	}

	public void OnBuy()
	{
		SoundManager.Instance.PlayButtonClick();
		// Coins are only checked here; they are charged after the animation in coShowFlyCoin.
		if(GameManager.Instance.GetCoin() >= m_RequiredCoin)
		{
            // The negative price is what the flying coin displays.
            StartCoroutine(coShowFlyCoin(-m_RequiredCoin));
        }
		else
		{
			m_ShopPopup.Show();
		}
	}
	
	public void OnCoinChange()
	{
		RefreshCoinText();
	}

	private void RefreshCoinText()
	{
		// Unity's object check skips the update when the GameManager instance is missing or
		// destroyed.
		if(GameManager.Instance)
		{
			m_CurrentCoinText.text =  GameManager.Instance.GetCoin().ToString();
		}
	}

	public void OnAddCoin()
	{
		m_ShopPopup.Show();
	}

	public void PlayCloseSound()
	{
		SoundManager.Instance.PlayButtonClick();
	}

    IEnumerator coShowFlyCoin(int amount)
    {
        m_FlyCoin.SetAmount(amount);
        m_FlyCoin.gameObject.SetActive(true);

        yield return Yielders.Get(1.0f);
        m_FlyCoin.gameObject.SetActive(false);

        // For type 0, the in-game UI refreshes its boosters and selects the one just bought. For
        // type 1, the level info panel refreshes and selects the matching start boost.
        if (m_Type == 0)
        {
            GameManager.Instance.AddBoost(m_BoostID, 3);

            GetComponent<UIPopup>().Hide();
            GameManager.Instance.UIIngameInstance.RefreshBoost();
            GameManager.Instance.UIIngameInstance.OnBoosterSelect(m_BoostID);

            // Coins are taken only after the boosters are granted and the popup is hidden.
            GameManager.Instance.UseCoin(m_RequiredCoin);
            EventTracker.Instance.BuyBoost(m_BoostID);
        }
        else if (m_Type == 1)
        {
            GameManager.Instance.AddStartBoost(m_BoostID, 3);

            GetComponent<UIPopup>().Hide();

            m_UILevelInfo.OnStartBoostBought(m_BoostID);

            GameManager.Instance.UseCoin(m_RequiredCoin);
            EventTracker.Instance.BuyPrebooster(m_BoostID);

        }
    }
}
