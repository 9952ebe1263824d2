// Stand-in for the spline package's Spline component: the game only looks it up (ButterflyPath).
using UnityEngine;

public class Spline : MonoBehaviour {
}
