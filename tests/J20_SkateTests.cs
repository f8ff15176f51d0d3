using System;
using System.IO;
using Rewired;
using UnityEngine;
using Xunit;

public class J20_SkateTests : GameTest
{
    static void Log(string s) { File.AppendAllText("/tmp/skate/log.txt", s + "\n"); }

    static string St(Game g)
    {
        Skateboard b = g.skateboard; Stick s = g.skater;
        return string.Format("t={0:F2} pos={1} v={2} spd={3:F2} inAir={4} floor={5} rail={6} grind={7} step={8} rot3d={9:F1} now={10:F1} skating={11} faint={12} ollie={13} land={14} push={15} trick={16} anim={17} b1={18} b2={19} b3={20} joyL={21} score={22} end={23} time={24:F1}",
            Time.time, b.transform.position, b.rigid.velocity, b.currentSpeed, b.inAir, b.floorCollide, b.railCollide, b.isGrinding, b.railingStep, b.rot3d, b.rot3dnow, s.isSkating, s.faint, s.ollie, s.land, s.push, s.trick, s.animationState,
            g.joypad.data[0].button1, g.joypad.data[0].button2, g.joypad.data[0].button3, g.joypad.joyL, g.score.Value, g.endRun, g.time);
    }

    [Fact]
    public void J20_Scratch()
    {
        Game game = StartLevel();
        Global.global.hud.menuPrepare.OnPlayClicked();
        RunUntil(() => game.start == 1);
        Log("started " + St(game));
        for (int i = 0; i < 30; i++) { EngineHost.RunFrame(); if (i % 10 == 0) Log("idle " + St(game)); }
        ReInput.SetAxis(0, "Move Horizontal", 1f);
        for (int i = 0; i < 120; i++) { EngineHost.RunFrame(); if (i % 10 == 0) Log("steer+x " + St(game)); }
        ReInput.SetButton(0, "Pass", true);
        EngineHost.RunFrame(); Log("pass down " + St(game));
        ReInput.SetButton(0, "Pass", false);
        for (int i = 0; i < 30; i++) { EngineHost.RunFrame(); if (i % 5 == 0) Log("after push " + St(game)); }
        ReInput.SetButton(0, "Shoot", true);
        for (int i = 0; i < 20; i++) { EngineHost.RunFrame(); if (i % 5 == 0) Log("shoot held " + St(game)); }
        ReInput.SetButton(0, "Shoot", false);
        for (int i = 0; i < 120; i++) { EngineHost.RunFrame(); if (i % 4 == 0) Log("ollie " + St(game)); }
        ReInput.SetAxis(0, "Move Horizontal", -1f);
        for (int i = 0; i < 60; i++) { EngineHost.RunFrame(); if (i % 5 == 0) Log("brake " + St(game)); }
        foreach (string e in errors) Log("ERR " + e);
    }
}
