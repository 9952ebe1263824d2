using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared yield instructions, so coroutines do not allocate one per wait.
/// </summary>
public static class Yielders {
	private static WaitForEndOfFrame m_EndOfFrame = new WaitForEndOfFrame();
	private static Dictionary<float, WaitForSeconds> m_Waits = new Dictionary<float, WaitForSeconds>();

	public static WaitForEndOfFrame EndOfFrame {
		get { return m_EndOfFrame; }
	}

	public static WaitForSeconds Get(float seconds) {
		WaitForSeconds wait;
		if (!m_Waits.TryGetValue(seconds, out wait)) {
			wait = new WaitForSeconds(seconds);
			m_Waits[seconds] = wait;
		}
		return wait;
	}
}
