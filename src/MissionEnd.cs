/*
 * Tracks the level's mission goal, shows its progress in a text field and ends the round as
 * success or failure, locally or over Photon. Start sets the goal up: kill goals reset their
 * counter, boss goals also spawn the boss, and civilian goals place a civilian near the start and
 * publish it through static fields. While the game runs, Update drives timed goals through Timer
 * and distance goals through ReachTarget. Those two and AddOrKill all end in Finish, which in
 * network games goes through the NetworkFinish RPC. The other RPC methods pass help requests,
 * supply refills and scores between the two players.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class MissionEnd : MonoBehaviour {
    /// <summary>
    /// Awake overwrites this without checking for an existing one, so the last MissionEnd to wake
    /// becomes the instance.
    /// </summary>
    static MissionEnd m_instance = null;
    public static MissionEnd instance { get { return m_instance; } }
    /// <summary>
    /// Chooses the branch in Update and InitializingMission; KILLENEMIES gets no per-frame work and
    /// advances only through AddOrKill calls.
    /// </summary>
    public DefendersOfShrine.MISSION missionGoal;
    /// <summary>
    /// The mission succeeds as soon as doneTimes reaches this count.
    /// </summary>
    public int killEnemyCount = 10;
    /// <summary>
    /// Static so other code can read it without the instance; set in InitializingMission and reset
    /// in OnDisable so the value does not outlive this object.
    /// </summary>
    public static bool civilianExists = false;
    public GameObject civilian;
    /// <summary>
    /// Assigned only where the civilian is created here: on the master client in network games, or
    /// locally in other games.
    /// </summary>
    public static Transform civilianTarget;
    public Text targetText;
    public Text finishText;
    public PlayerInput playerMove;
    [HideInInspector]
    public int doneTimes;
    public Transform target;
    /// <summary>
    /// Remaining seconds for timed goals; Timer lowers it by one per second of game time.
    /// </summary>
    public int sec;
    public GameObject boss;
    

    private PhotonView photonView;
    /// <summary>
    /// Horizontal gap to the target, floored to a whole number by ReachTarget.
    /// </summary>
    private int distance;
    /// <summary>
    /// Game time of the next Timer tick.
    /// </summary>
    private float timer;


    private void Awake()
    {
        m_instance = this;
        // Cached in Awake, before Start, because InitializingMission can already reach Finish, for
        // example AddOrKill(0) when killEnemyCount is 0, and Finish uses photonView in network
        // games.
        photonView = GetComponent<PhotonView>();
    }
    // Use this for initialization
    void Start ()
    {
        InitializingMission();
	}
    private void OnDisable()
    {
        civilianExists = false;
    }

    void Update ()
    {
       if(!GameController.gameIsFinished && !GameController.gamePause)
        {
            // PROTECTSHRINE and SURVIVE succeed when the clock runs out, while KILLBOSS fails
            // then.
            if (missionGoal == DefendersOfShrine.MISSION.PROTECTSHRINE || missionGoal == DefendersOfShrine.MISSION.SURVIVE
                || missionGoal == DefendersOfShrine.MISSION.KILLBOSS)
            {
                Timer();
            }
            else if (missionGoal == DefendersOfShrine.MISSION.REACHTARGET || missionGoal == DefendersOfShrine.MISSION.PROTECTCIVILIAN)
            {
                ReachTarget();
            }
        }
             
	}
   public void InitializingMission()
    {
        // Setting the tick time to now makes the first Timer call fire at once: with sec 60 the
        // first frame shows "0 : 59".
        timer = Time.time;

        if (missionGoal == DefendersOfShrine.MISSION.KILLENEMIES || missionGoal == DefendersOfShrine.MISSION.KILLBOSS)
        {
            doneTimes = 0;
            // Adds nothing, but writes the starting "0/10" progress text with the default count of
            // 10.
            AddOrKill(0);
            if(missionGoal == DefendersOfShrine.MISSION.KILLBOSS)
            {
                EnemySpawn.instance.InstantiateBoss(boss);
            }
        }
        else if (missionGoal == DefendersOfShrine.MISSION.PROTECTCIVILIAN)
        {
            if(GameController.instance.gameType == DefendersOfShrine.GameType.Network)
            {
                // Only the master spawns the civilian, through PhotonNetwork.Instantiate by prefab
                // name, so it appears on both clients; the other client leaves civilianExists and
                // civilianTarget untouched.
                if (PhotonNetwork.isMasterClient)
                {
                    civilianExists = true;
                    // Placed 5 units left of and 2 units below the player's start position.
                    GameObject gameobject = PhotonNetwork.Instantiate(civilian.name, 
                        new Vector3(GameController.instance.startPosition.x-5, 
                        GameController.instance.startPosition.y - 2, GameController.instance.startPosition.z), 
                        Quaternion.identity, 0);
                    civilianTarget = gameobject.transform;
                }
            }
            else
            {
                civilianExists = true;
                var gameobject = Instantiate(civilian, new Vector3(GameController.instance.startPosition.x - 5, 
                    GameController.instance.startPosition.y - 2, GameController.instance.startPosition.z), Quaternion.identity);
                civilianTarget = gameobject.transform;
            }
            
            
        }
    }
   public void ReachTarget()
    {
        if (!GameController.gameIsFinished && !GameController.gamePause)
        {
            // Only the x axis counts: a target at 120.4 with the player at 100.9 gives floor(19.5)
            // = 19. Once the player reaches or passes the target's x, the gap is 0 or less and the
            // mission succeeds.
            distance = Mathf.FloorToInt(target.position.x - GameController.player.position.x);
            targetText.text = Fa.faConvert("متر") + distance + Fa.faConvert("هدف: ");
            if (distance <= 0)
            {
                targetText.text = Fa.faConvert("هدف: 0 متر");
                Finish(true);
            }
        }
    }
   public void AddOrKill(int x)
    {
        doneTimes += x;
        targetText.text = doneTimes + "/" + killEnemyCount;
        // With a goal of 10, nine earlier kills and x = 1 give "10/10" and Finish(true). Later
        // calls push the count past the goal, and Finish then does nothing locally.
        if (doneTimes >= killEnemyCount)
        {
            Finish(true);
        }
    }
   public void Timer()
    {
        // Ticks once per second of game time rather than once per frame.
        if (timer <= Time.time)
        {
            sec--;
            if (sec <= 0)
            {
                sec = 0;
                if (missionGoal == DefendersOfShrine.MISSION.KILLBOSS)
                {
                    Finish(false);
                }
                else
                {
                    Finish(true);
                }
                CancelInvoke();
            }
            // No zero padding: 125 seconds show as "2 : 5".
            targetText.text = sec / 60 + " : " + sec % 60;
            timer = Time.time + 1;
        }
    }

    public void CallNetworkPlayerDestroyed()
    {
        // PhotonTargets.All includes the sender, so every client, this one included, runs
        // DestroyNetworkPlayer.
        photonView.RPC("DestroyNetworkPlayer", PhotonTargets.All);

    }

    /// <summary>
    /// In network games this client does not set gameIsFinished itself; NetworkFinish sets it on
    /// every client once the RPC arrives, so a second call before then sends another RPC, which
    /// NetworkFinish ignores.
    /// </summary>
    public void Finish(bool successful)
    {
        if (!GameController.gameIsFinished)
        {
            if (GameController.instance.gameType == DefendersOfShrine.GameType.Network)
            {
                // The outcome UI for network games runs in NetworkFinish on every client, this one
                // included.
                photonView.RPC("NetworkFinish", PhotonTargets.All, successful);
            }
            else
            {
                // Set first so that Update, ReachTarget and this method stop acting on later
                // frames.
                GameController.gameIsFinished = true;
                if (successful)
                {
                    finishText.text = Fa.faConvert("ماموریت انجام شد!");
                    finishText.DOFade(1, 2);
                    SoundManager.instance.PlayBack2(GameController.instance.endMissionSound);
                    // Unlocks the next level only when this scene is beyond the saved level: saved
                    // level 3 with scene 4 unlocks, but replaying scene 2 does not.
                    if (SaveAndLoad.instance.gameLevel < GameController.sceneNumber)
                    {
                        SaveAndLoad.instance.IncreaseLevelGame();
                        UIManager.instance.isLevelIncreased = true;
                    }
                }
                else
                {
                    finishText.text = Fa.faConvert("عدم موفقیت ماموریت!");
                    finishText.DOFade(1, 2);
                    MissionFailCost();
                    // Both the key and the value of the analytics entry are built as strings that
                    // carry the saved level and coin count.
                    Analytics.CustomEvent("gameOver", new Dictionary<string, object> { { "level :" + SaveAndLoad.instance.gameLevel, "coins : " + SaveAndLoad.instance.coinsCount } });
                    // The retry panel appears only when CharacterManager accepts the index
                    // sceneNumber - 1.
                    if (CharacterManager.instance.CheckCharacterRequest(GameController.sceneNumber - 1))
                    {
                        CharacterManager.instance.CheckischaracterRetry();
                       UIManager.instance.RetryPanelDisplay();
                    }
                }

                if (SaveAndLoad.instance.gameLevel < GameController.sceneNumber)
                {
                    UIManager.instance.isLevelIncreased = true;
                }
                UIManager.instance.StopBloodyPageTween();
                // MenuCome shows the game over panel three seconds later, so the fade and sound
                // play first.
                StartCoroutine(MenuCome());
            }
        }
    }
    [PunRPC]
    public void NetworkFinish(bool successful)
    {
        // Both clients may send a finish before the first one arrives; only the first one counts.
        if (GameController.gameIsFinished) return;
        GameController.gameIsFinished = true;
        // A pending video request set elsewhere is honoured once and then cleared, so later
        // finishes do not show it again.
        if (GameController.isSavemeNetworkVideo)
        {
            Debug.Log("omaad 1");
            UIManager.instance.ShowVideo();
            GameController.isSavemeNetworkVideo = false;

        }
        if (successful)
        {
            finishText.text = Fa.faConvert("ماموریت انجام شد!");
            finishText.DOFade(1, 2);
            SoundManager.instance.PlayBack2(GameController.instance.endMissionSound);

            // Only the master saves level progress; the other client only shows its own message
            // and saves nothing here.
            if (PhotonNetwork.isMasterClient)
            {
                if (SaveAndLoad.instance.gameLevel < GameController.sceneNumber)
                {
                    SaveAndLoad.instance.IncreaseLevelGame();
                    UIManager.instance.TextCome(Fa.faConvert(
                        "تبریک شما موفق شدید, کمک یار شما باعث شد به مرحله بعد بروید"), Color.green, 12);
                    Debug.Log("Show for mastet part");


                }
            }
            else
            {
                UIManager.instance.TextCome(Fa.faConvert(
                "تبریک شما موفق شدید, کمک شما باعث شد یارتان به مرحله بعد برود"), Color.green, 12);

                Debug.Log("Show for unclient part");

            }
        }
        else
        {
            finishText.text = Fa.faConvert("عدم موفقیت ماموریت!");
            finishText.DOFade(1, 2);
            MissionFailCost();
            // A failed network round also turns off the next-level option.
            UIManager.instance.DisableNextLevel();
        }

        UIManager.instance.StopBloodyPageTween();
        var xpCount = (int)CoinUI.instance.xpCounter;
        // Each client sends its own XP only to the other one, which shows it as the partner's
        // score through DisplayNetworkPlayerScore.
        photonView.RPC("DisplayNetworkPlayerScore", PhotonTargets.Others, xpCount);
        StartCoroutine(MenuCome());

    }
    public IEnumerator MenuCome()
    {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(3f);
        UIManager.instance.Panel_Come(UIManager.instance.gameOverPanel);
        UIManager.instance.ComputeInventory();
    }
    /// <summary>
    /// Only shows the deduction message and subtracts nothing itself: 9 XP shows 9 / 2 = 4 with a
    /// trailing minus, while 0 or 1 XP shows 1.
    /// </summary>
    void MissionFailCost()
    {
        int xp = CoinUI.instance.xpCounter;
        if (xp <= 1)
            UIManager.instance.TextCome(Fa.faConvert("امتیاز") + "1-", Color.red, 5);
        else if (xp > 1)
            UIManager.instance.TextCome(Fa.faConvert("امتیاز") + (xp / 2) + "-", Color.red, 5);
    }
    public void DisplayXPCountForNetwork(int scoreCount)
    {
        // The sender's Photon name travels as the second argument, but DisplayXPCount uses only
        // the count.
        photonView.RPC("DisplayXPCount", PhotonTargets.Others, scoreCount,PhotonNetwork.playerName);
    }
    [PunRPC]
    public void DisplayXPCount(int count, string networksennder)
    {
        Debug.Log("## DisplayXPCount 2");
        CoinUI.instance.IncreaseXPNetworkCount(count);
    }
    [PunRPC]
    public void DestroyNetworkPlayer()
    {
        UIManager.instance.StartCoroutine(UIManager.instance.DisplayNetworkDestroy());
    }
    [PunRPC]
    public void DisplayNetworkPlayerScore(int count)
    {
        UIManager.instance.DisplayXPNetworkPlayer(count);
    }
    public void SendHelpRequest()
    {
        // Sent to All, so the requesting client also runs DisplayHelpRequest.
        photonView.RPC("HelpRequest", PhotonTargets.All);
    }
    [PunRPC]
    void HelpRequest()
    {
        UIManager.instance.DisplayHelpRequest();
    }

    public void RequestHealthCharge()
    {
        // Because the target is All, HealthCharge also runs on this client, and its message shows
        // here next to the one below.
        photonView.RPC("HealthCharge", PhotonTargets.All);
        UIManager.instance.TextCome(Fa.faConvert(" آفرین تجهیزات جون که کمک کردی به یارت رسید"), Color.green, 8);
    }
    public void RequestMagzineCharge(int number)
    {
        // Sent to All as well, so MagzineCharge with the same number also runs on this client.
        photonView.RPC("MagzineCharge", PhotonTargets.All,number);
        UIManager.instance.TextCome(Fa.faConvert(" آفرین تجهیزات خشاب که کمک کردی به یارت رسید"), Color.green, 8);
    }
    [PunRPC]
    public void HealthCharge()
    {
        Debug.Log("#HealthCharge#");

        // Refills the local player on whichever client receives the call.
        GameController.playerClass.NetworkHealthCharge();
        UIManager.instance.TextCome(Fa.faConvert(" تجهیزات کمکی جون بهت اضافه شد  "),Color.green,8);
    }
    [PunRPC]
    public void MagzineCharge(int number)
    {
        Debug.Log("#HealthCharge#");

        GameController.playerClass.NetworkMagzineCharge(number);
        UIManager.instance.TextCome(Fa.faConvert(" تجهیزات کمکی خشاب بهت اضافه شد  "), Color.green, 8);
    }
}
