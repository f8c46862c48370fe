/*
 * Drives the game's online flow end to end through UI clicks and scripted network commands. It
 * then checks the save data, the online charge counter, the Photon room state and the loaded
 * scene. Each test starts from Game.Fresh, reaches the menu, and needs the ready panel open before
 * the Online button is clicked, which ToReady arranges. OnlineTests covers requesting, matching,
 * cancelling and refilling the charge. NetworkMissionTests enters a live two-player mission
 * through a shared helper and checks that combat, items and the finish are carried by RPCs.
 */
using DG.Tweening;
using System.Linq;
using DefendersOfShrine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
    /// <summary>
    /// Shorthand for the singleton charge manager; tests read its Charge count before and after
    /// each action and compare the two.
    /// </summary>
    static ScrChargeManager Charge => ScrChargeManager.Instance;

    /// <summary>
    /// Opens the play menu and deploys, leaving the ready panel and its Online button on screen;
    /// tests call it only after reaching the menu.
    /// </summary>
    static void ToReady()
    {
        Game.Do("click Menu/StartPanel/Play");
        Game.Do("click Menu/MapPanel/Deploy");
    }

    [Fact]
    public void TheRequestNeedsLevelSixOrTwoHundredCoinsThenSpendsAChargeAndFindsAPartner()
    {
        Game.Fresh();
        Game.Do("standin online");
        Game.ToMenu();
        ToReady();
        // With neither the needed level nor the coins, the first click shows the XP warning
        // together with the online offer.
        Game.Do("click Menu/ReadyPanel/Online");
        Assert.True(Game.Active("Menu/WarningXP"));
        Assert.True(Game.Active("Menu/OnlinePanel"));
        // Accepting with 75 coins is refused: onlineRequested stays 0 and the shop's coin warning
        // shows.
        Game.Do("click Menu/OnlinePanel/Accept");
        Assert.Equal(0, (int)Game.Save.onlineRequested);
        Assert.True(Game.Active("Menu/ShopPanel/Warning") || Game.Find("Menu/ShopPanel/Warning").activeSelf);
        // With 275 coins, accepting works and costs 200, leaving 75, and onlineRequested becomes
        // 1.
        Game.Save.IncreaseCoins(200);
        Game.Do("click Menu/ReadyPanel/Online");
        Game.Do("click Menu/OnlinePanel/Accept");
        Assert.Equal(1, (int)Game.Save.onlineRequested);
        Assert.Equal(75, (int)Game.Save.coinsCount);

        // A request takes one charge, 3 to 2, before any partner is found; after a second the
        // client is master of its own room and the button label shows the cancel text.
        Game.Do("click Menu/ReadyPanel/Online");
        Assert.Equal(2, Charge.Charge);
        Host.RunSeconds(1);
        Assert.True(PhotonNetwork.inRoom);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(GameType.Network, GameController.instance.gameType);
        Assert.Equal(System.Collections.Fa.faConvert("حذف درخواست"), Game.Text("Menu/ReadyPanel/Online/Label"));

        // Once a partner joins, the master loads Level1 itself and owns its player view, and the
        // charge taken at the request is not given back.
        Game.Do("standin partner");
        Host.RunSeconds(5);
        Assert.Equal("Level1", Game.Scene);
        Assert.True(Mission.Player.GetComponent<PhotonView>().isMine);
        Assert.Same(GameController.player, GameController.networkPlayer);
        Assert.True(Game.Active("HUD/Direction"));
        Assert.Equal(2, Charge.Charge);
    }

    [Fact]
    public void TheJoiningPlayersSideLoadsTheMissionTheMasterLoads()
    {
        Game.Fresh();
        Game.Do("standin online");
        Game.ToMenu();
        Game.Save.SetRequestOnlineUnLimited();
        ToReady();
        // With a room already open, the client joins as a non-master, so Go only shows the info
        // panel and the scene stays Start until the master loads.
        Game.Do("standin openroom");
        Game.Do("click Menu/ReadyPanel/Online");
        Host.RunSeconds(1);
        Assert.True(PhotonNetwork.inRoom);
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.Equal(GameType.Network, GameController.instance.gameType);
        Game.Do("click Menu/ReadyPanel/Go");
        Assert.True(Game.Active("Menu/InfoPanel"));
        Assert.Equal("Start", Game.Scene);
        Game.Do("standin masterloads");
        Host.RunSeconds(1);
        Assert.Equal("Level1", Game.Scene);
        Assert.True(Mission.Player.GetComponent<PhotonView>().isMine);
        Assert.Same(GameController.player, GameController.networkPlayer);
        Host.RunSeconds(3);
        // Enemies and pickups are spawned by the master alone, so the joining side must create
        // neither, even when the master's pickup roll arrives as an RPC.
        Assert.DoesNotContain(Host.Objects, g => g.GetComponent<EnemyHealth>() != null);
        // the master's pickup roll reaches this client: the pickup itself is the master's
        Game.Get<PhotonView>("Crate").RPC("SpawnItemNetwork", PhotonTargets.All, 0.96f);
        Assert.DoesNotContain(Host.Objects, g => g.GetComponent<ItemUse>() != null);
    }

    [Fact]
    public void NoPartnerWithinThirtySecondsCancelAndNoConnectionGiveTheChargeBack()
    {
        Game.Fresh();
        Game.Do("standin online");
        Game.ToMenu();
        Game.Save.SetRequestOnlineUnLimited();
        ToReady();
        // Searching for over thirty seconds with no partner disconnects, sets the game type back
        // to General and refunds the charge, 2 back to 3.
        Game.Do("click Menu/ReadyPanel/Online");
        Host.RunSeconds(1);
        Assert.Equal(2, Charge.Charge);
        Host.RunSeconds(31);
        Assert.Equal(3, Charge.Charge);
        Assert.False(PhotonNetwork.connected);
        Assert.Equal(GameType.General, GameController.instance.gameType);
        Assert.True(Game.Active("Menu/InfoPanel"));

        // A second click within a second cancels the pending request; the charge is back at 3 and
        // the client is disconnected.
        Game.Do("click Menu/ReadyPanel/Online");
        Host.RunSeconds(1);
        Game.Do("click Menu/ReadyPanel/Online");
        Assert.Equal(3, Charge.Charge);
        Assert.False(PhotonNetwork.connected);

        // With the network offline, the request logs NoConnection, shows the connect prompt and
        // takes no charge.
        Game.Do("standin offline");
        Game.Do("click Menu/ReadyPanel/Online");
        Host.RunSeconds(2);
        Assert.True(Game.Logged("NoConnection"));
        Assert.Equal(3, Charge.Charge);
        Assert.False(PhotonNetwork.connected);
        Assert.Equal(System.Collections.Fa.faConvert("لطفا به اینترنت متصل شوید "), Game.Text("Menu/InfoPanel/InfoText"));
    }

    /// <summary>
    /// Native hook that makes billing report the next purchase as paid (1) or unpaid (0); tests
    /// reset it to 0 in a finally so later tests see unpaid purchases.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ArioSdk")] static extern void StandIn_SetBillingPaid(int paid);

    [Fact]
    public void AnEmptyChargeIsRefilledByCoinsByVideoOrMadeInfiniteByAPurchase()
    {
        Game.Fresh();
        Game.ToMenu();
        Game.Save.SetRequestOnlineUnLimited();
        ToReady();
        // Three subtractions empty the charge, so the Online click opens the charge panel instead
        // of making a request.
        Charge.SubtractCharge();
        Charge.SubtractCharge();
        Charge.SubtractCharge();
        Assert.Equal(0, Charge.Charge);
        Game.Do("click Menu/ReadyPanel/Online");
        Assert.True(Game.Active("Menu/ChargePanel"));
        // Refilling with coins restores the charge from 0 to 3 for 20 coins, 75 to 55. A second
        // click with the charge full takes nothing and shows the info panel.
        Game.Do("click Menu/ChargePanel/Coins");
        Assert.Equal(3, Charge.Charge);
        Assert.Equal(55, (int)Game.Save.coinsCount);
        Game.Do("click Menu/ChargePanel/Coins");
        Assert.Equal(55, (int)Game.Save.coinsCount);
        Assert.True(Game.Active("Menu/InfoPanel"));

        // The charge is emptied again and the panel closed and reopened; after three frames its
        // video button must be interactable, and watching the video refills the charge to 3.
        Charge.SubtractCharge();
        Charge.SubtractCharge();
        Charge.SubtractCharge();
        Game.Do("click Menu/ChargePanel/Close");
        Host.RunSeconds(0.5f);
        Game.Do("click Menu/ReadyPanel/Online");
        Host.RunFrames(3);
        Assert.True(Game.Get<Button>("Menu/ChargePanel/Video").interactable);
        Game.Do("click Menu/ChargePanel/Video");
        Host.RunSeconds(0.5f);
        Assert.Equal(3, Charge.Charge);

        // An unpaid purchase is logged as cancelled and leaves Infinity off; once paid, Infinity
        // is set and SubtractCharge succeeds without lowering the charge from 3.
        Game.Do("click Menu/ChargePanel/Infinity");
        Host.RunFrames(3);
        Assert.False(Charge.Infinity);
        Assert.True(Game.Logged("Purchase online_infinity : UserCancelled"));
        StandIn_SetBillingPaid(1);
        try
        {
            Game.Do("click Menu/ChargePanel/Infinity");
            Host.RunFrames(3);
        }
        finally { StandIn_SetBillingPaid(0); }
        Assert.True(Charge.Infinity);
        Assert.True(Charge.SubtractCharge());
        Assert.Equal(3, Charge.Charge);
    }
}

public class NetworkMissionTests
{
    /// <summary>
    /// Shared setup: requests with unlimited access, lets a partner join and the mission load, then
    /// spawns the partner so player and networkPlayer are distinct objects; the offer shown at the
    /// start is skipped.
    /// </summary>
    static void EnterNetworkMission()
    {
        Game.Fresh();
        Game.Do("standin online");
        Game.ToMenu();
        Game.Save.SetRequestOnlineUnLimited();
        Game.Do("click Menu/StartPanel/Play");
        Game.Do("click Menu/MapPanel/Deploy");
        Game.Do("click Menu/ReadyPanel/Online");
        Host.RunSeconds(1);
        Game.Do("standin partner");
        Host.RunSeconds(5);
        Game.Do("standin partnerspawns");
        Host.RunFrames(2);
        Assert.False(GameController.gameIsFinished);
        Assert.NotSame(GameController.player, GameController.networkPlayer);
        Mission.SkipOffer();
    }

    [Fact]
    public void HealthShotsHelpAndTheFinishGoThroughRpcs()
    {
        EnterNetworkMission();
        Assert.Equal(DefendersOfShrine.GameType.Network, GameController.instance.gameType);
        Mission.Quiet();
        // Enemies are created through PhotonNetwork so their health changes travel as RPCs. A full
        // health of 85 makes the shot's damage readable: 70/85 left means one bullet took 15.
        var enemy = PhotonNetwork.Instantiate("EnemyDagger", new Vector3(4, 0, 0), Quaternion.identity, 0);
        enemy.GetComponent<EnemyHealth>().fullHealth = 85;
        Host.RunFrames(1);
        Game.Do("press HUD/Shoot");
        Game.Do("release HUD/Shoot");
        Host.RunSeconds(0.3f);
        Assert.Equal("27", Game.Text("HUD/Magazine"));
        Assert.Equal(70f / 85f, Mission.Health(enemy), 2);
        int xp = CoinUI.instance.xpCounter;
        // Two lethal hits before the destroy remove the enemy once and grant one XP, not two.
        enemy.GetComponent<EnemyHealth>().DecreaseHealth(100);
        enemy.GetComponent<EnemyHealth>().DecreaseHealth(100); // a second hit before the destroy
        Host.RunFrames(1);
        Assert.True(enemy == null);
        Assert.Equal(xp + 1, (int)CoinUI.instance.xpCounter);

        // an enemy near the partner, far from this player, keeps after the partner
        GameController.networkPlayer.position = new Vector3(30, 0, 0);
        var far = PhotonNetwork.Instantiate("EnemyDagger", new Vector3(32, 0, 0), Quaternion.identity, 0);
        Host.RunSeconds(0.5f);
        Assert.InRange(far.transform.position.x, 30, 32);

        // 80 damage from 100 leaves 20, shown both as text and as the 0.2 scale of the networked
        // health bar, with the blood overlay tween playing; item 1 then heals to 70 and item 0
        // sets the magazine to 17.
        Mission.Player.DecreaseHealthAmount(80);
        Assert.Equal("20", Game.Text("HUD/HealthText"));
        Assert.Equal(0.2f, Game.Find("Player1(Clone)/NetworkHealth/Bar").transform.localScale.x, 2);
        Assert.True(UIManager.instance.bloodyPageTween.IsPlaying());
        Game.Do("click HUD/Items/Item1");
        Assert.Equal("70", Game.Text("HUD/HealthText"));
        Mission.Player.currentCapacity = 3;
        Game.Do("click HUD/Items/Item0");
        Assert.Equal("17", Game.Text("HUD/Magazine"));

        int level = Game.Save.gameLevel;
        // A local win raises gameLevel by one and sends the score RPC to others.
        MissionEnd.instance.Finish(true);
        Assert.True(GameController.gameIsFinished);
        Assert.Equal(level + 1, (int)Game.Save.gameLevel);
        Assert.Contains("DisplayNetworkPlayerScore", PhotonNetwork.StandIn.SentToOthers);
        // the partner's finish arrives too: the match ends once
        MissionEnd.instance.GetComponent<PhotonView>().RPC("NetworkFinish", PhotonTargets.All, true);
        Assert.Single(PhotonNetwork.StandIn.SentToOthers, "DisplayNetworkPlayerScore");
        // After 3.5 seconds the game-over panel shows and coins end at 95 with the coin counter
        // set to 40; about eleven seconds later the client is disconnected.
        CoinUI.instance.coinCounter = 40;
        Host.RunSeconds(3.5f);
        Assert.True(Game.Active("HUD/GameOverPanel"));
        Assert.Equal(95, (int)Game.Save.coinsCount);
        Host.RunSeconds(11);
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void APartnerLeavingMidMissionReturnsToTheMenuAndGivesTheChargeBack()
    {
        EnterNetworkMission();
        Assert.Equal(2, ScrChargeManager.Instance.Charge);
        // The partner leaving switches the game to General within a second, returns to Start after
        // about fifteen, and refunds the charge taken at the request, 2 to 3.
        Game.Do("standin leave");
        Host.RunSeconds(1);
        Assert.Equal(DefendersOfShrine.GameType.General, GameController.instance.gameType);
        Host.RunSeconds(14);
        Assert.Equal("Start", Game.Scene);
        Assert.Equal(3, ScrChargeManager.Instance.Charge);
    }
}
