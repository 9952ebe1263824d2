// Stand-in for LeanTween (Dented Pixel): the tweens the game starts (move along a Bezier path, moveSpline,
// rotate, rotateAroundLocal, scale), advanced every frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour {
	private static LeanTween m_Runner;
	private static List<LTDescr> m_Tweens = new List<LTDescr>();

	// Path given as groups of four: point, handle, handle, point (LeanTween's LTBezierPath order).
	public static LTDescr move(GameObject gameObject, Vector3[] to, float time) {
		return Add(gameObject, time, null, r => gameObject.transform.position = Bezier(to, r));
	}

	// Catmull-Rom spline through the points; the first and last are control points only.
	public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time) {
		return Add(gameObject, time, null, r => gameObject.transform.position = CatmullRom(to, r));
	}

	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) {
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => {
			from = gameObject.transform.eulerAngles;
			to = new Vector3(ClosestRot(from.x, to.x), ClosestRot(from.y, to.y), ClosestRot(from.z, to.z));
		}, r => {
			Vector3 e = from + (to - from) * r;
			gameObject.transform.rotation = Quaternion.Euler(e.x, e.y, e.z);
		});
	}

	public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time) {
		Quaternion from = Quaternion.identity;
		return Add(gameObject, time, () => from = gameObject.transform.localRotation,
			r => gameObject.transform.localRotation = from * Quaternion.AngleAxis(add * r, axis));
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = gameObject.transform.localScale,
			r => gameObject.transform.localScale = from + (to - from) * r);
	}

	private static LTDescr Add(GameObject go, float time, Action init, Action<float> apply) {
		if (m_Runner == null) {
			// First tween, or the runner went with an engine reset: start afresh.
			m_Tweens.Clear();
			GameObject runner = new GameObject("~LeanTween");
			m_Runner = runner.AddComponent<LeanTween>();
			DontDestroyOnLoad(runner);
		}
		LTDescr d = new LTDescr(go, time, apply);
		if (init != null) init();
		m_Tweens.Add(d);
		return d;
	}

	void Update() {
		foreach (LTDescr d in m_Tweens.ToArray()) {
			if (d.m_GameObject == null) {
				m_Tweens.Remove(d);
			} else if (d.Advance(Time.deltaTime)) {
				m_Tweens.Remove(d);
				d.Complete();
			}
		}
	}

	private static Vector3 Bezier(Vector3[] pts, float r) {
		int count = pts.Length / 4;
		float f = r * count;
		int i = Mathf.Min((int)f, count - 1);
		float t = f - i, s = 1 - t;
		Vector3 a = pts[i * 4], b = pts[i * 4 + 2], c = pts[i * 4 + 1], d = pts[i * 4 + 3];
		return a * (s * s * s) + b * (3 * s * s * t) + c * (3 * s * t * t) + d * (t * t * t);
	}

	private static Vector3 CatmullRom(Vector3[] pts, float r) {
		int sections = pts.Length - 3;
		int i = Mathf.Min((int)(r * sections), sections - 1);
		float u = r * sections - i;
		Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
		return ((a * -1 + b * 3 - c * 3 + d) * (u * u * u) + (a * 2 - b * 5 + c * 4 - d) * (u * u) + (c - a) * u) * 0.5f + b;
	}

	// The angle equal to 'to' modulo 360 that lies nearest 'from'.
	private static float ClosestRot(float from, float to) {
		float minus = to - 360, plus = to + 360;
		float d = Mathf.Abs(to - from), dm = Mathf.Abs(minus - from), dp = Mathf.Abs(plus - from);
		if (d < dm && d < dp) return to;
		return dm < dp ? minus : plus;
	}
}
