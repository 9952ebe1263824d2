/*
 * Flies a butterfly along a looping spline to a target tile and turns that tile into a striped
 * horizontal or vertical tile. SetTarget must run before StartFly, because StartFly builds its
 * eight control points from the target position. Update then advances along the spline until the
 * end is reached. Once at the end, the tile is converted, effects are played, the butterfly
 * shrinks and is destroyed, and the completion callback is invoked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButterFly : MonoBehaviour
{
	public Tile m_TargetTile;
	private Vector3 m_TargetPos;
	private Vector3 m_Velocity;
	public float m_Mass;
	public float m_MaxSpeed;
	public float m_ReachRadius;
	public float m_SlowDownRadius;
	private bool m_Reach;

	private bool m_IsFlying;
	private float flyTime;

	public Vector3[] vectorData;

	private RoutineWaiter.TaskCompleteDelegate m_OnReachTarget;

	void Awake()
	{

	}

	// Use this for initialization
	void Start()
	{
		transform.rotation = Quaternion.identity;
	}

	public void StartFly()
	{
		Vector3 point0 = transform.position;
		Vector3 point1 = m_TargetPos;
		var dir = (point1 - point0);
		// dist is one fifth of the straight-line distance, so the last point lands exactly on the
		// target.
		var dist = dir.magnitude / 5.0f;
		dir = dir.normalized;
		// normal is dir rotated -90° about z, so points 2–5 swing out to one side and back,
		// forming a loop before the final approach.
		var normal = Quaternion.Euler(0, 0, -90) * dir;

		vectorData = new Vector3[8];

		vectorData[0] = point0;
		vectorData[1] = point0 + dir * dist;
		vectorData[2] = point0 + dir * 3.0f * dist + normal * dist * 0.2f;
		vectorData[3] = point0 + dir * 3.0f * dist + normal * dist * 0.8f;
		vectorData[4] = point0 + dir * 2.0f * dist + normal * dist * 0.8f;
		vectorData[5] = point0 + dir * 2.0f * dist + normal * dist * 0.2f;
		vectorData[6] = point0 + dir * 4.0f * dist;
		vectorData[7] = point0 + dir * 5.0f * dist;

		m_IsFlying = true;
		flyTime = 0.0f;
	}

	// Update is called once per frame
	void Update()
	{
		if (m_Reach == false && m_IsFlying)
		{
			// At 0.65 per second the flight takes about 1.54 s.
			flyTime += Time.deltaTime * 0.65f;

			var flyPos = flyTime;

			// pathPos is the spline segment (0–6 for 8 points) and u is the progress within it. At
			// flyTime 0.5, pathPos is floor(7 × 0.5) = 3 and u = (0.5 − 3/7) × 7 = 0.5.
			var pathPos = Mathf.FloorToInt((vectorData.Length - 1) * flyPos);
			float span = 1.0f / ((float)vectorData.Length - 1);
			var u = (flyPos - pathPos * span) / span;

			SplineInterpolator smoothLerp = new HermiteInterpolator();

			var position = smoothLerp.InterpolateVector(u, pathPos, false, vectorData, 0);
			transform.position = position;

			if (flyTime >= 1.0f)
			{
				m_Reach = true;

				// The tile keeps its colour and becomes a horizontal or vertical striped tile with
				// even odds.
				if (Random.Range(0, 2) == 0)
				{
					m_TargetTile.SetTile(TileType.HORIZONAL, m_TargetTile.m_Color);
				}
				else
				{
					m_TargetTile.SetTile(TileType.VERTICAL, m_TargetTile.m_Color);
				}

				m_TargetTile.PlayComboNote();
				m_TargetTile.PlayButterflyFX();
				SoundManager.Instance.PlayButterFlyEnd();
				StartCoroutine(ScaleBackAndDestroy());
			}
		}
	}

	public void SetTarget(Tile targetTile, Vector3 targetPosition, TileType targetType, RoutineWaiter.TaskCompleteDelegate onReachTarget)
	{
		m_TargetTile = targetTile;
		m_OnReachTarget = onReachTarget;
		m_TargetPos = targetPosition;
	}

	private IEnumerator ScaleBackAndDestroy()
	{
		var s = transform.localScale;
		var time = 0.0f;

		while (time < 1.0f)
		{
			// The butterfly shrinks to zero over about 0.2 s, and the callback runs only after
			// that.
			time += Time.deltaTime * 5.0f;
			transform.localScale = Vector3.Lerp(s, Vector3.zero, time);
			yield return Yielders.EndOfFrame;
		}

		Destroy(gameObject);

		if (m_OnReachTarget != null)
		{
			m_OnReachTarget();
		}
	}
}
