using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class J33_FriendsTests : GameTest
{
    PlayFabServerStandIn.Player bob, ann;

    // The game started with Bob a friend on the server and Ann a known player; the network manager has connected the chat
    // (it checks once a second).
    MenuMain StartWithFriend()
    {
        MenuMain main = StartGame();
        bob = PlayFabServerStandIn.AddPlayer("Bob");
        // Search is by the lower-case user name; rows show the display name.
        bob.Username = "bob";
        ann = PlayFabServerStandIn.AddPlayer("Ann");
        ann.Username = "ann";
        PlayFabServerStandIn.currentPlayer.Friends.Add(bob.PlayFabId);
        // Two seconds cover at least one of the network manager's once-a-second checks.
        EngineHost.RunFor(2f);
        return main;
    }

    MenuFriends OpenFriends()
    {
        StartWithFriend().menuHeader.OnFriendsClicked();
        MenuFriends friends = RunUntilOpen<MenuFriends>();
        // The list is built only once the spinner stops.
        RunUntil(() => !friends.IsSpinnerActive());
        return friends;
    }

    static FriendEntry[] Rows(Component content) { return content.GetComponentsInChildren<FriendEntry>(); }

    [Fact]
    public void J33_Friends_ListsChatStatusAddsByUserNameAndRemoves()
    {
        MenuFriends friends = OpenFriends();
        FriendEntry row = Rows(friends.scrollRect.content).Single();
        Assert.Equal("Bob", row.labelName.text);
        // Red while the friend has no online chat status.
        Assert.Equal(Color.red, row.imageOnlineStatus.color);
        Assert.False(friends.textNoFriends.gameObject.activeSelf);

        PhotonStandIn.SetChatUserStatus(bob.PlayFabId, 2);
        // A status change reaches the row within two frames.
        EngineHost.RunFrames(2);
        Assert.Equal(Color.green, row.imageOnlineStatus.color);

        friends.OnAddNewFriend();
        friends.inputUsername.text = "ann";
        friends.OnAddNewFriendSearch();
        // The spinner can stop before the list is rebuilt, so both conditions are awaited.
        RunUntil(() => !friends.IsSpinnerActive() && Rows(friends.scrollRect.content).Length == 2);
        Assert.False(friends.panelAddFriend.gameObject.activeSelf);
        Assert.Contains(ann.PlayFabId, PlayFabServerStandIn.currentPlayer.Friends);

        // onClick.Invoke calls the listeners directly, regardless of the button's interactable
        // state.
        Rows(friends.scrollRect.content).First(r => r.playerID == bob.PlayFabId).buttonRemove.onClick.Invoke();
        RunUntil(() => !friends.IsSpinnerActive() && Rows(friends.scrollRect.content).Length == 1);
        Assert.Equal("Ann", Rows(friends.scrollRect.content)[0].labelName.text);
        // The removal must reach the server's list too, leaving Ann alone.
        Assert.Equal(new[] { ann.PlayFabId }, PlayFabServerStandIn.currentPlayer.Friends);
        Assert.Empty(errors);
    }

    [Fact]
    public void J33_AddFriend_EmptyUnknownOrExistingFriendIsNotAdded()
    {
        MenuFriends friends = OpenFriends();
        friends.OnAddNewFriend();
        // Every refusal of the server reads "User not found", an existing friend's user name too (the server refuses it).
        foreach (string name in new[] { "", "nobody", "bob" })
        {
            // Cleared so each pass sees only its own message.
            friends.labelMessage.text = string.Empty;
            friends.inputUsername.text = name;
            friends.OnAddNewFriendSearch();
            RunUntil(() => !friends.IsSpinnerActive());
            Assert.Equal("User not found", friends.labelMessage.text);
        }
        // A listed friend's ID is refused before asking the server.
        int calls = PlayFabServerStandIn.calls.Count;
        friends.inputUsername.text = bob.PlayFabId;
        friends.OnAddNewFriendSearch();
        Assert.Equal("Already friends", friends.labelMessage.text);
        Assert.Equal(calls, PlayFabServerStandIn.calls.Count);
        Assert.Equal(new[] { bob.PlayFabId }, PlayFabServerStandIn.currentPlayer.Friends);

        // Back closes the add panel first, then the menu.
        friends.OnBackClicked();
        Assert.False(friends.panelAddFriend.gameObject.activeSelf);
        Assert.Same(friends, Manager.CurrentMenu);
        Assert.Empty(errors);
    }

    [Fact]
    public void J33_FriendEntry_ShowsPlayingAndPlaysCameOnlineSound()
    {
        MenuFriends friends = OpenFriends();
        FriendEntry row = Rows(friends.scrollRect.content).Single();
        // A one-second clip, so a sound started earlier has ended 1.5 s later.
        row.audioClipCameOnline = AudioClip.Create("CameOnline", 44100, 1, 44100, false);
        AudioSource sound = GameEngineAudio.Instance.audioSourceOneShot;
        Assert.Equal("INVITE", row.labelChallenge.text);

        // Offline -> playing: yellow, challengeable, the came-online sound.
        PhotonStandIn.SetChatUserStatus(bob.PlayFabId, 3);
        EngineHost.RunFrames(2);
        Assert.Equal(Color.yellow, row.imageOnlineStatus.color);
        Assert.Equal("CHALLENGE", row.labelChallenge.text);
        Assert.True(sound.isPlaying);

        // Playing -> online: the sound again; online again: no sound.
        EngineHost.RunFor(1.5f);
        PhotonStandIn.SetChatUserStatus(bob.PlayFabId, 2);
        EngineHost.RunFrames(2);
        Assert.True(sound.isPlaying);
        // Online reported again while already online must not play the sound.
        EngineHost.RunFor(1.5f);
        PhotonStandIn.SetChatUserStatus(bob.PlayFabId, 2);
        EngineHost.RunFrames(2);
        Assert.False(sound.isPlaying);
        Assert.Empty(errors);
    }

    [Fact]
    public void J33_ChallengeList_InvitesOfflineFriendUntilOnline()
    {
        StartWithFriend().OnPlayClicked();
        RunUntilOpen<MenuGameMode>().menuButtonGameModes[2].OnClicked();
        MenuOnlineChallenges online = RunUntilOpen<MenuOnlineChallenges>();
        EngineHost.RunFor(3f);
        online.OnNextClicked();
        EngineHost.RunFor(3f);
        online.OnPlayWithFriendClicked();
        RunUntil(() => !online.IsSpinnerActive());
        FriendEntry row = Rows(online.scrollRectFriends.content).Single();
        Assert.Equal("INVITE", row.labelChallenge.text);
        Assert.Equal("MANAGE FRIENDS", online.textButtonManageFriends.text);

        row.buttonChallenge.onClick.Invoke();
        RunUntil(() => PlayFabServerStandIn.cloudScriptCalls.Any(c => c.FunctionName == "SendChallengeRequestInvitationPush"));
        var args = (IDictionary<string, object>)PlayFabServerStandIn.cloudScriptCalls.Last().Args;
        Assert.Equal(bob.PlayFabId, args["PlayerID"]);
        Assert.Equal("WAITING...", row.labelChallenge.text);

        PhotonStandIn.SetChatUserStatus(bob.PlayFabId, 2);
        EngineHost.RunFrames(2);
        Assert.Equal("CHALLENGE", row.labelChallenge.text);
        // The invitation is cleared once the friend comes online.
        Assert.False(row.invited);
        Assert.Empty(errors);
    }
}
