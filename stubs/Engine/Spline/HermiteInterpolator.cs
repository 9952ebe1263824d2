// Stand-in for the spline package's HermiteInterpolator: cubic Hermite curve between two nodes, with
// Catmull-Rom tangents taken from the neighbouring nodes.
using System.Collections.Generic;
using UnityEngine;

public class HermiteInterpolator : SplineInterpolator {
	public override Vector3 InterpolateVector(float t, int index, bool autoClose, IList<Vector3> nodes, int derivationOrder) {
		Vector3 p0 = Node(nodes, index - 1, autoClose), p1 = Node(nodes, index, autoClose);
		Vector3 p2 = Node(nodes, index + 1, autoClose), p3 = Node(nodes, index + 2, autoClose);
		Vector3 m1 = (p2 - p0) * 0.5f, m2 = (p3 - p1) * 0.5f;
		float t2 = t * t, t3 = t2 * t;
		float h00, h10, h01, h11;
		if (derivationOrder == 0) { h00 = 2 * t3 - 3 * t2 + 1; h10 = t3 - 2 * t2 + t; h01 = -2 * t3 + 3 * t2; h11 = t3 - t2; }
		else if (derivationOrder == 1) { h00 = 6 * t2 - 6 * t; h10 = 3 * t2 - 4 * t + 1; h01 = -6 * t2 + 6 * t; h11 = 3 * t2 - 2 * t; }
		else { h00 = 12 * t - 6; h10 = 6 * t - 4; h01 = -12 * t + 6; h11 = 6 * t - 2; }
		return p1 * h00 + m1 * h10 + p2 * h01 + m2 * h11;
	}

	// Nodes past either end repeat the end node, or wrap round when the spline is closed.
	private static Vector3 Node(IList<Vector3> nodes, int i, bool autoClose) {
		int n = nodes.Count;
		if (autoClose) return nodes[((i % n) + n) % n];
		return nodes[Mathf.Clamp(i, 0, n - 1)];
	}
}
