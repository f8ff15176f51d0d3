using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J32_ChatTests : MatchTest
{
    // The HUD's chat list (its rows' texts, headers included), and a click on the row of that text.
    static string[] ChatRows(HUD hud)
    {
        // Every row is a message or a header; a row with neither throws NullReferenceException.
        return hud.scrollRectChat.content.Cast<Transform>().Select(t => t.GetComponent<ChatMessage>() != null
            ? t.GetComponent<ChatMessage>().labelText.text : t.GetComponent<ChatMessageHeader>().labelHeader.text).ToArray();
    }

    static void ClickChat(HUD hud, string text)
    {
        // Opens the chat panel so the row can be clicked; sending closes it again.
        hud.OnTauntClicked();
        // First throws if no row holds that text.
        Click(hud.scrollRectChat.content.Cast<Transform>().Select(t => t.GetComponent<ChatMessage>()).First(c => c != null && c.chat.text == text).GetComponent<Button>());
    }

    static int ChatsSent() { return PhotonStandIn.SentRpcs.Count(r => r.method == "OnChatMessage"); }

    [Fact]
    public void J32_Taunt_ReachesTheOpponentAndHisShowsInHisBubbleWithItsSound()
    {
        EnterMatch();
        HUD hud = Global.global.hud;
        // 44100 samples at 44100 Hz on one channel is a clip of one second, so the sound can be
        // seen playing.
        Profile.GetChat("chat_nice").audioClip = AudioClip.Create("nice", 44100, 1, 44100, false);

        ClickChat(hud, "Hi!");
        PhotonStandIn.SentRpc sent = PhotonStandIn.SentRpcs.Last(r => r.method == "OnChatMessage");
        Assert.Equal(new object[] { "Hi!", "chat_hi" }, sent.args);
        Assert.Equal(PhotonTargets.Others, sent.target);
        Assert.Equal("Hi!", hud.playerInfoLocal.speechBubble.text.text);
        Assert.False(hud.panelChat.gameObject.activeSelf);

        Rpc("OnChatMessage", "Nice one!", "chat_nice");
        RunUntil(() => hud.playerInfoOpponent.speechBubble.IsActive());
        Assert.Equal("Nice one!", hud.playerInfoOpponent.speechBubble.text.text);
        Assert.True(GameEngineAudio.Instance.audioSourceOneShot.isPlaying);
        Assert.Equal(Defs.kBackgroundTauntVolume, GameEngineAudio.Instance.GetBackGroundMusicVolume());
        // The bubble must have hidden within 3.5 s.
        EngineHost.RunFor(3.5f);
        Assert.False(hud.playerInfoOpponent.speechBubble.IsActive());
        Assert.Empty(errors);
    }

    // Quick repeats earn spam points (about 5 each, 1 more for the same line): at 15 a line is not sent; a pause pays them off.
    [Fact]
    public void J32_SpamLimit_DropsQuickRepeatsUntilAPause()
    {
        Game game = EnterMatch();
        Chat hi = Profile.GetChat("chat_hi");
        // Four lines at once: the fourth finds the points at 15 and is dropped.
        for (int i = 0; i < 4; i++) game.PerformChatMessage(hi);
        Assert.Equal(3, ChatsSent());
        // A 12 s pause pays the points off, so the next line goes out.
        EngineHost.RunFor(12f);
        game.PerformChatMessage(hi);
        Assert.Equal(4, ChatsSent());
    }

    // The line used last heads the list ("Recently Used"), also after the app quit and started again (Chat.Save/Load).
    [Fact]
    public void J32_UsedChat_IsListedFirstAlsoAfterARestart()
    {
        StartLevel();
        HUD hud = Global.global.hud;
        hud.OnTauntClicked();
        // With no line used yet there is no "Recently Used" header.
        Assert.Equal(new[] { "Available chats", "Good game!", "Hi!", "Nice one!", "Locked chats", "Too slow!", "Watch this!" }, ChatRows(hud));
        hud.OnTauntClicked();
        ClickChat(hud, "Nice one!");
        // MinValue means never used; the click must stamp the line.
        Assert.NotEqual(DateTime.MinValue, Profile.GetChat("chat_nice").lastUsed);

        // Quitting and restarting runs Chat.Save and Chat.Load.
        EngineHost.Quit();
        Restart();
        StartLevel();
        hud = Global.global.hud;
        hud.OnTauntClicked();
        // Only the first five rows are compared.
        Assert.Equal(new[] { "Recently Used", "Nice one!", "Available chats", "Good game!", "Hi!" }, ChatRows(hud).Take(5));
    }
}
