using System.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

// Uses the online match helpers (MatchTest.EnterMatch: the level of an online match, a rival in the room).
public class J25_PrepareTests : MatchTest
{
    // The player owns the board (granted on the server, inventory fetched again).
    SkateboardDefinition OwnBoard(string itemID)
    {
        SkateboardDefinition board = Profile.skateboardDefinitions.Find(b => b.itemID == itemID);
        PlayFabServerStandIn.GrantItem(PlayFabServerStandIn.currentPlayFabId, itemID);
        Account.UpdateUserInventory();
        RunUntil(() => board.unlocked);
        return board;
    }

    [Fact]
    public void J25_Prepare_SwitchesRiderAndBoardSavesAndTellsTheOpponent()
    {
        Game game = EnterMatch();
        OwnBoard("board_pro");
        PhotonStandIn.InstantiateFromRemote(rival, "PlayerSkater", new Vector3(0, 0.3f, 10), Quaternion.identity, new object[] { 0, 0 });
        RunUntil(() => game.opponentPlayerSkater != null && Manager.CurrentMenu is MenuPrepare && Manager.CurrentMenu.IsOpen);
        MenuPrepare prepare = (MenuPrepare)Manager.CurrentMenu;

        prepare.OnSkaterNextClicked();
        prepare.OnBoardNextClicked();
        Assert.Equal("Rider 2", prepare.panelConfigure.labelSkater.text);
        Assert.Equal("Pro Board", prepare.panelConfigure.labelBoard.text);
        Assert.Equal(1, game.skater.skaterIndex);
        Assert.Equal(1, game.skateboard.skateboardIndex);
        Assert.Equal(1, GameEngineStorage.Instance.plist.getInt("SelectedAnimatedCharacter", 0));
        Assert.Equal(1, GameEngineStorage.Instance.plist.getInt("SelectedSkateboard", 0));
        PhotonStandIn.SentRpc[] sent = PhotonStandIn.SentRpcs.Skip(PhotonStandIn.SentRpcs.Count - 2).ToArray();
        Assert.Equal(new object[] { "OnSwitchedAnimatedCharacter", PhotonTargets.OthersBuffered, 1, "OnSwitchedSkateboard", PhotonTargets.Others, 1 },
            sent.SelectMany(r => new object[] { r.method, r.target, r.args[0] }));

        // The rival picks his rider and board: his skater switches.
        PlayerSkater opponent = game.opponentPlayerSkater;
        PhotonStandIn.SendRpcFromRemote(rival, opponent.photonView.viewID, "OnSwitchedAnimatedCharacter", 1);
        PhotonStandIn.SendRpcFromRemote(rival, opponent.photonView.viewID, "OnSwitchedSkateboard", 1);
        RunUntil(() => opponent.skater.skaterIndex == 1 && opponent.skateboard.skateboardIndex == 1);
        Assert.Empty(errors);
    }

    [Fact]
    public void J25_Boards_TestBoardOnlyWhileItsOriginalIsNotOwned_AttributesApplied()
    {
        Game game = StartLevel();
        OwnBoard("board_pro_test");
        MenuPrepare prepare = Global.global.hud.menuPrepare;

        // The pro board not owned: Next passes it and takes its test board (with the sticker).
        prepare.OnBoardNextClicked();
        Assert.Equal(2, game.skateboard.skateboardIndex);
        Assert.True(prepare.panelConfigure.stickerTest.gameObject.activeSelf);

        // Owned: the test board is skipped both ways.
        SkateboardDefinition pro = OwnBoard("board_pro");
        prepare.OnBoardPrevClicked();
        Assert.Equal(1, game.skateboard.skateboardIndex);
        prepare.OnBoardNextClicked();
        Assert.Equal(0, game.skateboard.skateboardIndex);
        prepare.OnBoardPrevClicked();
        Assert.Equal(1, game.skateboard.skateboardIndex);
        Assert.False(prepare.panelConfigure.stickerTest.gameObject.activeSelf);

        // The round starts with the chosen board's attributes.
        prepare.OnPlayClicked();
        RunUntil(() => game.start == 1);
        Assert.Equal(13f * pro.attributeMaxSpeed.value, game.skateboard.maxSpeed);
        Assert.Equal(5f * pro.attributeRotationGround.value, game.skateboard.rot3dspeedGround);
        Assert.Empty(errors);
    }
}
