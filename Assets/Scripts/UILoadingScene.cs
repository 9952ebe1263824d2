/*
 * Runs the loading screen between the two scenes named in the Refrigerator singleton. Start picks
 * a random tutorial picture and its matching tip, then asks SpineTextureManager to load textures
 * for the next scene. When the appear animation ends, the previous scene is unloaded, the next one
 * starts loading additively with activation held back, and the other scene's textures are
 * released. Update lets the new scene activate only once loading reaches 0.9, two seconds have
 * passed and both texture callbacks have fired. coDoLater then makes that scene active, frees
 * memory and plays the disappear animation; OnDisAppearAnimEnded unloads the loading scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UILoadingScene : MonoBehaviour {
	private AsyncOperation task = null;

	private float m_StartLoadTime;

	private bool m_LoadDone = false;

	public UILoadingBar m_LoadingBar;

	private Scene m_LoadingScene;

	public Image m_TutImage;
	public string[] m_TutSpritePath;

	public StyleText m_TipText;

	private bool m_LoadResourceFinish = false;
	private bool m_ReleaseResourceFinish = false;

	// Use this for initialization
	void Start()
    {
		// The same index picks the tip, so GlobalConfig.sTipString needs at least as many entries
		// as m_TutSpritePath.
		int index = UnityEngine.Random.Range(0, m_TutSpritePath.Length);
		m_TutImage.GetComponent<MyImageLoader>().m_Path = m_TutSpritePath[index];
		m_TutImage.gameObject.SetActive(true);

        m_TipText.SetText(GlobalConfig.sTipString[index]);

        // Only PlayScene and ProgMap start a texture load, and its callback sets the
        // m_LoadResourceFinish flag that Update waits for.
        if (Refrigerator.Instance.NextScene.Equals("PlayScene"))
        {
            SpineTextureManager.Instance.LoadIngameTexture(new SpineTextureManager.TaskCompleteDelegate(this.OnLoadComplete));
        }
        else if (Refrigerator.Instance.NextScene.Equals("ProgMap"))
        {
            SpineTextureManager.Instance.LoadProgMapTexture(new SpineTextureManager.TaskCompleteDelegate(this.OnLoadComplete));
        }
    }
    
	// Update is called once per frame
	void Update () {
		if(task != null)
        {
            // While activation is held back, Unity's progress stops at 0.9, so adding 0.1 makes
            // the bar reach 100 at that point. For example, progress 0.45 shows 55.
            m_LoadingBar.SetProgress((task.progress + 0.1f) * 100);  // ajust to show the level loading bar start at 1.
			// m_LoadDone keeps this block from running again on later frames while activation
			// completes.
			if(task.progress >= 0.9f && Time.time - m_StartLoadTime > 2f && !m_LoadDone && m_LoadResourceFinish && m_ReleaseResourceFinish)
			{
				m_LoadDone = true;
				task.allowSceneActivation = true;
                StartCoroutine(coDoLater());
			}
		}
	}

	IEnumerator LoadScene(string scene)
	{
		m_StartLoadTime = Time.time;
		// Loaded additively, so the loading scene stays on screen until its own unload.
		task = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);

		// This value stops the scene from displaying when it's finished loading
		task.allowSceneActivation = false;

		yield return task;
	}

	public void OnAppearAnimEnded()
	{
		m_LoadingScene = SceneManager.GetActiveScene();

		// Unload previous scene.
		StartCoroutine(coUnloadScene(Refrigerator.Instance.PreviousScene));

		// Load the new scene.
		StartCoroutine(LoadScene(Refrigerator.Instance.NextScene));

        // Textures of the scene being left are released; this mirrors the load chosen in Start.
        if (Refrigerator.Instance.NextScene.Equals("PlayScene"))
        {
            SpineTextureManager.Instance.ReleaseProgMapTexture(new SpineTextureManager.TaskCompleteDelegate(this.OnReleaseCompleted));
        }
        else if (Refrigerator.Instance.NextScene.Equals("ProgMap"))
        {
            SpineTextureManager.Instance.ReleaseIngameTexture(new SpineTextureManager.TaskCompleteDelegate(this.OnReleaseCompleted));
        }
	}

	IEnumerator coUnloadScene(string sceneName)
	{
		Debug.Log("Unload: " + sceneName);
		yield return new WaitForEndOfFrame();
		SceneManager.UnloadScene(sceneName);
		yield return new WaitForEndOfFrame();
	}

	public void OnDisAppearAnimEnded()
	{
		// Unload loading scene.
		StartCoroutine(coUnloadScene("LoadingScene"));
	}

	IEnumerator coDoLater()
    {
		// Adjust for anim delay.
		yield return new WaitForSeconds(1f);
		Scene s = SceneManager.GetSceneByName(Refrigerator.Instance.NextScene);
		// Activation finishes over later frames, and SetActiveScene needs the scene to be fully
		// loaded.
		while(!s.isLoaded)
		{
			// wait for scene to load.
			yield return new WaitForEndOfFrame();
		}
		SceneManager.SetActiveScene(s);

		// Done after the old scene and its textures are released, so their assets can be
		// reclaimed.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();

        GetComponent<Animator>().Play("LoadingDisAppear");
    }

    public void OnLoadComplete()
    {
        m_LoadResourceFinish = true;
    }

    public void OnReleaseCompleted()
    {
        m_ReleaseResourceFinish = true;
    }
}
