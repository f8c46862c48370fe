/*
 * Fills two leaderboards, stars and badges, and highlights the signed-in player's row. Pressing
 * the button sends an unregistered player to registration; otherwise it checks the connection and
 * logs in. After registration the local score and coin totals are pushed as the two statistics.
 * Each Set method expects its top list and its around-player list to be filled already, with
 * waitingLeaderboard counting how far that has got. The stars view needs a count of 2 and the
 * badges view needs 3. Each view shows the player inside the top ten rows, or, when ranked lower,
 * shows the top ten plus a five-row block from the around list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DefendersOfShrine;
using PlayFab.ClientModels;
using System;

/// <summary>
/// Fills the stars and badges leaderboards for the signed-in player. The last...Index fields
/// remember the highlighted row so the next refresh resets it to white; -1 means no row is
/// highlighted.
/// </summary>
public class LeaderBoardManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    private static LeaderBoardManager m_instance;
    public static LeaderBoardManager instance
    {
        get
        {
            return m_instance;
        }
    }
    //این دو مقدار ایندکس قبلی هستند
    private int lastTopIndex_Stars = -1;
    /// <summary>
    /// Index into the child rows of secondParent_Stars, not into recordsOfLeaderboard_Stars.
    /// </summary>
    private int lastAroundIndex_Stars = -1;
    // برای جدول نشان 
    private int lastTopIndex_Neshan = -1;
    /// <summary>
    /// Badge counterparts of the two star indices, following the same -1 rule.
    /// </summary>
    private int lastAroundIndex_Neshan = -1;
    [Space, Header("**************** LiderBord ******************")]
    public Transform[] recordsOfLeaderboard_Stars;
    /// <summary>
    /// Extra five-row block, shown only when the player's zero-based position is 10 or more; its
    /// children are filled from the around list.
    /// </summary>
    public GameObject secondParent_Stars;
    /// <summary>
    /// Top entries, read by row index i, so entry i always fills row i.
    /// </summary>
    public List<PlayerLeaderboardEntry> leaderboardEntry_Stars;
    /// <summary>
    /// Entries near the player, searched by display name to find the player's own row.
    /// </summary>
    public List<PlayerLeaderboardEntry> aroundLeaderboardEntry_Stars;
    public Transform[] recordsOfLeaderboard_Neshan;
    public GameObject secondParent_Neshan;
    public List<PlayerLeaderboardEntry> leaderboardEntry_Neshan;
    public List<PlayerLeaderboardEntry> aroundLeaderboardEntry_Neshan;
    /// <summary>
    /// Progress counter checked against 2 by SetLeaderBoard and against 3 by SetLeaderBoardNeshan
    /// before either fills any rows.
    /// </summary>
    public int waitingLeaderboard = 0;
    /// <summary>
    /// Tint for the player's row; the previous row goes back to white on the next refresh.
    /// </summary>
    public Color32 selectedColorTile;
    public GameObject neshanRecords;
    public GameObject starRecords;
    public GameObject neshanButton;
    public GameObject starButton;
    public Text titleText;
    private void Awake()
    {
        m_instance = this;
    }
    /// <summary>
    /// With no stored username the registration panel opens instead; otherwise login runs only if
    /// CheckConnection succeeds, and NoConnection handles failure.
    /// </summary>
    public void LeaderboardButtonClicked()
    {
        RegistrationData data = SaveAndLoad.instance.registrationData;
        SoundManager.instance.ButtonClick();
        if (string.IsNullOrEmpty(data.username))
        {
            StartSceneUIManager.instance.RegistrationPanel_Come();
        }
        else
        {
            StartCoroutine(NetworkManager.instance.CheckConnection(LoginToTheServer, NetworkManager.instance.NoConnection));
        }
    }
    private void LoginToTheServer()
    {
        PlayFabManager.instance.LoginUserName(SaveAndLoad.instance.registrationData.username, SaveAndLoad.instance.registrationData.password);
        // Shows the loading indicator with 1; the Set methods hide it again with 0 once the rows
        // are filled.
        StartSceneUIManager.instance.LoadingDisplay(1);
    }
    /// <summary>
    /// Saves the registration locally first, then sends scoreCount as the stars statistic and
    /// coinsCount as the badges statistic in a single update call.
    /// </summary>
    public void RegistrationDone_Save(string nickname, string email, string password)
    {
        SaveAndLoad.instance.SaveTheRegistrationData(nickname, email, password);
       
        List<StatisticUpdate> statistics = new List<StatisticUpdate>();
        statistics.Add(new StatisticUpdate()
        {
            StatisticName = PlayFabManager.StarsStatistic,
            Value = (int)SaveAndLoad.instance.scoreCount
        });
        statistics.Add(new StatisticUpdate()
        {
            StatisticName = PlayFabManager.NeshanStatistic,
            Value = (int)SaveAndLoad.instance.coinsCount
        });
        PlayFabManager.instance.UpdateUserStatistics(statistics);
    }
    /// <summary>
    /// Switches the panel to the stars view and fills it from leaderboardEntry_Stars and
    /// aroundLeaderboardEntry_Stars.
    /// </summary>
    public void SetLeaderBoard()
    {
        bool waiting = true;
        // Returns only once waitingLeaderboard is at least 2; nothing inside the loop changes the
        // counter.
        while (waiting)
        {
            if (waitingLeaderboard >= 2) //این یعنی دریافت اطلاعات با موفقیت انجام شده
            {
                waiting = false;
            }
        }
        //اول به همه رکوردها رنگ سفید را می دهیم
        secondParent_Stars.SetActive(false);
        // The star button hides and the badge button shows, so the visible button always switches
        // to the other table.
        starButton.SetActive(false);
        neshanButton.SetActive(true);
        starRecords.SetActive(true);
        neshanRecords.SetActive(false);
        titleText.text = "ﺕﺍﺯﺎﯿﺘﻣﺍ ﻝﻭﺪﺟ";
        // Clears the highlight from the previous refresh before a new row is tinted; without this,
        // two rows could stay highlighted.
        if (lastTopIndex_Stars != -1)
        {
            recordsOfLeaderboard_Stars[lastTopIndex_Stars].GetComponent<Image>().color = Color.white;
        }
        if (lastAroundIndex_Stars != -1)
        {
            secondParent_Stars.transform.GetChild(lastAroundIndex_Stars).GetComponent<Image>().color = Color.white;
        }
        // Match is case-insensitive on display name; FindIndex gives -1 when the player is not in
        // the around list, and then no row in the extra block is tinted.
        int positionOfYourRanck = aroundLeaderboardEntry_Stars.FindIndex(s => s.DisplayName.ToLower().Equals(SaveAndLoad.instance.registrationData.username.ToLower()));
        // Position is zero-based, which is why every rank shown adds 1. If the name is absent,
        // Find returns null and reading Position throws before any row is filled.
        int finalPosition = aroundLeaderboardEntry_Stars.Find(s => s.DisplayName.ToLower().Equals(SaveAndLoad.instance.registrationData.username.ToLower())).Position;
        // A player at Position 3 is drawn in top row 3, tinted and shown as rank 4; the extra
        // block stays hidden.
        if (finalPosition < 10)
        {
            // Walks every configured row; rows past the end of the top list show asterisks, so a
            // table with 6 entries and 10 rows shows 4 placeholder rows.
            for (int i = 0; i < recordsOfLeaderboard_Stars.Length; i++)
            {
                if (finalPosition == i)
                {
                    lastTopIndex_Stars = i;
                    recordsOfLeaderboard_Stars[i].GetComponent<Image>().color = selectedColorTile;
                    recordsOfLeaderboard_Stars[i].GetChild(1).GetComponent<Text>().text = leaderboardEntry_Stars[i].DisplayName;
                    recordsOfLeaderboard_Stars[i].GetChild(2).GetChild(1).GetComponent<Text>().text = leaderboardEntry_Stars[i].StatValue.ToString();
                    recordsOfLeaderboard_Stars[i].GetChild(3).GetComponent<Text>().text = (leaderboardEntry_Stars[i].Position + 1).ToString();
                    continue;
                }
                else
                {
                    if (leaderboardEntry_Stars.Count > i)
                    {
                        recordsOfLeaderboard_Stars[i].GetChild(1).GetComponent<Text>().text = leaderboardEntry_Stars[i].DisplayName;
                        recordsOfLeaderboard_Stars[i].GetChild(2).GetChild(1).GetComponent<Text>().text = leaderboardEntry_Stars[i].StatValue.ToString();
                        recordsOfLeaderboard_Stars[i].GetChild(3).GetComponent<Text>().text = (leaderboardEntry_Stars[i].Position + 1).ToString();
                    }
                    else
                    {
                        recordsOfLeaderboard_Stars[i].GetChild(1).GetComponent<Text>().text = "***";
                        recordsOfLeaderboard_Stars[i].GetChild(2).GetChild(1).GetComponent<Text>().text = "****";
                        recordsOfLeaderboard_Stars[i].GetChild(3).GetComponent<Text>().text = "**";
                    }
                }
            }
        }
        else
        {
            // Player ranked 11th or lower: the top ten rows are filled without a count check, so
            // they need ten top entries and ten row objects, and the block needs five around
            // entries.
            secondParent_Stars.SetActive(true);
            for (int i = 0; i < 10; i++)
            {
                recordsOfLeaderboard_Stars[i].GetChild(1).GetComponent<Text>().text = leaderboardEntry_Stars[i].DisplayName;
                recordsOfLeaderboard_Stars[i].GetChild(2).GetChild(1).GetComponent<Text>().text = leaderboardEntry_Stars[i].StatValue.ToString();
                recordsOfLeaderboard_Stars[i].GetChild(3).GetComponent<Text>().text = (leaderboardEntry_Stars[i].Position + 1).ToString();
            }
            for (int i = 0; i < 5; i++)
            {
                Transform row = secondParent_Stars.transform.GetChild(i);
                row.GetChild(1).GetComponent<Text>().text = aroundLeaderboardEntry_Stars[i].DisplayName;
                row.GetChild(2).GetChild(1).GetComponent<Text>().text = aroundLeaderboardEntry_Stars[i].StatValue.ToString();
                row.GetChild(3).GetComponent<Text>().text = (aroundLeaderboardEntry_Stars[i].Position + 1).ToString();
                // Tints the block row whose index equals the player's index in the around list;
                // for example, index 2 tints the third row.
                if (i == positionOfYourRanck)
                {
                    lastAroundIndex_Stars = i;
                    row.GetComponent<Image>().color = selectedColorTile;
                }
            }
        }
        // Hides the loading indicator raised when login started.
        StartSceneUIManager.instance.LoadingDisplay(0);
    }
    /// <summary>
    /// Mirror of SetLeaderBoard for the badges table, using the _Neshan fields and the same top-ten
    /// or extra-block choice.
    /// </summary>
    public void SetLeaderBoardNeshan()
    {
        // Raises the loading indicator itself, since this view can be opened from the stars view
        // without a new login.
        StartSceneUIManager.instance.LoadingDisplay(1);
        bool waiting = true;
        while (waiting)
        {
            // Waits for a count of 3 rather than 2, one step further than the stars view.
            if (waitingLeaderboard >= 3) //این یعنی دریافت اطلاعات با موفقیت انجام شده
            {
                waiting = false;
            }
        }
        //اول به همه رکوردها رنگ سفید را می دهیم
        secondParent_Neshan.SetActive(false);
        // Shows the star button and hides the badge button, the reverse of the stars view.
        starButton.SetActive(true);
        neshanButton.SetActive(false);
        starRecords.SetActive(false);
        neshanRecords.SetActive(true);
        titleText.text = "ﺎﻫ ﻥﺎﺸﻧ ﻝﻭﺪﺟ";
        if (lastTopIndex_Neshan != -1)
        {
            recordsOfLeaderboard_Neshan[lastTopIndex_Neshan].GetComponent<Image>().color = Color.white;
        }
        if (lastAroundIndex_Neshan != -1)
        {
            secondParent_Neshan.transform.GetChild(lastAroundIndex_Neshan).GetComponent<Image>().color = Color.white;
        }
        // Same case-insensitive lookup as the stars view: -1 leaves the block untinted, and a
        // missing name makes the next line throw.
        int positionOfYourRanck = aroundLeaderboardEntry_Neshan.FindIndex(s => s.DisplayName.ToLower().Equals(SaveAndLoad.instance.registrationData.username.ToLower()));
        int finalPosition = aroundLeaderboardEntry_Neshan.Find(s => s.DisplayName.ToLower().Equals(SaveAndLoad.instance.registrationData.username.ToLower())).Position;
        // Below 10 the player appears among the top rows; otherwise the five-row badge block is
        // shown.
        if (finalPosition < 10)
        {
            for (int i = 0; i < recordsOfLeaderboard_Neshan.Length; i++)
            {
                if (finalPosition == i)
                {
                    lastTopIndex_Neshan = i;
                    recordsOfLeaderboard_Neshan[i].GetComponent<Image>().color = selectedColorTile;
                    recordsOfLeaderboard_Neshan[i].GetChild(1).GetComponent<Text>().text = leaderboardEntry_Neshan[i].DisplayName;
                    recordsOfLeaderboard_Neshan[i].GetChild(2).GetChild(1).GetComponent<Text>().text = leaderboardEntry_Neshan[i].StatValue.ToString();
                    recordsOfLeaderboard_Neshan[i].GetChild(3).GetComponent<Text>().text = (leaderboardEntry_Neshan[i].Position + 1).ToString();
                    continue;
                }
                else
                {
                    if (leaderboardEntry_Neshan.Count > i)
                    {
                        recordsOfLeaderboard_Neshan[i].GetChild(1).GetComponent<Text>().text = leaderboardEntry_Neshan[i].DisplayName;
                        recordsOfLeaderboard_Neshan[i].GetChild(2).GetChild(1).GetComponent<Text>().text = leaderboardEntry_Neshan[i].StatValue.ToString();
                        recordsOfLeaderboard_Neshan[i].GetChild(3).GetComponent<Text>().text = (leaderboardEntry_Neshan[i].Position + 1).ToString();
                    }
                    else
                    {
                        recordsOfLeaderboard_Neshan[i].GetChild(1).GetComponent<Text>().text = "***";
                        recordsOfLeaderboard_Neshan[i].GetChild(2).GetChild(1).GetComponent<Text>().text = "****";
                        recordsOfLeaderboard_Neshan[i].GetChild(3).GetComponent<Text>().text = "**";
                    }
                }
            }
        }
        else
        {
            // The same counts apply here: ten top entries, ten rows and five around entries.
            secondParent_Neshan.SetActive(true);
            for (int i = 0; i < 10; i++)
            {
                recordsOfLeaderboard_Neshan[i].GetChild(1).GetComponent<Text>().text = leaderboardEntry_Neshan[i].DisplayName;
                recordsOfLeaderboard_Neshan[i].GetChild(2).GetChild(1).GetComponent<Text>().text = leaderboardEntry_Neshan[i].StatValue.ToString();
                recordsOfLeaderboard_Neshan[i].GetChild(3).GetComponent<Text>().text = (leaderboardEntry_Neshan[i].Position + 1).ToString();
            }
            for (int i = 0; i < 5; i++)
            {
                Transform row = secondParent_Neshan.transform.GetChild(i);
                row.GetChild(1).GetComponent<Text>().text = aroundLeaderboardEntry_Neshan[i].DisplayName;
                row.GetChild(2).GetChild(1).GetComponent<Text>().text = aroundLeaderboardEntry_Neshan[i].StatValue.ToString();
                row.GetChild(3).GetComponent<Text>().text = (aroundLeaderboardEntry_Neshan[i].Position + 1).ToString();
                if (i == positionOfYourRanck)
                {
                    lastAroundIndex_Neshan = i;
                    row.GetComponent<Image>().color = selectedColorTile;
                }
            }
        }
        // Closes the loading indicator raised at the start of this method.
        StartSceneUIManager.instance.LoadingDisplay(0);
    }
}
