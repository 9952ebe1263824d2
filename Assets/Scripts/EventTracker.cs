using UnityEngine;
using LitJson;

#region mission params
// Level end
public class EndLevelParmas
{
	public int level;			// level
	public int tryCount;		// try count
	public int result; 			// 1 = win, 2 = lose, 3 = give up
	public int moveLeft;		// moves left
	public bool continued;		// whether play was continued
	public int[] preBoostUsed;	// preboosts used for this play
	public int[] boostUsed;		// boosts used during play
}

// Level play start
public class PlayLevelParams
{
	public int level;
	public int tryCount;
}

// Using prebooster 
public class UsePreboosterParams
{
	public int level;
	public int tryCount;
	public int preBoostID;		// level and tryCount follow level play start pattern
}

// Buy prebooster
public class BuyPreboosterParams
{
	public int preBoostID;
}

// Using boost during play
public class UseBoostParams
{
	public int level;
	public int tryCount;
	public int boostID; 		// level and tryCount follow level play start pattern
}

// Buy boost
public class BuyBoostParams
{
	public int boostID;
}

// Confirm continue play or not
public class ContinueConfirmParams
{
	public int level;
	public int tryCount;
	public bool result;			// true = purchase, false = not purchase
}

// Buy gold
public class BuyGoldParams
{
	public int amount;			// gold amount of this purchase
	public int total; 			// total gold after purchase
}
#endregion

/// <summary>
/// Sends analytics events as JSON built from the parameter classes; the Instance property is only
/// set after Awake runs.
/// </summary>
public class EventTracker : MonoBehaviour
{
	public EventTracker() {}

	private static EventTracker m_sInstnace = null;
	public static EventTracker Instance
	{
		get
		{
			return m_sInstnace;
		}
	}

	void Awake()
	{
		m_sInstnace = this;
	}

	#region event sending
	#region mission event
	// Send event when player enters level play
	public void PlayLevel(int level, int tryCount)
	{
		PlayLevelParams param = new PlayLevelParams();
		param.level = level;
		param.tryCount = tryCount;
		// JsonMapper serialises the public fields, so renaming a field changes the key in the
		// report.
		string json = JsonMapper.ToJson(param);
		VelsazoLib.Instance.PushFlurryEvent ("PlayLevel", json);
	}

	// Send event when player ends or gives up
	public void EndLevel(int level, int tryCount, int result, int moveLeft, bool Continued, int[] preBoostUsed, int[] boostUsed)
	{
		EndLevelParmas param = new EndLevelParmas();
		param.level = level;
		param.tryCount = tryCount;
		param.result = result;
		param.moveLeft = moveLeft;
		param.continued = Continued;
		param.preBoostUsed = preBoostUsed;
		param.boostUsed = boostUsed;
		string json = JsonMapper.ToJson(param);
		VelsazoLib.Instance.PushFlurryEvent ("EndLevel", json);
	}
	public void OnWin(int level, int moveLeft, bool rebuy, int[] preboost, int[] boost)
	{
		// The result code 1 means a win, 2 a loss and 3 giving up, matching the comment on
		// EndLevelParmas.result; the try count comes from GameManager, not from the caller.
		EndLevel(level, GameManager.Instance.GetLevelTryCount(level), 1, moveLeft, rebuy, preboost, boost);
	}
	public void OnLose(int level, int moveLeft, bool rebuy, int[] preboost, int[] boost)
	{
		EndLevel(level, GameManager.Instance.GetLevelTryCount(level), 2, moveLeft, rebuy, preboost, boost);
	}
	public void OnGiveUp(int level, int moveLeft, bool rebuy, int[] preboost, int[] boost)
	{
		EndLevel(level, GameManager.Instance.GetLevelTryCount(level), 3, moveLeft, rebuy, preboost, boost);
	}
	#endregion

	// Using prebooster 
	public void UsePrebooster(int level, int tryCount, int preBoostID)
	{
		UsePreboosterParams param = new UsePreboosterParams();
		param.level = level;
		param.tryCount = tryCount;
		param.preBoostID = preBoostID;
		string json = JsonMapper.ToJson(param);
		VelsazoLib.Instance.PushFlurryEvent ("UsePreboost", json);
	}

	// Buy prebooster
	public void BuyPrebooster(int preBoostID)
	{
		BuyPreboosterParams param = new BuyPreboosterParams();
		param.preBoostID = preBoostID;
		string json = JsonMapper.ToJson(param);
		VelsazoLib.Instance.PushFlurryEvent ("BuyPreboost", json);
	}

	// Using boost during play
	public void UseBoost(int level, int tryCount, int boostID)
	{
		UseBoostParams param = new UseBoostParams();
		param.level = level;
		param.tryCount = tryCount;
		param.boostID = boostID;
		string json = JsonMapper.ToJson(param);
		VelsazoLib.Instance.PushFlurryEvent ("UseBoost", json);
	}

	// Buy boost
	public void BuyBoost(int boostID)
	{
		BuyBoostParams param = new BuyBoostParams();
		param.boostID = boostID;
		string json = JsonMapper.ToJson(param);
		VelsazoLib.Instance.PushFlurryEvent ("BuyBoost", json);
	}

	// Confirm continue play or not
	public void ContinueConfirm(int level, int tryCount, bool result)
	{
		ContinueConfirmParams param = new ContinueConfirmParams();
		param.level = level;
		param.tryCount = tryCount;
		param.result = result;
		string json = JsonMapper.ToJson(param);
		VelsazoLib.Instance.PushFlurryEvent ("ContinueConfirm", json);
	}

	// Buy gold and check total gold count
	public void BuyGold(int amount, int total)
	{
		BuyGoldParams param = new BuyGoldParams();
		param.amount = amount;
		param.total = total;
		string json = JsonMapper.ToJson(param);
		VelsazoLib.Instance.PushFlurryEvent ("BuyGold", json);
	}

	/// <summary>
	/// These methods currently send nothing.
	/// </summary>
	public void BuyLive(int level)
	{
	}

	public void WatchLive(int level)
	{
	}

	public void ClickOnPromote()
	{
	}

	public void LikeFB()
	{
	}

	public void ShareAboutGame()
	{
	}
	#endregion
}
