using UnityEngine;

/// <summary>
/// What the Unity scene files hold, built in code: one builder per scene name the game loads.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
    }
}

/// <summary>Prints the battle board for `show`.</summary>
public static class Board
{
    public static void Print(System.Text.StringBuilder sb)
    {
    }
}
