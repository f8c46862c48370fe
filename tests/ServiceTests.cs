/*
 * Tests the menu's online services: PlayFab leaderboards with registration and login, the purchase
 * panel with offers and billing, rewarded video ads, daily and timed rewards, and the share
 * action. Tests drive the menu by clicks and "call" commands, advance time with Host.RunSeconds or
 * RunFrames, and read results from the save data, UI texts and the host log. Service calls finish
 * asynchronously, so each test either runs frames until a callback flag is set or runs a fixed
 * time before asserting. Reward tests rewrite PlayerPrefs timestamps and restart the game, so the
 * next claim sees an earlier time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests
{
    /// <summary>Other players, registered through the service the game uses.</summary>
    static void OtherPlayers(int count, int stars)
    {
        for (int i = 0; i < count; i++)
        {
            bool done = false;
            PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = "rival" + i, Password = "12345678" }, r =>
                PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = new List<StatisticUpdate> {
                    new StatisticUpdate { StatisticName = PlayFabManager.StarsStatistic, Value = stars - i }, new StatisticUpdate { StatisticName = PlayFabManager.NeshanStatistic, Value = stars - i } } }, _ => done = true, null), null);
            while (!done) Host.RunFrames(1);
        }
    }

    [Fact]
    public void RegisteringShowsBothBoardsWithThePlayersRowInTheTopTen()
    {
        Game.Fresh();
        Game.ToMenu();
        OtherPlayers(3, 50);
        Game.Do("click Menu/StartPanel/Leaderboard");
        Assert.True(Game.Active("Menu/RegistrationPanel"));
        // Username and password go through the input manager, as typing would; sign-in shows the
        // spinner until the service answers.
        Game.Do("call InputFieldManager.InputUsername ali");
        Game.Do("call InputFieldManager.InputPassword ali-secret");
        Game.Do("click Menu/RegistrationPanel/SignIn");
        Assert.True(Game.Active("Menu/LoadingSpinner"));
        Host.RunSeconds(0.5f);
        Assert.Equal("ali", Game.Save.registrationData.username);
        Assert.True(Game.Active("Menu/LeaderboardPanel/Stars"));
        Assert.False(Game.Active("Menu/LoadingSpinner"));
        // rivals 50, 49, 48; ali has a score of 1: fourth
        Assert.Equal("ali", Game.Text("Menu/LeaderboardPanel/Stars/Row3/Name"));
        Assert.Equal("4", Game.Text("Menu/LeaderboardPanel/Stars/Row3/Rank"));
        // The player's own row is marked with the selected tile colour.
        Assert.Equal((Color)LeaderBoardManager.instance.selectedColorTile, Game.Get<Image>("Menu/LeaderboardPanel/Stars/Row3").color);
        // The second board lists the player first, with a value of 75.
        Game.Do("click Menu/LeaderboardPanel/NeshanButton");
        Assert.True(Game.Active("Menu/LeaderboardPanel/Neshan"));
        Assert.Equal("75", Game.Text("Menu/LeaderboardPanel/Neshan/Row0/Score/Value"));
        Assert.Equal("ali", Game.Text("Menu/LeaderboardPanel/Neshan/Row0/Name"));
    }

    [Fact]
    public void LoggingInBelowTheTopTenShowsTheRowsAroundThePlayer()
    {
        Game.Fresh();
        Game.ToMenu();
        // Twelve rivals score 100 down to 89, so the player's 41 is thirteenth, outside the top
        // ten, and the around-the-player view is shown.
        OtherPlayers(12, 100);
        bool registered = false;
        // The account exists on the service before the game logs in through its login panel.
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = "sara", Password = "sara-secret" }, r => registered = true, null);
        while (!registered) Host.RunFrames(1);
        // The score starts at 1, so adding 40 returns 41, the value expected in the player's row
        // after login.
        Assert.Equal(41, Game.Save.IncreaseScores(40)); // stars earned after registering
        Game.Do("click Menu/StartPanel/Leaderboard");
        Game.Do("click Menu/RegistrationPanel/GotoLogin");
        Game.Do("call InputFieldManager.InputUsername sara");
        Game.Do("call InputFieldManager.InputPassword sara-secret"); // the typed password logs in
        Game.Do("click Menu/LoginPanel/LogIn");
        Host.RunSeconds(0.5f);
        Assert.True(Game.Active("Menu/LeaderboardPanel/StarsAround"));
        Assert.Equal("sara", Game.Save.registrationData.username);
        // Reads the names of the five around rows; the player can sit in any of them, so its index
        // is found rather than fixed.
        var around = Enumerable.Range(0, 5).Select(i => Game.Text("Menu/LeaderboardPanel/StarsAround/Row" + i + "/Name")).ToList();
        int me = around.IndexOf("sara");
        Assert.True(me >= 0);
        Assert.Equal((Color)LeaderBoardManager.instance.selectedColorTile, Game.Get<Image>("Menu/LeaderboardPanel/StarsAround/Row" + me).color);
        Assert.Equal("41", Game.Text("Menu/LeaderboardPanel/StarsAround/Row" + me + "/Score/Value"));
        // The top board still has rival0, the 100 score, first.
        Assert.Equal("rival0", Game.Text("Menu/LeaderboardPanel/Stars/Row0/Name"));
    }

    [Fact]
    public void AWrongPasswordIsRefused()
    {
        Game.Fresh();
        Game.ToMenu();
        OtherPlayers(1, 10);
        // Saved credentials name an existing account with a wrong password, so opening the
        // leaderboard tries a login that is refused: the error shows and neither the board nor the
        // spinner stays up.
        Game.Save.SaveTheRegistrationData("rival0", "r@mail", "not-the-password");
        Host.RunFrames(1);
        Game.Do("standin online");
        Game.Do("click Menu/StartPanel/Leaderboard");
        Host.RunSeconds(1);
        Assert.True(Game.Active("Menu/LoginPanel/Error") || Game.Find("Menu/LoginPanel/Error").activeSelf);
        Assert.False(Game.Active("Menu/LeaderboardPanel"));
        Assert.False(Game.Active("Menu/LoadingSpinner"));
    }
}

public class StoreAndAdTests
{
    /// <summary>
    /// Same billing hook as in the online tests; set to 1 only inside try and reset in finally.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ArioSdk")] static extern void StandIn_SetBillingPaid(int paid);

    [Fact]
    public void TheBuyPanelShowsOffersWithACountdownAndAnUnpaidPurchaseGrantsNothing()
    {
        Game.Fresh();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Buy");
        // Pack0 and Pack2 carry offers and Pack1 does not; the shared timer uses a four-part
        // format and changes within two seconds.
        Assert.True(Game.Active("Menu/BuyPanel/Content/List/Pack0/Offer"));
        Assert.Equal("9000", Game.Text("Menu/BuyPanel/Content/List/Pack0/Offer/FinalPrice"));
        Assert.Equal("%30", Game.Text("Menu/BuyPanel/Content/List/Pack2/Offer/Percent"));
        Assert.False(Game.Active("Menu/BuyPanel/Content/List/Pack1/Offer"));
        Assert.True(Game.Active("Menu/BuyPanel/Offer/Timer"));
        string t1 = Game.Text("Menu/BuyPanel/Offer/Timer");
        Host.RunSeconds(2);
        Assert.Matches(@"^\d+:\d+:\d+:\d\d$", Game.Text("Menu/BuyPanel/Offer/Timer"));
        Assert.NotEqual(t1, Game.Text("Menu/BuyPanel/Offer/Timer"));

        // An unpaid purchase leaves coins at 75 and shows the failure text.
        Game.Do("click Menu/BuyPanel/Content/List/Pack0/Buy");
        Host.RunFrames(3);
        Assert.Equal(75, (int)Game.Save.coinsCount);
        Assert.Equal(System.Collections.Fa.faConvert("خرید انجام نشد"), Game.Text("Menu/InfoPanel/InfoText"));

        // A paid purchase of Pack0 adds 800 coins, 75 to 875, and the product is logged as
        // consumed.
        StandIn_SetBillingPaid(1);
        try
        {
            Game.Do("click Menu/BuyPanel/Content/List/Pack0/Buy");
            Host.RunFrames(4);
        }
        finally { StandIn_SetBillingPaid(0); }
        Assert.Equal(875, (int)Game.Save.coinsCount);
        Assert.True(Game.Logged("Consume coins_800 : Ok"));
    }

    [Fact]
    public void AShopVideoPaysTwentyFiveCoinsUpToSevenADay()
    {
        Game.Fresh();
        Game.ToMenu();
        // back from a mission first: the menu's second ad object must not take the ad callbacks
        Game.ToMission();
        // Leaving through pause and the menu button, then waiting five seconds, lets the menu
        // scene load before the buy panel opens.
        Game.Do("click HUD/Pause");
        Game.Do("click HUD/PausePanel/Menu");
        Host.RunSeconds(5);
        Game.Do("click Menu/MapPanel/Buy");
        // Each round waits for the button, watches a video, and reopens the panel through
        // BuyPanelCome. Seven rounds pay 7 × 25, 75 to 250, and record 7 in videoCount.
        for (int i = 0; i < 7; i++)
        {
            Host.RunFrames(2);
            Assert.True(Game.Get<Button>("Menu/BuyPanel/Video").interactable);
            Game.Do("click Menu/BuyPanel/Video");
            Host.RunFrames(4);
            Game.Do("call StartSceneUIManager.BuyPanelCome");
        }
        Assert.Equal(75 + 7 * 25, (int)Game.Save.coinsCount);
        Assert.Equal(7, Game.Save.videoCount.count);
        Host.RunFrames(2);
        // An eighth video pays nothing, disables the button and shows the display text.
        Game.Do("click Menu/BuyPanel/Video");
        Host.RunFrames(4);
        Assert.Equal(250, (int)Game.Save.coinsCount);
        Assert.False(Game.Get<Button>("Menu/BuyPanel/Video").interactable);
        Assert.True(Game.Active("Menu/DisplayText"));
    }

    [Fact]
    public void ASkippedOrFailedVideoPaysNothing()
    {
        Game.Fresh();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Buy");
        Host.RunFrames(2);
        // A skipped video from the first network pays nothing.
        Game.Do("standin adskip");
        Game.Do("click Menu/BuyPanel/Video");
        Host.RunSeconds(1);
        Assert.Equal(75, (int)Game.Save.coinsCount);
        // the skipped video falls back on the other network, whose next video is skipped, then fails
        Game.Do("standin unityskip");
        Game.Do("click Menu/BuyPanel/Video");
        Host.RunSeconds(1);
        Game.Do("standin unityfail");
        Game.Do("click Menu/BuyPanel/Video");
        Host.RunSeconds(1);
        Assert.Equal(75, (int)Game.Save.coinsCount);
        Assert.True(Game.Logged("Video was skipped."));
        Assert.True(Game.Logged("Video failed to show."));
        // With no skip or failure queued, the next video pays 25, 75 to 100.
        Game.Do("click Menu/BuyPanel/Video");
        Host.RunSeconds(1);
        Assert.Equal(100, (int)Game.Save.coinsCount);
    }
}

public class RewardTests
{
    /// <summary>
    /// Stores the claim time under key as DateTime ticks from days days ago, plus the index of the
    /// last reward claimed, so the next start judges the streak from these values.
    /// </summary>
    static void ClaimedDaysAgo(string key, int days, int lastReward)
    {
        PlayerPrefs.SetString(key, System.DateTime.Now.AddDays(-days).Ticks.ToString());
        PlayerPrefs.SetInt("LastReward", lastReward);
        PlayerPrefs.Save();
    }

    [Fact]
    public void DailyRewardsGiveCoinsOrItemsOnceADayAndStartOverAfterAMissedDay()
    {
        Game.Fresh();
        Game.ToMenu();
        // The first daily claim pays 20 coins, 75 to 95; a second click on the same day pays
        // nothing and the button is disabled.
        Game.Do("click Menu/StartPanel/DailyReward");
        Assert.Equal(95, (int)Game.Save.coinsCount);
        Game.Do("click Menu/StartPanel/DailyReward");
        Assert.Equal(95, (int)Game.Save.coinsCount);
        Assert.False(Game.Get<Button>("Menu/StartPanel/DailyReward").interactable);

        // A claim one day ago after reward 1 makes today day 2, which gives items: the count of
        // item 0 becomes 8.
        ClaimedDaysAgo("LastRewardTime", 1, 1);
        Game.Restart();
        Game.ToMenu();
        Assert.Equal("2", Game.Text("Menu/StartPanel/DailyDay"));
        Game.Do("click Menu/StartPanel/DailyReward");
        Assert.Equal(8, Game.Save.availableInventory.myItem[0]);

        // After reward 7 claimed a day ago, the next claim pays 150 coins, 95 to 245.
        ClaimedDaysAgo("LastRewardTime", 1, 7);
        Game.Restart();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/DailyReward");
        Assert.Equal(95 + 150, (int)Game.Save.coinsCount);

        // Three days since the last claim breaks the streak, so the counter shows day 1 again.
        ClaimedDaysAgo("LastRewardTime", 3, 4);
        Game.Restart();
        Game.ToMenu();
        Assert.Equal("1", Game.Text("Menu/StartPanel/DailyDay"));
    }

    [Fact]
    public void TimedRewardsWaitTheirTimeBetweenClaims()
    {
        Game.Fresh();
        Game.ToMenu();
        Assert.True(Game.Get<Button>("Menu/StartPanel/TimedReward").interactable);
        // A claim logs a coin reward and disables the button, with the wait shown just under four
        // hours.
        Game.Do("click Menu/StartPanel/TimedReward");
        Assert.True(Game.Logged("coin"));
        Host.RunFrames(1);
        Assert.False(Game.Get<Button>("Menu/StartPanel/TimedReward").interactable);
        Assert.StartsWith("03:59", Game.Text("Menu/StartPanel/TimedLeft"));
        Host.Log.Clear();
        // A claim during the wait logs no 25; moving the stored time five hours back lets the same
        // claim log it.
        Game.Do("call TimedRewards.ClaimReward 1");
        Assert.DoesNotContain("25", Host.Log);
        PlayerPrefs.SetString("TimedRewardsTime", System.DateTime.Now.AddHours(-5).Ticks.ToString());
        Host.RunFrames(1);
        Game.Do("call TimedRewards.ClaimReward 1");
        Assert.Contains("25", Host.Log);
    }
}

public class ShareTests
{
    [Fact]
    public void ShareSavesAScreenshotPngAndSendsTheIntentWithTheStoreText()
    {
        Game.Fresh();
        Game.ToMenu();
        // Share captures the screen to a single PNG in the data folder, then logs the intent
        // calls: the file as the stream extra, the shared text and startActivity.
        Game.Do("click Menu/StartPanel/Share");
        Host.RunFrames(3);
        var png = Directory.GetFiles(Game.DataDir, "*.png").Single();
        var bytes = File.ReadAllBytes(png);
        // The first four bytes are the PNG signature, and bytes 16 to 19 are the big-endian width
        // from the IHDR chunk, so the capture is 1280 pixels wide.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, bytes.Take(4));
        Assert.Equal(1280, (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19]);
        Assert.True(Game.Logged("android.content.Intent.EXTRA_STREAM"));
        Assert.True(Game.Logged("android.net.Uri.parse(file://" + png + ")"));
        var text = Host.Log.Single(l => l.Contains("EXTRA_TEXT"));
        Assert.Contains("cafebazaar.ir", text);
        // The shared text includes a line holding only 1.
        Assert.Contains("\n1\n", text);
        Assert.True(Game.Logged("startActivity"));
    }
}
