/*
 * Plays the character-appear sound on start. Each time the object is enabled, it hides the
 * renderer until the end of that frame and then shows it again.
 */
using System.Collections;
using UnityEngine;

public class Alice : MonoBehaviour
{
    private Renderer m_Renderer;

    // Use this for initialization
    private void Start()
    {		
		SoundManager.Instance.PlayCharacterAppear();
        this.m_Renderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    private void Update()
    {		
    }
	private void OnEnable()
    {
        StartCoroutine(this.AvoidGlitching());
    }

    private IEnumerator AvoidGlitching()
    {
        // In Unity, OnEnable runs before Start, so the renderer may not be cached yet on the first
        // enable; it is fetched here in that case.
        if (this.m_Renderer == null)
        {
            this.m_Renderer = GetComponent<Renderer>();
        }
        this.m_Renderer.enabled = false;
        yield return Yielders.EndOfFrame;
        this.m_Renderer.enabled = true;
    }
}
