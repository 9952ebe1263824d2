/*
 * Drives one board piece as a pooled MonoBehaviour. SetTile and SetAsFairy set its type and
 * colour, swap the sprite, and create or destroy child objects such as a spider, candy bag, fairy
 * or cream cake. StartExplode is the hit entry point: it sends each type to a coroutine that
 * either wears down a multi-hit obstacle or runs Explode. Explode frees the owning cell, awards
 * score, then flies the tile to a mission target or plays its explosion before returning it to the
 * pool. AddRoute queues waypoints that MoveToOwner later replays. Playtest mode skips animator
 * calls and shortens waits so a board can resolve in few frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Tile : MonoBehaviour
{
	/// <summary>
	/// Cell that currently holds this tile. Explode clears the link in both directions, except on a
	/// wrapped tile's first pass. MoveToOwner treats a null owner at the end of a route as the tile
	/// having left the board.
	/// </summary>
	public Cell m_CellOwner;

	public Color[] m_TileColor;

	/// <summary>
	/// For COLOR, striped and wrapped tiles this indexes the per-colour sprite arrays and
	/// GetEffectColor (0..5). Types without a colour store -1, CHOCOLATE_BALL stores 6, CHESIRE
	/// reuses it as its turns-left counter, and CANDYBAG passes it to BagSpawn.
	/// </summary>
	public int m_Color;

	public TileType m_Type;

	/// <summary>
	/// MoveToOwner speed in units per second, restored once per route. m_Accelerator is added per
	/// second on top, so after 0.5 s of travel the speed is 8 + 20 × 0.5 = 18.
	/// </summary>
	private float m_StartSpeed = 8f;

	private float m_Accelerator = 20f;

	/// <summary>
	/// Set while an explode coroutine runs. StartExplode ignores every call while it is true, so a
	/// tile is processed one hit at a time.
	/// </summary>
	private bool m_IsExploding;

	public Sprite[] m_NormalSprites;

	public Sprite[] m_VerticalSprites;

	public Sprite[] m_HorizonalSprites;

	public Sprite[] m_WrappedSprites;

	public Sprite m_BombSprites;

	public Sprite m_ButterFlySprites;

	public Sprite m_NutellaSprites;

	public Sprite[] m_IceCubeSprite;

	public Sprite m_JamSprite;

	public Sprite m_RandomSprite;

	public Sprite m_ChesireSprite;

	public Sprite m_ChocolateSprite;

	public Sprite m_ChocolateBallSprite;

	public GameObject m_JellySplashPrefab;

	public GameObject m_SpiderPrefab;

	public GameObject m_CandyBagPrefab;

	public GameObject m_FairyPrefab;

	public GameObject m_CreamCakePrefab;

	/// <summary>
	/// Shared by all tiles. Each moved tile that earns a mission target adds 0.1 s before flying,
	/// so tiles fly out staggered. If it was set to 0 first, three such tiles wait 0.1, 0.2 and 0.3
	/// s. Only the DelayFly setter lowers it again.
	/// </summary>
	private static float m_DelayFly;

	private float m_Speed;

	private int m_Level;

	private bool m_IsMoving;

	public bool m_IsToBeExplode;

	public bool m_ExplosionLock;

	public bool m_IsInComboList;

	private bool m_IsFlying;

	/// <summary>
	/// True between the first and second pass of a wrapped tile's explosion. While it is set,
	/// Explode skips the plain explosion and does not despawn the tile.
	/// </summary>
	private bool m_IsWaitingExplosionTwice;

	private JellySplash m_JellySplash;

	private Spider m_Spider;

	private CandyBag m_CandyBag;

	public Fairy m_Fairy;

	private CreamCake m_CreamCake;

	/// <summary>
	/// Parallel to m_RouteType: entry i of that list says whether waypoint i is reached by a shadow
	/// move. AddRoute appends to both lists and Reset and MoveToOwner clear both, so they must stay
	/// the same length.
	/// </summary>
	private List<Vector3> m_RouteList = new List<Vector3>();

	private List<bool> m_RouteType = new List<bool>();

	public Shader m_SkeletonDefaultShader;

	public Shader m_SkeletonWithMaskShader;

	private int m_SubColor;

	private GameObject m_SoundExplosionTwice;

	public static float DelayFly
	{
		set
		{
			m_DelayFly = value;
		}
	}

	public bool IsMoving
	{
		get
		{
			return m_IsMoving;
		}
		set
		{
			m_IsMoving = value;
		}
	}

	public bool IsToBeExplode
	{
		get
		{
			return m_IsToBeExplode;
		}
		set
		{
			m_IsToBeExplode = value;
		}
	}

	public bool ExplosionLock
	{
		get
		{
			return m_ExplosionLock;
		}
		set
		{
			m_ExplosionLock = value;
		}
	}

	public bool IsInComboList
	{
		get
		{
			return m_IsInComboList;
		}
		set
		{
			m_IsInComboList = value;
		}
	}

	public bool IsFlying
	{
		get
		{
			return m_IsFlying;
		}
		set
		{
			m_IsFlying = value;
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// Returns the tile to an idle state: no route, no pending explosion or combo, unit scale and
	/// the masked material. Resetting the "Random" trigger stops a queued colour-change animation
	/// from firing later. Type, colour, m_ExplosionLock, m_IsFlying and m_CellOwner are left
	/// untouched.
	/// </summary>
	public void Reset()
	{
		m_IsMoving = false;
		m_RouteList.Clear();
		m_RouteType.Clear();
		m_IsToBeExplode = false;
		m_IsExploding = false;
		m_IsInComboList = false;
		m_IsWaitingExplosionTwice = false;
		transform.localScale = new Vector3(1f, 1f, 1f);
		GetComponent<Animator>().enabled = true;
		GetComponent<Animator>().ResetTrigger("Random");
		if (GameManager.Instance && !GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().Play("reset", 0, 0f);
		}
		EnableMask();
	}

	/// <summary>
	/// Like SetTile(FAIRY), but the friend identity is applied only when a new fairy object is
	/// created here. Unlike AddFairy, it does not register the fairy with the mission manager.
	/// </summary>
	public void SetAsFairy(bool isFacebookFriend, string uid, int type)
	{
		// Attachments are torn down while m_Type still holds the old type, because each check
		// reads it. This must stay before the m_Type assignment below.
		if (m_Type == TileType.JELLY_SPLASH)
		{
			RemoveJellySplashTile();
		}
		if (m_Type == TileType.SPIDER)
		{
			RemoveSpiderTile();
		}
		if (m_Type == TileType.CANDYBAG)
		{
			RemoveCandyBag();
		}
		if (m_Type == TileType.FAIRY)
		{
			RemoveFairy();
		}
		if (IsCreamCake())
		{
			RemoveCreamCake();
		}
		m_Type = TileType.FAIRY;
		m_Color = 0;
		// The sprite is cleared because the fairy child object does the drawing.
		transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = null;
		if (m_Fairy == null)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(m_FairyPrefab, transform.position, Quaternion.identity);
			go.transform.parent = transform;
			m_Fairy = go.GetComponent<Fairy>();
			if (isFacebookFriend)
			{
				m_Fairy.SetFacebookFriend(uid);
			}
			else
			{
				m_Fairy.SetVirtualFriend(type);
			}
		}
	}

	/// <summary>
	/// Changes the tile to type and color. Old attachments are removed first, then the sprite is
	/// chosen by type, and m_Color is normalised so that types without a colour hold -1.
	/// </summary>
	public void SetTile(TileType type, int color = 0)
	{
		// Same teardown as SetAsFairy, and it must precede the type assignment below for the same
		// reason.
		if (m_Type == TileType.JELLY_SPLASH)
		{
			RemoveJellySplashTile();
		}
		if (m_Type == TileType.SPIDER)
		{
			RemoveSpiderTile();
		}
		if (m_Type == TileType.CANDYBAG)
		{
			RemoveCandyBag();
		}
		if (m_Type == TileType.FAIRY)
		{
			RemoveFairy();
		}
		if (IsCreamCake())
		{
			RemoveCreamCake();
		}
		m_Type = type;
		m_Color = color;
		switch (type)
		{
		case TileType.COLOR:
			// For the coloured types, color must be a valid index into the matching sprite array;
			// for example SetTile(VERTICAL, 2) shows m_VerticalSprites[2]. An out-of-range colour
			// throws here.
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_NormalSprites[color];
			break;
		case TileType.VERTICAL:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_VerticalSprites[color];
			break;
		case TileType.HORIZONAL:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_HorizonalSprites[color];
			break;
		case TileType.WRAPPED:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_WrappedSprites[color];
			break;
		case TileType.BOMB:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_BombSprites;
			m_Color = -1;
			break;
		case TileType.BUTTERFLY:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_ButterFlySprites;
			m_Color = -1;
			break;
		case TileType.NUTELLA:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_NutellaSprites;
			m_Color = -1;
			break;
		case TileType.SPIDER:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = null;
			m_Color = -1;
			// AddSpiderTile builds a spider child only if none exists. The teardown above has
			// already destroyed any spider when the old type was SPIDER.
			AddSpiderTile();
			break;
		case TileType.ICE_CUBE1:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_IceCubeSprite[0];
			m_Color = -1;
			break;
		case TileType.ICE_CUBE2:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_IceCubeSprite[1];
			m_Color = -1;
			break;
		case TileType.ICE_CUBE3:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_IceCubeSprite[2];
			m_Color = -1;
			break;
		case TileType.ICE_CUBE4:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_IceCubeSprite[3];
			m_Color = -1;
			break;
		case TileType.JAM:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_JamSprite;
			m_Color = -1;
			break;
		case TileType.RANDOM:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_RandomSprite;
			m_Color = -1;
			break;
		case TileType.CREAMCAKE_1:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = null;
			// AddCreamCake reads m_Type to pick the cake stage, which is why m_Type is assigned
			// before this switch. Any previous cake was destroyed above, so a fresh one is built
			// at the new stage.
			AddCreamCake();
			m_Color = -1;
			break;
		case TileType.CREAMCAKE_2:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = null;
			AddCreamCake();
			m_Color = -1;
			break;
		case TileType.CREAMCAKE_3:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = null;
			AddCreamCake();
			m_Color = -1;
			break;
		case TileType.CANDYBAG:
			// A colour of -1 becomes 0 so that the bag child and a later BagSpawn receive a usable
			// colour. AddCandyBag reads m_Color, so the assignment must come first.
			if (color == -1)
			{
				color = 0;
			}
			m_Color = color;
			AddCandyBag();
			break;
		case TileType.CHESIRE:
			// For CHESIRE the colour is a turn count, clamped at 0 and shown on a label.
			// SetTile(CHESIRE, 3) shows 3, and each CheshireCountdown lowers it by one.
			if (color < 0)
			{
				color = 0;
			}
			m_Color = color;
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_ChesireSprite;
			SetChesireCounter(color);
			break;
		case TileType.CHOCOLATE:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_ChocolateSprite;
			break;
		case TileType.CHOCOLATE_BALL:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_ChocolateBallSprite;
			// The fixed value 6 lies outside the six candy colours 0..5, so GetEffectColor returns
			// white for it and coChangeColor never produces it.
			m_Color = 6;
			break;
		case TileType.FAIRY:
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = null;
			// This path registers the fairy with the mission manager through AddFairy but sets no
			// friend identity, unlike SetAsFairy.
			AddFairy();
			break;
		}
		// Any other type drops the counter label, so a tile that stops being CHESIRE loses it.
		if (!IsChesire())
		{
			RemoveCheshireLabel();
		}
	}

	/// <summary>
	/// Entry point for hitting the tile. Fairies ignore hits. Jelly splashes and spiders react and
	/// stay on the board. Ice cubes and cream cakes lose one stage per hit until the last stage.
	/// Everything else goes to Explode.
	/// </summary>
	public void StartExplode(bool move = false, Vector3 target = default(Vector3), bool playExplosionEffect = true)
	{
		if (IsFairy())
		{
			return;
		}
		// A colour tile is credited once: not again while it is exploding or locked.
		if (IsColor() && ProfileManager.Instance && !m_IsExploding && !m_ExplosionLock)
		{
			ProfileManager.Instance.questManager.OnCandyCollected(m_Color);
		}
		// Colour credit above is already guarded. From here on, a tile that is exploding or locked
		// ignores the hit completely.
		if (m_IsExploding || m_ExplosionLock)
		{
			return;
		}
		if (IsJellySplash())
		{
			StartCoroutine(ExplodeJellySplash());
		}
		else if (IsSpider())
		{
			StartCoroutine(ExplodeSpider());
		}
		else if (IsCandyBag())
		{
			StartCoroutine(Explode(move, target, playExplosionEffect));
		}
		else if (IsIceCube())
		{
			// The ice-break effect plays on every hit, including the final one.
			GameObject go = SimplePool.Spawn("FxIceBreak", transform.position, Quaternion.identity);
			go.GetComponent<FxIceBreak>().Play(2, 1);
			// ICE_CUBE1 is the last layer: it is removed and credited to the quest. Higher layers
			// step down one level each hit, so ICE_CUBE3 takes three hits (3 → 2 → 1 → removed).
			if (m_Type == TileType.ICE_CUBE1)
			{
				StartCoroutine(Explode(move, target, playExplosionEffect));
				if (ProfileManager.Instance)
				{
					ProfileManager.Instance.questManager.OnIceCubeCollected();
				}
			}
			else
			{
				StartCoroutine(ExplodeIceCube());
			}
		}
		else if (IsCreamCake())
		{
			// Cream cake runs 1 → 2 → 3 through ExplodeCreamCake; only a hit on stage 3 removes
			// it, so three hits in total.
			if (m_Type == TileType.CREAMCAKE_3)
			{
				StartCoroutine(Explode(move, target, playExplosionEffect));
				if (ProfileManager.Instance)
				{
					ProfileManager.Instance.questManager.OnCreamCakeCollected();
				}
			}
			else
			{
				StartCoroutine(ExplodeCreamCake());
			}
		}
		else if (IsChesire())
		{
			StartCoroutine(Explode(move, target, playExplosionEffect));
		}
		else
		{
			StartCoroutine(Explode(move, target, playExplosionEffect));
		}
	}

	/// <summary>
	/// Plays explosion variant 2 on turn 0 and variant 1 otherwise. It waits for the board to
	/// finish spawning a random jelly before clearing m_IsExploding, so further hits are ignored
	/// until then. The tile itself stays on the board.
	/// </summary>
	private IEnumerator ExplodeJellySplash()
	{
		m_IsExploding = true;
		if (GameManager.Instance.BoardInstance.GetTurn() == 0)
		{
			m_JellySplash.PlayExplosion(2);
		}
		else
		{
			m_JellySplash.PlayExplosion(1);
		}
		yield return Yielders.EndOfFrame;
		yield return StartCoroutine(GameManager.Instance.BoardInstance.SpawnRandomJelly(transform.position));
		yield return Yielders.EndOfFrame;
		m_IsExploding = false;
		yield return Yielders.EndOfFrame;
	}

	/// <summary>
	/// The board's SpiderHit flag is set before the hit animation. The spider tile survives, and
	/// the explode gate stays closed for one frame.
	/// </summary>
	private IEnumerator ExplodeSpider()
	{
		GameManager.Instance.BoardInstance.SpiderHit = true;
		m_IsExploding = true;
		m_Spider.PlayHitAnimation();
		yield return Yielders.EndOfFrame;
		m_IsExploding = false;
		yield return Yielders.EndOfFrame;
	}

	private IEnumerator ExplodeCandyBag()
	{
		m_IsExploding = true;
		yield return Yielders.EndOfFrame;
		GameManager.Instance.BoardInstance.BagSpawn(m_CellOwner.m_Pos, m_SubColor);
		yield return Yielders.EndOfFrame;
		m_IsExploding = false;
		yield return Yielders.EndOfFrame;
	}

	/// <summary>
	/// Downgrades through SetTile, which also resets m_Color to -1. An extra FxIceBreak is spawned
	/// here on top of the one StartExplode plays. ICE_CUBE1 never arrives here because StartExplode
	/// sends it to Explode.
	/// </summary>
	private IEnumerator ExplodeIceCube()
	{
		m_IsExploding = true;
		switch (m_Type)
		{
		case TileType.ICE_CUBE2:
			SetTile(TileType.ICE_CUBE1);
			SimplePool.Spawn("FxIceBreak", transform.position, Quaternion.identity);
			break;
		case TileType.ICE_CUBE3:
			SetTile(TileType.ICE_CUBE2);
			SimplePool.Spawn("FxIceBreak", transform.position, Quaternion.identity);
			break;
		case TileType.ICE_CUBE4:
			SetTile(TileType.ICE_CUBE3);
			SimplePool.Spawn("FxIceBreak", transform.position, Quaternion.identity);
			break;
		}
		yield return Yielders.EndOfFrame;
		m_IsExploding = false;
		yield return Yielders.EndOfFrame;
	}

	private IEnumerator ExplodeCreamCake()
	{
		m_IsExploding = true;
		// m_Type is changed directly rather than through SetTile, so the existing cake child is
		// kept and animated to its next stage instead of being destroyed and rebuilt.
		switch (m_Type)
		{
		case TileType.CREAMCAKE_1:
			m_CreamCake.Play12();
			m_Type = TileType.CREAMCAKE_2;
			break;
		case TileType.CREAMCAKE_2:
			m_CreamCake.Play23();
			m_Type = TileType.CREAMCAKE_3;
			break;
		}
		yield return Yielders.EndOfFrame;
		m_IsExploding = false;
		yield return Yielders.EndOfFrame;
	}

	/// <summary>
	/// Removes the tile. The move score and board notification run first, and the cell link is cut
	/// before the first yield, so the board sees the cell empty in the same frame. After one frame
	/// it applies type-specific board effects at the saved cell, adds score, optionally slides to
	/// target, then flies to a mission target or plays its explosion, and finally despawns.
	/// </summary>
	private IEnumerator Explode(bool move, Vector3 target, bool playExplosionEffect)
	{
		m_IsExploding = true;
		GameManager.Instance.BoardInstance.AddMoveScore(1);
		GameManager.Instance.BoardInstance.ExplodeTile(this);
		// Keeps the cell after m_CellOwner is nulled; the positions and the formation check below
		// read it.
		Cell saveOwer = null;
		// A wrapped tile explodes in two passes. The first pass shows the plain sprite, keeps its
		// cell and stays alive (see the end). The second pass frees the cell. StartExplode ignores
		// calls while m_IsExploding, so the second pass can only start after the first coroutine
		// has finished.
		if (IsWrapped())
		{
			if (!m_IsWaitingExplosionTwice)
			{
				// First pass: the tile shows its plain sprite of the same colour, is flagged as
				// pending, and keeps its cell until a second StartExplode arrives.
				transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sprite = m_NormalSprites[m_Color];
				m_IsToBeExplode = true;
				m_IsWaitingExplosionTwice = true;
				saveOwer = m_CellOwner;
				PlayWaitingExplode();
				// CauseCellExplode equals IsMoveable, so only movable types make their cell
				// explode; obstacles such as ice or jam do not.
				if (CauseCellExplode())
				{
					m_CellOwner.Explode();
				}
			}
			else
			{
				if (CauseCellExplode())
				{
					m_CellOwner.Explode();
				}
				m_CellOwner.m_Tile = null;
				saveOwer = m_CellOwner;
				m_CellOwner = null;
				m_IsWaitingExplosionTwice = false;
				if (m_SoundExplosionTwice)
				{
					m_SoundExplosionTwice = null;
				}
				m_IsToBeExplode = false;
			}
		}
		else
		{
			if (CauseCellExplode())
			{
				m_CellOwner.Explode();
			}
			m_CellOwner.m_Tile = null;
			saveOwer = m_CellOwner;
			m_CellOwner = null;
		}
		yield return Yielders.EndOfFrame;
		// These checks use the unchanged m_Type and the saved cell, because m_CellOwner may
		// already be null.
		if (m_Type == TileType.JAM)
		{
			GameManager.Instance.BoardInstance.IsJamExploded = true;
		}
		if (m_Type == TileType.NUTELLA)
		{
			GameManager.Instance.BoardInstance.MakeNutellaSquare(saveOwer.m_Pos);
		}
		if (m_Type == TileType.CANDYBAG)
		{
			GameManager.Instance.BoardInstance.BagSpawn(saveOwer.m_Pos, m_Color);
		}
		// A chocolate ball plays its sound, credits the quest and makes a small nutella square at
		// its old cell.
		if (m_Type == TileType.CHOCOLATE_BALL)
		{
			SoundManager.Instance.PlayChocolate();
			if (ProfileManager.Instance)
			{
				ProfileManager.Instance.questManager.OnChocoBallCollected();
			}
			GameManager.Instance.BoardInstance.MakeNutellaSquareSmall(saveOwer.m_Pos);
		}
		if (playExplosionEffect)
		{
			PlayExplosionEffect();
		}
		// A colour tile earns score only if its cell was not selected in a formation. Striped,
		// wrapped and bomb tiles earn their own type score regardless.
		if (!saveOwer.IsSelectedInFomation && IsColor())
		{
			GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.COLOR_TILE);
		}
		if (IsStripped())
		{
			GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.STRIPPED_TILE);
		}
		else if (IsWrapped())
		{
			GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.WRAPPED_TILE);
		}
		else if (IsBomb())
		{
			GameManager.Instance.MissionMgrInstance.AddScore(ScoreConfig.BOMB_TILE);
		}
		Vector3 targetPos = Vector3.zero;
		int orderID = 0;
		// Slides to target over 0.4 s: time × 2.5 maps 0..0.4 onto 0..1. In playtest, time jumps
		// by 0.4 per iteration, so the slide completes in two iterations because Lerp clamps past
		// 1.
		if (move)
		{
			Transform image = transform.FindChild("TileImage");
			image.GetComponent<SpriteRenderer>().material.color = new Color(255f, 255f, 255f, 255f);
			Vector3 startPos = transform.position;
			targetPos = target;
			float time = 0f;
			while (time <= 0.4f)
			{
				if (GameManager.Instance.BoardInstance.IsPlaytest)
				{
					time += 0.4f;
				}
				else
				{
					time += Time.deltaTime;
				}
				transform.position = Vector3.Lerp(startPos, target, time * 2.5f);
				yield return Yielders.EndOfFrame;
			}
			image.GetComponent<SpriteRenderer>().material.color = new Color(1f, 1f, 1f, 1f);
		}
		bool cheshireMode = false;
		// A Cheshire tile flies straight to the given target with no delay. Other types ask
		// WillBeEarn, which fills targetPos, orderID and cheshireMode through ref. Moved tiles
		// then wait on the shared stagger delay, and unmoved ones fly at once.
		if (IsChesire())
		{
			yield return StartCoroutine(FlyToTarget(target, 0f));
		}
		else if (GameManager.Instance.MissionMgrInstance.WillBeEarn(m_Type, m_Color, ref targetPos, ref orderID, ref cheshireMode))
		{
			if (move)
			{
				if (!GameManager.Instance.BoardInstance.IsPlaytest)
				{
					m_DelayFly += 0.1f;
				}
				yield return StartCoroutine(FlyToTarget(targetPos, m_DelayFly, orderID, cheshireMode));
			}
			else
			{
				yield return StartCoroutine(FlyToTarget(targetPos, 0f, orderID, cheshireMode));
			}
		}
		else if (!move && !m_IsWaitingExplosionTwice)
		{
			PlayExplosion();
			if (!GameManager.Instance.BoardInstance.IsPlaytest)
			{
				yield return Yielders.Get(0.5f);
			}
			else
			{
				yield return Yielders.EndOfFrame;
			}
		}
		m_IsExploding = false;
		// On a wrapped tile's first pass the object stays alive so the second StartExplode can run
		// on it.
		if (!m_IsWaitingExplosionTwice)
		{
			SimplePool.Despawn(gameObject);
		}
	}

	/// <summary>
	/// Replays the queued route. Trailing waypoints within 0.1 of the one before are dropped, so
	/// [A, B, B] becomes [A, B]. Runs of repeated positions then collapse into one node whose delay
	/// counts the repeats. Move nodes accelerate along each segment, and delay nodes pause.
	/// </summary>
	private IEnumerator MoveToOwner(float delay = 0f, RoutineWaiter.TaskCompleteDelegate onReachTarget = null)
	{
		IsMoving = true;
		yield return Yielders.Get(delay);
		while (m_RouteList.Count >= 2)
		{
			int last = m_RouteList.Count - 1;
			float mag = (m_RouteList[last] - m_RouteList[last - 1]).magnitude;
			if (mag < 0.1f)
			{
				m_RouteList.RemoveAt(last);
				m_RouteType.RemoveAt(last);
			}
			else
			{
				break;
			}
		}
		List<PathNode> routeRuntime = new List<PathNode>();
		for (int i = 0; i < m_RouteList.Count; i++)
		{
			bool hasShadow = m_RouteType[i];
			int wait = 0;
			// Example with the tile at A and route [A, A, B]: at i = 0 the position matches, so
			// wait = 1. At j = 0 the next A also matches, so wait = 2, and B ends the run with i =
			// 1, giving node (A, 2, type[0]). B then becomes (B, 0).
			if ((i == 0 && (transform.position - m_RouteList[i]).magnitude < 0.1f) || (i > 0 && (m_RouteList[i] - m_RouteList[i - 1]).magnitude < 0.1f))
			{
				wait++;
				int j;
				for (j = i; j < m_RouteList.Count - 1; j++)
				{
					if (!((m_RouteList[j + 1] - m_RouteList[j]).magnitude < 0.1f))
					{
						break;
					}
					wait++;
				}
				i = j;
			}
			routeRuntime.Add(new PathNode(m_RouteList[i], wait, hasShadow));
		}
		// Speed is reset only here, so acceleration carries over between segments and pauses.
		m_Speed = m_StartSpeed;
		for (int k = 0; k < routeRuntime.Count; k++)
		{
			if (routeRuntime[k].delay == 0)
			{
				// For a shadow move, the tile slides one cell down from its previous point.
				// Meanwhile a pooled copy, parented to it, starts one cell above the new node and
				// moves along with it. After arrival the tile jumps to the node and the copy is
				// returned to the pool.
				if (routeRuntime[k].hasShadow)
				{
					Vector3 target = transform.position - new Vector3(0f, Board.m_CellSize, 0f);
					Vector3 direction = target - transform.position;
					Vector3 start = transform.position;
					if (k > 0)
					{
						target = routeRuntime[k - 1].position - new Vector3(0f, Board.m_CellSize, 0f);
						direction = (target - routeRuntime[k - 1].position).normalized;
						start = routeRuntime[k - 1].position;
					}
					GameObject shadowTile = SimplePool.Spawn("Tile", routeRuntime[k].position + new Vector3(0f, Board.m_CellSize, 0f) + (transform.position - start), Quaternion.identity);
					shadowTile.transform.parent = transform;
					if (IsFairy())
					{
						shadowTile.GetComponent<Tile>().SetAsFairy(m_Fairy.m_IsFacebookFriend, m_Fairy.m_Uid, m_Fairy.m_Type);
					}
					else
					{
						shadowTile.GetComponent<Tile>().SetTile(m_Type, m_Color);
					}
					bool reached = false;
					while (!reached)
					{
						// Speed is reset only once per route and grows by m_Accelerator (20) per second
						// across all segments, so later segments run faster than earlier ones.
						transform.position = transform.position + m_Speed * direction * Time.deltaTime;
						m_Speed += m_Accelerator * Time.deltaTime;
						if ((transform.position - start).magnitude >= (target - start).magnitude)
						{
							reached = true;
						}
						if (k == routeRuntime.Count - 1 && reached)
						{
							transform.position = target;
						}
						yield return Yielders.EndOfFrame;
					}
					// Jumps to the node while keeping any distance travelled past the target.
					transform.position = routeRuntime[k].position + (transform.position - target);
					shadowTile.transform.parent = null;
					SimplePool.Despawn(shadowTile);
				}
				else
				{
					Vector3 target = routeRuntime[k].position;
					Vector3 direction = target - transform.position;
					Vector3 start = transform.position;
					if (k > 0)
					{
						direction = (target - routeRuntime[k - 1].position).normalized;
						start = routeRuntime[k - 1].position;
					}
					bool reached = false;
					while (!reached)
					{
						transform.position = transform.position + m_Speed * direction * Time.deltaTime;
						m_Speed += m_Accelerator * Time.deltaTime;
						// At the last node the tile snaps exactly onto it. If the next node is
						// also a move, the overshoot is carried along the next direction so motion
						// continues without a stall; before a delay node the overshoot is kept as
						// is.
						if ((transform.position - start).magnitude >= (target - start).magnitude)
						{
							reached = true;
							if (k == routeRuntime.Count - 1)
							{
								transform.position = target;
							}
							else if (routeRuntime[k + 1].delay == 0)
							{
								float over = (transform.position - start).magnitude - (target - start).magnitude;
								Vector3 toward = (routeRuntime[k + 1].position - target).normalized;
								transform.position = target + over * toward.normalized;
							}
						}
						yield return Yielders.EndOfFrame;
					}
				}
				continue;
			}
			// Pauses for CellSize / speed × delay / 2 seconds, which is half the time needed to
			// cross delay cells at the current speed. With speed 8 and delay 2 that is CellSize /
			// 8 seconds, followed by one more frame.
			yield return Yielders.Get(Board.m_CellSize / m_Speed * routeRuntime[k].delay / 2f);
			yield return Yielders.EndOfFrame;
		}
		m_RouteList.Clear();
		m_RouteType.Clear();
		// A tile that is about to explode skips the landing animation and the drop sound.
		if (!IsToBeExplode)
		{
			if (!GameManager.Instance.BoardInstance.IsPlaytest)
			{
				GetComponent<Animator>().Play("endMove", 0, 0f);
			}
			SoundManager.Instance.PlayCandyDropDown();
		}
		IsMoving = false;
		// The callback runs after IsMoving is cleared, so callers see the tile as settled.
		if (onReachTarget != null)
		{
			onReachTarget();
		}
		// With no owner at the end of a route, a fairy plays its release and a Cheshire tile is
		// despawned at once.
		if (m_CellOwner == null)
		{
			if (IsFairy())
			{
				StartCoroutine(OnFairyRelease());
			}
			if (IsChesire())
			{
				ChesireTakeDown();
			}
		}
	}

	public void StartMoveToOwner(float delay = 0f, RoutineWaiter.TaskCompleteDelegate onReachTarget = null)
	{
		StartCoroutine(MoveToOwner(delay, onReachTarget));
	}

	public bool IsColor()
	{
		return m_Type == TileType.COLOR;
	}

	public bool IsStripped()
	{
		return m_Type == TileType.HORIZONAL || m_Type == TileType.VERTICAL;
	}

	public bool IsVertical()
	{
		return m_Type == TileType.VERTICAL;
	}

	public bool IsHorizonal()
	{
		return m_Type == TileType.HORIZONAL;
	}

	public bool IsWrapped()
	{
		return m_Type == TileType.WRAPPED;
	}

	public bool IsBomb()
	{
		return m_Type == TileType.BOMB;
	}

	public bool IsButterFly()
	{
		return m_Type == TileType.BUTTERFLY;
	}

	public bool IsChesire()
	{
		return m_Type == TileType.CHESIRE;
	}

	public bool IsFairy()
	{
		return m_Type == TileType.FAIRY;
	}

	public bool IsNutella()
	{
		return m_Type == TileType.NUTELLA;
	}

	/// <summary>
	/// Parses only the first six hex digits as red, green and blue; alpha is always 255 and later
	/// characters are ignored. byte.Parse throws on non-hex text or strings shorter than six
	/// characters.
	/// </summary>
	private Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		return new Color32(r, g, b, byte.MaxValue);
	}

	/// <summary>
	/// Does nothing in playtest. Candy-type tiles get a pooled SingleExplosion at z -0.2, tinted by
	/// m_Color and despawned by the board after 1 s; candy bags play their own explosion.
	/// </summary>
	public void PlayExplosionEffect()
	{
		if (GameManager.Instance.BoardInstance.IsPlaytest)
		{
			return;
		}
		if (m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL)
		{
			GameObject explosion = SimplePool.Spawn("SingleExplosion", Vector3.zero, Quaternion.identity);
			Vector3 position = transform.position;
			position.z = -0.2f;
			explosion.transform.position = position;
			explosion.GetComponent<Explosion>().PlaySingleExplosion(m_Color);
			GameManager.Instance.BoardInstance.Despawn(explosion, 1f);
		}
		if (m_Type == TileType.CANDYBAG)
		{
			m_CandyBag.PlayExplosion();
		}
	}

	/// <summary>
	/// Increments the board's FishFlying count and decrements it at the end, so the board can tell
	/// when flights are pending. DisableMask draws the tile unclipped for the flight. The sprite is
	/// re-enabled before despawn so the pooled instance comes back visible.
	/// </summary>
	private IEnumerator FlyToTarget(Vector3 target, float delay, int orderid = -1, bool cheshireMode = false)
	{
		GameManager.Instance.BoardInstance.FishFlying++;
		IsFlying = true;
		yield return Yielders.Get(delay);
		DisableMask();
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			RemoveCheshireLabel();
			yield return StartCoroutine(GetComponent<Flyer>().FlyToTargetOneSide(target));
		}
		// Cheshire hides its sprite, spawns its effect, waits 0.2 s and switches the mission into
		// cheshire mode. Every other type except fairy credits the mission through OnTileEarn.
		if (IsChesire())
		{
			transform.FindChild("TileImage").GetComponent<SpriteRenderer>().enabled = false;
			GameObject prefab = Resources.Load<GameObject>("Effect/FxCheshireExplosion");
			UnityEngine.Object.Instantiate(prefab, transform.position, Quaternion.identity);
			yield return Yielders.Get(0.2f);
			GameManager.Instance.MissionMgrInstance.EnterCheshrieMode();
			if (ProfileManager.Instance)
			{
				ProfileManager.Instance.questManager.OnCheshireCollected();
			}
		}
		else if (!IsFairy())
		{
			GameManager.Instance.MissionMgrInstance.OnTileEarn(m_Type, m_Color, orderid, cheshireMode);
		}
		transform.FindChild("TileImage").GetComponent<SpriteRenderer>().enabled = true;
		SimplePool.Despawn(gameObject);
		IsFlying = false;
		GameManager.Instance.BoardInstance.FishFlying--;
	}

	public void StartFlyToTarget(Vector3 target, float delay = 0f, int orderid = -1)
	{
		StartCoroutine(FlyToTarget(target, delay, orderid));
	}

	/// <summary>
	/// The mask is off during the flight and back on after arrival. Unlike FlyToTarget, the tile is
	/// not despawned.
	/// </summary>
	private IEnumerator FlyToBottle(Vector3 target, RoutineWaiter.TaskCompleteDelegate onReachTarget = null)
	{
		DisableMask();
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			yield return StartCoroutine(GetComponent<Flyer>().FlyToBottle(target, 0.6f));
		}
		EnableMask();
		if (onReachTarget != null)
		{
			onReachTarget();
		}
	}

	public void StartFlyToBottle(Vector3 target, RoutineWaiter.TaskCompleteDelegate onReachTarget = null)
	{
		StartCoroutine(FlyToBottle(target, onReachTarget));
	}

	/// <summary>
	/// The wrong-match sound plays even in playtest; only the animator trigger is skipped. The
	/// other three directions follow the same pattern.
	/// </summary>
	public void PlayMissUp()
	{
		SoundManager.Instance.PlayMatchWrong();
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetTrigger("MissUp");
		}
	}

	public void PlayMissDown()
	{
		SoundManager.Instance.PlayMatchWrong();
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetTrigger("MissDown");
		}
	}

	public void PlayMissLeft()
	{
		SoundManager.Instance.PlayMatchWrong();
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetTrigger("MissLeft");
		}
	}

	public void PlayMissRight()
	{
		SoundManager.Instance.PlayMatchWrong();
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetTrigger("MissRight");
		}
	}

	public void PlayComboApper()
	{
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetTrigger("ComboAppear");
		}
		if (IsStripped())
		{
			SoundManager.Instance.PlayStrip();
		}
		if (IsWrapped())
		{
			SoundManager.Instance.PlayWrapped();
		}
	}

	public void PlayWaitingExplode()
	{
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetTrigger("ExplosionWaiting");
		}
	}

	public void PlayExplosion()
	{
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetTrigger("Explosion");
		}
	}

	/// <summary>
	/// The SelfieLoop bool set before the Selfie trigger decides whether the animation loops;
	/// StopSelfieLoop clears it.
	/// </summary>
	public void PlaySelfie()
	{
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetBool("SelfieLoop", false);
			GetComponent<Animator>().SetTrigger("Selfie");
		}
	}

	public void PlaySelfieLoop()
	{
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetBool("SelfieLoop", true);
			GetComponent<Animator>().SetTrigger("Selfie");
		}
	}

	public void StopSelfieLoop()
	{
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().SetBool("SelfieLoop", false);
		}
	}

	/// <summary>
	/// Maps candy colours 0..5 to fixed hex colours. Any other value, such as -1 or a chocolate
	/// ball's 6, gives white.
	/// </summary>
	public Color GetEffectColor()
	{
		switch (m_Color)
		{
		case 0:
			return HexToColor("0093FFFF");
		case 1:
			return HexToColor("FF7A00FF");
		case 2:
			return HexToColor("FF00FFFF");
		case 3:
			return HexToColor("1EA200FF");
		case 4:
			return HexToColor("FF0000FF");
		case 5:
			return HexToColor("FFE300FF");
		default:
			return Color.white;
		}
	}

	/// <summary>
	/// Appends a waypoint for MoveToOwner. type true marks it as a shadow move.
	/// </summary>
	public void AddRoute(Vector3 pos, bool type = false)
	{
		m_RouteList.Add(pos);
		m_RouteType.Add(type);
	}

	public int GetRouteNodeCount()
	{
		return m_RouteList.Count;
	}

	/// <summary>
	/// Falls back to the current position when no waypoint is queued, so callers can chain the next
	/// waypoint from where the tile will end.
	/// </summary>
	public Vector3 GetLastRoute()
	{
		if (m_RouteList.Count > 0)
		{
			return m_RouteList[m_RouteList.Count - 1];
		}
		return transform.position;
	}

	/// <summary>
	/// Swaps to the default sprite material with sortingOrder 10 so the tile draws unclipped above
	/// the board, and does the same for a cream-cake child. EnableMask reverts both to the masked
	/// material and order 0.
	/// </summary>
	public void DisableMask()
	{
		transform.FindChild("TileImage").GetComponent<SpriteRenderer>().material = Resources.Load<Material>("Materials/SpriteDefault");
		transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sortingOrder = 10;
		if (m_CreamCake != null)
		{
			m_CreamCake.GetComponent<Renderer>().sortingOrder = 10;
			m_CreamCake.GetComponent<Renderer>().material.shader = m_SkeletonDefaultShader;
		}
	}

	public void EnableMask()
	{
		transform.FindChild("TileImage").GetComponent<SpriteRenderer>().material = Resources.Load<Material>("Materials/SpriteWithMask");
		transform.FindChild("TileImage").GetComponent<SpriteRenderer>().sortingOrder = 0;
		if (m_CreamCake != null)
		{
			m_CreamCake.GetComponent<Renderer>().sortingOrder = 0;
			m_CreamCake.GetComponent<Renderer>().material.shader = m_SkeletonWithMaskShader;
		}
	}

	public void PlayComboNote()
	{
		if (!GameManager.Instance.BoardInstance.IsPlaytest)
		{
			GetComponent<Animator>().Play("comboNote", 0, 0f);
		}
	}

	/// <summary>
	/// Spawned at z -6, in front of the board. The effect is instantiated rather than pooled and
	/// destroyed after 0.5 s.
	/// </summary>
	public void PlayButterflyFX()
	{
		GameObject prefab = Resources.Load<GameObject>("Effect/fxButterfly");
		Vector3 position = transform.position;
		position.z = -6f;
		GameObject fx = (GameObject)UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
		UnityEngine.Object.Destroy(fx, 0.5f);
	}

	/// <summary>
	/// Also decides CauseCellExplode. Jelly splash, spider, ice, jam, random and chocolate are
	/// excluded.
	/// </summary>
	public bool IsMoveable()
	{
		return m_Type == TileType.COLOR || m_Type == TileType.HORIZONAL || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.BOMB || m_Type == TileType.BUTTERFLY || IsCreamCake() || m_Type == TileType.CANDYBAG || m_Type == TileType.NUTELLA || m_Type == TileType.CHESIRE || m_Type == TileType.CHOCOLATE_BALL || m_Type == TileType.FAIRY;
	}

	public bool IsJellySplash()
	{
		return m_Type == TileType.JELLY_SPLASH;
	}

	public bool IsIceCube()
	{
		return m_Type == TileType.ICE_CUBE1 || m_Type == TileType.ICE_CUBE2 || m_Type == TileType.ICE_CUBE3 || m_Type == TileType.ICE_CUBE4;
	}

	public bool IsJam()
	{
		return m_Type == TileType.JAM;
	}

	public bool IsRandom()
	{
		return m_Type == TileType.RANDOM;
	}

	public bool IsCreamCake()
	{
		return m_Type == TileType.CREAMCAKE_1 || m_Type == TileType.CREAMCAKE_2 || m_Type == TileType.CREAMCAKE_3;
	}

	public bool IsSpider()
	{
		return m_Type == TileType.SPIDER;
	}

	public bool IsCandyBag()
	{
		return m_Type == TileType.CANDYBAG;
	}

	public bool IsChocolateBall()
	{
		return m_Type == TileType.CHOCOLATE_BALL;
	}

	public bool IsReplaceAbleByCandyBag()
	{
		return m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL;
	}

	public bool IsMatchable()
	{
		return m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL || m_Type == TileType.CHOCOLATE_BALL;
	}

	public bool IsAffectedBySpider()
	{
		return m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL || m_Type == TileType.CHOCOLATE_BALL || IsCreamCake();
	}

	public bool IsExplodeInCombo()
	{
		return m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL || m_Type == TileType.NUTELLA || IsIceCube() || IsCreamCake() || IsJam() || IsChocolateBall() || IsSpider();
	}

	/// <summary>
	/// Every type except Cheshire, fairy and spider counts as affected.
	/// </summary>
	public bool IsAffectedByBoost()
	{
		return m_Type != TileType.CHESIRE && m_Type != TileType.FAIRY && m_Type != TileType.SPIDER;
	}

	public bool IsShufferAble()
	{
		return m_Type == TileType.COLOR;
	}

	public bool IsCandy()
	{
		return m_Type == TileType.COLOR || m_Type == TileType.VERTICAL || m_Type == TileType.WRAPPED || m_Type == TileType.HORIZONAL;
	}

	private IEnumerator ChesireTakeDownRoutine()
	{
		Vector3 start = transform.position;
		Vector3 target = transform.position - new Vector3(0f, Board.m_CellSize);
		float mul = 1f;
		if (!Mathf.Approximately(start.x, target.x) && !Mathf.Approximately(start.y, target.y))
		{
			mul = 1f / Mathf.Sqrt(2f);
		}
		float time = 0f;
		Vector3 move_target = start - new Vector3(0f, Board.m_CellSize);
		while (time <= 1f)
		{
			time += Time.deltaTime * 8f * mul;
			transform.position = Vector3.Lerp(start, move_target, time);
			yield return Yielders.EndOfFrame;
		}
		transform.position = target;
		SimplePool.Despawn(gameObject);
	}

	public void ChesireTakeDown()
	{
		SimplePool.Despawn(gameObject);
	}

	/// <summary>
	/// The label is created once, named "CheshireLabel" so later FindChild calls locate it, and
	/// placed 0.1 in front of the tile before the count is shown.
	/// </summary>
	public void SetChesireCounter(int turnsLeft)
	{
		if (transform.FindChild("CheshireLabel") == null)
		{
			GameObject prefab = Resources.Load<GameObject>("Prefab/CheshireLabel");
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, transform.position + new Vector3(0f, 0f, -0.1f), Quaternion.identity);
			go.transform.parent = transform;
			go.name = "CheshireLabel";
		}
		ChesireLabel label = transform.FindChild("CheshireLabel").GetComponent<ChesireLabel>();
		label.SetTurnLeft(turnsLeft);
		label.SetForceReposition(true);
	}

	public void RemoveCheshireLabel()
	{
		if (transform.FindChild("CheshireLabel") != null)
		{
			UnityEngine.Object.Destroy(transform.FindChild("CheshireLabel").gameObject);
		}
	}

	/// <summary>
	/// Uses m_Color as the turn counter; there is no lower bound, so 0 becomes -1. The Test variant
	/// only decrements, with no animation and no label update.
	/// </summary>
	public void CheshireCountdown()
	{
		PlaySelfie();
		m_Color--;
		SetChesireCounter(m_Color);
	}

	public void CheshireCountdownTest()
	{
		m_Color--;
	}

	private void AddSpiderTile()
	{
		if (m_Spider == null)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(m_SpiderPrefab, transform.position, Quaternion.identity);
			go.transform.parent = transform;
			m_Spider = go.GetComponent<Spider>();
		}
	}

	private void RemoveSpiderTile()
	{
		if (m_Spider != null)
		{
			UnityEngine.Object.Destroy(m_Spider.gameObject);
			m_Spider = null;
		}
	}

	/// <summary>
	/// A new fairy is registered with the mission manager unless the board is in editor mode. An
	/// existing fairy is always re-registered and reactivated.
	/// </summary>
	private void AddFairy()
	{
		if (m_Fairy == null)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(m_FairyPrefab, transform.position, Quaternion.identity);
			go.transform.parent = transform;
			m_Fairy = go.GetComponent<Fairy>();
			if (!GameManager.Instance.BoardInstance.m_EditorMode)
			{
				GameManager.Instance.MissionMgrInstance.SetFairyTile(go.GetComponent<Fairy>());
			}
		}
		else
		{
			GameManager.Instance.MissionMgrInstance.SetFairyTile(m_Fairy);
			m_Fairy.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The stage (1..3) comes from m_Type, which SetTile assigns before calling here. Scale is
	/// forced to 1.
	/// </summary>
	private void AddCreamCake()
	{
		if (m_CreamCake == null)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(m_CreamCakePrefab, transform.position, Quaternion.identity);
			go.transform.parent = transform;
			m_CreamCake = go.GetComponent<CreamCake>();
			if (m_Type == TileType.CREAMCAKE_1)
			{
				m_CreamCake.SetCake(1);
			}
			else if (m_Type == TileType.CREAMCAKE_2)
			{
				m_CreamCake.SetCake(2);
			}
			else if (m_Type == TileType.CREAMCAKE_3)
			{
				m_CreamCake.SetCake(3);
			}
			m_CreamCake.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}

	private void AddCandyBag()
	{
		if (m_Spider == null)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(m_CandyBagPrefab, transform.position, Quaternion.identity);
			go.transform.parent = transform;
			m_CandyBag = go.GetComponent<CandyBag>();
			m_CandyBag.SetColor(m_Color);
		}
	}

	private void RemoveCandyBag()
	{
		if (m_CandyBag != null)
		{
			UnityEngine.Object.Destroy(m_CandyBag.gameObject);
			m_CandyBag = null;
		}
	}

	private void RemoveFairy()
	{
		if (m_Fairy != null)
		{
			UnityEngine.Object.Destroy(m_Fairy.gameObject);
			m_Fairy = null;
		}
	}

	private void RemoveCreamCake()
	{
		if (m_CreamCake != null)
		{
			UnityEngine.Object.Destroy(m_CreamCake.gameObject);
			m_CreamCake = null;
		}
	}

	private void AddJellySplashTile()
	{
		if (m_JellySplash == null)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(m_JellySplashPrefab, transform.position, Quaternion.identity);
			go.transform.parent = transform;
			m_JellySplash = go.GetComponent<JellySplash>();
		}
	}

	private void RemoveJellySplashTile()
	{
		if (m_JellySplash != null)
		{
			UnityEngine.Object.Destroy(m_JellySplash.gameObject);
			m_JellySplash = null;
		}
	}

	/// <summary>
	/// Sets the sorting order of the jelly-splash and cream-cake renderers to 0, so they draw at
	/// the base order.
	/// </summary>
	public void PutItDown()
	{
		if (m_JellySplash)
		{
			m_JellySplash.GetComponent<MeshRenderer>().sortingOrder = 0;
		}
		if (m_CreamCake != null)
		{
			m_CreamCake.GetComponent<Renderer>().sortingOrder = 0;
		}
	}

	public bool CauseCellExplode()
	{
		return IsMoveable();
	}

	/// <summary>
	/// Requires a spider child, which exists only after SetTile(SPIDER).
	/// </summary>
	public void PlaySpiderSpawn()
	{
		m_Spider.PlayShotAnimation();
	}

	/// <summary>
	/// Polls each frame until the fairy's break animation finishes, then notifies the mission
	/// manager.
	/// </summary>
	private IEnumerator OnFairyRelease()
	{
		m_Fairy.Break();
		while (!m_Fairy.IsFinishBreakAnim())
		{
			yield return Yielders.EndOfFrame;
		}
		GameManager.Instance.MissionMgrInstance.OnFairyRelease(this);
	}

	/// <summary>
	/// Triggers "Random", waits 0.2 s, then rerolls until it gets a colour 0..5 different from the
	/// current one. Random.Range with ints excludes 6, so an old colour of 3 yields 0, 1, 2, 4 or
	/// 5. The tile then becomes a plain COLOR tile.
	/// </summary>
	public IEnumerator coChangeColor()
	{
		yield return Yielders.EndOfFrame;
		GetComponent<Animator>().SetTrigger("Random");
		yield return Yielders.Get(0.2f);
		int old = m_Color;
		int color = UnityEngine.Random.Range(0, 6);
		while (color == old)
		{
			color = UnityEngine.Random.Range(0, 6);
		}
		SetTile(TileType.COLOR, color);
		yield return Yielders.Get(0.5f);
	}
}
