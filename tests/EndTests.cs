/*
 * Plays missions through to their end screens. Covered are the game-over payout of coins, score
 * and XP with level-ups, the next-level, restart and menu routes, and doubling coins by video
 * after a failure. Also covered are paying for save-me with coins or a video, pausing, the item
 * offer, the retry hero offer and the edit-mode test scene. Each test enters a mission or scene
 * through the Mission and Game helpers, then advances simulated time with Host.RunFrames or
 * RunSeconds. Results are read from Game.Save, HUD texts, active panels and static controller
 * fields. KillAll builds a won mission by spawning enemies and then damaging each one.
 */
using System.Linq;
using DefendersOfShrine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndTests
{
    /// <summary>
    /// Quiets the mission first, then spawns the given number of EnemyDagger enemies, each with
    /// factorCoin 2. One frame runs before the damage step.
    /// </summary>
    static void KillAll(int enemies)
    {
        Mission.Quiet();
        for (int i = 0; i < enemies; i++) Mission.Enemy("EnemyDagger", 8, 0).GetComponent<EnemyHealth>().factorCoin = 2;
        Host.RunFrames(1);
        // Snapshots every host object that has an EnemyHealth before dealing 1000 damage to each,
        // because the damage can change Host.Objects while the loop runs.
        foreach (var e in Host.Objects.Select(g => g.GetComponent<EnemyHealth>()).Where(e => e != null).ToList()) e.DecreaseHealth(1000);
    }

    [Fact]
    public void TheEndPanelPaysCoinsScoreAndXpWithALevelUpThenGoesOn()
    {
        Mission.Enter(1);
        KillAll(6);
        CoinUI.instance.coinCounter = 40;
        Host.RunSeconds(3.5f);
        Assert.True(Game.Active("HUD/GameOverPanel"));
        // 115 coins after a first win with 40 collected. The replay test expects 85 from the same
        // setup, a gap of 30: the full 40 here against a quarter of 40, that is 10.
        Assert.Equal(115, (int)Game.Save.coinsCount);
        Assert.Equal(13, (int)Game.Save.scoreCount);
        Host.RunSeconds(6);
        // After six more seconds the panel shows the 40 collected coins and 12 XP, and the save
        // has risen to XP level 2.
        Assert.Equal("40", Game.Text("HUD/GameOverPanel/TotalCoins"));
        Assert.Equal("12", Game.Text("HUD/GameOverPanel/XP"));
        Assert.Equal(2, (int)Game.Save.playerXPLevel);
        Assert.StartsWith("2", Game.Text("HUD/GameOverPanel/Level"));

        // NextLevel passes through the Start scene for about four seconds before the ready panel
        // opens with sceneNumber 3.
        Game.Do("click HUD/GameOverPanel/NextLevel");
        Host.RunSeconds(4);
        Assert.Equal("Start", Game.Scene);
        Host.RunSeconds(4);
        Assert.True(Game.Active("Menu/ReadyPanel"));
        Assert.Equal(3, (int)GameController.sceneNumber);
    }

    [Fact]
    public void ALevelUpAboveTenKeepsWhatIsLeftOverItsThreshold()
    {
        Mission.Enter(1);
        while (Game.Save.playerXPLevel < 11) Game.Save.IncreaseLevelXP();
        KillAll(6);
        CoinUI.instance.xpCounter = 450; // level 11 takes 40 x 11 = 440
        Host.RunSeconds(9.5f);
        Assert.Equal(12, (int)Game.Save.playerXPLevel);
        // 450 − 440 leaves 10 XP carried into level 12. That level's threshold is 40 × 12 = 480,
        // so the level bar reads 10/480 to three decimal places.
        Assert.Equal(10f / 480f, Game.Get<Image>("HUD/GameOverPanel/LevelBar").fillAmount, 3);
    }

    [Fact]
    public void ReplayingAnOldLevelPaysAQuarterAndRestartReloadsIt()
    {
        Mission.Enter(1);
        // Marks level 1 as already passed, so the same 40 collected coins pay a quarter: 85
        // instead of 115.
        Game.Save.IncreaseLevelGame();
        KillAll(6);
        CoinUI.instance.coinCounter = 40;
        Host.RunSeconds(3.5f);
        Assert.Equal(85, (int)Game.Save.coinsCount);
        // Restart reloads Level1 with the game no longer finished and the target counter back at
        // 0/6.
        Game.Do("click HUD/GameOverPanel/Restart");
        Host.RunSeconds(4);
        Assert.Equal("Level1", Game.Scene);
        Assert.False(GameController.gameIsFinished);
        Assert.Equal("0/6", Game.Text("HUD/Target"));
        Game.Do("click HUD/Pause");
        Game.Do("click HUD/PausePanel/Menu");
        Host.RunSeconds(3);
        // the map is swiped away before the menu brings it back to the reached chapter
        Game.Do("click Menu/StartPanel/Play");
        // The dot tapped is Dot3, yet after the return the Chapters strip sits at x 1952 (to one
        // decimal place), and only Dot0 shines.
        Game.Do("click Menu/MapPanel/Dots/Dot3");
        Host.RunSeconds(6);
        Assert.True(Game.Active("Menu/MapPanel"));
        Assert.Equal(1952, Game.Find("Menu/MapPanel/Chapters").transform.localPosition.x, 1);
        Assert.True(Game.Active("Menu/MapPanel/Dots/Dot0/Shine"));
        Assert.False(Game.Active("Menu/MapPanel/Dots/Dot3/Shine"));
    }

    [Fact]
    public void AfterAFailureCoinsAreDoubledByAVideo()
    {
        Mission.Enter(1);
        CoinUI.instance.coinCounter = 40;
        Mission.Player.DecreaseHealthAmount(10000);
        Host.RunSeconds(8.5f);
        Host.RunSeconds(8);
        // level 1 was not passed before, so even a failure pays the full count
        Assert.Equal(115, (int)Game.Save.coinsCount);
        Assert.True(Game.Get<Button>("HUD/GameOverPanel/DoubleCoin").interactable);
        Game.Do("click HUD/GameOverPanel/DoubleCoin");
        Host.RunSeconds(0.5f);
        // The video adds the 40 collected coins once more, 115 + 40 = 155, and the panel text ends
        // with the doubled total, 80. It also counts one watched video.
        Assert.Equal(155, (int)Game.Save.coinsCount);
        Assert.EndsWith("X2 = 80", Game.Text("HUD/GameOverPanel/TotalCoins"));
        Assert.Equal(1, Game.Save.videoCount.count);
    }

    [Fact]
    public void SaveMeCostsRisingCoinsOrAVideo()
    {
        // a loadout without the Health item (magazine and magnet): no item slot to punch at low health
        Game.Fresh();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Play");
        Game.Do("click Menu/MapPanel/Deploy");
        Game.Do("click Menu/ReadyPanel/Items/Slot1");
        Game.Do("click Menu/InventoryPanel/Items/Content/List/Item1/Card");
        Game.Do("click Menu/InventoryPanel/Items/Content/List/Item3/Card");
        Game.Do("click Menu/InventoryPanel/Back");
        Game.Do("click Menu/ReadyPanel/Go");
        Host.RunSeconds(4);
        Mission.SkipOffer();
        Mission.Quiet();
        // Guards the setup: if a Health item were in the loadout, the low-health branch would
        // differ.
        Assert.DoesNotContain(CharacterManager.instance.playerData.item, i => i.index == (int)ItemType.Health);
        // Ten hits of 10 bring up the save-me panel with the game frozen (timeScale 0) and a first
        // cost of 30.
        for (int i = 0; i < 10; i++) Mission.Player.DecreaseHealthAmount(10);
        Assert.True(Game.Active("HUD/SaveMePanel"));
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("30", Game.Text("HUD/SaveMePanel/Cost"));
        Game.Do("click HUD/SaveMePanel/CoinButton");
        // Paying 30 leaves 45 coins, restores time and sets health to 50.
        Assert.Equal(45, (int)Game.Save.coinsCount);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("50", Game.Text("HUD/HealthText"));
        Host.RunSeconds(4);
        Assert.False(GameController.gameIsFinished);

        Mission.Player.DecreaseHealthAmount(10000);
        // The second save costs 50, more than the 45 coins left. The coin button therefore changes
        // nothing: the coins stay at 45 and time stays frozen.
        Assert.Equal("50", Game.Text("HUD/SaveMePanel/Cost"));
        Game.Do("click HUD/SaveMePanel/CoinButton");
        Assert.Equal(45, (int)Game.Save.coinsCount);
        Assert.Equal(0, Time.timeScale);
        // The video button saves without coins, health returns to 50 and saveMeCount reaches 2.
        Game.Do("click HUD/SaveMePanel/VideoButton");
        Host.RunSeconds(0.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("50", Game.Text("HUD/HealthText"));
        Assert.Equal(2, (int)GameController.instance.saveMeCount);
        Host.RunSeconds(9);
        Assert.False(GameController.gameIsFinished);
    }

    [Fact]
    public void PauseStopsTheGameAndResumeGoesOn()
    {
        Mission.Enter(3);
        Game.Do("click HUD/Pause");
        Assert.True(GameController.gamePause);
        // The target text is read while paused and must be unchanged after three simulated
        // seconds, which shows that the mission stops.
        string left = Game.Text("HUD/Target");
        Host.RunSeconds(3);
        Assert.Equal(left, Game.Text("HUD/Target"));
        Game.Do("click HUD/PausePanel/Resume");
        Host.RunSeconds(0.5f);
        Assert.False(GameController.gamePause);
        // Escape toggles the pause: the first press pauses again, the second resumes, and the
        // target text then moves on.
        Game.Do("key Escape");
        Assert.True(GameController.gamePause);
        Game.Do("key Escape");
        Host.RunSeconds(3);
        Assert.NotEqual(left, Game.Text("HUD/Target"));
    }

    [Fact]
    public void TheOfferPanelGivesItemsForAVideo()
    {
        Mission.Enter(1);
        AdvertisementVideo.instance.CallAdvertisementOfferRequest();
        // Three frames are run so the offer request has answered before isActiveAdvertiseOffer is
        // checked.
        Host.RunFrames(3);
        Assert.True(AdvertisementVideo.instance.isActiveAdvertiseOffer);
        UIManager.instance.OfferRequestPanelDisplay();
        Host.RunSeconds(1);
        Assert.True(GameController.gamePause);
        var offer = CharacterManager.instance.itemofferRequest;
        // An item not yet in the inventory counts as 0, so accepting must raise it to exactly the
        // offered count.
        int before = Game.Save.availableInventory.myItem.TryGetValue(offer.index, out var n) ? n : 0;
        Game.Do("click HUD/OfferPanel/Accept");
        Host.RunSeconds(1);
        Assert.Equal(before + offer.count, Game.Save.availableInventory.myItem[offer.index]);
        Assert.False(GameController.gamePause);
        Assert.False(Game.Active("HUD/OfferPanel"));
    }

    [Fact]
    public void AFailureOffersATrialHeroWithGunNineForThirtyFiveCoins()
    {
        bool offered = false;
        // The retry panel only shows for some random draws. Seeds 1 to 9 are tried, each in a
        // fresh Mission.Enter, until one brings it up.
        for (int seed = 1; seed < 10 && !offered; seed++)
        {
            Mission.Enter(1);
            Random.InitState(seed);
            Mission.Player.DecreaseHealthAmount(10000);
            Host.RunSeconds(8.5f);
            offered = Game.Active("HUD/RetryPanel");
        }
        Assert.True(offered);
        int hero = CharacterManager.instance.characterIndexretry;
        Game.Do("click HUD/RetryPanel/Accept");
        // Accepting the trial hero takes 35 coins, per the test name, leaving 40.
        Assert.Equal(40, (int)Game.Save.coinsCount);
        Host.RunSeconds(4);
        Assert.Equal("Level1", Game.Scene);
        Assert.NotNull(Game.Find("Player" + hero + "(Clone)"));
        Assert.Equal(9, CharacterManager.instance.playerData.gun[0].indexItem);
        Assert.Equal(1, (int)Game.Save.characterRequested);
        Game.Do("click HUD/Pause");
        Game.Do("click HUD/PausePanel/Menu");
        Host.RunSeconds(5);
        // After going back to the menu, gun 9 is no longer in the player's guns, so the trial does
        // not outlast the mission.
        Assert.DoesNotContain(CharacterManager.instance.playerData.gun, g => g.indexItem == 9);
    }

    [Fact]
    public void TheTestSceneStartsInEditModeWithARifle()
    {
        Game.Fresh();
        // The test scene starts directly from the host rather than through the menu, after
        // Game.Fresh.
        Host.Start(Example.Scenes.TestScene);
        Host.RunSeconds(1);
        Assert.True(GameController.isEditMode);
        Assert.Equal(300000, (int)SaveAndLoad.instance.coinsCount);
        Assert.Equal(42, (int)SaveAndLoad.instance.gameLevel);
        Assert.Equal("Rifle", CharacterManager.instance.playerData.gun[0].name);
        Assert.Equal(ItemType.Health, CharacterManager.instance.playerData.item[0].itemType);
        Assert.NotNull(GameController.playerClass);
        Assert.True(SoundManager.instance.mute || SaveAndLoad.instance.muteMusic == 0);
        // Clicking ChangeGun switches the gun icon to the gun1 sprite.
        Game.Do("click HUD/ChangeGun");
        Assert.Equal("gun1", Game.Get<Image>("HUD/GunIcon").sprite.name);
    }
}
