using System.Text;

/// <summary>The battle scene `grid`.</summary>
public static class GridScene
{
    public static void Build()
    {
    }

    /// <summary>Prints the battle board for `show`.</summary>
    public static void PrintBoard(StringBuilder sb)
    {
    }
}
