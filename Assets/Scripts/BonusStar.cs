/*
 * Flies a bonus star along a curved tween to a target tile, then turns that tile into a new type
 * while keeping its color. SetTarget must run before Start, which reads m_TargetTile. When the
 * tween ends, OnComplete plays a sound, calls the caller's callback, converts and explodes the
 * tile, then destroys the star.
 */
using UnityEngine;

public class BonusStar : MonoBehaviour
{
    public Tile m_TargetTile;
    private Vector3 m_TargetPos;
    private Vector3 m_Velocity;
    public float m_Mass;
    public float m_MaxSpeed;
    public float m_ReachRadius;
    public float m_SlowDownRadius;
    private bool m_Reach = false;

    private TileType m_TargetType;
    private RoutineWaiter.TaskCompleteDelegate m_OnReachTarget;

    private void Awake()
    {
    }

	// Use this for initialization
	void Start () {
        Vector3 vec = (m_TargetTile.transform.position - transform.position);

        m_Velocity =  Vector3.right * m_MaxSpeed;
	}

	// Update is called once per frame
	void Update () {
    }

    public void SetTarget(Tile targetTile,TileType targetType, RoutineWaiter.TaskCompleteDelegate onReachTarget)
    {
        m_TargetTile = targetTile;
        m_OnReachTarget = onReachTarget;
        m_TargetPos = m_TargetTile.transform.position;
        m_TargetPos.z = -6;
        m_TargetType = targetType;

        Vector3 from = gameObject.transform.position;
        Vector3 to = m_TargetPos;

        float Distance = (to - from).magnitude;
        // p0 is a quarter of the offset, and turning it 270 degrees about z bends the path
        // sideways: with from at the origin and the target 8 units along +x, p0 is (2,0,0), move
        // is (0,-2,0) and p1 is (4,2,0).
        Vector3 p0 = (to - from).normalized * Distance/4;
        Vector3 move = Quaternion.AngleAxis(270.0f, Vector3.forward) * p0;
        Vector3 p1 = from + p0 * 2 - move;

        Vector3[] pos = { from, p1, p1, to };
        // Targets within 0.5 units skip the tween and finish at once.
        if ((to - from).magnitude > 0.5f)
        { 
        LeanTween.move(gameObject, pos, 0.4f).setEase(LeanTweenType.easeInQuad).setOnComplete(OnComplete);
        }
        else
        {
            OnComplete();
        }
    }

    private void OnComplete()
    {
        SoundManager.Instance.PlayStarBonus();
        m_OnReachTarget();
        m_TargetTile.SetTile(m_TargetType, m_TargetTile.m_Color);
        m_TargetTile.PlayWaitingExplode();

        GameObject.Destroy(this.gameObject);
    }
}
