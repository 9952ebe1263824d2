/*
 * Lists easing kinds, from Step and Linear through polynomial orders.
 */
using UnityEngine;

namespace Radical {
	public enum EasingType {
		Step,
		Linear,
		Sine, 
		Quadratic,
		Cubic,
		Quartic,
		Quintic
	}
}
