// Stand-in for Fabric's Answers analytics (Fabric.Answers), for running the game's scripts without Unity.
using System.Collections.Generic;

namespace Fabric.Answers
{
    /// <summary>Keeps every event it is given, in order.</summary>
    public static class Answers
    {
        public static readonly List<(string eventName, Dictionary<string, object> customAttributes)> Events = new List<(string, Dictionary<string, object>)>();

        static Answers()
        {
            UnityEngine.EngineHost.Resetting += Events.Clear;
        }

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes)
        {
            Events.Add((eventName, customAttributes));
        }
    }
}
