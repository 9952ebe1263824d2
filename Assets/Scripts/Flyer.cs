/*
 * Coroutines that move this object along a LeanTween spline to a target while spinning it and
 * shrinking it to 0.9 scale, then wait out the move plus the rest of a frame. FlyToTarget passes
 * through three randomly jittered points spread along the straight line. The other two bend the
 * path to one side through a single offset point; FlyToBottle also takes the flight time as a
 * parameter. Callers yield on these to wait for arrival.
 */
using UnityEngine;
using System.Collections;

public class Flyer : MonoBehaviour {
	void Start () {
	
	}

    public IEnumerator FlyToTarget(Vector3 target) {
        Vector3 start = gameObject.transform.position;
        Vector3 end = target;
        float length = (end - start).magnitude;
        // up is a sixth of the trip, so v1, v2 and v3 sit at 1/6, 3/6 and 5/6 of the way; a 6-unit
        // flight puts them 1, 3 and 5 units out before the random x offset of up to a fifth and y
        // offset of up to an eighth of the length.
        Vector3 up = (end - start).normalized * length / 6;
        Vector3 right = Quaternion.AngleAxis(270, Vector3.forward) * up;
        Vector3 v1 = start + up;
        Vector3 v2 = v1 + up * 2;
        Vector3 v3 = v2 + up * 2;
        v1 += new Vector3(Random.Range(-length / 5, length / 5), Random.Range(-length / 8, length / 8), 0);
        v2 += new Vector3(Random.Range(-length / 5, length / 5), Random.Range(-length / 8, length / 8), 0);
        v3 += new Vector3(Random.Range(-length / 5, length / 5), Random.Range(-length / 8, length / 8), 0);
        // LeanTween's spline uses its first and last points only as control points, so start and
        // end are doubled to make the path begin and finish exactly there.
        Vector3[] path = new Vector3[] { start, start, v1, v2, v3, end, end };
        // setLoopClamp makes the spin repeat, unlike the one-side variants, whose spin runs once.
        LeanTween.rotateAroundLocal(gameObject, Vector3.forward, 360, 1.0f).setLoopClamp();
        LeanTween.scale(gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.2f);
        LeanTween.moveSpline(gameObject, path, 1.0f).setEase(LeanTweenType.easeInQuad);
        // Waits the one-second flight, then to the end of that frame before control returns to the
        // caller.
        yield return Yielders.Get(1.0f);
        yield return Yielders.EndOfFrame;
    }

    public IEnumerator FlyToTargetOneSide(Vector3 target) {
        Vector3 start = gameObject.transform.position;
        Vector3 end = target;
        float length = (end - start).magnitude;
        // up is a quarter of the trip, and right is up turned 270° about z, so v1 lies a quarter
        // of the way along and 1 to 1.5 quarter-lengths off to the same side each time; v2 is
        // halfway from v1 to the end.
        Vector3 up = (end - start).normalized * length / 4;
        Vector3 right = Quaternion.AngleAxis(270, Vector3.forward) * up;
        Vector3 v1 = start + up + right * Random.Range(1.0f, 1.5f);
        Vector3 v2 = (v1 + end) / 2;
        Vector3[] path = new Vector3[] { start, start, v1, v2, end, end };
        LeanTween.rotateAroundLocal(gameObject, Vector3.forward, 360, 1.0f);
        LeanTween.scale(gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.2f);
        LeanTween.moveSpline(gameObject, path, 1.0f).setEase(LeanTweenType.easeInQuad);
        yield return Yielders.Get(1.0f);
        yield return Yielders.EndOfFrame;
    }

    /// <summary>
    /// Same path as FlyToTargetOneSide, but the spin, the move and the wait all last time seconds,
    /// so with 0.5 the object makes one full turn in half a second.
    /// </summary>
    public IEnumerator FlyToBottle(Vector3 target, float time)
    {
        Vector3 start = gameObject.transform.position;
        Vector3 end = target;
        float length = (end - start).magnitude;
        Vector3 up = (end - start).normalized * length / 4;
        Vector3 right = Quaternion.AngleAxis(270, Vector3.forward) * up;
        Vector3 v1 = start + up + right * Random.Range(1.0f, 1.5f);
        Vector3 v2 = (v1 + end) / 2;
        Vector3[] path = new Vector3[] { start, start, v1, v2, end, end };
        LeanTween.rotateAroundLocal(gameObject, Vector3.forward, 360, time);
        LeanTween.scale(gameObject, new Vector3(0.9f, 0.9f, 0.9f), 0.2f);
        LeanTween.moveSpline(gameObject, path, time).setEase(LeanTweenType.easeInQuad);
        yield return Yielders.Get(time);
        yield return Yielders.EndOfFrame;
    }
}
