/*
 * Runs the start scene's menus. It switches which panel GameObjects are active, slides overlay
 * panels in and out with DOTween, and fills the shop, inventory and ready-panel texts from
 * CharacterManager and SaveAndLoad data. The private statePanel field records the current screen,
 * and each navigation method updates it so Update can map the Escape key to the right back action.
 * Start loads the player's loadout into the ready windows, then LockMapWait waits for the map
 * panel before LockMap unlocks chapters and DefaultMapSelect picks the next stage, which sets
 * GameController.sceneNumber for loading. The co-op request moves through ConnectToPhoton,
 * ConnectionIsReady and then RemoveConnection, DisplayMovafaghiat or NoConnection; these share the
 * isNetworkRequested flag and rewire connectionBtn's click listener each time.
 */
using System.Collections;
using System.Collections.Generic;
using DefendersOfShrine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

/// <summary>
/// Most lookups here walk fixed child indices of the panel hierarchies
/// (GetChild(0).GetChild(0).GetChild(index) and so on), so the order of children in the scene must
/// match these paths or the wrong object is changed.
/// </summary>
public class StartSceneUIManager : MonoBehaviour
{
    /// <summary>
    /// Names the screen that Escape should back out of. Only Update reads it, and Update takes no
    /// action for zendeginamepanel.
    /// </summary>
    enum StatePanel
    {
        leaderboardpanel,
        missionmappanel,
        readypanel,
        shoppanel,
        inventorypanel,
        purchasedpanel,
        mainpanel,
        exitpanel,
        zendeginamepanel,
        infopanel,
    }

    /// <summary>
    /// Set in Awake with no check for an earlier instance, so the StartSceneUIManager that woke
    /// last is the one the instance property returns.
    /// </summary>
    static StartSceneUIManager m_instance;

    public Text characterDetails;

    /// <summary>
    /// These arrays are indexed in step with CharacterManager's arrays. ReleaseGuns passes every
    /// gun index to UpdateGunDetails, so the gun arrays need at least gun.Length entries.
    /// InitItemDetails loops over itemPrice.Length, so item and itemPriceSelect need at least that
    /// many.
    /// </summary>
    public Text[] gunClipText, gunPowerText, gunPrice, itemPrice, characterPrice, characterHealth, gunClipTextSelect, gunPowerTextSelect, gunPriceSelect, itemPriceSelect;
    public Text mapDetails, total_xp;


    public static StartSceneUIManager instance
    {
        get
        {
            return m_instance;
        }
    }
    public Button advertiseShopBtn, connectionBtn, advertiseChargeBtn;
    /// <summary>
    /// Static, so it is shared across instances and outlives this component. AddGun, RemoveGun,
    /// AddItem, RemoveItem and the HideSelected methods all act on whichever SelectWindow was
    /// stored in it last. This class only reads it.
    /// </summary>
    public static SelectWindow selectWindow;

    /// <summary>
    /// One transform per chapter. Child 0 holds that chapter's three stage toggles, and child 1 is
    /// the lock overlay that LockMap hides once the chapter is reached.
    /// </summary>
    public Transform[] mapWindows;

    public InventoryPanel inventory;
    public ShopPanel shop;
    public ReadyPanel ready;
    public GameObject startPanel, readyToGoPanel, shopPanel, mapPanel, inventoryPanel, buyPanel, warningPanelXP;
    public Transform infoPanel;
    public Transform exitePanel, requestPanelCharge;
    public Sprite uIMask;
    public AudioClip startAudio;
    public Transform selectMapButton, goToPlayButton, loadingPanel, loadingicon;
    public Transform registrationPanel, leaderboardPanel, registerErrorText;
    public Transform loginPanel, loginErrorText;
    public Transform childModePanel;
    public Transform requestOnlinePanel, requestAdvertisePanel;
    public Text infoPanelText, xpLevel, levelNumber, offerText, congradulation, alarmLeaderboard, experienceCountLeaderboard1,
        experienceLevelLeaderboard1, experienceCountLeaderboard2, experienceLevelLeaderboard2;
    public Image xpToolsbar, faceImage;
    public Button muteMusic;

    StatePanel statePanel;
    /// <summary>
    /// Set to true once a charged co-op request starts. RemoveConnection, DisplayMovafaghiat and
    /// NoConnection set it back to false. While it is true, StartLoadingScene shows a wait message
    /// instead of loading, and ConnectToPhoton only logs.
    /// </summary>
    bool isNetworkRequested;
    /// <summary>
    /// Cached by DisplayOfferMessage from offerText's first child. showTimer writes its countdown
    /// into it every frame.
    /// </summary>
    Text purchasedOfferTimer;
    /// <summary>
    /// Handle of the CheckDeadline coroutine from the latest non-zero LoadingDisplay call, kept so
    /// that LoadingDisplay(0) can stop it.
    /// </summary>
    Coroutine deadlineCoroutine;
    public Text displayText;

    void Awake()
    {
        m_instance = this;
        // Added in Awake so the button is in its request state before Start runs. Every later
        // state change removes the code-added listeners and adds either ConnectToPhoton or
        // RemoveConnection, so only one handler is active at a time.
        connectionBtn.onClick.AddListener(ConnectToPhoton);
    }

    void Start()
    {
        // Runs first because it calls DefaultGun and DefaultItem to fill playerData before the
        // ready windows are built from it.
        SortDataInWindows();
        SelectedCharacter();
        SoundManager.instance.PlayBack(startAudio);
        // Unlocking the map is deferred to LockMapWait, which returns only after the map panel has
        // been shown.
        StartCoroutine("LockMapWait");
        UpdateXPCount();
        InitItemDetails();

        SoundManager.instance.CheckMuteInStart();
        AdvertisementVideo.instance.CallAdvertisementShopChecking();
        // The scene opens on the main panel, so the first Escape press opens the exit dialog.
        statePanel = StatePanel.mainpanel;
        // Runs alongside the rest of the scene. After eight seconds it may offer the advert panel.
        StartCoroutine(CheckTheAdvertisementRequest());
    }

    void Update()
    {
        // Escape runs the back action for the screen in statePanel. Every action here except
        // InfoPanelNotDisplay also sets statePanel to the screen it opens, so repeated presses
        // step back one screen at a time.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            switch (statePanel)
            {
                case StatePanel.exitpanel:
                    ExitePanelGo();
                    break;

                case StatePanel.inventorypanel:
                    BackToReadyPanel();
                    break;

                case StatePanel.leaderboardpanel:
                    LeaderboardDisplay_Go();
                    break;

                // On the main panel Escape opens the exit dialog rather than quitting; a second
                // press lands in the exitpanel case and closes the dialog again.
                case StatePanel.mainpanel:
                    ExitePanelDisplay();
                    break;

                case StatePanel.missionmappanel:
                    BackToStartPanel();
                    break;

                // The purchase panel and the shop both lead back to the mission map, not to the
                // start panel.
                case StatePanel.purchasedpanel:
                    GoToMap();
                    break;

                case StatePanel.readypanel:
                    MapPanelCome();
                    break;

                case StatePanel.shoppanel:
                    GoToMap();
                    break;

                case StatePanel.zendeginamepanel:
                    break;

                case StatePanel.infopanel:
                    InfoPanelNotDisplay();
                    break;
            }
        }
    }

    public void SideLevels()
    {
        // Passes 14 as the time, so the message rises for 14 seconds and fades over 15.
        TextCome("منتظر ماموریت های فرعی در آپدیت بعدی باشید", Color.green, 14);
    }

    /// <summary>
    /// Kills the earlier message's tweens and resets text, position, alpha and active state before
    /// each message, so a new message replaces any fade still running. The fade lasts one second
    /// longer than the upward move, and both use SetUpdate(true), so they also run while timeScale
    /// is 0.
    /// </summary>
    public void TextCome(string info, Color textColor, int time = 3)
    {
        displayText.DOKill();
        displayText.transform.DOKill();
        displayText.text = string.Empty;
        displayText.transform.localPosition = new Vector2(0, 0);
        displayText.gameObject.SetActive(false);
        // A zero-length DOFade sets alpha to full at once, which undoes the end of any earlier
        // fade before the new text is shown.
        displayText.DOFade(1, 0);
        displayText.gameObject.SetActive(true);
        displayText.color = textColor;
        displayText.text = Fa.faConvert(info);
        displayText.transform.DOLocalMoveY(100, time).SetUpdate(true);
        displayText.DOFade(0, time + 1).OnComplete(() =>
        {
            displayText.text = string.Empty;
            displayText.transform.localPosition = new Vector2(0, 0);
            displayText.gameObject.SetActive(false);
            displayText.DOFade(1, 0);
        }).SetUpdate(true);
    }

    public void ChapterOrStage(int stage)
    {
        // Only stages up to one past the saved gameLevel can be chosen. With gameLevel 7, stage 8
        // sets sceneNumber to 8 and shows the text for index 7, while stage 9 leaves sceneNumber
        // unchanged. The click sound plays either way.
        if(SaveAndLoad.instance.gameLevel + 1 >= stage)
        {
            GameController.sceneNumber = stage;
            SetTextMapInfo(stage - 1);
        }
        SoundManager.instance.ButtonClick();
    }

    public void StartLoadingScene()
    {
        // Loads only when at least one gun is equipped; with an empty gun list the press does
        // nothing.
        if(CharacterManager.instance.playerData.gun.Count != 0)
        {
            // While a co-op request is pending, solo loading is blocked and the player is told to
            // wait for a partner.
            if (isNetworkRequested)
            {
                InfoPanelDisplay("لطفا منتظر باشید تا یارتان \n پیدا شود ");
            }
            else
            {
                Loading.instance.LoadLevel((int)GameController.sceneNumber);
                // isStartScene is cleared right after the load is requested, together with hiding
                // the ready panel.
                PlayFabManager.instance.isStartScene = false;
                readyToGoPanel.SetActive(false);
            }
        }
    }

    public void DisplayChildModeCheck()
    {
        childModePanel.gameObject.SetActive(true);
        // The backdrop (child 0) is made transparent first and only fades to 0.1 after the
        // slide-in completes. Most overlay panels in this class use the same pattern.
        childModePanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        childModePanel.DOLocalMoveX(0, 0.8f).OnComplete(() =>
        {
            childModePanel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
        });

        // Sends a "downloaded" analytics event tagged with Application.version each time this
        // panel is shown.
        Analytics.CustomEvent("downloaded", new Dictionary<string, object>
        {
          { "version", Application.version }
        });
    }

    public void SetChildMode(int mode)
    {
        SaveAndLoad.instance.SetChildMode(mode);
        // The slide-out tween starts, but the panel is deactivated in the same call, so it
        // disappears at once without the slide being seen.
        childModePanel.DOLocalMoveX(-2000, 0.4f);
        childModePanel.gameObject.SetActive(false);
        childModePanel.GetChild(0).GetComponent<Image>().DOFade(0, 1);
    }

    public void SetMuteInStart()
    {
        SoundManager.instance.SetMuteInStart();
    }

    public void StartNetworkLoading()
    {
        // Unlike StartLoadingScene, this skips the gun-list and isNetworkRequested checks and
        // accepts a missing readyToGoPanel.
        Loading.instance.LoadLevel((int)GameController.sceneNumber);
        PlayFabManager.instance.isStartScene = false;
        if (readyToGoPanel != null)
        {
            readyToGoPanel.SetActive(false);
        }
    }

    public void MapPanelCome()
    {
        // Activating mapPanel is what LockMapWait waits for, so the first visit to the map
        // triggers the chapter unlock.
        mapPanel.SetActive(true);
        readyToGoPanel.SetActive(false);
        startPanel.SetActive(false);
        statePanel = StatePanel.missionmappanel;
        ShowCongradulation();
    }

    public void DeployButtonClick()
    {
        // The ready panel opens only once a stage has been chosen, which ChapterOrStage records in
        // sceneNumber.
        if ((int)GameController.sceneNumber == -1) return;
        ReadyPanel();
    }

    public void DisplayOfferMessage(bool isActive)
    {
        offerText.gameObject.SetActive(isActive);
        if (isActive)
        {
            // When PlayFabManager has a server time, the timer child is cached and the countdown
            // starts from PlayFabManager.dateTime. Otherwise the same child is cached and hidden.
            // With isActive false, hiding offerText also hides its child.
            if (PlayFabManager.instance.isAvailableDataTime())
            {
                purchasedOfferTimer = offerText.transform.GetChild(0).GetComponent<Text>();
                TimerCounter(PlayFabManager.instance.dateTime);
            }
            else
            {
                purchasedOfferTimer = offerText.transform.GetChild(0).GetComponent<Text>();
                purchasedOfferTimer.gameObject.SetActive(false);
            }
        }
    }

    public void InitItemDetails()
    {
        Item[] item = CharacterManager.instance.item;

        // The loop bound comes from itemPrice, so CharacterManager.item and itemPriceSelect must
        // have at least that many entries. Each price is written to both the shop text and the
        // select text.
        for (int i = 0; i < itemPrice.Length; i++)
        {
            itemPrice[i].text = item[i].price.ToString();
            itemPriceSelect[i].text = item[i].price.ToString();
        }
    }

    public void SetTextMapInfo(int index)
    {
        // The index is the stage number minus one. The tests are separate ifs rather than
        // else-ifs, so an index listed twice (32) takes the text of the last matching test. An
        // index in no list, such as 16 or 24, leaves mapDetails showing the previous text.
        if (index == 1 || index == 4 || index == 8 || index == 14 || index == 23 || index == 27 || index == 31 || index == 36 || index == 40)
            mapDetails.text = Fa.faConvert("تروریست هارو از بین ببر");
        if (index == 2 || index == 7 || index == 15 || index == 26 || index == 32)
            mapDetails.text = Fa.faConvert(" به هدف برس و منطقه رو ازاد کن");
        if (index == 3 || index == 5 || index == 12 || index == 28 || index == 34 || index == 38)
            mapDetails.text = Fa.faConvert("باید خودتو زنده نگه داری تا کمک برسد");
        if (index == 9 || index == 13 || index == 6)
            mapDetails.text = Fa.faConvert("از دختر بچه مظلوم محافظت کن");
        if (index == 11 || index == 20 || index == 30 || index == 39)
            mapDetails.text = Fa.faConvert("سرکرده تروریست ها رو بکش");
        if (index == 10 || index == 19 || index == 29 || index == 42 || index == 33)
            mapDetails.text = Fa.faConvert("از حرم ائمه دفاع کن");
        if (index == 37 || index == 32)
            mapDetails.text = Fa.faConvert(" از مادر بزرگ شهر محافظت کن ");
        if (index == 41 || index == 25 || index == 17)
            mapDetails.text = Fa.faConvert(" یکی از افراد شهر را نجات بده ");
        if (index == 22 || index == 18 || index == 21 || index == 35)
            mapDetails.text = Fa.faConvert(" منطقه رو آزاد کن  ");
    }

    /// <summary>
    /// Unlocks chapter windows from the saved gameLevel, with three stages per chapter. Example:
    /// gameLevel 7 gives chapter 2 and stage 1, so windows 0 and 1 lose their lock overlay (child
    /// 1) and get all three stage toggles enabled, and window 2 loses it with its first toggle
    /// enabled. At 42 or more levels the chapter is fixed at 14
    /// with stage 0, and a completion warning is shown.
    /// </summary>
    public void LockMap()
    {
        int chapter = 0, stage = 0;
        if (SaveAndLoad.instance.gameLevel >= 42)
        {
            StartCoroutine(WarningCome("تبریک شما مراحل را به پایان رسانده اید"));
            chapter = 14;
            stage = 0;
        }
        else
        {
            // Integer division and remainder split the level count into chapter and stage. For
            // example, gameLevel 5 gives chapter 1 and stage 2.
            chapter = (int)SaveAndLoad.instance.gameLevel / 3;
            stage = (int)SaveAndLoad.instance.gameLevel % 3;
        }
        for (int i = 0; i <= chapter; i++)
        {
            // The last pass opens the first stage toggles of window i. With stage 0 that window has
            // nothing open yet, so the pass works on window i - 1, clamped to 0, instead.
            if (i == chapter)
            {
                int j = stage == 0 ? i - 1 : i;
                if (j < 0)
                    j = 0;
                mapWindows[j].GetChild(1).gameObject.SetActive(false);
                for (int k = 0; k < stage; k++)
                {
                    mapWindows[j].GetChild(0).GetChild(k).GetComponent<Toggle>().interactable = true;
                }

            }
            else
            {
                // Every chapter before the last one is fully open: its overlay is hidden and
                // InteractableButton enables all three of its toggles.
                mapWindows[i].GetChild(1).gameObject.SetActive(false);
                InteractableButton(i);
            }
        }
        // With gameLevel 6 (chapter 2, stage 0), windows 0 and 1 are fully opened, the final pass
        // only hides window 1's overlay again, and DefaultMapSelect then picks window 1's last
        // toggle.
        DefaultMapSelect(chapter, stage);
    }

    public void ToggleMap(Transform mapSelect)
    {
        Toggle t = mapSelect.GetComponent<Toggle>();
        // Child 0 of the toggle is an image that is shown while the toggle is off and hidden while
        // it is on. Every toggle change also punches the select-map button.
        mapSelect.GetChild(0).GetComponent<Image>().enabled = !t.isOn;
        SelectMapButton();
    }

    public void InteractableButton(int index)
    {
        // The count is fixed at three toggles per window, matching the divide by three in LockMap.
        for (int i = 0; i < 3; i++)
        {
            mapWindows[index].GetChild(0).GetChild(i).GetComponent<Toggle>().interactable = true;
        }
    }

    public void DisplayMovafaghiat()
    {
        // Runs when no partner was found. It tells the player, restores the button's request
        // label, green colour and ConnectToPhoton listener, refunds the charge and disconnects.
        InfoPanelDisplay("یاری پیدا نشد" + "\n" + " میتونی دوستت رو دعوت کنی " + "\n" + " و باهم بازی کنید");
        characterDetails.text = Fa.faConvert(" میخوای این ماموریت رو" + "\n" + " 2 نفره انجام بدی؟"); characterDetails.color = new Color32(255, 227, 0, 255);
        isNetworkRequested = false;
        connectionBtn.transform.GetChild(0).GetComponent<Text>().text = Fa.faConvert("درخواست یارکمکی");
        connectionBtn.GetComponent<Image>().color = new Color32(174, 255, 128, 255);
        // RemoveAllListeners removes the listeners that were added from code, so after this the
        // button has only ConnectToPhoton.
        connectionBtn.onClick.RemoveAllListeners();
        connectionBtn.onClick.AddListener(ConnectToPhoton);
        ScrChargeManager.Instance.ReturnCharge();
        NetworkManager.instance.DisConnect();
    }

    public void ConnectToPhoton()
    {
        Debug.Log("ConnectionPhoton");
        // Players below XP level 6 are blocked unless GameController.isEditMode is true or
        // onlineRequested is at least 1. Blocked players see the warning and the online request
        // panel, whose accept button costs 200 coins.
        if ((int)SaveAndLoad.instance.playerXPLevel < 6 && GameController.isEditMode == false && (int)SaveAndLoad.instance.onlineRequested < 1)
        {
            StartCoroutine(WarningCome("باید به سطح 6 برسی"));
            OnlinePanelRequestDisplay();
        }
        else
        {
            if (isNetworkRequested == false)
            {
                // A charge is taken before connecting. The cancel paths in this class
                // (RemoveConnection, DisplayMovafaghiat, NoConnection) each call ReturnCharge to
                // give it back.
                if (ScrChargeManager.Instance.SubtractCharge())
                {
                    // The flag is set and the button is rewired to RemoveConnection before Connect
                    // is called, so a second press cancels the request instead of taking another
                    // charge.
                    isNetworkRequested = true;
                    characterDetails.color = Color.white;
                    characterDetails.text = Fa.faConvert("در حال اتصال \n به سرور ...");
                    connectionBtn.onClick.RemoveAllListeners();
                    connectionBtn.onClick.AddListener(RemoveConnection);
                    connectionBtn.transform.GetChild(0).GetComponent<Text>().text = Fa.faConvert("حذف درخواست");
                    connectionBtn.GetComponent<Image>().color = new Color32(255, 157, 128, 255);
                    NetworkManager.instance.Connect();
                }
                else
                {
                    // With no charge left, the charge request panel opens instead of connecting.
                    ChargeRequest_Come();
                    Debug.Log("No Charge");
                }
            }
            else
            {
                Debug.Log("isNetworkRequested : " + isNetworkRequested);
            }
        }
    }

    /// <summary>
    /// The isNetworkRequested guard keeps the charge from being returned twice when cancel is
    /// pressed after a reset has already happened.
    /// </summary>
    public void RemoveConnection()
    {
        if (isNetworkRequested)
        {
            isNetworkRequested = false;
            characterDetails.text = Fa.faConvert(" میخوای این ماموریت رو" + "\n" + " 2 نفره انجام بدی؟"); characterDetails.color = new Color32(255, 227, 0, 255);
            NetworkManager.instance.DisConnect();
            connectionBtn.onClick.RemoveAllListeners();
            connectionBtn.onClick.AddListener(ConnectToPhoton);
            connectionBtn.transform.GetChild(0).GetComponent<Text>().text = Fa.faConvert("درخواست یارکمکی");
            connectionBtn.GetComponent<Image>().color = new Color32(174, 255, 128, 255);
            ScrChargeManager.Instance.ReturnCharge();
            // Stops the request's pending connection check, which runs on NetworkManager; the
            // coroutines of this component (warnings, the offer countdown) go on.
            NetworkManager.instance.StopAllCoroutines();
        }
    }

    public IEnumerator WarningCome(string text)
    {
        // Two calls within three seconds share the panel: the later text replaces the earlier one,
        // and the first call's timer hides the panel early.
        warningPanelXP.transform.GetChild(0).GetComponent<Text>().text = Fa.faConvert(text);
        warningPanelXP.SetActive(true);
        yield return new WaitForSeconds(3);
        warningPanelXP.SetActive(false);
    }

    public void ConnectionIsReady()
    {
        // Shows a green waiting message and keeps the button in the same cancel state that
        // ConnectToPhoton set, wired to RemoveConnection.
        characterDetails.color = Color.green;
        characterDetails.text = Fa.faConvert("متصل شدید \n منتظر باشید تا \n یارتان پیدا شود ");
        connectionBtn.onClick.RemoveAllListeners();
        connectionBtn.onClick.AddListener(RemoveConnection);
        connectionBtn.transform.GetChild(0).GetComponent<Text>().text = Fa.faConvert("حذف درخواست");
        connectionBtn.GetComponent<Image>().color = new Color32(255, 157, 128, 255);
    }

    public IEnumerator AlarmLeaderboard()
    {
        yield return new WaitForSeconds(5);
        // The int overload of Random.Range excludes its upper bound, so randomChance is 0 to 99
        // and values from 75 upward show the alarm, a 25 percent chance.
        int randomChance = Random.Range(0, 100);
        if (randomChance >= 75)
        {
            alarmLeaderboard.gameObject.SetActive(true);
            alarmLeaderboard.DOFade(0, 0);
            // The alarm fades in over 4 seconds and out over 5.5 seconds. SetUpdate(true) is
            // applied only to the fade-in tween, so the fade-out follows timeScale.
            alarmLeaderboard.DOFade(1, 4).OnComplete(() =>
            {
                alarmLeaderboard.DOFade(0, 5.5f).OnComplete(() =>
                {
                    alarmLeaderboard.gameObject.SetActive(false);
                });
            }).SetUpdate(true);
        }
        else
        {
            alarmLeaderboard.gameObject.SetActive(false);
        }
    }

    void ShowCongradulation()
    {
        // Shown only after all 42 levels are done, and played again on each return to the map or
        // the ready panel. Below 42 the text is kept hidden.
        if (SaveAndLoad.instance.gameLevel >= 42)
        {
            congradulation.gameObject.SetActive(true);
            congradulation.DOFade(0, 0);
            congradulation.DOFade(1, 3).OnComplete(() =>
            {
                congradulation.DOFade(0, 4).OnComplete(() =>
                {
                    congradulation.gameObject.SetActive(false);
                });
            }).SetUpdate(true);
        }
        else
        {
            congradulation.gameObject.SetActive(false);
        }
    }

    public void ReadyPanel()
    {
        startPanel.SetActive(false);
        mapPanel.SetActive(false);
        shopPanel.SetActive(false);
        readyToGoPanel.SetActive(true);
        // The label shows sceneNumber minus one, so scene 8 is labelled 7.
        levelNumber.text = Fa.faConvert(string.Format(" ش مرحله {0} : ", ((int)GameController.sceneNumber - 1)));
        SetReadyPanelItemNumber();
        SoundManager.instance.ButtonClick();
        CharacterManager.instance.SetCharacterFace(faceImage);
        // The loop of an earlier visit is killed, so one loop moves the button.
        goToPlayButton.DOKill();
        goToPlayButton.DOLocalMoveX(800, 0.6f).SetLoops(-1, LoopType.Yoyo);
        statePanel = StatePanel.readypanel;
    }

    public void AddGun(int index)
    {
        // Replaces the gun held by the current select window with gun index: the old gun is
        // removed from playerData.gun before the new one is added. Unlike AddItem, there is no
        // Contains check.
        if (selectWindow.SelectedGun != null)
            CharacterManager.instance.playerData.gun.Remove(selectWindow.SelectedGun);

        CharacterManager.instance.playerData.gun.Add(CharacterManager.instance.gun[index]);
        selectWindow.GetGun(index);
    }

    float FillAmount(int level, int exp)
    {
        // The XP needed for a level is 5 at level 1, 30 × level up to level 10, and 40 × level
        // above that. Level 4 with 60 XP gives 60 / 120 = 0.5, and level 12 with 240 XP gives 240
        // / 480 = 0.5. The float cast keeps the division from truncating to 0.
        if (level == 1)
        {
            return (float)exp / (5 * level);
        }
        else if (level <= 10)
        {
            return (float)exp / (30 * level);
        }
        else
        {
            return (float)exp / (40 * level);
        }
    }

    public void RemoveGun(int index)
    {
        // The select window is cleared before the list removal. List.Remove on a gun that is not
        // in the list just returns false.
        selectWindow.DeleteGun();
        CharacterManager.instance.playerData.gun.Remove(CharacterManager.instance.gun[index]);
    }

    public void GunSwitchToggle(int index)
    {
        // Reads the toggle at weaponPanel/0/0/index/0, the same path BuyGunInventory sets, so the
        // value read is the state after the change.
        Toggle onOff = inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(index).GetChild(0).GetComponent<Toggle>();

        if (onOff.isOn)
            AddGun(index);
        else
            RemoveGun(index);
    }

    public void HideSelectedGuns()
    {
        // Hides the inventory entry of every equipped gun, then shows the current select window's
        // own gun again with its toggle ticked. What stays visible is the unequipped guns plus
        // this slot's gun.
        foreach (var item in CharacterManager.instance.playerData.gun)
        {
            inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(item.indexItem).gameObject.SetActive(false);
        }
        if (selectWindow.SelectedGun != null)
        {
            inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(selectWindow.GetGunIndex()).gameObject.SetActive(true);
            inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(selectWindow.GetGunIndex()).GetChild(0).GetComponent<Toggle>().isOn = true;
        }
    }

    public void HideSelectedItems()
    {
        // Works like HideSelectedGuns for items, using each item's index field and the select
        // window's item.
        foreach (var item in CharacterManager.instance.playerData.item)
        {
            inventory.itemPanel.transform.GetChild(0).GetChild(0).GetChild(item.index).gameObject.SetActive(false);
        }
        if (selectWindow.SelectedItem != null)
        {
            inventory.itemPanel.transform.GetChild(0).GetChild(0).GetChild(selectWindow.GetItemIndex()).gameObject.SetActive(true);
            inventory.itemPanel.transform.GetChild(0).GetChild(0).GetChild(selectWindow.GetItemIndex()).GetChild(0).GetComponent<Toggle>().isOn = true;
        }
    }

    public void AddItem(int index)
    {
        // The Contains check keeps an item from being equipped twice. If the item is already
        // equipped, nothing happens, and the select window is not updated.
        if (!CharacterManager.instance.playerData.item.Contains(CharacterManager.instance.item[index]))
        {
            CharacterManager.instance.playerData.item.Add(CharacterManager.instance.item[index]);
            selectWindow.GetItem(index);
        }
    }

    public void RemoveItem(int index)
    {
        selectWindow.DeleteItem();
        CharacterManager.instance.playerData.item.Remove(CharacterManager.instance.item[index]);
    }

    public void ItemSwitchToggle(int index)
    {
        Toggle onOff = inventory.itemPanel.transform.GetChild(0).GetChild(0).GetChild(index).GetChild(0).GetComponent<Toggle>();
        if (onOff.isOn)
            AddItem(index);
        else
            RemoveItem(index);
    }

    public void ReloadItemsText()
    {
        // The keys of myItem are item indices. For each one, the owned count is written to child 2
        // of the entry's first child in both the inventory and the shop item lists.
        foreach (var item in SaveAndLoad.instance.availableInventory.myItem.Keys)
        {
            inventory.itemPanel.transform.GetChild(0).GetChild(0).GetChild(item).GetChild(0).GetChild(2).GetComponent<Text>().text = SaveAndLoad.instance.availableInventory.myItem[item].ToString();
            shop.itemPanel.transform.GetChild(0).GetChild(0).GetChild(item).GetChild(0).GetChild(2).GetComponent<Text>().text = SaveAndLoad.instance.availableInventory.myItem[item].ToString();
        }
        Debug.Log("** Reload Items");
    }

    public void SetItemNumberText(int index)
    {
        inventory.itemPanel.transform.GetChild(0).GetChild(0).GetChild(index).GetChild(0).GetChild(2).GetComponent<Text>().text = SaveAndLoad.instance.availableInventory.myItem[index] + "";
        shop.itemPanel.transform.GetChild(0).GetChild(0).GetChild(index).GetChild(0).GetChild(2).GetComponent<Text>().text = SaveAndLoad.instance.availableInventory.myItem[index] + "";
    }

    public void SetReadyPanelItemNumber()
    {
        // For each equipped item, the three ready slots are checked, and the item's count is
        // written into every slot whose SelectWindow holds that item index. Empty slots are
        // skipped.
        foreach (var item in CharacterManager.instance.playerData.item)
        {
            for (int i = 0; i < 3; i++)
            {
                SelectWindow sw = ready.itemPanel.GetChild(i).GetComponent<SelectWindow>();
                if (sw.SelectedItem != null && sw.GetItemIndex() == item.index)
                {
                    ready.itemPanel.GetChild(i).GetChild(2).GetChild(0).GetComponent<Text>().text = item.itemNumber + "";
                }
            }
        }
    }

    public void UpdateXPCount()
    {
        Debug.Log("Fill Amount : " + FillAmount(SaveAndLoad.instance.playerXPLevel, SaveAndLoad.instance.scoreCount));
        // The bar fill is the ratio from FillAmount. The Debug.Log line above computes the same
        // value from the same saved fields.
        xpToolsbar.fillAmount = FillAmount(SaveAndLoad.instance.playerXPLevel, SaveAndLoad.instance.scoreCount);
        xpLevel.text = SaveAndLoad.instance.playerXPLevel.ToString();
        total_xp.text = SaveAndLoad.instance.scoreCount.ToString();
    }

    public void GotoShopMenu()
    {
        shopPanel.SetActive(true);
        mapPanel.SetActive(false);
        startPanel.SetActive(false);
        // Guns and characters are refreshed each time the shop opens, so upgrade buttons, stars
        // and prices match the saved inventory.
        ReleaseGuns();
        ReleaseCharacters();

        foreach (var item in SaveAndLoad.instance.availableInventory.myItem.Keys)
        {
            SetItemNumberText(item);
        }
        SoundManager.instance.ButtonClick();
        statePanel = StatePanel.shoppanel;
    }

    public void ReleaseGuns()
    {
        for (int i = 0; i < CharacterManager.instance.gun.Length; i++)
        {
            UpdateGunDetails(i);
        }
    }

    public void ReleaseCharacters()
    {
        Transform cPanel = shop.characterPanel.transform.GetChild(0).GetChild(0);
        // The loop starts at 1, so child 0 of the character list is never level-checked or
        // refreshed here.
        for (int i = 1; i < cPanel.childCount; i++)
        {
            int level = ShopManager.instance.CharacterLevelChecker(i);
            // A result of -1 skips the lock and price handling but the details are still
            // refreshed. Otherwise child 3 shows the required level until the player's XP level
            // reaches it, and then child 4 with the price is shown instead.
            if (level != -1)
            {
                if (SaveAndLoad.instance.playerXPLevel >= level)
                {
                    cPanel.GetChild(i).GetChild(3).gameObject.SetActive(false);
                    cPanel.GetChild(i).GetChild(4).gameObject.SetActive(true);
                    characterPrice[i].text = CharacterManager.instance.GetPriceOfCharacter(i) + "";
                }
                else
                {
                    cPanel.GetChild(i).GetChild(3).gameObject.SetActive(true);
                    cPanel.GetChild(i).GetChild(4).gameObject.SetActive(false);
                    cPanel.GetChild(i).GetChild(3).GetChild(0).GetComponent<Text>().text = level + "";
                }
            }
            UpdateCharacterDetails(i);
        }
        SelectedCharacter();
    }

    public void GoToBoostMenu()
    {
        shop.itemPanel.SetActive(true);
        shop.weaponPanel.SetActive(false);
        shop.characterPanel.SetActive(false);
        SoundManager.instance.ButtonClick();
    }

    public void GoToWeaponMenu()
    {
        shop.itemPanel.SetActive(false);
        shop.weaponPanel.SetActive(true);
        shop.characterPanel.SetActive(false);
        SelectedCharacter();
        SoundManager.instance.ButtonClick();
    }

    public void GoToCharacterMenu()
    {
        SelectedCharacter();
        shop.itemPanel.SetActive(false);
        shop.weaponPanel.SetActive(false);
        shop.characterPanel.SetActive(true);
        SoundManager.instance.ButtonClick();
    }

    public void GoToMap()
    {
        // Closes every other main panel so that the map is the only one active, whether the player
        // came from the shop, the buy panel, the inventory or the ready panel.
        buyPanel.SetActive(false);
        mapPanel.SetActive(true);
        shopPanel.SetActive(false);
        inventoryPanel.SetActive(false);
        readyToGoPanel.SetActive(false);
        startPanel.SetActive(false);
        SoundManager.instance.ButtonClick();
        statePanel = StatePanel.missionmappanel;
        ShowCongradulation();
    }

    public void BuyPanelCome()
    {
        buyPanel.SetActive(true);
        mapPanel.SetActive(false);
        shopPanel.SetActive(false);
        inventoryPanel.SetActive(false);
        readyToGoPanel.SetActive(false);
        startPanel.SetActive(false);
        SoundManager.instance.ButtonClick();
        AdvertisementVideo.instance.CallAdvertisementShopChecking();
        // Offer badges are set only when PlayFabManager reports an offer. Otherwise any badges set
        // by an earlier call stay as they were.
        if (PlayFabManager.instance.CheckIsOffeAvailable())
            SetOfferToPackages();
        statePanel = StatePanel.purchasedpanel;
    }

    public void SetOfferToPackages()
    {
        Transform buyTransform = buyPanel.transform.GetChild(0).GetChild(0);
        List<Offers> offerList = PlayFabManager.instance.offersData;

        for (int i = 0; i < offerList.Count; i++)
        {
            // The packs start at child 1 of the buy list, so an indexPack of 2 puts its badge on
            // child 3. In each pack, child 2 is the badge, with the final price in its child 0 and
            // the percentage in its child 1.
            int index = offerList[i].indexPack + 1;

            buyTransform.GetChild(index).GetChild(2).gameObject.SetActive(true);
            buyTransform.GetChild(index).GetChild(2).GetChild(0).GetComponent<Text>().text = offerList[i].finalprice;
            buyTransform.GetChild(index).GetChild(2).GetChild(1).GetComponent<Text>().text = "%" + offerList[i].percentage;
        }

        DisplayOfferMessage(true);
    }

    private void TimerCounter(System.DateTime oldTime)
    {
        var newTime = System.DateTime.Now;
        // The time elapsed since oldTime. Only its days, minutes and seconds feed the countdown,
        // and the days are made non-negative with Mathf.Abs.
        System.TimeSpan elapsedSpan = new System.TimeSpan(newTime.Ticks - oldTime.Ticks);
        purchasedOfferTimer.gameObject.SetActive(true);
        StartCoroutine(showTimer(Mathf.Abs(elapsedSpan.Days), elapsedSpan.Hours, elapsedSpan.Minutes, elapsedSpan.Seconds));
    }

    private IEnumerator showTimer(float days, float hours, float mins, float secs)
    {
        // Counts down what is left of the current hour of elapsed time. With 10 minutes 20 seconds
        // elapsed, sec is 40 and cTime is 49, so timer starts at 49 × 60 + 40 = 2980 seconds and
        // the text reads days:0:49:40.
        float min = 0;
        float sec = 60 - secs;
        float cTime = 59 - mins;
        float timer = cTime * 60 + sec;
        float hour = 0;

        while (true)
        {
            // Uses Time.deltaTime, so the countdown follows timeScale and stops while timeScale is
            // 0.
            timer -= Time.deltaTime;
            min = Mathf.FloorToInt(timer / 60);
            hour = Mathf.FloorToInt(timer / 3600);
            sec = Mathf.FloorToInt(timer - (min * 60));
            min = Mathf.FloorToInt((timer - (hour * 3600)) / 60);
            purchasedOfferTimer.text = string.Format("{0:0}:{1:0}:{2:0}:{3:00}", days, hour, min, sec);
            // The loop ends when hour, minute and second all floor to 0, and the display is left
            // at that value.
            if (min == 0 && sec == 0 && hour == 0)
            {
                break;
            }
            yield return null;
        }
    }

    public void SetGunStars(int index)
    {
        // The saved upgrade count for the gun decides how many star children are switched on, in
        // both the shop and the inventory. This method only turns stars on. Callers reach it after
        // a ContainsKey check on myGun.
        int stars = SaveAndLoad.instance.availableInventory.myGun[index];
        for (int i = 0; i < stars; i++)
        {
            shop.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(index).GetChild(0).GetChild(2).GetChild(i).GetChild(0).gameObject.SetActive(true);
            inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(index).GetChild(0).GetChild(2).GetChild(i).GetChild(0).gameObject.SetActive(true);
        }
    }

    public void SetCharacterStars(int characterIndex)
    {
        // Same as SetGunStars for a character, using the bought level and updating the shop list
        // only.
        int stars = SaveAndLoad.instance.availableCharacter.buyedCharacter[characterIndex];
        for (int i = 0; i < stars; i++)
        {
            shop.characterPanel.transform.GetChild(0).GetChild(0).GetChild(characterIndex).GetChild(0).GetChild(4).GetChild(i).GetChild(0).gameObject.SetActive(true);
        }
    }

    public void WeaponPanelCome()
    {
        readyToGoPanel.SetActive(false);
        inventoryPanel.SetActive(true);
        inventory.weaponPanel.SetActive(true);
        inventory.itemPanel.SetActive(false);
        SoundManager.instance.ButtonClick();
        statePanel = StatePanel.inventorypanel;
    }

    public void ItemPanelCome()
    {
        inventoryPanel.SetActive(true);
        readyToGoPanel.SetActive(false);
        inventory.itemPanel.SetActive(true);
        inventory.weaponPanel.SetActive(false);
        SoundManager.instance.ButtonClick();
        statePanel = StatePanel.inventorypanel;
        // The item counts are reloaded each time the item tab opens.
        ReloadItemsText();
    }

    public void BackToStartPanel()
    {
        // Returns from the map to the main screen. Because statePanel goes back to mainpanel, the
        // next Escape opens the exit dialog.
        startPanel.SetActive(true);
        readyToGoPanel.SetActive(false);
        inventoryPanel.SetActive(false);
        mapPanel.SetActive(false);
        SoundManager.instance.ButtonClick();
        statePanel = StatePanel.mainpanel;
    }

    public void BackToReadyPanel()
    {
        readyToGoPanel.SetActive(true);
        inventoryPanel.SetActive(false);
        // HideSelectedGuns may have hidden some gun entries, so all of them are made visible again
        // when leaving the inventory.
        ActiveAllGunPanels();
        SetReadyPanelItemNumber();
        SoundManager.instance.ButtonClick();
        // Back on the ready panel, so the next Escape goes to the map, as from ReadyPanel.
        statePanel = StatePanel.readypanel;
        ShowCongradulation();
    }

    public void ActiveAllGunPanels()
    {
        for (int i = 0; i < CharacterManager.instance.gun.Length; i++)
        {
            inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(i).gameObject.SetActive(true);
        }
    }

    public void SortDataInWindows()
    {
        // The defaults are applied before the loops, so playerData already holds the guns and
        // items that the ready windows show.
        CharacterManager.instance.DefaultGun();
        CharacterManager.instance.DefaultItem();
        foreach (var item in CharacterManager.instance.playerData.gun)
        {
            // The gun's position in the list is also the ready slot it fills, so the first
            // equipped gun goes to weaponPanel child 0. Each slot gets its SelectWindow gun and
            // the gun's sprite at native size.
            int i = CharacterManager.instance.playerData.gun.IndexOf(item);
            Image gunImage = ready.weaponPanel.GetChild(i).GetChild(1).GetComponent<Image>();
            ready.weaponPanel.GetChild(i).GetComponent<SelectWindow>().SelectedGun = CharacterManager.instance.playerData.gun[i];
            gunImage.sprite = CharacterManager.instance.playerData.gun[i].shape;
            gunImage.SetNativeSize();
        }

        foreach (var item in CharacterManager.instance.playerData.item)
        {
            int i = CharacterManager.instance.playerData.item.IndexOf(item);
            // The item slots are filled in the same order, and each slot's child 2 shows that
            // item's count.
            ready.itemPanel.GetChild(i).GetComponent<SelectWindow>().SelectedItem = CharacterManager.instance.playerData.item[i];
            ready.itemPanel.GetChild(i).GetChild(1).GetComponent<Image>().sprite = CharacterManager.instance.playerData.item[i].shape;
            ready.itemPanel.GetChild(i).GetChild(2).GetChild(0).GetComponent<Text>().text = CharacterManager.instance.playerData.item[i].itemNumber + "";
        }
    }

    public void UpdateGunDetails(int gunIndex)
    {
        // An owned gun (a key in myGun) loses its lock overlay (child 1). With fewer than 3
        // upgrades, the button at child 4 shows its first label. At 3 or more it shows the other
        // label and is made non-interactable in both panels.
        if (SaveAndLoad.instance.availableInventory.myGun.ContainsKey(gunIndex))
        {
            if (SaveAndLoad.instance.availableInventory.myGun[gunIndex] < 3)
            {
                shop.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(1).gameObject.SetActive(false);
                inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(1).gameObject.SetActive(false);
                shop.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(4).GetChild(0).GetComponent<Text>().text = Fa.faConvert("افزایش قدرت");
                inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(4).GetChild(0).GetComponent<Text>().text = Fa.faConvert("افزایش قدرت");
            }
            else
            {
                shop.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(1).gameObject.SetActive(false);
                inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(1).gameObject.SetActive(false);
                inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(4).GetChild(0).GetComponent<Text>().text = Fa.faConvert("پر قدرت");
                shop.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(4).GetChild(0).GetComponent<Text>().text = Fa.faConvert("پر قدرت");
                inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(4).GetComponent<Button>().interactable = false;
                shop.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(4).GetComponent<Button>().interactable = false;
            }
            SetGunStars(gunIndex);
        }
        // The clip, power, price and display-name texts are refreshed for every gun, whether owned
        // or not.
        gunClipText[gunIndex].text = CharacterManager.instance.gun[gunIndex].GetCurrentClip() + Fa.faConvert("ظرفیت  ");
        gunClipTextSelect[gunIndex].text = CharacterManager.instance.gun[gunIndex].GetCurrentClip() + Fa.faConvert("ظرفیت  ");
        gunPowerText[gunIndex].text = CharacterManager.instance.gun[gunIndex].GetCurrentPower() + Fa.faConvert("قدرت  ");
        gunPowerTextSelect[gunIndex].text = CharacterManager.instance.gun[gunIndex].GetCurrentPower() + Fa.faConvert("قدرت  ");
        gunPrice[gunIndex].text = CharacterManager.instance.GetPriceOfGun(gunIndex) + "";
        gunPriceSelect[gunIndex].text = CharacterManager.instance.GetPriceOfGun(gunIndex) + "";
        inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(0).GetChild(3).GetComponent<Text>().text = SetWeaponName(CharacterManager.instance.gun[gunIndex].name);
        shop.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(gunIndex).GetChild(0).GetChild(3).GetComponent<Text>().text = SetWeaponName(CharacterManager.instance.gun[gunIndex].name);
    }

    public void UpdateCharacterDetails(int characterIndex)
    {
        Character c = CharacterManager.instance.character[characterIndex];

        if (SaveAndLoad.instance.availableCharacter.buyedCharacter.ContainsKey(characterIndex))
        {
            // A character can still be upgraded while its bought level is below
            // healthAmount.Length - 1. For example, with a healthAmount of length 4, levels 0 to 2
            // keep the button live and level 3 disables it. Child 1, the lock overlay, is hidden
            // in both cases.
            if (SaveAndLoad.instance.availableCharacter.buyedCharacter[characterIndex] < c.healthAmount.Length - 1)
            {
                Transform cPanel = shop.characterPanel.transform.GetChild(0).GetChild(0);
                cPanel.GetChild(characterIndex).GetChild(2).GetChild(0).GetComponent<Text>().text = Fa.faConvert("افزایش قدرت");
                cPanel.GetChild(characterIndex).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                Transform cPanel = shop.characterPanel.transform.GetChild(0).GetChild(0);
                cPanel.GetChild(characterIndex).GetChild(2).GetChild(0).GetComponent<Text>().text = Fa.faConvert("پر قدرت");
                cPanel.GetChild(characterIndex).GetChild(2).GetComponent<Button>().interactable = false;
                cPanel.GetChild(characterIndex).GetChild(1).gameObject.SetActive(false);
            }
            SetCharacterStars(characterIndex);
        }
        characterPrice[characterIndex].text = CharacterManager.instance.GetPriceOfCharacter(characterIndex) + "";
        characterHealth[characterIndex].text = Fa.faConvert("مقدار جون" + c.GetHealth() + " : ");
        shop.characterPanel.transform.GetChild(0).GetChild(0).GetChild(characterIndex).GetChild(0).GetChild(2).GetComponent<Text>().text = Fa.faConvert("قدرت" + c.GetPower() + " : ");
    }

    void SelectedCharacter()
    {
        // Asks ShopManager to show the model of the saved current character. Called at Start and
        // whenever the shop's character or weapon tabs open.
        ShopManager.instance.GetCurrentCharacterModel(SaveAndLoad.instance.availableCharacter.currentCharacter);
    }

    void DefaultMapSelect(int x, int y)
    {
        // With stage 0, the newest open stage is the last toggle (child 2) of the previous window:
        // x 2, y 0 selects window 1, toggle 2. Otherwise it is toggle y - 1 of window x: x 2, y 1
        // selects window 2, toggle 0.
        if (y == 0)
        {
            ChapterManager.instance.ChapterCome(x - 1);
            mapWindows[x - 1].GetChild(0).GetChild(2).GetComponent<Toggle>().isOn = true;
            // ToggleMap is called directly rather than left to the toggle's change event, which
            // Unity raises only when the value actually changes.
            ToggleMap(mapWindows[x - 1].GetChild(0).GetChild(2));
        }
        else
        {
            ChapterManager.instance.ChapterCome(x);
            mapWindows[x].GetChild(0).GetChild(y - 1).GetComponent<Toggle>().isOn = true;
            ToggleMap(mapWindows[x].GetChild(0).GetChild(y - 1));
        }
        // Then selects stage gameLevel + 1, the highest stage ChapterOrStage accepts, which sets
        // sceneNumber and the mission text.
        ChapterOrStage(SaveAndLoad.instance.gameLevel + 1);
    }

    public IEnumerator LockMapWait()
    {
        // The half-second wait comes before the check, so LockMap runs no sooner than half a
        // second after Start and only once the map panel is active. Until then the chapters stay
        // locked.
        yield return new WaitForSeconds(0.5f);
        yield return new WaitUntil(() => mapPanel.activeSelf);

        LockMap();
    }

    public void InfoPanelDisplay(string text)
    {
        if (infoPanel != null)
        {
            infoPanel.gameObject.SetActive(true);
            infoPanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
            // The text is set straight away while the panel slides in with an InOutBack ease. This
            // method does not change statePanel.
            infoPanel.DOLocalMoveX(0, 0.8f).SetEase(Ease.InOutBack).OnComplete(() =>
            {
                infoPanel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
            });
            infoPanelText.text = Fa.faConvert(text);
        }
    }

    public void ExitePanelGo()
    {
        exitePanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        // The panel is deactivated only when its slide ends, but statePanel returns to main at
        // once.
        exitePanel.DOLocalMoveX(-25000, 0.4f).OnComplete(() =>
        {
            exitePanel.gameObject.SetActive(false);
        });

        statePanel = StatePanel.mainpanel;
    }

    public void ExitePanelDisplay()
    {
        exitePanel.gameObject.SetActive(true);
        exitePanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        exitePanel.DOLocalMoveX(0, 0.5f).OnComplete(() =>
        {
            exitePanel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
        });

        statePanel = StatePanel.exitpanel;
    }

    public void Exite()
    {
        // Application.Quit has no effect in the Unity Editor.
        Application.Quit();
    }

    /// <summary>
    /// Fades the info panel's backdrop and slides the panel off screen, then deactivates it.
    /// </summary>
    public void InfoPanelNotDisplay()
    {
        infoPanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        infoPanel.DOLocalMoveX(-15000, 0.4f).OnComplete(() =>
        {
            infoPanel.gameObject.SetActive(false);
        });
    }

	public void NoConnection()
    {
        // Resets the co-op request in the same way as DisplayMovafaghiat, with an internet message
        // instead and without calling DisConnect, and refunds the charge.
        if (characterDetails != null)
        {
            InfoPanelDisplay("لطفا به اینترنت متصل شوید ");
            characterDetails.color = Color.white;
            isNetworkRequested = false;
            characterDetails.text = Fa.faConvert(" میخوای این ماموریت رو" + "\n" + " 2 نفره انجام بدی؟"); characterDetails.color = new Color32(255, 227, 0, 255);
            connectionBtn.onClick.RemoveAllListeners();
            connectionBtn.onClick.AddListener(ConnectToPhoton);
            connectionBtn.transform.GetChild(0).GetComponent<Text>().text = Fa.faConvert("درخواست یارکمکی");
            connectionBtn.GetComponent<Image>().color = new Color32(174, 255, 128, 255);
            ScrChargeManager.Instance.ReturnCharge();
        }
    }

    public void BuyGunInventory(int index)
    {
        // Only while the inventory is open: ticks the bought gun's toggle and equips it through
        // GunSwitchToggle, which reads the toggle that was just set.
        if (inventoryPanel.activeSelf == true)
        {
            inventory.weaponPanel.transform.GetChild(0).GetChild(0).GetChild(index).GetChild(0).GetComponent<Toggle>().isOn = true;
            GunSwitchToggle(index);
        }
    }

    public void SelectMapButton()
    {
        // DOPunchScale moves the scale away from one while it runs, so this check skips a new
        // punch until the previous one has returned to full size.
        if (selectMapButton.localScale == Vector3.one)
        {
            selectMapButton.DOPunchScale(Vector3.one / 8, 1, 5, 1).Restart(true);
        }
    }

    public void RegistrationPanel_Come()
    {
        registrationPanel.gameObject.SetActive(true);
        // The error text is hidden each time the panel opens; RegistrationFaild shows it again.
        registerErrorText.gameObject.SetActive(false);
        registrationPanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        registrationPanel.DOLocalMoveX(0, 0.8f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            registrationPanel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.4f);
        });

        // The panel shows the saved score and XP level alongside the form.
        experienceCountLeaderboard1.text = SaveAndLoad.instance.scoreCount.ToString();
        experienceLevelLeaderboard1.text = SaveAndLoad.instance.playerXPLevel.ToString();
    }

    public void RegistrationPanel_Go()
    {
        registrationPanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        registrationPanel.DOLocalMoveX(-1500, 0.5f).OnComplete(() =>
        {
            registrationPanel.gameObject.SetActive(false);
        });
    }

    public void ChargeRequest_Come()
    {
        requestPanelCharge.gameObject.SetActive(true);
        requestPanelCharge.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        // Slides to x -340 rather than 0, and also asks AdvertisementVideo to check for a charge
        // advert.
        requestPanelCharge.DOLocalMoveX(-340, 0.6f).OnComplete(() =>
        {
            requestPanelCharge.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
        });

        AdvertisementVideo.instance.CallAdvertisementChargeCheking();
    }

    public void ChargeRequest_Go()
    {
        requestPanelCharge.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        requestPanelCharge.DOLocalMoveX(-1500, 0.4f).OnComplete(() =>
        {
            requestPanelCharge.gameObject.SetActive(false);
        });
    }

    public void LeaderboardDisplay_Come()
    {
        leaderboardPanel.gameObject.SetActive(true);
        leaderboardPanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        leaderboardPanel.DOLocalMoveX(0, 0.8f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            leaderboardPanel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
        });
        // Hides every main panel while the leaderboard is up; LeaderboardDisplay_Go brings back
        // only the start panel.
        startPanel.SetActive(false);
        readyToGoPanel.SetActive(false);
        shopPanel.SetActive(false);
        mapPanel.SetActive(false);
        inventoryPanel.SetActive(false);
        buyPanel.SetActive(false);
        statePanel = StatePanel.leaderboardpanel;
        // May also show the leaderboard alarm after five seconds.
        StartCoroutine(AlarmLeaderboard());
    }

    /// <summary>
    /// The start panel reappears only after the slide finishes; the state goes back to main
    /// straight away.
    /// </summary>
    public void LeaderboardDisplay_Go()
    {
        leaderboardPanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        statePanel = StatePanel.mainpanel;

        leaderboardPanel.DOLocalMoveX(-1500, 0.5f).OnComplete(() =>
        {
            leaderboardPanel.gameObject.SetActive(false);
            startPanel.SetActive(true);
        });
    }

    public void LoadingDisplay(int loop)
    {
        // Any non-zero value shows the spinner and 0 hides it. The icon's rotation runs ten
        // one-second loops, and CheckDeadline hides everything after ten seconds if
        // LoadingDisplay(0) has not been called first.
        if(loop != 0)
        {
            loadingPanel.gameObject.SetActive(true);
            loadingicon.DOLocalRotate(new Vector3(0, 0, 120), 1, RotateMode.Fast).SetLoops(10);
            // A second non-zero call starts another deadline and overwrites this handle, so
            // LoadingDisplay(0) can stop only the latest one.
            deadlineCoroutine = StartCoroutine(CheckDeadline());
        }
        else
        {
            // DOKill stops the spinner's rotation before the panel is hidden.
            loadingicon.DOKill();
            loadingPanel.gameObject.SetActive(false);
            if (deadlineCoroutine != null)
                StopCoroutine(deadlineCoroutine);
        }
    }

    IEnumerator CheckDeadline()
    {
        // Ten seconds is the longest the loading panel stays up on its own.
        yield return new WaitForSeconds(10);
        LoadingDisplay(0);
    }

    public void GoToTheCharacterSection()
    {
        // Opens the shop straight on the character tab. Unlike GotoShopMenu, this does not run
        // ReleaseGuns or ReleaseCharacters.
        startPanel.SetActive(false);
        mapPanel.SetActive(false);
        shopPanel.SetActive(true);
        readyToGoPanel.SetActive(false);
        GoToCharacterMenu();
        statePanel = StatePanel.shoppanel;
    }

    public void LoginDisplay_Come()
    {
        loginPanel.gameObject.SetActive(true);
        loginErrorText.gameObject.SetActive(false);
        loginPanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        loginPanel.DOLocalMoveX(0, 0.8f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            loginPanel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
        });

        experienceCountLeaderboard2.text = SaveAndLoad.instance.scoreCount.ToString();
        experienceLevelLeaderboard2.text = SaveAndLoad.instance.playerXPLevel.ToString();
    }

    public void LoginDisplay_Go()
    {
        loginPanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        loginPanel.DOLocalMoveX(-1500, 0.5f).OnComplete(() =>
        {
            loginPanel.gameObject.SetActive(false);
        });
    }

    public void RegistrationDone()
    {
        RegistrationPanel_Go();
    }

    public void RegistrationFaild(string error)
    {
        // Shows the panel's fixed error text and hides the loading spinner.
        registerErrorText.gameObject.SetActive(true);
        LoadingDisplay(0);
    }

    public void LoginFaild(string error)
    {
        LoadingDisplay(0);
        loginErrorText.gameObject.SetActive(true);
    }

    public void LoginDone()
    {
        LoginDisplay_Go();
    }

    public void GotoLogingPanel()
    {
        RegistrationPanel_Go();
        LoginDisplay_Come();
    }

    public void GotoRegisterPanel()
    {
        LoginDisplay_Go();
        RegistrationPanel_Come();
    }

    public void TimeOut()
    {
        // Hides both the spinner and the leaderboard, which puts the start panel back.
        LoadingDisplay(0);
        LeaderboardDisplay_Go();
    }

    public void FullTheChargeByCoin()
    {
        // Runs only when the charge is not full. CheckingTheDecreaseCoins(20) returning -1 marks a
        // failed payment and shows ShopManager's warning; any other value refreshes the coin
        // display and fills the charge.
        if (ScrChargeManager.Instance.CheckIsFreeCharge())
        {
            int checkingTheFund = SaveAndLoad.instance.CheckingTheDecreaseCoins(20);
            if (checkingTheFund == -1)
            {
                StartCoroutine(ShopManager.instance.WarningCome());
                SoundManager.instance.ButtonClick();
            }
            else
            {
                ShopManager.instance.UpdateCoins();
                ScrChargeManager.Instance.FullCharge();
            }
        }
        else
        {
            InfoPanelDisplay("شارژ مخزن پر است");
        }
    }

    public void OnlinePanelRequestExite()
    {
        requestOnlinePanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        requestOnlinePanel.DOLocalMoveX(-2500, 0.4f).OnComplete(() =>
        {
            requestOnlinePanel.gameObject.SetActive(false);
        });
    }

    public void OnlinePanelRequestDisplay()
    {
        requestOnlinePanel.gameObject.SetActive(true);
        requestOnlinePanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        requestOnlinePanel.DOLocalMoveX(0, 0.5f).OnComplete(() =>
        {
            requestOnlinePanel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
        });
    }

    IEnumerator CheckTheAdvertisementRequest()
    {
        // Waits eight seconds and checks that an advert is available and that
        // GameController.advertisementRequest is still false. It then waits fifteen seconds more
        // before showing the panel, without checking again.
        yield return new WaitForSeconds(8);
        if (AdvertisementVideo.instance.isAdAvailabale && GameController.advertisementRequest == false)
        {
            yield return new WaitForSeconds(15);
            AdvertisementPanelRequestDisplay();
        }
    }

    public void AdvertisementPanelRequestExite()
    {
        requestAdvertisePanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        requestAdvertisePanel.DOLocalMoveX(-2500, 0.4f).OnComplete(() =>
        {
            requestAdvertisePanel.gameObject.SetActive(false);
        });

        // Once the panel is closed, the flag stops CheckTheAdvertisementRequest from offering the
        // advert again.
        GameController.advertisementRequest = true;
    }

    public void AdvertisementPanelRequestDisplay()
    {
        requestAdvertisePanel.gameObject.SetActive(true);
        requestAdvertisePanel.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        requestAdvertisePanel.DOLocalMoveX(0, 0.5f).OnComplete(() =>
        {
            requestAdvertisePanel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
        });
    }

    public void AdvertisementPanelRequestAccept()
    {
        // Closing the panel through AdvertisementPanelRequestExite also sets advertisementRequest,
        // so accepting ends the offer as well.
        AdvertisementVideo.instance.CallAdvertisementShopChecking();
        AdvertisementPanelRequestExite();
        AdvertisementVideo.instance.ShowAdd(true);
        InfoPanelDisplay("25 نشان به شما اضافه شد");
    }

    public void OnlinePanelRequestAccepted()
    {
        // Costs 200 coins. A result of -1 from CheckingTheDecreaseCoins shows the warning;
        // otherwise online requests are unlocked and the coins refreshed. The panel closes in both
        // cases.
        int checkingTheFund = SaveAndLoad.instance.CheckingTheDecreaseCoins(200);
        if (checkingTheFund == -1)
        {
            StartCoroutine(ShopManager.instance.WarningCome());
            SoundManager.instance.ButtonClick();
        }
        else
        {
            SaveAndLoad.instance.SetRequestOnlineUnLimited();
            ShopManager.instance.UpdateCoins();
        }
        OnlinePanelRequestExite();
    }

    public void InfinityTheCharge()
    {
        Debug.Log("InfinityTheCharge : " + ScrChargeManager.Instance.Infinity);
        // The purchase call is skipped when the charge is already infinite.
        if (ScrChargeManager.Instance.Infinity)
            return;
        PSBG.instance.PProduct(6);
    }

    public void FulltheChargeByVideo()
    {
        // The same full-charge check as FullTheChargeByCoin, paid for by watching an advert
        // instead of 20 coins.
        if (ScrChargeManager.Instance.CheckIsFreeCharge())
        {
            AdvertisementVideo.instance.ShowAdd(true);
        }
        else
        {
            InfoPanelDisplay("شارژ مخزن پر است");
        }
    }

    string SetWeaponName(string originName)
    {
        // Maps each gun's name to its display label by exact, case-sensitive match. An unknown
        // name returns null.
        if (originName == "NormalColt")
            return Fa.faConvert("کلت معمولی");
        if (originName == "Rifle")
            return Fa.faConvert("رایفل");
        if (originName == "NormalM4")
            return Fa.faConvert("ام4");
        if (originName == "UltraPistol")
            return Fa.faConvert("اولتراپیستل");
        if (originName == "UltraM4")
            return Fa.faConvert(" AK-47 گلد");
        if (originName == "GoldPistol")
            return Fa.faConvert("گلد پیستل");
        if (originName == "GoldM4")
            return Fa.faConvert("گلد گلاک");
        if (originName == "Uzi")
            return Fa.faConvert("یوزی");
        if (originName == "Mugnom")
            return Fa.faConvert("مگنوم");
        if (originName == "SuperRifle")
            return Fa.faConvert("M4-1A");
        if (originName == "J3")
            return Fa.faConvert("ژ3");
        if (originName == "Ragbar")
            return Fa.faConvert("رگبار");
        if (originName == "Troll")
            return Fa.faConvert("ترول");

        return null;
    }
}
