// Stand-in for FairyGUI's blend modes and shader property ids, as the game's FairyGUI/BlendModeUtils.cs needs them.
namespace FairyGUI
{
    public enum BlendMode { Normal, None, Add, Multiply, Screen, Erase, Mask, Below, Off, One_OneMinusSrcAlpha, Custom1, Custom2, Custom3 }

    public class ShaderConfig
    {
        public static int ID_BlendSrcFactor = 1, ID_BlendDstFactor = 2, ID_ColorOption = 3;
    }
}
