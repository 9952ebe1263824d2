/*
 * Stores a position, integer delay and shadow flag given to its constructor.
 */
using UnityEngine;

public class PathNode {

	public Vector3 position;
	public int delay;
	public bool hasShadow;

	public PathNode( Vector3 pos, int _delay, bool shadow ) {
		position = pos;
		delay = _delay;
		hasShadow = shadow;
	}

};
