/*
 * Maps each FairyGUI blend mode, by its integer value, to a pair of GPU blend factors and a
 * premultiplied-alpha flag, then writes them onto a material's shader properties. Apply reads the
 * table entry for a mode and sets three floats on the material. Override changes a shared table
 * entry in place, so every later Apply for that mode uses the new factors.
 */
using UnityEngine.Rendering;

namespace FairyGUI
{
	public class BlendModeUtils
	{
		/// <summary>
		/// The table is indexed by casting the BlendMode enum to int, so its order must follow the
		/// enum's values; a value of 13 or more throws IndexOutOfRangeException. Only entries 3 and
		/// 4 set the premultiplied-alpha flag.
		/// </summary>
		public static BlendFactor[] Factors = new BlendFactor[] {new BlendFactor(UnityEngine.Rendering.BlendMode.SrcAlpha,UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha),
		new BlendFactor(UnityEngine.Rendering.BlendMode.One,UnityEngine.Rendering.BlendMode.One),
		new BlendFactor(UnityEngine.Rendering.BlendMode.SrcAlpha,UnityEngine.Rendering.BlendMode.One),
		new BlendFactor(UnityEngine.Rendering.BlendMode.DstColor,UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha,true),
		new BlendFactor(UnityEngine.Rendering.BlendMode.One,UnityEngine.Rendering.BlendMode.OneMinusSrcColor,true),
		new BlendFactor(UnityEngine.Rendering.BlendMode.Zero,UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha),
		new BlendFactor(UnityEngine.Rendering.BlendMode.Zero,UnityEngine.Rendering.BlendMode.SrcAlpha),
		new BlendFactor(UnityEngine.Rendering.BlendMode.OneMinusDstAlpha,UnityEngine.Rendering.BlendMode.DstAlpha),
		new BlendFactor(UnityEngine.Rendering.BlendMode.One,UnityEngine.Rendering.BlendMode.Zero),
		new BlendFactor(UnityEngine.Rendering.BlendMode.One,UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha),
		new BlendFactor(UnityEngine.Rendering.BlendMode.SrcAlpha,UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha),
		new BlendFactor(UnityEngine.Rendering.BlendMode.SrcAlpha,UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha),
		new BlendFactor(UnityEngine.Rendering.BlendMode.SrcAlpha,UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha)};

		/// <summary>
		/// Materials already configured keep their values, because Override only affects Apply
		/// calls made after it.
		/// </summary>
		public static void Apply(UnityEngine.Material mat, BlendMode blendMode)
		{
			BlendFactor f = Factors[(int)blendMode];
			// Material.SetFloat takes a float, so the enum's integer value is stored; for index 1
			// both source and destination receive the numeric value of One.
			mat.SetFloat(ShaderConfig.ID_BlendSrcFactor, (float)f.srcFactor);
			mat.SetFloat(ShaderConfig.ID_BlendDstFactor, (float)f.dstFactor);
			// The shader's color option is 1 for premultiplied-alpha entries and 0 for all others.
			if (f.pma)
				mat.SetFloat(ShaderConfig.ID_ColorOption, 1);
			else
				mat.SetFloat(ShaderConfig.ID_ColorOption, 0);
		}

		/// <summary>
		/// BlendFactor is a class, so f refers to the shared table entry and the assignments change
		/// it for every later Apply; the pma flag is left as it was.
		/// </summary>
		public static void Override(BlendMode blendMode, UnityEngine.Rendering.BlendMode srcFactor, UnityEngine.Rendering.BlendMode dstFactor)
		{
			BlendFactor f = Factors[(int)blendMode];
			f.srcFactor = srcFactor;
			f.dstFactor = dstFactor;
		}

		public class BlendFactor
		{
			public UnityEngine.Rendering.BlendMode srcFactor;
			public UnityEngine.Rendering.BlendMode dstFactor;
			public bool pma;

			public BlendFactor(UnityEngine.Rendering.BlendMode srcFactor, UnityEngine.Rendering.BlendMode dstFactor, bool pma = false)
			{
				this.srcFactor = srcFactor;
				this.dstFactor = dstFactor;
				this.pma = pma;
			}
		}
	}
}
