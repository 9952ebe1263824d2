/*
 * Runs the startup scene: plays the opening sounds, lets the frame rate reach 60, and waits for
 * the map textures before loading "ProgMap" additively behind a progress bar. The Play and
 * Facebook buttons appear only when the load reaches 0.9, at least two seconds have passed since
 * Start, and the textures are done. Play then unloads this scene and asks the map UI to unlock
 * after half a second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class FirstScene : MonoBehaviour {
    AsyncOperation task;
    public UILoadingBar m_LoadingBar;

	void Start () {
        SoundManager.Instance.PlayOpenSound();
        SoundManager.Instance.PlayMainMenuBG();
        // With vSync on, targetFrameRate would be ignored.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;
        m_StartLoadTime = Time.time;
        SpineTextureManager.Instance.LoadProgMapTexture(OnLoadProgmapTextureComplete);
	}
	
	void Update () {
        if (task != null) {
            // The extra 0.1 makes the bar read 100 when the load reaches 0.9.
            m_LoadingBar.SetProgress((task.progress + 0.1f) * 100);
            // m_LoadDone makes ShowButton run only once.
            if (task.progress >= 0.9f && Time.time - m_StartLoadTime > 2.0f && !m_LoadDone && m_LoadProgMapTextureDone) {
                m_LoadDone = true;
                ShowButton();
            }
        }
        // Checked every frame so the button hides as soon as a login completes, except in the
        // Windows editor, where it stays for testing.
        if (ProfileManager.Instance.IsFacebookLogined() && Application.platform != RuntimePlatform.WindowsEditor) {
            m_FacebookButton.SetActive(false);
        }
	}

    private float m_StartLoadTime;

    private IEnumerator LoadScene() {
        task = SceneManager.LoadSceneAsync("ProgMap", LoadSceneMode.Additive);
        task.allowSceneActivation = true;
        yield return task;
    }

    private bool m_LoadDone;

    private void SwitchScene() {
        // ProgMap was loaded additively, so unloading this scene leaves the map loaded.
        SceneManager.UnloadScene("FirstScene");
        GameManager.Instance.UIProgMapInstance.UnlockAfterSeconds(0.5f);
    }
    public GameObject m_FacebookButton;
    public GameObject m_PlayButton;

    private void ShowButton() {
        if (!ProfileManager.Instance.IsFacebookLogined() || Application.platform == RuntimePlatform.WindowsEditor) {
            m_FacebookButton.SetActive(true);
        }
        m_PlayButton.SetActive(true);
        m_LoadingBar.gameObject.SetActive(false);
    }

    public void OnFacebook() {
        ProfileManager.Instance.LoginFacebook(null);
    }

    public void OnPlay() {
        SoundManager.Instance.PlayButtonClick();
        SwitchScene();
    }
    
    bool m_LoadProgMapTextureDone;

    /// <summary>
    /// The scene load starts only here, so task stays null and Update shows nothing until the
    /// textures are ready.
    /// </summary>
    public void OnLoadProgmapTextureComplete() {
        Debug.Log("Prog Texture Completed");
        m_LoadProgMapTextureDone = true;
        StartCoroutine(LoadScene());
    }
}
