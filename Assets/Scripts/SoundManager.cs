/*
 * Turns game events into audio through two AudioSources shared by every call: one for background
 * music, one for effects. Each Play method checks the GameManager setting before starting
 * anything. Update turns the same settings into mute flags every frame, so a source that is
 * already playing goes silent or audible as the setting changes, without restarting.
 */
using UnityEngine;

/// <summary>
/// Plays the game's music and sounds, each from its own clip: music loops on m_MusicSource, sounds
/// play once on m_SoundSource (the rolling ball loops there until stopped). The Music and Sound
/// settings of GameManager (1 = on) are read at each call.
/// </summary>
public class SoundManager : Singleton<SoundManager> {
	/// <summary>
	/// Holds the looping background music; PlayMainMenuBG replaces its clip.
	/// </summary>
	public AudioSource m_MusicSource;
	/// <summary>
	/// Shared by every effect: PlayOneShot layers clips on it, while the rolling ball takes its
	/// main clip slot with looping on.
	/// </summary>
	public AudioSource m_SoundSource;

	/// <summary>
	/// Each clip below is read only by the Play method with the matching name.
	/// </summary>
	public AudioClip m_MainMenuBG;
	public AudioClip m_RollingBall;
	public AudioClip m_AfterEat;
	public AudioClip m_BoostBounce;
	public AudioClip m_ButterFlyEnd;
	public AudioClip m_ButterFlyStart;
	public AudioClip m_ButtonClick;
	public AudioClip m_CandyBlast;
	public AudioClip m_CandyDropDown;
	public AudioClip m_CharacterAppear;
	public AudioClip m_CheshireAppear;
	public AudioClip m_Chocolate;
	public AudioClip m_CollectFish;
	public AudioClip m_DisappointFish;
	public AudioClip m_DisappointOrder;
	public AudioClip m_DisappointQueen;
	public AudioClip m_DisappointTwin;
	public AudioClip m_FlamingoEat;
	public AudioClip m_LoseAnimation;
	public AudioClip m_MatchWrong;
	public AudioClip m_NoMove;
	public AudioClip m_OpenSound;
	public AudioClip m_RainbowBomb;
	public AudioClip m_RandomTile;
	public AudioClip m_SpawnJam;
	public AudioClip m_StarBonus;
	public AudioClip m_StarEffect;
	public AudioClip m_StarUp;
	public AudioClip m_StartuseBooster;
	public AudioClip m_Strip;
	public AudioClip m_StripEffect;
	public AudioClip m_SwapCandy;
	public AudioClip m_UseBoost;
	public AudioClip m_WinEffect;
	public AudioClip m_Wrapped;

	// A setting changed while music plays takes effect at once.
	void Update() {
		// Muting does not stop playback, so the music keeps running silently. If music was off
		// when PlayMainMenuBG was called, nothing was started, and turning it on later plays
		// nothing until the next PlayMainMenuBG.
		m_MusicSource.mute = GameManager.Instance.GetMusicState() != 1;
		m_SoundSource.mute = GameManager.Instance.GetSoundState() != 1;
	}

	public void PlayMainMenuBG() {
		// Any value other than 1 counts as off; for example, 0 skips starting the music entirely.
		if (GameManager.Instance.GetMusicState() != 1) return;
		m_MusicSource.clip = m_MainMenuBG;
		// Play is called even if this clip is already playing, so a repeated call restarts the
		// music from the beginning.
		m_MusicSource.loop = true;
		m_MusicSource.Play();
	}

	public void PlayRollingBall() {
		if (GameManager.Instance.GetSoundState() != 1) return;
		m_SoundSource.clip = m_RollingBall;
		// Looping is set on the source, so the roll sounds until StopRollingBall. One-shot effects
		// still play over it because PlayOneShot does not use the source's clip.
		m_SoundSource.loop = true;
		m_SoundSource.Play();
	}

	public void StopRollingBall() {
		// Runs without checking the sound setting, so a roll started before sound was turned off
		// still gets ended.
		m_SoundSource.Stop();
	}

	public void PlayAfterEat() { PlaySound(m_AfterEat); }
	public void PlayBoostBounce() { PlaySound(m_BoostBounce); }
	public void PlayButterFlyEnd() { PlaySound(m_ButterFlyEnd); }
	public void PlayButterFlyStart() { PlaySound(m_ButterFlyStart); }
	public void PlayButtonClick() { PlaySound(m_ButtonClick); }
	public void PlayCandyBlast() { PlaySound(m_CandyBlast); }
	public void PlayCandyDropDown() { PlaySound(m_CandyDropDown); }
	public void PlayCharacterAppear() { PlaySound(m_CharacterAppear); }
	public void PlayCheshireAppear() { PlaySound(m_CheshireAppear); }
	public void PlayChocolate() { PlaySound(m_Chocolate); }
	public void PlayCollectFish() { PlaySound(m_CollectFish); }
	public void PlayDisappointFish() { PlaySound(m_DisappointFish); }
	public void PlayDisappointOrder() { PlaySound(m_DisappointOrder); }
	public void PlayDisappointQueen() { PlaySound(m_DisappointQueen); }
	public void PlayDisappointTwin() { PlaySound(m_DisappointTwin); }
	public void PlayFlamingoEat() { PlaySound(m_FlamingoEat); }
	public void PlayLoseAnimation() { PlaySound(m_LoseAnimation); }
	public void PlayMatchWrong() { PlaySound(m_MatchWrong); }
	public void PlayNoMove() { PlaySound(m_NoMove); }
	public void PlayOpenSound() { PlaySound(m_OpenSound); }
	public void PlayRainbowBomb() { PlaySound(m_RainbowBomb); }
	public void PlayRandomTile() { PlaySound(m_RandomTile); }
	public void PlaySpawnJam() { PlaySound(m_SpawnJam); }
	public void PlayStarBonus() { PlaySound(m_StarBonus); }
	public void PlayStarEffect() { PlaySound(m_StarEffect); }
	public void PlayStarUp() { PlaySound(m_StarUp); }
	public void PlayStartuseBooster() { PlaySound(m_StartuseBooster); }
	public void PlayStrip() { PlaySound(m_Strip); }
	public void PlayStripEffect() { PlaySound(m_StripEffect); }
	public void PlaySwapCandy() { PlaySound(m_SwapCandy); }
	public void PlayUseBoost() { PlaySound(m_UseBoost); }
	public void PlayWinEffect() { PlaySound(m_WinEffect); }
	public void PlayWrapped() { PlaySound(m_Wrapped); }

	private void PlaySound(AudioClip clip) {
		// With sound off, the effect is dropped, not queued: turning sound on later does not
		// replay it. Overlapping calls layer on each other instead of replacing the previous clip.
		if (GameManager.Instance.GetSoundState() == 1) m_SoundSource.PlayOneShot(clip);
	}
}
