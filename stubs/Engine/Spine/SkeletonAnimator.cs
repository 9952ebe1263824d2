// Stand-in for spine-unity's SkeletonAnimator: a SkeletonRenderer driven by the object's Animator.
public class SkeletonAnimator : SkeletonRenderer {
}
