// Stand-in for spine-unity's SpriteAttacher extension: puts a Unity sprite in a skeleton slot.
using UnityEngine;

public static class SpriteAttachmentExtensions {
	public static void AttachUnitySprite(this Spine.Skeleton skeleton, string slot, Sprite sprite) {
		skeleton.Attachments[slot] = sprite;
	}
}
