/*
 * Holds score values as public static fields, split into tile and formation scores and a block of
 * newer item scores. The fields are not readonly, so any code can change them at runtime.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public static class ScoreConfig
{
    public static int COLOR_TILE = 40;
    public static int FORMATION_BASE = 60;
    public static int FORMATION_INCREMENT = 10;
    public static int STRIPPED_TILE = 100;
    public static int WRAPPED_TILE = 200;
    public static int BOMB_TILE = 1000;
    public static int MOVE_LEFT = 400;
    public static int ORDER = 50;

    //=========new scores============
    public static int COOKIE = 100;
    public static int FISH = 500;
    public static int FAIRY = 1500;
}
