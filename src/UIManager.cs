/*
 * Drives the in-game HUD and pop-up panels for one play session: the health bar, magazine display,
 * item slots, XP bar, floating info messages, and the pause, save-me, retry and offer panels.
 * Start resets GameController's static session flags, fills the item slots and level bar from
 * saved data, and prepares the low-health pulse tween in a paused state. statePanel records which
 * panel is showing, so Escape in Update can call the matching open or close action. Panels slide
 * in by tweening local X to 0 and slide out to a large negative X. Most tweens use
 * SetUpdate(true), so they keep running while Time.timeScale is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using DefendersOfShrine;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Farsi = System.Collections.Fa;
using UnityEngine.Advertisements;

public class UIManager : MonoBehaviour
{
    public Transform gameOverPanel;
    public Transform saveMePanel;
    public Transform requestRetry;
    public Transform offerRequest;
    public Button savemeCoinBtn, savemeVideoBtn,doubleCoinBtn;
    public Text savemeCoinCost;
    public Text magazine;
    public Image gunShape;
    public GameObject direction;
    public Boundary boundary;
    public Button attackButton, shootButton;
    public Text healthAmountText;
    public Image healthSlider;
    public Transform itemMenu;
    public Text expPoint;
    public Image levelUpProgress;
    public Text levelUpCounter;
    public Text totalCoinText;
    public Text infoText;
    public Image bloodyPage;
    /// <summary>
    /// Built in Start as an endless yoyo toward translucent red. It stays paused until
    /// SetPlayerHealth or DisplayHelpRequest plays it, and StopBloodyPageTween rewinds it.
    /// </summary>
    public Tweener bloodyPageTween;
    /// <summary>
    /// Start appends one entry per item slot in slot order. PunchScaleItems returns the first entry
    /// whose itemType matches.
    /// </summary>
    public List<ItemFeatures> itemFeatures;
    [HideInInspector]
    public bool isLevelIncreased;


    /// <summary>
    /// NetworkDirection copies this from GameController during Start, so Start's offer check and
    /// later network branches depend on that call.
    /// </summary>
    private GameType gameType;
    /// <summary>
    /// Counts CheckGameIsFinished calls for this component instance.
    /// </summary>
    private float finishedGame;
    /// <summary>
    /// Read only by Update. gameoverpanel has no case there, so Escape does nothing once the retry
    /// panel has been skipped.
    /// </summary>
    private StatePanel statePanel;
    /// <summary>
    /// Keeps the level-up fill tween so that FillOnComplete can rewind and replay it for each
    /// further level gained.
    /// </summary>
    private Tweener tweener;
    //------------------Pause-------------------
    public Transform pausePanel;
    public Button muteMusic; 


    enum StatePanel
    {
        pausepanel,
        saveme,
        main,
        retrypanel,
        gameoverpanel,
        offerRequest

    }


    /// <summary>
    /// Awake overwrites this, so the UIManager that woke most recently is the one returned. It is
    /// null until an Awake has run.
    /// </summary>
    static UIManager m_instance;
    public static UIManager instance { get { return m_instance; } }
    private void Awake()
    {
        m_instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Static fields keep their values across scene loads, so every session flag is cleared
        // here before the new scene's UI starts.
        GameController.gameIsFinished = false;
        GameController.gamePause = false;
        GameController.isSaveme = false;
        GameController.instance.returnCharge = false;
        GameController.isSavemeNetworkVideo = false;
        GameController.invulnerable = false;
        GameController.instance.saveMeCount = 0;
        doubleCoinBtn.interactable = false;
        savemeVideoBtn.interactable = false;
        isLevelIncreased = false;
        GameController.instance.OnCompletedLoading();
        // In editor tests with disableInit set, music playback is skipped and sound is muted
        // instead.
        if (!EditorTestGame.disableInit)
        {
            SoundManager.instance.PlayBack(GameController.instance.SetAudio());
        }
        else
        {
             SoundManager.instance.mute = true;
        }
        InitializeItemForGame();
        InitializeLevel();
        // This must run before the gameType check below, because it is the step that assigns
        // gameType.
        NetworkDirection();
        // Tweens the page colour to red at 0.3 alpha over one second and loops forever. The loop
        // runs on unscaled time and starts paused.
        bloodyPageTween = bloodyPage.DOColor(new Color(1, 0, 0, 0.3f),1).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).Pause();
        savemeCoinBtn.onClick.AddListener(SaveMeDecreaseCoinCost);
        savemeVideoBtn.onClick.AddListener(SavemeByVideo);
        doubleCoinBtn.onClick.AddListener(ShowVideo);
        if (gameType == GameType.General)
        {
            // Only General games roll for the offer panel.
            StartCoroutine(CheckOfferRequestPanel());
        }
        statePanel = StatePanel.main;
        SoundManager.instance.CheckMuteInGame();
    }

    void Update()
    {


        // Unity also reports the Android back button as Escape, so the back button closes or opens
        // panels according to statePanel.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            switch (statePanel)
            {
                case StatePanel.pausepanel:
                    Resume(pausePanel);
                    break;
                case StatePanel.saveme:
                    SavePanelSkiped();
                    break;
                case StatePanel.main:
                    PausePanelCome();
                    break;
                case StatePanel.retrypanel:
                    RetryPanelSkiped();
                    break;
                case StatePanel.offerRequest:
                    OfferRequestPanelSkiped();
                    break;
            }
        }
    }






    /// <summary>
    /// Pauses play, then slides the panel to X = 0 over 0.3 s with an overshoot. Its first child's
    /// image starts fully transparent and fades to 0.1 alpha once the slide ends. statePanel
    /// becomes pausepanel whatever panel is passed.
    /// </summary>
    public void Panel_Come(Transform panel)
    {

        GameController.gamePause = true;
        panel.gameObject.SetActive(true);
        panel.GetChild(0).GetComponent<Image>().DOFade(0, 0f);
        panel.DOLocalMoveX(0, 0.3f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(() =>
        {
            panel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f).SetUpdate(true);
        });
        SoundManager.instance.CheckMuteInGame();
        statePanel = StatePanel.pausepanel;
    }

    /// <summary>
    /// gamePause is cleared only when the 0.4 s slide finishes, so play stays paused during the
    /// exit. statePanel is left alone; Resume resets it.
    /// </summary>
    public void Panel_Exit(Transform panel)
    {
        Debug.Log("Panel_Exit");
        panel.GetChild(0).GetComponent<Image>().DOFade(0, 0).SetUpdate(true);
        panel.DOLocalMoveX(-3000, 0.4f).SetUpdate(true).OnComplete(() => {
            GameController.gamePause = false;
            panel.gameObject.SetActive(false);

        });
    }

    public void Mute()
    {
        SoundManager.instance.SetMuteInGame();
        
    }
    //---------------------------------------------------------------
    public void PausePanelCome()
    {
        Panel_Come(pausePanel);
    }

    /// <summary>
    /// Network games ignore restart.
    /// </summary>
    public void Restart(Transform panel) //pause Panel
    {
        if (gameType == GameType.Network)
        {
            return;
        }
        // The time scale is set back to 1 before loading, because SavemeNetwork and
        // UnsuccessfullVideo can leave it at 0.
        Time.timeScale = 1;
        StartCoroutine(Loading.instance.LoadLevel(SceneManager.GetActiveScene().name));
        SoundManager.instance.ButtonClick();
        CharacterManager.instance.CheckischaracterRetry();


    }

    public void GoToMenu()
    {
        if (gameType == GameType.Network)
        {
            NetworkManager.instance.DisConnect();
            // This stop runs before LoadLevel is started below, so the loading coroutine, which
            // runs on this component, is not cancelled.
            StopAllCoroutines();
        }
        Time.timeScale = 1;
        StartCoroutine(Loading.instance.LoadLevel("Start"));
        // GoToMenu and NextLevel both load the "Start" scene. They differ only in the flag they
        // pass to GameController.GoToMenu.
        GameController.instance.GoToMenu(true);
        SoundManager.instance.ButtonClick();

    }

    public void DisableNextLevel()
    {
        // The child must keep the exact name NextLevel. Transform.Find returns null otherwise, and
        // GetComponent would then throw.
        gameOverPanel.transform.Find("NextLevel").GetComponent<Button>().interactable = false;
    }

    public void NextLevel()
    {
        if (gameType == GameType.Network)
        {
            NetworkManager.instance.DisConnect();
        }
        Time.timeScale = 1;
        StartCoroutine(Loading.instance.LoadLevel("Start"));
        GameController.instance.GoToMenu(false);
        SoundManager.instance.ButtonClick();
    }

    public void Resume(Transform panel)
    {
        Panel_Exit(panel);
        SoundManager.instance.ButtonClick();
        statePanel = StatePanel.main;
    }

    /// <summary>
    /// index selects an entry in playerData.gun. Rifles get a 0.4 scale and their own offset; every
    /// other gun type gets a 0.5 scale. The sprite is swapped and its native size applied
    /// afterwards.
    /// </summary>
    public void CheckMagazineText(int index)
    {
        if (CharacterManager.instance.playerData.gun[index].gunType == GunType.Rifle)
        {
            gunShape.transform.localScale = new Vector3(0.4f, 0.4f, 1);
            gunShape.transform.localPosition = new Vector3(-27, -30, 0);
        }
        else
        {
            gunShape.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            gunShape.transform.localPosition = new Vector3(-0.6f, -2.4f, 0);
        }
        magazine.text = CharacterManager.instance.playerData.gun[index].currentCapicity.ToString();
        gunShape.sprite = CharacterManager.instance.playerData.gun[index].shape;
        gunShape.SetNativeSize();
    }

    public void ChangeGun()
    {
        GameController.playerClass.ChangeGun();
        // The gun is switched first, so the index read here is the new one.
        CheckMagazineText(GameController.playerClass.characterManagerGunIndex);
    }



    public void SetPlayerHealth(int healthAmount, int maxHealth)
    {
        // Integer health is cast to float before dividing. For example, 25 of 100 gives 0.25,
        // which is below the 0.3 threshold.
        healthSlider.fillAmount = (float)healthAmount / maxHealth;
        healthAmountText.text = healthAmount.ToString();
        if (healthSlider.fillAmount < 0.3f && GameController.gameIsFinished == false)
        {
            
            // The health slot is punched on every update while health stays under 30 %, not only
            // on the first one.
            PunchScaleItems(ItemType.Health);
            // Only starts something when the pulse is idle. Network games send a help request
            // instead of pulsing locally; DisplayHelpRequest plays the pulse there.
            if (!bloodyPageTween.IsPlaying())
            {
                if (GameController.instance.gameType == GameType.Network)
                {
                    
                    MissionEnd.instance.SendHelpRequest();
                }
                else
                {
                        bloodyPageTween.Play();
                }
            }
        }

    }

    public void DecreaseMagazineCounter(int count)
    {
        magazine.text = count.ToString();
    }

    public void DisplayHelpRequest()
    {
        bloodyPageTween.Play();
        // The colour and text depend on this player's own health, checked against the same 0.3
        // threshold.
        if (healthSlider.fillAmount > 0.3f)
        {
            TextCome(Farsi.faConvert("یارت نیاز به کمک داره با استفاده از آیتم کمکش کن"), Color.red, 8);
        }
        else
        {
            TextCome(Farsi.faConvert("قناعت کن سعی کن زنده بمونی تا یارت کمکت کنه"), Color.green, 8);
        }
    }

    public void InitializeItemForGame()
    {

        // Child i of itemMenu mirrors playerData.item[i], so itemMenu needs at least as many
        // children as there are items.
        for (int i = 0; i < CharacterManager.instance.playerData.item.Count; i++)
        {
            itemMenu.GetChild(i).GetComponent<Image>().sprite = CharacterManager.instance.playerData.item[i].shape;

            ItemFeatures itemFeature = itemMenu.GetChild(i).GetComponent<ItemFeatures>();
            itemFeature.itemNumber = CharacterManager.instance.playerData.item[i].itemNumber;
            itemFeature.itemType = CharacterManager.instance.playerData.item[i].itemType;
            itemFeatures.Add(itemFeature);
            if (CharacterManager.instance.playerData.item[i].itemNumber == 0)
            {
                // An empty slot shows its price plus 5 between two converted words (price 10 shows
                // 15), and its second child is switched on.
                itemMenu.GetChild(i).GetChild(0).GetComponent<Text>().text = Farsi.faConvert(" تا ") + (CharacterManager.instance.playerData.item[i].price +5) + Farsi.faConvert(" با ");
                itemMenu.GetChild(i).GetChild(1).gameObject.SetActive(true);
            }
            else
            {
                itemMenu.GetChild(i).GetChild(0).GetComponent<Text>().text = CharacterManager.instance.playerData.item[i].itemNumber.ToString();
            }
        }

    }

    public void ComputeInventory()
    {
        // The level is read before this game's XP is saved, so LevelFill starts from the level
        // held before the game.
        int _level = (int)SaveAndLoad.instance.playerXPLevel;
        if (gameType == GameType.General)
        {
            if (isLevelIncreased)
            {
                //-----------If it is Survived------------
                SaveAndLoad.instance.IncreaseCoins((int)CoinUI.instance.coinCounter);
                totalCoinText.DOText(CoinUI.instance.coinCounter.ToString(), 5, true, ScrambleMode.Numerals).ChangeStartValue(0).SetUpdate(true);
            }
            else
            {
                // The cast happens before the division, so it is integer division. For example,
                // 130 coins credits 32.
                SaveAndLoad.instance.IncreaseCoins((int)CoinUI.instance.coinCounter/4);
                totalCoinText.DOText(((int)(CoinUI.instance.coinCounter/4)).ToString(), 5, true, ScrambleMode.Numerals).ChangeStartValue(0).SetUpdate(true);
                TextCome(Farsi.faConvert("نشان های کسب شده به خاطر برگشت به ماموریت های قبلی کمتر شد"),Color.red, 8);
                
            }
        }
        else
        {
            // Network games credit half the coins, so 130 gives 65, and they animate the text over
            // 3 s instead of 5.
            SaveAndLoad.instance.IncreaseCoins((int)CoinUI.instance.coinCounter / 2);
            totalCoinText.DOText(((int)(CoinUI.instance.coinCounter / 2)).ToString(), 3, true, ScrambleMode.Numerals).ChangeStartValue(0).SetUpdate(true);
        }
        SaveAndLoad.instance.IncreaseScores((int)CoinUI.instance.xpCounter);
        expPoint.DOText(CoinUI.instance.xpCounter.ToString(), 2.5f, true, ScrambleMode.Numerals).ChangeStartValue(0).SetUpdate(true);
        LevelFill(_level, (int)CoinUI.instance.xpCounter);
       
        if (GameController.instance.gameType == GameType.Network)
        {
            // This runs on this component, so a later StopAllCoroutines here, for example from
            // ShowVideo, cancels the delayed disconnect.
            StartCoroutine(DisconnectEndPanel());
        }
    }

    IEnumerator DisconnectEndPanel()
    {
        // WaitForSeconds uses scaled time, so the ten seconds do not pass while Time.timeScale is
        // 0.
        yield return new WaitForSeconds(10);
        PhotonNetwork.Disconnect();
    }

    public void PunchScaleItems(ItemType typeItem)
    {
        // Find returns null when no item slot has this type: then there is no slot to punch.
        ItemFeatures item = itemFeatures.Find(s => s.itemType == typeItem);
        if (item != null) item.PunchScale();
    }

    /// <summary>
    /// Adds this game's XP fraction to the bar's current fill. Starting from fill 0 at level 3
    /// (threshold 90) with 100 XP, the target is 1.11. That reaches 1, so the completion handler
    /// removes 90, leaving 10 XP for level 4.
    /// </summary>
    void LevelFill(int level, int exp)
    {
        float _fillAmount = levelUpProgress.fillAmount;
        Debug.Log("FillAmount : " + FillAmount(level,exp));
        
        _fillAmount += FillAmount(level,exp);
        if (_fillAmount >= 1)
        {
            // The tween is kept in the field because the completion handler calls FillOnComplete
            // with it. The level and exp values it changes are captured variables, so a replay
            // sees the updated numbers.
            tweener = levelUpProgress.DOFillAmount(_fillAmount,2).SetEase(Ease.InOutQuint).SetUpdate(true).OnComplete(() =>
            {
                TextCome(Farsi.faConvert("افزایش سطح"),Color.green);
                if(level == 1)
                {
                    // The XP spent on the finished level is removed before the level is raised.
                    // The thresholds follow FillAmount: 5 at level 1, 30 × level up to 10 and
                    // 40 × level above.
                    exp -= 5 * level;
                }
                else
                {
                    exp -= (level <= 10 ? 30 : 40) * level;
                }
                // The level is replaced with the value IncreaseLevelXP returns, so the next
                // threshold uses the new level.
                level = SaveAndLoad.instance.IncreaseLevelXP();

                levelUpCounter.text = level + Farsi.faConvert("سطح شجاعت     ");
                FillOnComplete(tweener, level, exp);
                
            });
        }
        else
        {
            levelUpProgress.DOFillAmount(_fillAmount, 2).SetEase(Ease.InOutQuint).SetUpdate(true);
        }
    }

    /// <summary>
    /// If the leftover XP still fills a whole level, the same tween is rewound to 0 and replayed.
    /// Its completion handler then removes the next level's threshold, so each replay handles one
    /// level. Otherwise the bar is reset to 0 and filled to the leftover fraction, for example
    /// 10/120 ≈ 0.08 at level 4.
    /// </summary>
    void FillOnComplete(Tweener tw, int level, int exp)
    {
        tw.Pause();
        if (FillAmount(level, exp) >= 1)
        {
            tw.ChangeStartValue(0f).Play();
        }
        else if (FillAmount(level, exp) < 1)
        {
            tw.Pause();
            levelUpProgress.fillAmount = 0f;
            levelUpProgress.DOFillAmount(FillAmount(level, exp), 2).SetEase(Ease.InOutQuint).SetUpdate(true);
        }
    }

    /// <summary>
    /// Returns exp as a fraction of the current level's threshold. For example, level 4 with 60 XP
    /// gives 60/120 = 0.5, and level 12 with 240 XP gives 240/480 = 0.5. Values above 1 mean at
    /// least one level-up.
    /// </summary>
    float FillAmount(int level, int exp)
    {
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

    void InitializeLevel()
    {
        int _level = (int)SaveAndLoad.instance.playerXPLevel;
        // scoreCount is the lifetime XP. The loop subtracts the thresholds of every finished level
        // to find the progress into the current one.
        int _Exp = (int)SaveAndLoad.instance.scoreCount;
        levelUpCounter.text = _level + Farsi.faConvert("سطح شجاعت    ");
        // For level 3 with 100 total XP: 100 − 5 (level 1) − 60 (level 2) = 35, and FillAmount
        // gives 35/90 ≈ 0.39. At level 1 the loop does not run.
        for (int i = 1; i < _level; i++)
        {
            if (i == 1)
            {
                _Exp -= 5 * i;
            }
            else
            {
                _Exp -= (i <= 10 ? 30 : 40) * i;
            }
        }

        levelUpProgress.fillAmount = FillAmount(_level, _Exp);
    }

    public void SceneLoad(int sceneNumber)
    {
        GameController.instance.SceneLoad(sceneNumber);
    }
    public IEnumerator MagnetUse()
    {
        // Raises the coin pull distance from 2 to 12 for 30 seconds. Random.Range with int bounds
        // excludes the maximum, so exactly one of the four messages shows.
        CoinUI.distGravity = 12;
        int random = UnityEngine.Random.Range(0, 4);
        if (random == 0)
        {
            TextCome(Farsi.faConvert("تجهیزات آهنربا استفاده شد "), Color.green);
        }
        if (random == 1)
        {
            TextCome(Farsi.faConvert("آفرین از آیتم آهنربا استفاده کردی"), Color.red);
        }
        if (random == 2)
        {
            TextCome(Farsi.faConvert("آفرین آهنربا کمک میکنه نشان ها رو جمع کنی"), Color.green);
        }
        if (random == 3)
        {
            TextCome(Farsi.faConvert(" تجهیزات آهنربا بهت اضافه شد  "), Color.yellow);
        }
        ItemTime.itemTime.ItemUseTime(CharacterManager.instance.item[3], 30);
        // This is scaled time, so the magnet lasts longer in real time while the game is frozen.
        yield return new WaitForSeconds(30);
        CoinUI.distGravity = 2;
    }
    public IEnumerator ArmorUse()
    {
        // Sets the invulnerable flag for 25 seconds of scaled time and tracks the timer with
        // item[4] in ItemTime.
        GameController.invulnerable = true;
        int random = UnityEngine.Random.Range(0, 4);
        if (random == 0)
        {
            TextCome(Farsi.faConvert("تجهیزات ضد گلوله استفاده شد "), Color.yellow);
        }
        if (random == 1)
        {
            TextCome(Farsi.faConvert("آفرین از تجهیزات ضد گلوله استفاده کردی"), Color.green);
        }
        if (random == 2)
        {
            TextCome(Farsi.faConvert("آفرین ضد گلوله کمک میکنه تا اسیبی نبینی"), Color.green);
        }
        if (random == 3)
        {
            TextCome(Farsi.faConvert(" تجهیزات ضد گلوله بهت اضافه شد  "), Color.red);
        }
        ItemTime.itemTime.ItemUseTime(CharacterManager.instance.item[4], 25);
        yield return new WaitForSeconds(25);
        GameController.invulnerable = false;
    }

    public IEnumerator NetworkDisconnected()
    {
        TextCome(Farsi.faConvert("متاسفانه یارتان بازی رو ترک کرد"),Color.green);
        GameController.gamePause = true;
        // gamePause does not touch Time.timeScale, so this four-second wait still passes.
        yield return new WaitForSeconds(4);
        if (GameController.gameIsFinished == false)
        {
            // returnCharge is set only if the game had not already finished when the partner left.
            GameController.instance.returnCharge = true;
        }
        GoToMenu();
    }

    /// <summary>
    /// Shows a message that rises 100 units over time seconds and fades out over time + 1 seconds.
    /// The default is 5 s. Once the fade ends, the text is cleared and hidden again.
    /// </summary>
    public void TextCome(string info, Color textColor, int time = 5)
    {
        // The previous message's tweens are killed and its state reset, so a new message replaces
        // it immediately.
        infoText.DOKill();
        infoText.transform.DOKill();
        infoText.text = string.Empty;
        infoText.transform.localPosition = new Vector2(0, 0);
        infoText.gameObject.SetActive(false);
        // A message cut off mid-fade can leave the alpha low, so full opacity is restored before
        // the new text appears.
        infoText.DOFade(1, 0);
        infoText.gameObject.SetActive(true);
        infoText.color = textColor;
        infoText.text = info;
        infoText.transform.DOLocalMoveY(100, time).SetUpdate(true);
        infoText.DOFade(0, time + 1).SetUpdate(true).OnComplete(() => {
            infoText.text = string.Empty;
            infoText.transform.localPosition = new Vector2(0, 0);
            infoText.gameObject.SetActive(false);
            infoText.DOFade(1, 0);
        });
    }

    public void StopBloodyPageTween()
    {
        if (bloodyPageTween.IsPlaying())
        {
            // Restart(true) rewinds the colour loop to its start colour, and Pause then holds it
            // there. The page is left at its original colour, not frozen mid-pulse.
            bloodyPageTween.Restart(true);
            bloodyPageTween.Pause();
        }
    }
    void NetworkDirection()
    {
        gameType = GameController.instance.gameType;
        if (gameType == GameType.Network)
        {
            direction.SetActive(true);
        }
    }

    public void CheckGameIsFinished()
    {
        // Only the second and later calls set gameIsFinished back to false.
        finishedGame += 1;
        if (finishedGame > 1)
        {
            GameController.gameIsFinished = false;
        }
    }

    public void DisplayXPNetworkPlayer(int count)
    {
        Debug.Log("^&&&&&&&&^ DisplayXPNetworkPlayer : " + count);
        // The score object is found by a fixed child path (4, 1, 2) under gameOverPanel, so the
        // panel's hierarchy must keep that layout.
        GameObject networkScore = gameOverPanel.GetChild(4).GetChild(1).GetChild(2).gameObject;
        networkScore.SetActive(true);
        networkScore.transform.GetChild(0).GetComponent<Text>().text = count.ToString();
    }

    public IEnumerator DisplayNetworkDestroy()
    {
        yield return new WaitForSeconds(0.1f);
        // Values 81 to 99 pass, so the ad runs in 19 of every 100 games. Finish(false) is called
        // in both cases.
        if (UnityEngine.Random.Range(0,100) > 80)
        {
            TextCome(Farsi.faConvert("متاسفانه از یارتان نتونستید حمایت کنید برای جبران این ویدئو کلیپ رو ببینین"), Color.red, 12);
            yield return new WaitForSeconds(3);
            AdvertisementVideo.instance.ShowAdd(false);
        }
        yield return new WaitForSeconds(0.5f);
        MissionEnd.instance.Finish(false);
    }

    //---------------SAVEMEPANEL-----------------

    public void SavePanel_Come()
    {
        // Shows the save-me panel with the coin cost from SaveMeCountChecker. A counter then steps
        // from 0 to 5, 1.5 s per step on unscaled time, and after 7.5 s SavePanelSkiped is called
        // automatically.
        saveMePanel.gameObject.SetActive(true);
        statePanel = StatePanel.saveme;
        savemeCoinCost.text = GameController.instance.SaveMeCountChecker().ToString();
        saveMePanel.GetChild(0).GetComponent<Image>().DOFade(0, 0f);
        saveMePanel.DOLocalMoveX(0f, 0.6f).SetUpdate(true).SetEase(Ease.OutBack).OnComplete(() =>
        {
            saveMePanel.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
        });
        // The vertical bob loops forever while the panel is shown.
        saveMePanel.DOLocalMoveY(80, 1).SetUpdate(true).SetLoops(-1, LoopType.Yoyo);

        Text counter = saveMePanel.GetChild(4).GetChild(0).GetComponent<Text>();
        // This countdown is a DOTween chain rather than a coroutine, so the StopAllCoroutines
        // calls in this class do not stop it.
        counter.DOText(1 + "", 1.5f, true, ScrambleMode.Numerals).ChangeStartValue(0 + "").SetUpdate(true).OnComplete(() =>
        {
            counter.DOText(2 + "", 1.5f, true, ScrambleMode.Numerals).ChangeStartValue(1 + "").SetUpdate(true).OnComplete(() =>
            {
                counter.DOText(3 + "", 1.5f, true, ScrambleMode.Numerals).ChangeStartValue(2 + "").SetUpdate(true).OnComplete(() =>
                {
                    counter.DOText(4 + "", 1.5f, true, ScrambleMode.Numerals).ChangeStartValue(3 + "").SetUpdate(true).OnComplete(() =>
                    {
                        counter.DOText(5 + "", 1.5f, true, ScrambleMode.Numerals).ChangeStartValue(4 + "").SetUpdate(true).OnComplete(() =>
                        {
                            SavePanelSkiped();
                        });
                    });
                });
            });
        });
    }

    public void SavePanel_Go()
    {
        saveMePanel.GetChild(0).GetComponent<Image>().DOFade(0f, 0f);
        saveMePanel.DOLocalMoveX(-2000, 0.4f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() =>
        {
            // The coin button is re-enabled only once the panel has left the screen.
            savemeCoinBtn.interactable = true;
            saveMePanel.gameObject.SetActive(false);
        });
        statePanel = StatePanel.main;
    }

    public void SaveMeDecreaseCoinCost()
    {
        // CheckingTheDecreaseCoins returns -1 when the balance cannot cover the cost. Any other
        // value means the save-me went through.
        if (SaveAndLoad.instance.CheckingTheDecreaseCoins(GameController.instance.SaveMeCountChecker()) != -1)
        {
            Debug.Log("Decrese");
            // With isSaveme set, SavePanelSkiped returns early, so the countdown's automatic skip
            // has no effect.
            GameController.isSaveme = true;
            savemeCoinBtn.interactable = false;
            GameController.instance.SaveMeDone(true);
        }
        else
        {
            TextCome(Farsi.faConvert(" نشان کافی ندارید با خرید بسته 800 نشان دریافت کنید "), Color.red, 10);
            PSBG.instance.PProductInGamePurchased(0);
        }
        // Runs on both success and failure, stopping every coroutine on this component, such as a
        // pending offer check or a delayed disconnect.
        StopAllCoroutines();
    }

    public void DoubleCoinRequested()
    {
        Debug.Log("DoubleCoinRequested");
        // Appends the doubled figure to the shown total; 40 coins shows " X2 = 80". Another full
        // coinCounter is then credited.
        totalCoinText.text = totalCoinText.text + " X2 = " + (int)CoinUI.instance.coinCounter * 2;
        TextCome(Farsi.faConvert(" نشان های شما در این بازی دوبرابر شد"), Color.green, 10);
        SaveAndLoad.instance.IncreaseCoins((int)CoinUI.instance.coinCounter);
    }
    IEnumerator CheckOfferRequestPanel()
    {
        // Values 76 to 99 pass, which is 24 in 100. The panel opens only if the ad offer is active
        // after a five-second scaled wait.
        if (UnityEngine.Random.Range(0, 100) > 75)
        {
            AdvertisementVideo.instance.CallAdvertisementOfferRequest();
            yield return new WaitForSeconds(5);
            if (AdvertisementVideo.instance.isActiveAdvertiseOffer)
            {
                OfferRequestPanelDisplay();
            }
        }
        else
        {
            AdvertisementVideo.instance.CallAdvertisementSaveMeChecking();
        }
    }


    public void OfferRequestPanelDisplay()
    {
        offerRequest.gameObject.SetActive(true);
        offerRequest.GetChild(0).GetComponent<Image>().DOFade(0f, 0f);
        // This slide is not set to unscaled time, so it stalls while Time.timeScale is 0.
        // gamePause is set only after it ends.
        offerRequest.DOLocalMoveX(0f, 0.5f).OnComplete(() =>
        {
            offerRequest.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
            GameController.gamePause = true;
        });
        CharacterManager.instance.CalculateOfferRequest();
        // The offer must be calculated first, because the description and sprite are read from
        // itemofferRequest.
        offerRequest.GetChild(2).GetChild(1).GetComponent<Text>().text = Farsi.faConvert(CharacterManager.instance.itemofferRequest.description);
        offerRequest.GetChild(2).GetChild(2).GetComponent<Image>().sprite = CharacterManager.instance.itemofferRequest.sprite;
        offerRequest.GetChild(3).GetComponent<Button>().onClick.AddListener(OfferRequestPanelSkiped);
        offerRequest.GetChild(4).GetComponent<Button>().onClick.AddListener(OfferRequestPanelAccepted);
        statePanel = StatePanel.offerRequest;


    }



    public void ImplementOfferRequestPanel()
    {
        offerRequest.GetChild(0).GetComponent<Image>().DOFade(0f, 0f);
        // gamePause is cleared only after the panel has slid away. Then the offer is granted and a
        // save-me ad check is started.
        offerRequest.DOLocalMoveX(-25000, 0.4f).OnComplete(() =>
        {

            offerRequest.gameObject.SetActive(false);
            GameController.gamePause = false;

        });

        CharacterManager.instance.AddOfferRequest();
        AdvertisementVideo.instance.CallAdvertisementSaveMeChecking();
        statePanel = StatePanel.main;
    }

    public void OfferRequestPanelAccepted()
    {
        ShowVideo();
    }

    public void OfferRequestPanelSkiped()
    {
        offerRequest.GetChild(0).GetComponent<Image>().DOFade(0f, 0f);
        offerRequest.DOLocalMoveX(-25000, 0.4f).OnComplete(() =>
        {
            offerRequest.gameObject.SetActive(false);
        });
        // Unlike ImplementOfferRequestPanel, play resumes right away, before the slide-out
        // finishes.
        GameController.gamePause = false;
        statePanel = StatePanel.main;
        AdvertisementVideo.instance.CallAdvertisementSaveMeChecking();

    }
    //-------------------ReTry----------------------------------
    public void RetryPanelDisplay()
    {
        // Slides in the retry panel, lets CharacterManager fill its character image, and wires the
        // skip and accept buttons. Escape then skips it.
        requestRetry.gameObject.SetActive(true);
        requestRetry.GetChild(0).GetComponent<Image>().DOFade(0f, 0f);
        requestRetry.DOLocalMoveX(0f, 0.5f).OnComplete(() =>
        {
            requestRetry.GetChild(0).GetComponent<Image>().DOFade(0.1f, 0.5f);
        });
        CharacterManager.instance.SetCharacterRetry(requestRetry.GetChild(2).GetChild(1).GetComponent<Image>());
        requestRetry.GetChild(4).GetComponent<Button>().onClick.AddListener(RetryPanelSkiped);
        requestRetry.GetChild(5).GetComponent<Button>().onClick.AddListener(RetryPanelAccepted);

        statePanel = StatePanel.retrypanel;
    }

    public void RetryPanelAccepted()
    {
        // A retry costs 35 coins. On success the current scene is reloaded at normal time scale;
        // otherwise a message is shown and the purchase call is made.
        if(SaveAndLoad.instance.CheckingTheDecreaseCoins(35) != -1)
        {
            CharacterManager.instance.RequestRetryAccepted();
            Time.timeScale = 1;
            StartCoroutine(Loading.instance.LoadLevel(SceneManager.GetActiveScene().name));
        }
        else
        {
            TextCome(Farsi.faConvert(" نشان کافی ندارید با خرید بسته 800 نشان دریافت کنید "), Color.red, 10);
            PSBG.instance.PProductInGamePurchased(0);
        }
    }

    public void RetryPanelSkiped()
    {
        requestRetry.GetChild(0).GetComponent<Image>().DOFade(0f, 0f);
        requestRetry.DOLocalMoveX(-25000, 0.4f).OnComplete(() =>
        {
            requestRetry.gameObject.SetActive(false);
        });
        // Moves to gameoverpanel, which Update ignores, so further Escape presses do nothing.
        statePanel = StatePanel.gameoverpanel;
    }

    public void SavemeNetwork()
    {
        // Freezes the game time. The save-me panel's tweens run on unscaled time, so the panel
        // still animates and counts down.
        Time.timeScale = 0;
        Debug.Log(" SavemeNetwork ");
        GameController.gamePause = true;
        SavePanel_Come();
    }
    public void SavePanelSkiped()
    {
        

        // This does nothing unless play is paused. It also returns early once a save-me is under
        // way, through isSaveme.
        if (GameController.gamePause == true)
        {
            if (GameController.isSaveme)
            {
                return;
            }
            if (gameType == GameType.General)
            {
               
                Time.timeScale = 1;
                SavePanel_Go();
                MissionEnd.instance.Finish(false);
                // A double-coin ad check runs only when this game earned 85 coins or fewer.
                if((int)CoinUI.instance.coinCounter <=85) AdvertisementVideo.instance.CallAdvertisementDoubleCoinCheking();
            }
            else
            {
                Time.timeScale = 1;

                // A network save-me paid for by video plays its ad here, on the following skip,
                // and the flag is cleared.
                if (GameController.isSavemeNetworkVideo)
                {
                    ShowVideo();
                    GameController.isSavemeNetworkVideo = false;
                }
                
                SavePanel_Go();
                MissionEnd.instance.Finish(false);
                if((int)CoinUI.instance.coinCounter <= 85) AdvertisementVideo.instance.CallAdvertisementDoubleCoinCheking();
            }
        }
    }

    public void UnsuccessfullVideo(string text)
    {
        // Freezes time again and clears isSaveme, so that the save-me panel's skip path can finish
        // the game.
        Time.timeScale = 0;
        GameController.isSaveme = false;
        TextCome(text, Color.green);
    }

    public void SavemeByVideo()
    {
        // General games wait for the ad to grant the save-me. Network games resume at once,
        // request a health charge, and mark the save-me to be paid for by video later.
        if (gameType == GameType.General)
        {
            GameController.isSaveme = true;
            ShowVideo();
        }
        else
        {
            Debug.Log("SavemeByVideo Network");
            Time.timeScale = 1;
            SavePanel_Go();
            GameController.playerClass.RequestHealthCharge();
            GameController.instance.StartCoroutine(GameController.instance.ResetIsSaveme());
            GameController.gamePause = false;

            GameController.isSavemeNetworkVideo = true;
            // The coroutine above runs on GameController, so StopAllCoroutines here leaves it be.
            StopAllCoroutines();
            savemeVideoBtn.interactable = false;
        }
    }

    public void ShowVideo()
    {
        // Stops this component's coroutines before the ad, such as the offer check or a delayed
        // disconnect. DOTween sequences keep running.
        StopAllCoroutines();
        AdvertisementVideo.instance.ShowAdd(true);
    }

}
