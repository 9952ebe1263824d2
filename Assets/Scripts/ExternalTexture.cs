/*
 * Pairs a loaded texture with its source path and an integer count.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class ExternalTexture
{
      public Texture2D texture;
      public string path;
      public int refCount;
}
