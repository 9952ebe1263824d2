/// <summary>
/// In-game booster picked in the UI. The numbers match the UI ids and the "Booster1".."Booster4"
/// PlayerPrefs keys.
/// </summary>
public enum BoosterType {
	BOOSTER_NONE = 0,
	BOOSTER_SINGLE = 1,
	BOOSTER_ROW = 2,
	BOOSTER_COLUMN = 3,
	BOOSTER_COLOR = 4
}
