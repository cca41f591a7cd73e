/*
 * Stand-in for UnityEngine's Mathf and Debug (the engine can't be had here): the math the mod
 * calls, and a log that writes to standard output.
 */
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static int Max(int a, int b) => a > b ? a : b;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
