/*
 * Persistent singleton that keeps player progress, most of it read and written straight through
 * PlayerPrefs: current level, each level's stars, score and try count, boosters, coins, sound
 * settings and free-stuff flags. It also runs a lives timer: CheckLivesOnLoad reads the lives and
 * the time of the last credited life, every change writes them back, and Update grants one life
 * for each m_TimeForOneLive seconds passed, up to m_MaxLIves. Scene objects are reached through
 * the Board, mission and UI properties, which other code sets. Unity Ads is set up on Android and
 * iPhone, and StressTest starts a level-1 run through the loading scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake; each Awake overwrites it, so the last one created wins.
    /// </summary>
    static GameManager m_sInstnace = null;
    public static GameManager Instance {
        get { return m_sInstnace; }
    }

    private List<int> m_LevelResult;

    private int m_CurrentLives;
    /// <summary>
    /// Seconds per life: 20 × 60 = 1200.
    /// </summary>
    public int m_TimeForOneLive = 20 * 60;
    public int m_MaxLIves = 5;

    /// <summary>
    /// Moved forward in whole intervals, not reset to now, so time left over toward the next life
    /// is kept.
    /// </summary>
    private DateTime m_LastTimeAddLives;

    private int m_MaxLevel = 200;
    public int MaxLevel {
        get { return m_MaxLevel; }
    }
    
    private int m_Coin;
	
    private int m_TimeToNextLive;

    public bool IsStressTest { get; set; }
    public int StressTestLevel { get; set; }

    void Awake() {
        IsStressTest = false;
        // Keeps this object alive across scene loads.
        DontDestroyOnLoad(gameObject);
        m_sInstnace = this;
        enterProgMap = false;
    }

	void Start () {
        CheckLivesOnLoad();
        InitUnityAds();
	}

    public void InitUnityAds() {
        if (Advertisement.isSupported) {
            if (Application.platform == RuntimePlatform.Android) {
                Advertisement.Initialize("UNITY_ADS_ANDROID_GAME_ID");
            }
            else if(Application.platform == RuntimePlatform.IPhonePlayer) {
                Advertisement.Initialize("UNITY_ADS_IOS_GAME_ID");
            }
        }
        else {
            Debug.Log("Platform not supported");
        }
    }

    private bool m_LivesDirty;
    private bool m_TimeDirty;

    void Update() {
        if (m_CurrentLives < m_MaxLIves) {
            DateTime cur = DateTime.Now;
            TimeSpan duration = cur - m_LastTimeAddLives;
            double seconds = duration.TotalSeconds;
            // With 3 of 5 lives and 3000 s gone, the first pass gives 4 lives with 1800 s left and
            // the second gives 5 with 600 s left; the strict > means exactly 1200 s waits a frame.
            while (m_CurrentLives < m_MaxLIves && seconds > m_TimeForOneLive) {
                m_CurrentLives ++;
                seconds -= m_TimeForOneLive;
                m_LastTimeAddLives += TimeSpan.FromSeconds(m_TimeForOneLive);
                WriteLivesPref();
            }

            if (m_CurrentLives < m_MaxLIves)
            {
                // From the example with 1800 s gone: one life is added, 600 s remain, and this
                // gives 1200 − 600 = 600, shown as "10:00".
                int ttnl = m_TimeForOneLive - (int)seconds;
                if (m_TimeToNextLive != ttnl)
                {
                    m_TimeToNextLive = ttnl;
                }
            }
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            // Releasing the space key takes a life.
            DeduceLives();
        }
        
    }
    #region UI
    private Board m_BoardInstance;
    public Board BoardInstance {
        get { return m_BoardInstance; }
        set { m_BoardInstance = value; }
    }

    private MissionManager m_MissionMgrInstance;
    public MissionManager MissionMgrInstance {
        get { return m_MissionMgrInstance; }
        set { m_MissionMgrInstance = value; }
    }
    private UIIngame m_UIIngameInstance;
    public UIIngame UIIngameInstance {
        get { return m_UIIngameInstance; }
        set { m_UIIngameInstance = value; }
    }
    private UIProgMap m_UIProgMapInstance;
    public UIProgMap UIProgMapInstance {
        get { return m_UIProgMapInstance; }
        set { m_UIProgMapInstance = value; }
    }
    public bool enterProgMap { get; set; }
    #endregion
    public static void SelfCreate() {
        if (Instance == null) {

        }
    }

    public int GetCurrentLevel() {
        return PlayerPrefs.GetInt("CurrentLevel", 1);
    }

    public void SetCurrentLevel(int level) {
        PlayerPrefs.SetInt("CurrentLevel", level);
    }

    public int GetLevelResult(int level) {
        
        // Level 12 reads "LevelStar12"; unplayed levels give 0.
        return PlayerPrefs.GetInt("LevelStar" + level, 0);
    }

    public void SetLevelResult(int level, int result) {
        PlayerPrefs.SetInt("LevelStar" + level, result);
    }


    public int GetLevelScore(int level)
    {
        
        return PlayerPrefs.GetInt("LevelScore" + level, 0);
    }

    public void SetLevelScore(int level, int score)
    {
        PlayerPrefs.SetInt("LevelScore" + level, score);
    }

    public void AddLives() {
        // At the cap nothing changes, so no LivesChange event fires.
        if (m_CurrentLives < m_MaxLIves) {
            m_CurrentLives++;
            m_CurrentLives = Mathf.Clamp(m_CurrentLives, 0, m_MaxLIves);
            WriteLivesPref();
            EventManager.TriggerEvent("LivesChange");
        }
    }

    private void UpdateLastTimeLivesChanged() {
        m_LastTimeAddLives = DateTime.Now;
    }

    public void DeduceLives() {
        // While lives are full Update does not count time, so the wait for the next life starts
        // from this loss.
        if (m_CurrentLives == m_MaxLIves) {
            UpdateLastTimeLivesChanged();
        }
        m_CurrentLives--;
        // At 0 lives the count stays 0, but the value is still saved and the event still fires.
        if (m_CurrentLives < 0) {
            m_CurrentLives = 0;
        }
        WriteLivesPref();
        EventManager.TriggerEvent("LivesChange");
    }

    public string GetTimeToNextLive() {
        string result = "FULL";
        if (m_CurrentLives < m_MaxLIves) {
            int minutes = m_TimeToNextLive / 60;
            int seconds = m_TimeToNextLive % 60;
            // Seconds are padded to two digits, so 125 s shows as "2:05".
            result = minutes + ":" + (seconds >= 10 ? seconds.ToString() : "0" + seconds);
        }
        return result;
    }

    public string GetCurrentLives() {
        return m_CurrentLives.ToString();
    }

    public int GetLives() {
        return m_CurrentLives;
    }

    private void CheckLivesOnLoad() {
        // A new player starts with 5 lives, counted from now.
        m_CurrentLives = PlayerPrefs.GetInt("Lives", 5);
        // The time is kept in the invariant culture, so a change of device locale reads it the same.
        string curTime = DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
        m_LastTimeAddLives = DateTime.Parse(PlayerPrefs.GetString("LastTimeAddLives", curTime), System.Globalization.CultureInfo.InvariantCulture);
    }

    private void WriteLivesPref() {
        PlayerPrefs.SetInt("Lives", m_CurrentLives);
        PlayerPrefs.SetString("LastTimeAddLives", m_LastTimeAddLives.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public int GetBoostLeft(int id) {
        return PlayerPrefs.GetInt("Booster" + id, 0);
    }

    public void UseBooster(int id) {
        int count = PlayerPrefs.GetInt("Booster" + id, 0);
        // At 0 nothing is written.
        if (count > 0) {
            count--;
            PlayerPrefs.SetInt("Booster" + id, count);
        }
    }

    public void AddBoost(int id, int amount) {
        int count = GetBoostLeft(id);
        PlayerPrefs.SetInt("Booster" + id, count + amount);
    }

    public int GetCoin() {
        // New players start with 100 coins; reading also refreshes m_Coin, which AddCoin and
        // UseCoin use before they change it.
        m_Coin = PlayerPrefs.GetInt("Coin", 100);
        return m_Coin;
    }

    public void SetCoin(int coin) {
        m_Coin = coin;
        PlayerPrefs.SetInt("Coin", m_Coin);
    }

    public void AddCoin(int amount) {
        GetCoin();
        m_Coin += amount;
        SaveCoin();
        EventManager.TriggerEvent("CoinChanged");
    }

    public void UseCoin(int amount) {
        GetCoin();
        m_Coin -= amount;
        // Spending more than is held leaves 0; 30 − 50 gives 0.
        if (m_Coin < 0) {
            m_Coin = 0;
        }
        SaveCoin();
        EventManager.TriggerEvent("CoinChanged");
    }

    private void SaveCoin() {
        PlayerPrefs.SetInt("Coin", m_Coin);
    }

    public int GetStartBoostLeft(int id) {
        return PlayerPrefs.GetInt("StartBoost" + id, 0);
    }

    public void UseStartBoost(int id) {
        int count = PlayerPrefs.GetInt("StartBoost" + id, 0);
        if (count > 0) {
            count--;
            PlayerPrefs.SetInt("StartBoost" + id, count);
        }
    }

    public void AddStartBoost(int id, int amount) {
        int count = GetStartBoostLeft(id);
        PlayerPrefs.SetInt("StartBoost" + id, count + amount);
    }

    public int GetSoundState() {
        return PlayerPrefs.GetInt("Sound", 1);
    }

    public int GetMusicState() {
        return PlayerPrefs.GetInt("Music", 1);
    }

    public void SetSoundState(int value) {
        PlayerPrefs.SetInt("Sound", value);
    }

    public void SetMusicState(int value) {
        PlayerPrefs.SetInt("Music", value);
    }

    public int GetLevelTryCount(int level) {
        return PlayerPrefs.GetInt("Try" + level, 0);
    }

    public void SetLevelTryCount(int level, int count) {
        PlayerPrefs.SetInt("Try" + level, count);
    }
    
    public void OnLevelPlay(int level) {
        int count = GetLevelTryCount(level);
        SetLevelTryCount(level, count + 1);
    }

    public int GetFreeStuffStatus(int id) {
        return PlayerPrefs.GetInt("FreeStuff" + id, 0);
    }
    public void SetFreeStuffStatus(int id) {
        // Always writes 1; no method here sets it back.
        PlayerPrefs.SetInt("FreeStuff" + id, 1);
    }

    public void StressTest(){
        IsStressTest = true;
        StressTestLevel = 1;
        // The level and the scene names are handed to Refrigerator before the loading scene is
        // added.
        Refrigerator.Instance.LevelToPlay = StressTestLevel;
        Refrigerator.Instance.PreviousScene = SceneManager.GetActiveScene().name;
        Refrigerator.Instance.NextScene = "PlayScene";
        SceneManager.LoadScene("LoadingScene", LoadSceneMode.Additive);
    }
}
