// Stand-in for the spline package's SplineInterpolator: turns a list of nodes into a curve.
using System.Collections.Generic;
using UnityEngine;

public abstract class SplineInterpolator {
	// Point (derivationOrder 0) or derivative (1, 2) at t in 0..1 between nodes[index] and nodes[index + 1].
	public abstract Vector3 InterpolateVector(float t, int index, bool autoClose, IList<Vector3> nodes, int derivationOrder);
}
