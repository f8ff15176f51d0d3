using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class J15_WheelTests : GameTest
{
    readonly ITestOutputHelper o;
    public J15_WheelTests(ITestOutputHelper o) { this.o = o; }

    static object Conf(bool premium, bool canSpin, int target, bool video)
    {
        return new { Target = target, Premium = premium, CanSpin = canSpin, VideoSpinAvailable = video,
            Pies = Enumerable.Range(0, 12).Select(i => new { Type = i % 3 == 2 ? "CA" : "CN", Value = (i + 1) * (premium ? 100 : 10) }).ToArray() };
    }

    [Fact]
    public void J15_Explore()
    {
        PlayFabServerStandIn.SetCloudScriptAnswer("UpdateSpins", a => new { Spins = new { Free = Conf(false, true, 4, true), Premium = Conf(true, false, 0, false) } });
        EngineHost.RunFrames(1);
        MenuMain main = null;
        SceneManagerLoad();
        EngineHost.RunFor(5);
        o.WriteLine("current " + Manager.CurrentMenu + " open " + Manager.CurrentMenu.IsOpen);
        foreach (string e in errors) o.WriteLine(e);
        foreach (var c in PlayFabServerStandIn.cloudScriptCalls) o.WriteLine("cs " + c.FunctionName);
        o.WriteLine("spinnable " + Account.SpinGetSpinnable());
        var menu = Find<MenuWheelFortune>();
        var w = menu.wheelOfFurtune;
        o.WriteLine("header " + w.labelHeader.text + " spin interactable " + w.buttonSpin.interactable + " pie0 " + w.wheelPies[0].labelValue.text);
        w.PushClicked();
        int frames = 0;
        while (!(Manager.CurrentMenu is MenuRewardPopup) && frames < 3000) { EngineHost.RunFrame(); frames++; }
        o.WriteLine("frames " + frames + " current " + Manager.CurrentMenu);
        var pies = w.wheelPies.OrderBy(p => Vector3.Distance(w.stick.transform.position, p.imageKnob.transform.position)).ToArray();
        o.WriteLine("nearest " + pies[0].name + " " + pies[0].labelValue.text + " rot " + w.wheel.transform.rotation.eulerAngles);
        EngineHost.RunFor(3);
        var popup = Manager.menuRewardPopup;
        foreach (Transform t in popup.listContent) o.WriteLine("node " + t.GetComponentInChildren<GameEngineRewardPopupNode>().label.text);
        foreach (var c in PlayFabServerStandIn.cloudScriptCalls) o.WriteLine("cs " + c.FunctionName + " " + Newtonsoft.Json.JsonConvert.SerializeObject(c.Args));
        foreach (string e in errors) o.WriteLine(e);
    }

    void SceneManagerLoad()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.MenuScene);
        Debug.unityLogger.logEnabled = true;
    }
}
