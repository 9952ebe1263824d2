// Stand-in for iTween: MoveTo, ScaleTo and RotateBy with Hash(...) arguments ("position", "scale", "amount",
// "time", "easeType"), each run by an iTween component added to the target that removes itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType {
		linear,
		easeInSine,
		easeOutBack
	}

	private enum Kind { Move, Scale, RotateBy }

	private Kind m_Kind;
	private Vector3 m_To;
	private float m_Time = 1;
	private EaseType m_Ease = EaseType.linear;
	private float m_Passed;
	private bool m_Running;
	private Vector3 m_FromVector;
	private Quaternion m_FromRotation;

	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, (Vector3)args["position"], args); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, (Vector3)args["scale"], args); }

	// "amount" is in whole turns about each axis.
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.RotateBy, (Vector3)args["amount"] * 360, args); }

	private static void Launch(GameObject target, Kind kind, Vector3 to, Hashtable args) {
		iTween t = target.AddComponent<iTween>();
		t.m_Kind = kind;
		t.m_To = to;
		if (args.ContainsKey("time")) t.m_Time = Convert.ToSingle(args["time"]);
		object ease = args["easeType"];
		if (ease is EaseType) t.m_Ease = (EaseType)ease;
		else if (ease != null) t.m_Ease = (EaseType)Enum.Parse(typeof(EaseType), (string)ease);
	}

	void Update() {
		if (!m_Running) {
			// Like iTween, the start values are taken when the tween begins running.
			m_Running = true;
			m_FromVector = m_Kind == Kind.Move ? transform.position : transform.localScale;
			m_FromRotation = transform.localRotation;
		}
		m_Passed += Time.deltaTime;
		float r = m_Time > 0 ? Mathf.Clamp(m_Passed / m_Time, 0, 1) : 1;
		float e = Ease(r);
		switch (m_Kind) {
		case Kind.Move: transform.position = m_FromVector + (m_To - m_FromVector) * e; break;
		case Kind.Scale: transform.localScale = m_FromVector + (m_To - m_FromVector) * e; break;
		case Kind.RotateBy:
			Vector3 a = m_To * e;
			transform.localRotation = m_FromRotation * Quaternion.Euler(a.x, a.y, a.z);
			break;
		}
		if (r >= 1) Destroy(this);
	}

	private float Ease(float t) {
		switch (m_Ease) {
		case EaseType.easeInSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
		case EaseType.easeOutBack: t -= 1; return t * t * (2.70158f * t + 1.70158f) + 1;
		default: return t;
		}
	}
}
