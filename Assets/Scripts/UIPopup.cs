using UnityEngine;

/// <summary>
/// A panel that is shown by activating it and hidden by deactivating it; callers test
/// activeInHierarchy to know whether it is open.
/// </summary>
public class UIPopup : MonoBehaviour {
	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}
