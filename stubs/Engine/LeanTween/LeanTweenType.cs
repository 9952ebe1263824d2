// Stand-in for LeanTween's LeanTweenType: the easing curves the game names (and linear, the default).
public enum LeanTweenType {
	linear,
	easeInQuad,
	easeInOutQuad,
	easeOutBounce
}
