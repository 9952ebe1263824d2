// Stand-in for the Spine runtime's Skeleton (spine-csharp): keeps the skin and the sprites attached to slots.
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
	public class Skeleton {
		public string SkinName { get; private set; }

		// Slot name -> sprite, set by AttachUnitySprite.
		public Dictionary<string, Sprite> Attachments { get; private set; }

		public Skeleton() { Attachments = new Dictionary<string, Sprite>(); }

		public void SetSkin(string skinName) { SkinName = skinName; }
	}
}
