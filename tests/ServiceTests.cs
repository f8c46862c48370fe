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
                    new StatisticUpdate { StatisticName = "FreedomFighters-Manually", Value = stars - i }, new StatisticUpdate { StatisticName = "DS-score", Value = stars - i } } }, _ => done = true, null), null);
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
        Game.Do("call InputFieldManager.InputUsername ali");
        Game.Do("click Menu/RegistrationPanel/SignIn");
        Assert.True(Game.Active("Menu/LoadingSpinner"));
        Host.RunSeconds(0.5f);
        Assert.Equal("ali", Game.Save.registrationData.username);
        Assert.True(Game.Active("Menu/LeaderboardPanel/Stars"));
        Assert.False(Game.Active("Menu/LoadingSpinner"));
        // rivals 50, 49, 48; ali has a score of 1: fourth
        Assert.Equal("ali", Game.Text("Menu/LeaderboardPanel/Stars/Row3/Name"));
        Assert.Equal("4", Game.Text("Menu/LeaderboardPanel/Stars/Row3/Rank"));
        Assert.Equal((Color)LeaderBoardManager.instance.selectedColorTile, Game.Get<Image>("Menu/LeaderboardPanel/Stars/Row3").color);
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
        OtherPlayers(12, 100);
        bool registered = false;
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = "sara", Password = "12345678" }, r => registered = true, null);
        while (!registered) Host.RunFrames(1);
        Game.Do("click Menu/StartPanel/Leaderboard");
        Game.Do("click Menu/RegistrationPanel/GotoLogin");
        Game.Do("call InputFieldManager.InputUsername sara");
        Game.Do("click Menu/LoginPanel/LogIn");
        Host.RunSeconds(0.5f);
        Assert.True(Game.Active("Menu/LeaderboardPanel/StarsAround"));
        Assert.Equal("sara", Game.Save.registrationData.username);
        var around = Enumerable.Range(0, 5).Select(i => Game.Text("Menu/LeaderboardPanel/StarsAround/Row" + i + "/Name")).ToList();
        int me = around.IndexOf("sara");
        Assert.True(me >= 0);
        Assert.Equal((Color)LeaderBoardManager.instance.selectedColorTile, Game.Get<Image>("Menu/LeaderboardPanel/StarsAround/Row" + me).color);
        Assert.Equal("rival0", Game.Text("Menu/LeaderboardPanel/Stars/Row0/Name"));
    }

    [Fact]
    public void AWrongPasswordIsRefused()
    {
        Game.Fresh();
        Game.ToMenu();
        OtherPlayers(1, 10);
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
