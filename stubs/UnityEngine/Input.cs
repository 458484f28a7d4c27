// Stand-in for the Unity engine (UnityEngine): Input fed by the player, Screen, and an orthographic Camera.main mapping screen pixels to world units.
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Escape = 27 }

    public static class Input
    {
        static bool pressQueued, releaseNext, down, up;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        // The player has no keyboard commands, so no key is ever down.
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;

        internal static void Press(Vector3 screenPos) { mousePosition = screenPos; pressQueued = true; }
        internal static void BeginFrame()
        {
            up = false; down = false;
            if (pressQueued) { pressQueued = false; down = true; releaseNext = true; }
            else if (releaseNext) { releaseNext = false; up = true; }
        }
        internal static void Reset() { pressQueued = releaseNext = down = up = false; mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, where Unity reports the current window or display resolution.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 6;
        static Camera fallback;

        // The first enabled camera tagged MainCamera; without one, a camera at (7.5, 5.5, -10) showing 12 units of height.
        public static Camera main
        {
            get
            {
                var cam = Engine.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
                                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
                if (cam != null) return cam;
                // Unity returns null here rather than creating a camera.
                if (fallback == null)
                {
                    fallback = new GameObject("Main Camera", true).AddComponent<Camera>();
                    fallback.transform.position = new Vector3(7.5f, 5.5f, -10);
                }
                return fallback;
            }
        }

        /// <summary>
        /// Always maps as an orthographic camera covering the whole screen; Unity's conversion also
        /// handles perspective cameras and the viewport rect.
        /// </summary>
        float ppu => Screen.height / (2 * orthographicSize);
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) * ppu + Screen.width / 2f, (p.y - c.y) * ppu + Screen.height / 2f, p.z - c.z);
        }
        Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3((s.x - Screen.width / 2f) / ppu + c.x, (s.y - Screen.height / 2f) / ppu + c.y, c.z + s.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            var w = ScreenToWorldPoint(s);
            return new Ray(new Vector3(w.x, w.y, transform.position.z), Vector3.forward);
        }
    }
}
