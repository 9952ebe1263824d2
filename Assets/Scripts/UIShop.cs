/*
 * Runs the coin shop popup. Each buy button plays a click. In the Windows editor it grants coins
 * straight away and hides the popup. On other platforms it asks the store library to buy a product
 * id and passes a callback that carries that pack's coin amount from GlobalConfig. OnBuyAnswer
 * adds the coins, reports them and raises the success event. Start subscribed OnIAPBuySuccess to
 * that event, and it closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIShop : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// This name string must match the one OnBuyAnswer triggers exactly, or a paid purchase
		// never closes the shop.
		EventManager.StartListening ("IAPBuySucess", OnIAPBuySuccess);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnBuyPopularPack ()
	{
		SoundManager.Instance.PlayButtonClick ();
		// In the editor no store call is made: a fixed 275 coins are granted whichever pack the
		// button names, and the popup hides at once.
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			GameManager.Instance.AddCoin (275);
			GetComponent<UIPopup> ().Hide ();
		} else {
			// The lambda captures the pack's coin count, so the store's later yes/no answer is
			// enough for OnBuyAnswer to know what to grant.
			VelsazoLib.Instance.BuyIAPItem ("com.velsazo.superm3.coinpack3", paid => OnBuyAnswer (paid, GlobalConfig.IAP_Pack3));
		}
	}

	public void OnBuyBestValuePack ()
	{
		SoundManager.Instance.PlayButtonClick ();
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			GameManager.Instance.AddCoin (275);
			GetComponent<UIPopup> ().Hide ();
		} else {
			VelsazoLib.Instance.BuyIAPItem ("com.velsazo.superm3.coinpack5", paid => OnBuyAnswer (paid, GlobalConfig.IAP_Pack5));
		}
	}

	public void OnBuyPack1 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			GameManager.Instance.AddCoin (275);
			GetComponent<UIPopup> ().Hide ();
		} else {
			VelsazoLib.Instance.BuyIAPItem ("com.velsazo.superm3.coinpack1", paid => OnBuyAnswer (paid, GlobalConfig.IAP_Pack1));
		}
	}

	public void OnBuyPack2 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			GameManager.Instance.AddCoin (275);
			GetComponent<UIPopup> ().Hide ();
		} else {
			VelsazoLib.Instance.BuyIAPItem ("com.velsazo.superm3.coinpack2", paid => OnBuyAnswer (paid, GlobalConfig.IAP_Pack2));
		}
	}

	public void OnBuyPack3 ()
	{
		SoundManager.Instance.PlayButtonClick ();
		if (Application.platform == RuntimePlatform.WindowsEditor) {
			GameManager.Instance.AddCoin (275);
			GetComponent<UIPopup> ().Hide ();
		} else {
			VelsazoLib.Instance.BuyIAPItem ("com.velsazo.superm3.coinpack4", paid => OnBuyAnswer (paid, GlobalConfig.IAP_Pack4));
		}
	}

	// A paid pack adds its coins and raises the success event, which closes the shop.
	void OnBuyAnswer (bool paid, int coins)
	{
		if (paid) {
			GameManager.Instance.AddCoin (coins);
			// The balance is read after AddCoin, so the tracker gets the total including the new
			// coins.
			EventTracker.Instance.BuyGold (coins, GameManager.Instance.GetCoin ());
			EventManager.TriggerEvent ("IAPBuySucess");
		}
	}

	public void OnIAPBuySuccess ()
	{
		// The event can arrive while this shop is not shown; hiding is skipped then.
		if (gameObject.activeInHierarchy) {
			GetComponent<UIPopup> ().Hide ();
		}
	}

	public void PlayCloseSound ()
	{
		SoundManager.Instance.PlayButtonClick ();
	}
}
