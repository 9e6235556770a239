/*
 * Stand-in for the UnityEngine parts the mod and the stand-in game use: scene objects that
 * FindObjectsOfType finds while they are alive, the game clock that the host advances between
 * frames, colours, and a UI text label.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<Object> Live = new();

        protected Object()
        {
            Live.Add(this);
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Live.OfType<T>().ToArray();

        public static void Destroy(Object obj) => Live.Remove(obj);
    }

    public static class Time
    {
        /// <summary>Seconds of game time since the start; the host moves it on every frame.</summary>
        public static float time;
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new(1f, 0f, 0f);
        public static Color white => new(1f, 1f, 1f);
    }
}

namespace UnityEngine.UI
{
    public class Text
    {
        public string text = "";
        public Color color = Color.white;
    }
}
