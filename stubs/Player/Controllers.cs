// Animator controller data for the play scene's objects and prefabs: each trigger the game sets leads to a state
// with a short clip; guests, flamingos, fairies, the Cheshire cat and BoostFX reach "Ended" after their finishing
// clip, which the game waits for.
using System.Globalization;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>A controller from entries "Trigger:length[>next][@from]": the trigger leads (from any state, or
		/// only from `from`) to the state of its name, whose clip lasts length seconds and is followed by next (Idle
		/// by default). Idle and Ended are states that stay.</summary>
		static RuntimeAnimatorController TriggerController(string name, params string[] entries)
		{
			RuntimeAnimatorController c = new RuntimeAnimatorController(name);
			c.AddState("Idle");
			c.AddState("Ended");
			foreach (string e in entries)
			{
				string[] at = e.Split('@'), gt = at[0].Split('>'), p = gt[0].Split(':');
				c.AddState(p[0], float.Parse(p[1], CultureInfo.InvariantCulture), gt.Length > 1 ? gt[1] : "Idle");
				c.On(p[0], p[0], at.Length > 1 ? at[1] : null);
			}
			return c;
		}

		// Idle triggers only start from Idle (a pending one waits there), so a finishing clip always reaches Ended.
		static readonly RuntimeAnimatorController s_GuestAnim = TriggerController("Guest", "Appear:0.5", "Idle2:0.5@Idle", "Sleep:1@Idle", "Finish:1>Ended", "Fail:1");
		static readonly RuntimeAnimatorController s_CheshireAnim = TriggerController("Cheshire", "Appear:0.5", "Idle2:0.5@Idle", "Sleep:1@Idle", "Finish:1>Ended", "Fail:1");
		static readonly RuntimeAnimatorController s_FlamingoAnim = TriggerController("Flamingo", "Appear:0.5", "Idle1:1@Idle", "Idle2:1@Idle", "Idle3:1@Idle", "Idle4:1@Idle", "Finish:1>Ended", "Fail1:1", "Fail2:1");
		static readonly RuntimeAnimatorController s_FairyAnim = TriggerController("Fairy", "Avatar:0.3", "BreakAvatar:0.5", "Break:0.5>Ended");
		static readonly RuntimeAnimatorController s_TwinAnim = TriggerController("Twin", "Idle1:1@Idle", "Idle2:1@Idle", "Idle3:1@Idle", "Sleep:1@Idle", "ClapHand:0.5", "Finish:1>Ended", "Fail:1");
		static readonly RuntimeAnimatorController s_QueenAnim = TriggerController("Queen", "Attack1:0.5", "Attack2:0.5", "Win:1>Ended", "Lose:1>Ended");
		static readonly RuntimeAnimatorController s_HandAnim = TriggerController("Hand", "Move:0.5");
		static readonly RuntimeAnimatorController s_SpiderAnim = TriggerController("Spider", "Appear:0.5", "Hit:0.3", "NetShot:0.5");
		static readonly RuntimeAnimatorController s_CandyBagAnim = TriggerController("CandyBag", "Explosion:0.3");
		static readonly RuntimeAnimatorController s_HighlightAnim = TriggerController("StyleText", "Hightlight:0.3");
		static readonly RuntimeAnimatorController s_FXSelectAnim = TriggerController("FXSelect", "Target:0.3");
		static readonly RuntimeAnimatorController s_ScramblerAnim = TriggerController("Scrambler", "End:0.5>Ended");
		static readonly RuntimeAnimatorController s_CookieDishAnim = TriggerController("CookieDish", "DisAppear:0.5>Ended");
		static readonly RuntimeAnimatorController s_TileAnim = TileAnim();
		static readonly RuntimeAnimatorController s_BoostFXAnim = BoostFXAnim();

		static RuntimeAnimatorController TileAnim()
		{
			RuntimeAnimatorController c = TriggerController("Tile", "MissUp:0.2", "MissDown:0.2", "MissLeft:0.2", "MissRight:0.2", "ComboAppear:0.3",
				"ExplosionWaiting:0.3", "Explosion:0.3", "Selfie:0.5", "Random:0.3");
			foreach (string played in new[] { "reset", "endMove", "comboNote" }) c.AddState(played, 0.2f, "Idle");
			return c;
		}

		/// <summary>Play with Type 2 rolls "ball" along the row, from left of the board to past its right edge; Type 3
		/// rolls "ball2" down the column, from above the board to below it (DoBoostRow/DoBoostColumn wait until the
		/// ball has passed every cell); any other Type is the hammer, 1.3 s.</summary>
		static RuntimeAnimatorController BoostFXAnim()
		{
			RuntimeAnimatorController c = TriggerController("BoostFX");
			const string ball = "SkeletonUtility-Root/root/ball";
			RollState(c, "Row", 2, 1.5f, ball, new Vector3(-10f, 0f, 0f), new Vector3(10f, 0f, 0f));
			RollState(c, "Column", 3, 1.5f, ball + "2", new Vector3(0f, 10f, 0f), new Vector3(0f, -10f, 0f));
			RollState(c, "Single", -1, 1.3f, ball, Vector3.zero, Vector3.zero);
			return c;
		}

		static void RollState(RuntimeAnimatorController c, string state, int type, float length, string path, Vector3 from, Vector3 to)
		{
			c.AddState(state, length, "Ended").tracks.Add(new RuntimeAnimatorController.Track { path = path, from = from, to = to });
			c.On("Play", state, null, type < 0 ? null : "Type", type);
		}
	}
}
