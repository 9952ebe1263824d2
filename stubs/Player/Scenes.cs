// The scenes the game loads by name, built in code as Unity would deserialize them: each builder creates
// only the objects, components, children and serialized field values that the game's code looks up.
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>The level a directly started PlayScene plays (0: the player's current level).</summary>
		static int s_DirectLevel;

		public static void Register(int level)
		{
			s_DirectLevel = level;
			RegisterPrefabs();
			Host.RegisterScene("FirstScene", FirstScene);
			Host.RegisterScene("ProgMap", ProgMap);
			Host.RegisterScene("LoadingScene", LoadingScene);
			Host.RegisterScene("PlayScene", PlayScene);
			Host.RegisterScene("LevelEditor", LevelEditor);
			Host.RegisterScene("TestScene", TestScene);
		}

		/// <summary>The persistent managers, on one root object that GameManager keeps across scene loads.
		/// The first scene holds them; a scene started directly holds them when none are alive.</summary>
		static void Managers()
		{
			if (GameManager.Instance) return;
			GameObject root = Build.Go("GameManager", null, typeof(GameManager), typeof(EventTracker), typeof(EventManager),
				typeof(ProfileManager), typeof(Refrigerator), typeof(SpineTextureManager), typeof(EventWaiter));
			SoundManager sound = root.Get<SoundManager>();
			sound.m_MusicSource = root.Get<AudioSource>();
			sound.m_SoundSource = Build.Go("Sounds", root, typeof(AudioSource)).GetComponent<AudioSource>();
			foreach (System.Reflection.FieldInfo f in typeof(SoundManager).GetFields())
				if (f.FieldType == typeof(AudioClip)) f.SetValue(sound, new AudioClip(f.Name.Substring(2)));
			root.GetComponent<ProfileManager>().m_FBLoadingPrefab = UiPrefab("FBLoading", go => { }, typeof(UIPopup));
		}
	}
}
