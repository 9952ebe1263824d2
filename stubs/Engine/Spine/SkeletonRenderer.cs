// Stand-in for spine-unity's SkeletonRenderer: a renderer holding its skeleton (nothing is drawn here).
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour {
	public Spine.Skeleton skeleton = new Spine.Skeleton();
}
