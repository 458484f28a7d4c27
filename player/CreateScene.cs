/// <summary>The level editor's scene `create`.</summary>
public static class CreateScene
{
    public static void Build()
    {
    }
}
