// Stand-in for Flurry analytics: each logged event is printed with its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
    public class Flurry
    {
        public static readonly Flurry Instance = new Flurry();

        public void LogEvent(string eventName, Dictionary<string, string> parameters = null) =>
            Debug.Log("Flurry: " + eventName + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
    }
}
