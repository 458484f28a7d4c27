using UnityEngine;

public class FGuiUtility
{
    /// <summary>
    /// World point to FairyGUI screen coordinates, whose y grows downward from the top.
    /// </summary>
    public static Vector2 WorldPositionToFGuiScreenPosition(Vector3 worldPos)
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        return new Vector2(screenPos.x, Screen.height - screenPos.y);
    }
}
