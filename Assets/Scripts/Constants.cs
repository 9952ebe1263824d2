/*
 * Declares the shared enums for editor actions, level targets, cell kinds, tile kinds and
 * characters, each with explicit integer values; no code runs here.
 */
using UnityEngine;

public enum EditorAction {
    TILE = 0,
    CELL = 1,
    UPPER_TILE = 2,
    FISH = 3,
    WAYIN = 4,
    WAYOUT = 5,
    SPAWNER = 6,
    CANDYBAG = 7,
    CHEHSIRE = 8,
    CONVAYOR = 9,
    SAVEZONE = 10,
	BOOST_1 = 11,
	BOOST_2 = 12,
	BOOST_3 = 13
}

public enum LevelTargetType{
	NONE = 0,
	/// <summary>
	/// ORDER has the same value 0 as NONE, so the two compare equal and code that checks one also
	/// matches the other.
	/// </summary>
	ORDER = 0,
	ICE_CREAM = 1,
	COOKIE = 2,
	BOSS = 3
}


public enum CellType{
	EMPTY = 0,
	/// <summary>
	/// CELL_INVALID shares 0 with EMPTY, so a default CellType equals both names.
	/// </summary>
	CELL_INVALID = 0,
	CELL_NORMAL = 1,
	CELL_ICE1 = 2,
	CELL_COOKIE = 3,
	CELL_NUTELLA = 4,
	CELL_ICE2 = 5,
	CELL_ICE3 = 6,
	CELL_GREEN_JELLY = 7,
	CELL_RED_JELLY = 8,
	CONVEYOR_UP = 9,
	CONVEYOR_DOWN = 10,
	CONVEYOR_LEFT = 11,	
	CONVEYOR_RIGHT = 12,
	CELL_COOKIE1 = 13,
	CELL_RANDOM = 14
}

public enum TileType{
	/// <summary>
	/// RANDOM is -1, below NONE and outside the 0 to 22 range that the other tile kinds fill.
	/// </summary>
	RANDOM = -1,
	NONE = 0,
	COLOR = 1,
	VERTICAL = 2,
	HORIZONAL = 3,
	WRAPPED = 4,
	BOMB = 5,
	NUTELLA = 6,
  	BUTTERFLY = 7,
	JELLY_SPLASH = 8,
	ICE_CUBE1 = 9,
	ICE_CUBE2 = 10,
	ICE_CUBE3 = 11,
	ICE_CUBE4 = 12,
	JAM = 13,
	CREAMCAKE_1 = 14,
	CREAMCAKE_2 = 15,
	CREAMCAKE_3 = 16,
	CANDYBAG = 17,
	CHESIRE = 18,
	CHOCOLATE = 19,
	SPIDER = 20,
	CHOCOLATE_BALL = 21,
	FAIRY = 22
}

public enum Character{
	BLUE_ABSOLEM = 0,
	ORANGE_FLOWER = 1,
	PURPLE_DODO = 2,
	GREEN_HATMAKER = 3,
	RED_RABBIT = 4,
	YELLOW_MOUSE = 5,
	UGLY_FROG = 6,
	JOCKER = 7
}
