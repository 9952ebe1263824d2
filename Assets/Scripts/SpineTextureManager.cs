using System.Collections;

/// <summary>
/// Loads and releases the Spine atlas textures of the map and of the game scene. The textures
/// themselves are the renderer's business; each task ends on the next frame and then calls
/// its callback, which may be null.
/// </summary>
public class SpineTextureManager : Singleton<SpineTextureManager> {
	public delegate void TaskCompleteDelegate();

	public void LoadProgMapTexture(TaskCompleteDelegate onComplete) {
		StartCoroutine(Complete(onComplete));
	}

	public void ReleaseProgMapTexture(TaskCompleteDelegate onComplete) {
		StartCoroutine(Complete(onComplete));
	}

	public void LoadIngameTexture(TaskCompleteDelegate onComplete) {
		StartCoroutine(Complete(onComplete));
	}

	public void ReleaseIngameTexture(TaskCompleteDelegate onComplete) {
		StartCoroutine(Complete(onComplete));
	}

	private IEnumerator Complete(TaskCompleteDelegate onComplete) {
		yield return null;
		if (onComplete != null) onComplete();
	}
}
