// Stand-in for the Unity engine (UnityEngine): Resources reading files beside the build, TextAsset, and blank art and audio (Sprite, AudioSource, renderers, Material).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    }

    public class Sprite : Object { }

    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        // A TextAsset for the file whose name without extension matches; art, audio and prefabs are blank here.
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        static Object Load(string path, Type type)
        {
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            var full = Path.Combine(Root, path.Replace('\\', '/'));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(full) };
        }
        public static Object[] LoadAll(string path, Type type) => new Object[0];
    }

    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<int, float> floats = new System.Collections.Generic.Dictionary<int, float>();
        public Color color { get; set; } = Color.white;
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
    }

    public class AudioSource : Behaviour
    {
        double endsAt = -1;
        public bool loop { get; set; }
        // Clips are blank, so a started sound plays for one frame, or for ever when it loops.
        public bool isPlaying => endsAt >= 0 && (loop || Time.unscaledTimeDouble < endsAt);
        public void Play() => endsAt = Time.unscaledTimeDouble + Engine.frameTime;
    }
}
