/// <summary>The main menu's scene `main` (also loaded as `menu`).</summary>
public static class MainScene
{
    public static void Build()
    {
    }
}
