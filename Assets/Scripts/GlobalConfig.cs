/*
 * Holds game-wide numbers and texts as public static fields that any script can read and also
 * change at runtime: pack amounts, boost values, continue and full-lives values, a level cap and
 * tip lines.
 */
using UnityEngine;

public static class GlobalConfig  {
	public static int IAP_Pack1 = 25;
	public static int IAP_Pack2 = 135;
	public static int IAP_Pack3 = 275;
	public static int IAP_Pack4 = 575;
	public static int IAP_Pack5 = 1475;

	/// <summary>
	/// START_BOOST and START_BOOST_DES hold three entries each and BOOST and BOOST_DES four, so one
	/// index pairs each value with its text.
	/// </summary>
	public static int[] START_BOOST = new int[] {30, 60, 90};
	public static int[] BOOST = new int[] {30, 75, 75, 150 };
	public static int CONTINUE = 20;
	public static int FULL_LIVE = 100;

	public static string[] START_BOOST_DES = new string[]
	{
		"Start with a Strip-Strip combo",
		"Start with a Rainbow candy",
		"Start with a Wrap-Strip combo"
	};

	public static string[] BOOST_DES = new string[]
	{
		"Remove any object on the board",
		"Remove a row on the board",
		"Remove a column on the board",
		"Remove all candies with same color"
	};

	public static int MAX_LEVEL = 100;
	public static string[] sTipString = new string[] {
		"Match 3 candies of the same color to match them",
		"Match 4 in a row or column to create Stripped Candy",
		"Match 5 in a row or column to create powerful Rainbow Candy",
		"Match 2-by-2 square shape to create a Butterfly",
		"Match a T or L shape to create Bomb Candy",
		"Combine special candies to create powerful combo",
		"Use special Candy to clear hard-to-reach object",
		"IceCube have layers, match next to them to remove a layer",
		"Cookie have layers, collect candy above them to remove a layer",
		"Combine Rainbow Candy with any others and see what happen"};
}
