/*
 * Persistent game-wide controller holding static match flags, scene loading, player spawning and
 * the save-me (revive) flow. After a level finishes loading, `OnCompletedLoading` spawns either a
 * local or a Photon player depending on `gameType`. `GoToMenu` undoes any retry gun swap before
 * returning to the start-scene panels. Revives raise `saveMeCount`, which sets the next revive
 * price in `SaveMeCountChecker`. `SetAudio` picks background music from the static `sceneNumber`.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using DefendersOfShrine;
using UnityEngine.UI;
public class GameController : MonoBehaviour
{
    private static GameController m_instance;
    public static GameController instance
    {
        get { return m_instance; }
    }
    public static bool gameIsFinished = false;
    public static bool invulnerable = false;
    public static CivilianBehaviour civilianClass = null;
    public static bool gamePause = false;
    /// <summary>
    /// Scene number of the level to play; `IEGoToMenu` sets it to the saved level + 1, and
    /// `SetAudio` reads it.
    /// </summary>
    public static ObscuredInt sceneNumber = -1;
    public static ObscuredBool isSaveme = false;
    public static ObscuredBool isSavemeNetworkVideo = false;
    public static ObscuredBool advertisementRequest = false;
    [HideInInspector]
    public static ObscuredBool isEditMode = false;
    public ObscuredInt saveMeCount = 0;
    [HideInInspector]
    public ObscuredBool returnCharge = false;
    public INPUTTYPE inputType;
    public GameType gameType;
    public MarketType marketType;
    public static Transform player;
    public static Transform networkPlayer;
    public static Player playerClass;
    public Vector3 startPosition;
    public AudioClip backgroundSound1;
    public AudioClip backGroundSound2;
    public AudioClip backGroundSoundBoss;
    public AudioClip endMissionSound;
    void Awake()
    {
        // Only the first controller survives scene changes; duplicates destroy their own
        // GameObject.
        if (m_instance == null)
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        // Keeps the device screen from dimming or sleeping during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    void CheckingGameType()
    {
        gameIsFinished = true;
       
        switch (gameType)
        {
            case GameType.Network:
                StartCoroutine(InstantiateNetworkPlayer(startPosition));
                NetworkManager.instance.isTimer = false;
                break;
            case GameType.General:
                InstantiatePlayer(startPosition);
                break;
           
        }
        
    }
    public void InstantiatePlayer(Vector3 playerPosition)
    {
        GameObject Obj = CharacterManager.instance.InstantiatePlayer();
        Obj.transform.position = playerPosition;
    }
    /// <summary>
    /// Without a Photon connection it disconnects, reloads scene 0 and stops. Otherwise it waits
    /// 0.1 s before spawning the network player and moving it to the start position.
    /// </summary>
    public IEnumerator InstantiateNetworkPlayer(Vector3 playerPosition)
    {
        Debug.Log("InstantiateNetworkPlayer : " + PhotonNetwork.connected);
        if (!PhotonNetwork.connected)
        {
            Debug.Log("InstantiateNetworkPlayer 2: ");
            NetworkManager.instance.DisConnect();
            SceneManager.LoadScene(0);
            yield break;
        }
        yield return new WaitForSeconds(0.1f);
        Debug.Log("InstantiateNetworkPlayer 3: ");
        GameObject Obj = CharacterManager.instance.InstantiateNetworkPlayer();
        Obj.transform.position = playerPosition;
    }
    public void SceneLoad(int sceneNumber)
    {
        // Restores normal time so a level loaded from a paused or stopped state does not stay
        // frozen.
        Time.timeScale = 1f;
        SceneManager.LoadScene(sceneNumber);
        gameIsFinished = true;
    }
    public void OnCompletedLoading()
    {
        CheckingGameType();
    }
    public void GoToMenu(bool isMap)
    {
        StartCoroutine(IEGoToMenu(isMap));
    }
    public IEnumerator IEGoToMenu(bool isMap)
    {
        // The retry gun swap is undone immediately, before the 4.5 s wait, which uses scaled time.
        CharacterManager.instance.CheckischaracterRetry();
        yield return new WaitForSeconds(4.5f);
        if (isMap)
        {
            StartSceneUIManager.instance.MapPanelCome();
            StartSceneUIManager.instance.LockMap();
        }
        else
        {
            StartSceneUIManager.instance.ReadyPanel();
            sceneNumber = SaveAndLoad.instance.gameLevel + 1;
        }
        // `returnCharge` is one-shot: it is cleared before `ReturnCharge` runs, so the charge
        // comes back once per request.
        if (returnCharge)
        {
            returnCharge = false;
            ScrChargeManager.Instance.ReturnCharge();
        }

    }
    public void LoadNetworkScene()
    {
        Debug.Log("LoadNetworkScene");
        gameType = GameType.Network;
        StartSceneUIManager.instance.StartNetworkLoading();
    }
    void OnApplicationQuit()
    {
        if (gameType == GameType.Network)
        {
            NetworkManager.instance.DisConnect();
        }
    }
    public delegate void GameOver();

    public event GameOver gameOver;

    /// <summary>
    /// Finishes a revive. It raises the count that prices the next revive, unpauses time, heals the
    /// player and clears the save panel. It then runs an ad check depending on whether coins paid
    /// for the revive; the double-coin check only happens when the coin counter is at most 85.
    /// </summary>
    public void SaveMeDone(bool iscoin)
    {
        Debug.Log("SAVE me DONE");
        saveMeCount++;
        Time.timeScale = 1;
        playerClass.RequestHealthCharge();
        UIManager.instance.SavePanel_Go();
        gamePause = false;
        if (iscoin)
        {
            AdvertisementVideo.instance.CallAdvertisementSaveMeChecking();
        }
        else
        {
            if (CoinUI.instance.coinCounter <= 85)
            {
                AdvertisementVideo.instance.CallAdvertisementDoubleCoinCheking();
            }
        }
        // `isSaveme` is cleared only after 3 s, and in civilian-protection missions the civilian
        // also regains 85 health.
        StartCoroutine(ResetIsSaveme());
        if (MissionEnd.instance.missionGoal == MISSION.PROTECTCIVILIAN)
        {
            civilianClass.IncreaseHealth(85);
        }
        
    }
  public  IEnumerator ResetIsSaveme()
    {
        yield return new WaitForSeconds(3f);
        isSaveme = false;
    }
    /// <summary>
    /// Price of the next revive. With no revives used yet, `saveMeCount`+1 = 1 gives 30. Later
    /// revives cost 50, 80, … up to 1000 for the tenth, and 10000 for every one after that.
    /// </summary>
    public int SaveMeCountChecker()
    {
        switch (saveMeCount + 1)
        {
            case 1: return 30;
            case 2: return 50;
            case 3: return 80;
            case 4: return 120;
            case 5: return 170;
            case 6: return 240;
            case 7: return 320;
            case 8: return 410;
            case 9: return 500;
            case 10: return 1000;
            default: return 10000;


        }
    }

    public AudioClip SetAudio()
    {
        // Branches are tested in order and the first match wins. Example: scene 21 appears in the
        // boss list and again in a later list, but returns the boss clip. Scene 16 reaches the
        // last list and returns `backGroundSound2`, and any unlisted scene gets
        // `backgroundSound1`.
        if (sceneNumber == 2 || sceneNumber == 3 || sceneNumber == 4)
        {
            return backgroundSound1;
        }
        else if (sceneNumber == 5 || sceneNumber == 6 || sceneNumber == 7 || sceneNumber == 36 || sceneNumber == 38 || sceneNumber==41)
        {
            return backGroundSound2;
        }
        else if(sceneNumber==12 || sceneNumber==21 || sceneNumber==31 || sceneNumber==40)
        {
            return backGroundSoundBoss;
        }
        else if(sceneNumber==8||sceneNumber==9||sceneNumber==10)
        {
            return backgroundSound1;
        }
        else if (sceneNumber == 9 || sceneNumber == 10 || sceneNumber == 11)
        {
            return backgroundSound1;
        }
        else if (sceneNumber == 13 || sceneNumber == 14 || sceneNumber == 15 || sceneNumber==19 || sceneNumber == 21 || sceneNumber==23 ||
                 sceneNumber==25 || sceneNumber == 27  || sceneNumber == 29 || sceneNumber == 31 || sceneNumber == 33)
        {
            return backGroundSound2;
        }
        else if (sceneNumber == 13 || sceneNumber == 14 || sceneNumber == 15 || sceneNumber==16 || sceneNumber == 17 || sceneNumber == 18)
        {
            return backGroundSound2;
        }
        else
        {
            return backgroundSound1;
        }
       

      


    }

}
