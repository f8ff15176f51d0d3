// Stand-in for the Prime31 Etcetera plugin (Prime31.EtceteraAndroid): records each share request in RecordedShares (cleared by EngineHost.Reset); nothing is shown.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        // Each share: { text, subject, chooserText, fullPathToImage }.
        public static readonly List<string[]> RecordedShares = new List<string[]>();

        static EtceteraAndroid() { EngineHost.Resetting += RecordedShares.Clear; }

        public static void shareWithNativeShareIntent(string text, string subject, string chooserText, string fullPathToImage)
        {
            RecordedShares.Add(new[] { text, subject, chooserText, fullPathToImage });
        }
    }
}
