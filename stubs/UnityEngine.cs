// Stand-in for the UnityEngine parts that Beached calls: the engine itself is not rebuilt, this only
// lets the plug-in run outside the game.
using System;
using System.Reflection;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        // Uniform in [0, 1).
        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }
    }

    public class MonoBehaviour
    {
        // Calls a message method such as OnEnable by its name, private or not, as the engine does.
        public void SendMessage(string methodName)
        {
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
        }
    }
}
