// Stand-in for VelsazoLib, the game maker's billing and analytics library. Billing answers unpaid unless a
// test has called PayForTests(true); analytics events are written to the log.
using System;
using UnityEngine;

public class VelsazoLib {
	private static VelsazoLib m_Instance;
	private static bool m_Pay;

	public static VelsazoLib Instance {
		get {
			if (m_Instance == null) m_Instance = new VelsazoLib();
			return m_Instance;
		}
	}

	// For tests only: makes later purchases answer paid (true) or unpaid (false).
	public static void PayForTests(bool pay) { m_Pay = pay; }

	public void BuyIAPItem(string productId, Action<bool> callback) {
		Debug.Log("VelsazoLib.BuyIAPItem " + productId + ": " + (m_Pay ? "paid" : "not paid"));
		if (callback != null) callback(m_Pay);
	}

	public void PushFlurryEvent(string eventName, string json) {
		Debug.Log("Flurry event " + eventName + " " + json);
	}
}
