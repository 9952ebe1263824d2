// The prefabs the game loads with Resources.Load or holds in prefab fields, built in code.
using System;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		// The board's prefab fields (Board.m_CellPrefab, m_TilePrefab, m_CellBorderPrefab), for PlayScene and LevelEditor.
		static GameObject s_CellPrefab, s_TilePrefab, s_CellBorderPrefab;
		// MissionManager.m_GameModePrefab (Guest, Fish, Cookie, Boss) and Board.m_FxStarPrefab, for PlayScene.
		static GameObject[] s_ModePrefabs;
		static GameObject s_FxStarPrefab;

		static void RegisterPrefabs()
		{
			Host.RegisterResource("Materials/SpriteDefault", new Material("SpriteDefault"));
			Host.RegisterResource("Materials/SpriteWithMask", new Material("SpriteWithMask"));
			foreach (string path in new[] { "Prefab/CheeringText", "Prefab/FxGroundIce", "Prefab/FxCookie", "Effect/RingEffect",
				"Effect/FxNutella", "Effect/FxCheshireExplosion", "Effect/fxButterfly", "Effect/FxBoost" })
				PrefabAt(path);
			PrefabAt("Prefab/Score", typeof(ScoreText));
			PrefabAt("Effect/ButterFly", typeof(ButterFly));
			PrefabAt("Prefab/Cookie", typeof(Cookie), typeof(Flyer));
			PrefabAt("Prefab/FxIceBreak", typeof(FxIceBreak));
			PrefabAt("Prefab/SaveZone", typeof(SaveZone));
			PrefabAt("Prefab/BonusStar", typeof(BonusStar));
			PrefabAt("Effect/Trail2", typeof(MyTrail));
			PrefabAt("Effect/Explosion", go =>
			{
				Explosion e = go.AddComponent<Explosion>();
				e.m_Single = Build.Go("Single", go);
				e.m_Long = Build.Go("Long", go);
				e.m_Big = Build.Go("Big", go);
			});
			foreach (string n in new[] { "BlueAbsolem", "OrangeFlower", "PurpleDodo", "GreenHatMaker", "RedRabbit", "YellowMouse", "UglyFrog" })
				PrefabAt("Prefab/" + n, go => go.Anim(s_GuestAnim), n == "UglyFrog" ? new[] { typeof(MeshRenderer), typeof(SkeletonAnimator) } : new[] { typeof(MeshRenderer) });
			GameObject spider = PrefabAt("Prefab/Spider", go => go.AddComponent<Spider>().m_Animator = go.Anim(s_SpiderAnim));
			PrefabAt("Prefab/BoostFX", go =>
			{
				BoostFX fx = go.AddComponent<BoostFX>();
				fx.m_Renderer = go.AddComponent<MeshRenderer>();
				fx.m_Animator = go.Anim(s_BoostFXAnim);
				GameObject root = Build.Go("root", Build.Go("SkeletonUtility-Root", go));
				Build.Go("ball", root);
				Build.Go("ball2", root);
			});
			PrefabAt("Prefab/Way", go =>
			{
				Way w = go.AddComponent<Way>();
				w.m_InSprite = Build.Sprite("way_in");
				w.m_OutSprite = Build.Sprite("way_out");
				Build.Go("Score", go, typeof(ScoreText));
				SpriteChild(go, "Image");
			});
			PrefabAt("Prefab/Spawner", go => go.AddComponent<Spawner>().m_ScoreText = Build.Go("Score", go, typeof(ScoreText)).GetComponent<ScoreText>());
			PrefabAt("Prefab/StartBoost", go =>
			{
				StartBoost s = go.AddComponent<StartBoost>();
				s.m_SpriteList = Build.Sprites("startboost", 3);
				s.m_Image = SpriteChild(go, "Image");
				s.m_DirectionImage = new[] { SpriteChild(go, "Left"), SpriteChild(go, "Up"), SpriteChild(go, "Right"), SpriteChild(go, "Down") };
			});
			PrefabAt("Prefab/Fish", go =>
			{
				Fish f = go.AddComponent<Fish>();
				f.m_Image = SpriteChild(go, "Image");
				f.m_SpriteList = Build.Sprites("fish", 4);
			});
			PrefabAt("Prefab/Convayor", go =>
			{
				Convayor c = go.AddComponent<Convayor>();
				c.m_Image = SpriteChild(go, "Image");
				c.m_SpriteList = Build.Sprites("convayor", 3);
			});
			PrefabAt("Prefab/UpperTile", go => go.AddComponent<UpperTile>().m_Sprites = Build.Sprites("uppertile", 2), typeof(SpriteRenderer));
			PrefabAt("Prefab/CheshireLabel", go => go.AddComponent<ChesireLabel>().m_ScoreText = Build.Go("Score", go, typeof(ScoreText)).GetComponent<ScoreText>());

			GameObject fairy = Build.Prefab("Fairy", go =>
			{
				Fairy f = go.AddComponent<Fairy>();
				foreach (string n in new[] { "AvatarFB", "Avatar" })
					f.m_Animator = Build.Go(n, go, typeof(SkeletonAnimator)).Anim(s_FairyAnim);
			});
			GameObject candyBag = Build.Prefab("CandyBag", go =>
			{
				go.AddComponent<SkeletonAnimator>();
				go.AddComponent<CandyBag>().m_Animator = go.Anim(s_CandyBagAnim);
			});
			GameObject creamCake = Build.Prefab("CreamCake", go => { go.AddComponent<CreamCake>(); go.AddComponent<MeshRenderer>(); });

			s_CellPrefab = Build.Prefab("Cell", go =>
			{
				Cell c = go.AddComponent<Cell>();
				c.m_CellSprites = Build.Sprites("cell", 15);
				c.m_SpriteList = Build.Sprites("cell_background", 2);
				SpriteChild(go, "CellImage");
				SpriteChild(go, "BackgroundImage");
				Build.Go("Border", go);
			});
			s_CellBorderPrefab = Build.Prefab("CellBorder", go =>
			{
				go.AddComponent<CellBorder>().m_SpriteList = Build.Sprites("border", 3);
				SpriteChild(go, "Left");
				SpriteChild(go, "Right");
			});
			s_TilePrefab = Build.Prefab("Tile", go =>
			{
				Tile t = go.AddComponent<Tile>();
				go.Anim(s_TileAnim);
				go.AddComponent<Flyer>();
				SpriteChild(go, "TileImage");
				t.m_NormalSprites = Build.Sprites("tile_color", 6);
				t.m_VerticalSprites = Build.Sprites("tile_vertical", 6);
				t.m_HorizonalSprites = Build.Sprites("tile_horizontal", 6);
				t.m_WrappedSprites = Build.Sprites("tile_wrapped", 6);
				t.m_IceCubeSprite = Build.Sprites("tile_icecube", 4);
				t.m_BombSprites = Build.Sprite("tile_bomb");
				t.m_ButterFlySprites = Build.Sprite("tile_butterfly");
				t.m_NutellaSprites = Build.Sprite("tile_nutella");
				t.m_JamSprite = Build.Sprite("tile_jam");
				t.m_RandomSprite = Build.Sprite("tile_random");
				t.m_ChesireSprite = Build.Sprite("tile_cheshire");
				t.m_ChocolateSprite = Build.Sprite("tile_chocolate");
				t.m_ChocolateBallSprite = Build.Sprite("tile_chocolateball");
				t.m_SpiderPrefab = spider;
				t.m_CandyBagPrefab = candyBag;
				t.m_FairyPrefab = fairy;
				t.m_CreamCakePrefab = creamCake;
			});
			s_FxStarPrefab = Build.Prefab("FxStar", go => { });

			s_ModePrefabs = new[]
			{
				Build.Prefab("GuestMode", go =>
				{
					go.AddComponent<GuestMode>().m_Alice = AliceOf(go);
					for (int i = 0; i < 3; i++)
						Build.Go("Guest" + (i + 1), go, typeof(Guest)).At(-3f + 3f * i, 4.6f).GetComponent<Guest>().m_ID = i;
				}),
				Build.Prefab("FishMode", go =>
				{
					FishMode m = go.AddComponent<FishMode>();
					m.m_Alice = AliceOf(go);
					m.m_FlamingoList = new Flamingo[7];
					for (int i = 0; i < 7; i++)
					{
						GameObject f = Build.Go("Flamingo" + i, go, typeof(MeshRenderer), typeof(SkeletonAnimator)).At(-3.6f + 1.2f * i, 4.6f);
						Flamingo fl = m.m_FlamingoList[i] = f.AddComponent<Flamingo>();
						fl.m_ID = i;
						fl.m_ScaleSisze = 1f;
						fl.m_Animator = f.Anim(s_FlamingoAnim);
						fl.m_Renderer = f.GetComponent<MeshRenderer>();
					}
				}),
				Build.Prefab("CookieMode", go =>
				{
					CookieMode m = go.AddComponent<CookieMode>();
					m.m_Alice = AliceOf(go);
					GameObject t1 = Build.Go("Twin1", go, typeof(MeshRenderer)).At(-1f, 4.6f), t2 = Build.Go("Twin2", go, typeof(MeshRenderer)).At(1f, 4.6f);
					t1.Anim(s_TwinAnim);
					m.m_Twin1 = t1.AddComponent<Twin>();
					m.m_Twin1.m_Sibling = t2.Anim(s_TwinAnim);
					m.m_TwinRenderer = t1.GetComponent<MeshRenderer>();
					m.m_Twin2Renderer = t2.GetComponent<MeshRenderer>();
					// CookieMode.LateUpdate puts these back whenever a renderer's material name lacks "TWIN".
					m.m_Twin1Mat = new Material("TWIN1");
					m.m_Twin2Mat = new Material("TWIN2");
				}),
				Build.Prefab("BossMode", go =>
				{
					BossMode m = go.AddComponent<BossMode>();
					m.m_FairyPrefab = fairy;
					GameObject q = Build.Go("Queen", go).At(0f, 5f);
					m.m_Queen = q.AddComponent<Queen>();
					m.m_Queen.m_Animator = q.Anim(s_QueenAnim);
					m.m_Queen.m_HandAnimator = Build.Go("Hand", q).Off().Anim(s_HandAnim);
				}),
			};
		}

		/// <summary>A prefab registered for Resources.Load(path), named after the path's last part.</summary>
		static GameObject PrefabAt(string path, params Type[] components)
		{
			return PrefabAt(path, null, components);
		}

		static GameObject PrefabAt(string path, Action<GameObject> build, params Type[] components)
		{
			return Build.Prefab(path.Substring(path.LastIndexOf('/') + 1), go =>
			{
				foreach (Type t in components) go.AddComponent(t);
				if (build != null) build(go);
			}, path);
		}

		static SpriteRenderer SpriteChild(GameObject parent, string name)
		{
			return Build.Go(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		}

		/// <summary>The win animation's Alice of a mission mode, hidden until PlayWinAnimation.</summary>
		static GameObject AliceOf(GameObject mode)
		{
			return Build.Go("Alice", mode, typeof(MeshRenderer), typeof(Alice)).Off();
		}
	}
}
