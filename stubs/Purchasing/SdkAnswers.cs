// Stand-in helper for the billing, Facebook and Google Play Games stand-ins: their answers arrive on a later frame (EngineHost.BeforeUpdate); EngineHost.Reset drops those not yet delivered.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class SdkAnswers
{
    static List<Action> queue = new List<Action>();

    static SdkAnswers()
    {
        EngineHost.BeforeUpdate += Deliver;
        EngineHost.Resetting += () => queue = new List<Action>();
    }

    internal static void Later(Action answer) { queue.Add(answer); }

    static void Deliver()
    {
        List<Action> due = queue;
        queue = new List<Action>();
        foreach (Action answer in due) answer();
    }
}
