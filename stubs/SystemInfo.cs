// Stands in for UnityEngine.SystemInfo, SleepTimeout and Handheld: the device as the game asks about it,
// a phone that can vibrate, whose id is fixed for the life of the process. Vibrate is counted.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static readonly string id = Guid.NewGuid().ToString("N");

        public static string deviceModel => "Stand-in phone";

        public static string deviceUniqueIdentifier => id;

        public static bool supportsVibration => true;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Handheld
    {
        internal static int Vibrations;

        [ModuleInitializer]
        internal static void Init()
        {
            Host.OnReset += () => Vibrations = 0;
        }

        public static void Vibrate()
        {
            Vibrations++;
        }
    }
}
