/// <summary>
/// Where MyImageLoader puts its texture: a SpriteRenderer or a UI Image.
/// </summary>
public enum LoaderType {
	SPRITE = 0,
	IMAGE = 1
}
