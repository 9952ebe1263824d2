// Stand-in for LeanTween's LTDescr: one running tween, configured fluently (ease, loop, onComplete).
using System;
using UnityEngine;

/// <summary>
/// Each frame the LeanTween runner calls Advance, which eases elapsed/time clamped to 0..1 and
/// applies it. A zero time gives 1 at once, and a looping tween restarts instead of completing.
/// </summary>
public class LTDescr {
	internal GameObject m_GameObject;
	private float m_Time;
	private float m_Passed;
	private Action<float> m_Apply;
	private LeanTweenType m_Ease = LeanTweenType.linear;
	private bool m_Loop;
	private Action m_OnComplete;

	internal LTDescr(GameObject go, float time, Action<float> apply) {
		m_GameObject = go;
		m_Time = time;
		m_Apply = apply;
	}

	public LTDescr setEase(LeanTweenType easeType) { m_Ease = easeType; return this; }

	// Starts over from the beginning each time it ends, forever.
	public LTDescr setLoopClamp() { m_Loop = true; return this; }

	public LTDescr setOnComplete(Action onComplete) { m_OnComplete = onComplete; return this; }

	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam) {
		m_OnComplete = () => onComplete(onCompleteParam);
		return this;
	}

	// Moves the tween on by dt; true when it has ended.
	internal bool Advance(float dt) {
		m_Passed += dt;
		float r = m_Time > 0 ? Mathf.Clamp(m_Passed / m_Time, 0, 1) : 1;
		m_Apply(Ease(r));
		if (r < 1) return false;
		if (!m_Loop) return true;
		m_Passed = 0;
		return false;
	}

	internal void Complete() {
		if (m_OnComplete != null) m_OnComplete();
	}

	private float Ease(float t) {
		switch (m_Ease) {
		case LeanTweenType.easeInQuad: return t * t;
		case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
		case LeanTweenType.easeOutBounce:
			if (t < 1 / 2.75f) return 7.5625f * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
		default: return t;
		}
	}
}
