using System;
using System.Collections.Generic;
using DefendersOfShrine;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Registration, sign-in, statistics, the two leaderboards and the shop offers, on the PlayFab
/// client API. The first instance is kept across scene loads; a copy made by reloading the menu
/// marks the menu as shown again and destroys itself.
/// </summary>
public class PlayFabManager : MonoBehaviour
{
    private static PlayFabManager m_instance;
    public static PlayFabManager instance
    {
        get
        {
            return m_instance;
        }
    }

    public const string StarsStatistic = "FreedomFighters-Manually";
    public const string NeshanStatistic = "DS-score";

    [HideInInspector]
    public bool isStartScene = true;
    [HideInInspector]
    public List<Offers> offersData = new List<Offers>();
    [HideInInspector]
    public DateTime dateTime;

    private bool hasDateTime;

    private void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            m_instance.isStartScene = true;
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (m_instance == this)
        {
            LoadOffers();
        }
    }

    public void Registaration(string username, string email, string password, string displayName)
    {
        RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest()
        {
            Username = username,
            Email = email,
            Password = password,
            DisplayName = displayName
        };
        PlayFabClientAPI.RegisterPlayFabUser(request, result =>
        {
            Debug.Log("Registration done : " + username);
            LeaderBoardManager.instance.RegistrationDone_Save(username, email, password);
            if (isStartScene)
            {
                StartSceneUIManager.instance.RegistrationDone();
            }
        }, error =>
        {
            Debug.Log("Registration failed : " + error.GenerateErrorReport());
            if (isStartScene)
            {
                StartSceneUIManager.instance.RegistrationFaild(error.ErrorMessage);
            }
        });
    }

    public void LoginUserName(string username, string password)
    {
        LoginWithPlayFabRequest request = new LoginWithPlayFabRequest()
        {
            Username = username,
            Password = password
        };
        PlayFabClientAPI.LoginWithPlayFab(request, result =>
        {
            Debug.Log("Login done : " + username);
            // Records the account on a device that has none, and sends the player's current stars
            // and badges; once they are stored, both leaderboards are fetched.
            LeaderBoardManager.instance.RegistrationDone_Save(username, SaveAndLoad.instance.registrationData.email, password);
            if (isStartScene)
            {
                StartSceneUIManager.instance.LoginDone();
            }
        }, error =>
        {
            Debug.Log("Login failed : " + error.GenerateErrorReport());
            if (isStartScene)
            {
                StartSceneUIManager.instance.LoginFaild(error.ErrorMessage);
            }
        });
    }

    /// <summary>
    /// Sends the statistics; once they are stored, both leaderboards are fetched.
    /// </summary>
    public void UpdateUserStatistics(List<StatisticUpdate> statistics)
    {
        UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest()
        {
            Statistics = statistics
        };
        PlayFabClientAPI.UpdatePlayerStatistics(request, result =>
        {
            FetchLeaderboards();
        }, error =>
        {
            Debug.Log("Statistics failed : " + error.GenerateErrorReport());
            if (isStartScene)
            {
                StartSceneUIManager.instance.LoadingDisplay(0);
            }
        });
    }

    /// <summary>
    /// Asks for the top ten and the five rows around the player of both boards. Each answer adds one
    /// to LeaderBoardManager.waitingLeaderboard; the boards are shown once all four are in, so
    /// neither SetLeaderBoard nor SetLeaderBoardNeshan has to wait.
    /// </summary>
    private void FetchLeaderboards()
    {
        LeaderBoardManager board = LeaderBoardManager.instance;
        board.waitingLeaderboard = 0;
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest() { StatisticName = StarsStatistic, StartPosition = 0, MaxResultsCount = 10 }, result =>
        {
            board.leaderboardEntry_Stars = result.Leaderboard;
            LeaderboardArrived(board);
        }, LeaderboardFailed);
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest() { StatisticName = StarsStatistic, MaxResultsCount = 5 }, result =>
        {
            board.aroundLeaderboardEntry_Stars = result.Leaderboard;
            LeaderboardArrived(board);
        }, LeaderboardFailed);
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest() { StatisticName = NeshanStatistic, StartPosition = 0, MaxResultsCount = 10 }, result =>
        {
            board.leaderboardEntry_Neshan = result.Leaderboard;
            LeaderboardArrived(board);
        }, LeaderboardFailed);
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest() { StatisticName = NeshanStatistic, MaxResultsCount = 5 }, result =>
        {
            board.aroundLeaderboardEntry_Neshan = result.Leaderboard;
            LeaderboardArrived(board);
        }, LeaderboardFailed);
    }

    private void LeaderboardArrived(LeaderBoardManager board)
    {
        board.waitingLeaderboard++;
        if (board.waitingLeaderboard == 4 && isStartScene)
        {
            StartSceneUIManager.instance.LeaderboardDisplay_Come();
            board.SetLeaderBoard();
        }
    }

    private void LeaderboardFailed(PlayFabError error)
    {
        Debug.Log("Leaderboard failed : " + error.GenerateErrorReport());
        if (isStartScene)
        {
            StartSceneUIManager.instance.TimeOut();
        }
    }

    /// <summary>
    /// Reads the offers and the time they started from the title data.
    /// </summary>
    private void LoadOffers()
    {
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest() { Keys = new List<string>() { "Offers", "OfferTime" } }, result =>
        {
            string offers;
            if (result.Data.TryGetValue("Offers", out offers))
            {
                offersData = JsonConvert.DeserializeObject<List<Offers>>(offers);
            }
            string time;
            hasDateTime = result.Data.TryGetValue("OfferTime", out time) && DateTime.TryParse(time, out dateTime);
        }, error =>
        {
            Debug.Log("Title data failed : " + error.GenerateErrorReport());
        });
    }

    public bool isAvailableDataTime()
    {
        return hasDateTime;
    }

    public bool CheckIsOffeAvailable()
    {
        return offersData != null && offersData.Count > 0;
    }
}
