/*
 * Moves its game object along a curved tween to a target tile, then runs a callback and, depending
 * on a type number, converts and explodes that tile. SetTarget builds the path and starts the
 * tween; OnComplete runs when it ends, or at once if the target is within 0.5 units.
 */
using UnityEngine;

public class MyTrail : MonoBehaviour
{

	public Tile m_TargetTile;
	private Vector3 m_TargetPos;

	private Vector3 m_Velocity;
	public float m_Mass;
	public float m_MaxSpeed;

	public float m_ReachRadius;
	public float m_SlowDownRadius;

	bool m_Reach = false;

	int m_Type;

	RoutineWaiter.TaskCompleteDelegate m_OnReachTarget;

	void Awake()
	{
	}


	void Start()
	{
		Vector3 dir = m_TargetTile.transform.position - transform.position;
		m_Velocity = dir.normalized * m_MaxSpeed;
		m_Velocity = Quaternion.Euler(0,0,90) * m_Velocity;
	}

	void Update()
	{
	}

	public void SetTarget(Tile targetTile, TileType targetType, int type, RoutineWaiter.TaskCompleteDelegate onReachTarget)
	{
		m_Type = type;
        m_TargetTile = targetTile;
		m_OnReachTarget = onReachTarget;
		m_TargetPos = m_TargetTile.transform.position;
		m_TargetPos.z = -6;
		Vector3 p0 = gameObject.transform.position;
		Vector3 p3 = m_TargetPos;
		float distance =  (p3-p0).magnitude;
		Vector3 vPath =  (p3-p0).normalized * distance/4 ;
		
		Vector3 circlePos = Quaternion.AngleAxis(270, Vector3.forward) * vPath;

	    // p0 + 2*vPath is the midpoint; subtracting circlePos (vPath turned 270 degrees) shifts it
	    // sideways by a quarter of the distance, e.g. p0 (0,0), p3 (4,0) gives p1 (2,1).
	    Vector3 p1 = p0 + vPath * 2 - circlePos;
		Vector3 p2 = p1;
		
		Vector3[] path = new Vector3[]{p0, p1, p2, p3};
		if (((p3-p0).magnitude) > 0.5f)
		{
			LeanTween.move(gameObject, path, 0.8f).setEase(LeanTweenType.easeInQuad).setOnComplete(OnComplete);
		}
		else
		{
			OnComplete();
		}
	}
	  			
	void OnComplete ()
	{
		m_OnReachTarget();
		if (m_Type == 0)
		{
			m_TargetTile.PlayWaitingExplode();
		}
		else if (m_Type == 1)
		{
			// With int bounds Range excludes the maximum, so rnd is 0 or 1.
			int rnd = UnityEngine.Random.Range(0, 2);
			if (rnd == 0)
				m_TargetTile.SetTile(TileType.VERTICAL, m_TargetTile.m_Color);
			else
				m_TargetTile.SetTile(TileType.HORIZONAL, m_TargetTile.m_Color);
			m_TargetTile.PlayWaitingExplode();
		}
		else if (m_Type == 2)
		{
			m_TargetTile.SetTile(TileType.WRAPPED, m_TargetTile.m_Color);
			m_TargetTile.PlayWaitingExplode();
		}
	}
}
