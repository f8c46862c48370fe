/*
 * Checks the shop, the menu's Escape navigation and the save layer through the menu UI and the
 * Save object. Shop tests start with the 75 coins Game.Fresh gives and trace each price against
 * the coin count, the inventory dictionaries and the card UI. Save tests write through the Save
 * methods, restart, and read the values back, including character data stored in an older list
 * form.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DefendersOfShrine;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Path of the second gun's card, index 1 in availableInventory.myGun.
    /// </summary>
    const string Gun1 = "Menu/ShopPanel/Weapons/Content/List/Gun1";

    [Fact]
    public void GunsAreBoughtUpgradedToMaxAndRefusedWithoutCoins()
    {
        Game.Fresh();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Shop");
        Assert.Equal("45", Game.Text(Gun1 + "/Price"));
        // Buying costs 45, 75 to 30, unlocks the card, and the next upgrade price shows 75.
        Game.Do("click " + Gun1 + "/Upgrade");
        Assert.Equal(30, (int)Game.Save.coinsCount);
        Assert.Equal("30", Game.Text("Menu/ShopPanel/Coins"));
        Assert.False(Game.Active(Gun1 + "/Lock"));
        Assert.Equal("75", Game.Text(Gun1 + "/Price"));

        // With 30 coins the 75 upgrade is refused: a warning shows for under 3.5 seconds and the
        // gun level stays 0.
        Game.Do("click " + Gun1 + "/Upgrade");
        Assert.True(Game.Active("Menu/ShopPanel/Warning"));
        Assert.Equal(30, (int)Game.Save.coinsCount);
        Assert.Equal(0, Game.Save.availableInventory.myGun[1]);
        Host.RunSeconds(3.5f);
        Assert.False(Game.Active("Menu/ShopPanel/Warning"));

        // From 1030 coins, three upgrades cost 75, 120 and 220, leaving 615 at level 3, the top
        // level: the third star lights, the label changes and the button is disabled.
        Game.Save.IncreaseCoins(1000);
        for (int i = 0; i < 3; i++) Game.Do("click " + Gun1 + "/Upgrade");
        Assert.Equal(3, Game.Save.availableInventory.myGun[1]);
        Assert.Equal(1030 - 75 - 120 - 220, (int)Game.Save.coinsCount);
        Assert.True(Game.Active(Gun1 + "/Card/Stars/Star2/Lit"));
        Assert.Equal(System.Collections.Fa.faConvert("پر قدرت"), Game.Text(Gun1 + "/Upgrade/Label"));
        Assert.False(Game.Get<Button>(Gun1 + "/Upgrade").interactable);
        Assert.StartsWith("94", Game.Text(Gun1 + "/Card/Clip"));
        Assert.StartsWith("18", Game.Text(Gun1 + "/Card/Power"));
    }

    [Fact]
    public void ItemsAreBoughtAndCounted()
    {
        Game.Fresh();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Shop");
        Game.Do("click Menu/ShopPanel/ItemsTab");
        // Item 5 and item 0 together take 50 coins, 75 to 25, and item 0's count becomes 4; with
        // 25 left, item 5 is refused and its count stays 1.
        Game.Do("click Menu/ShopPanel/Items/Content/List/Item5/Buy");
        Assert.Equal(1, Game.Save.availableInventory.myItem[5]);
        Assert.Equal("1", Game.Text("Menu/ShopPanel/Items/Content/List/Item5/Card/Count"));
        Game.Do("click Menu/ShopPanel/Items/Content/List/Item0/Buy");
        Assert.Equal(4, Game.Save.availableInventory.myItem[0]);
        Assert.Equal(25, (int)Game.Save.coinsCount);
        Game.Do("click Menu/ShopPanel/Items/Content/List/Item5/Buy");
        Assert.True(Game.Active("Menu/ShopPanel/Warning"));
        Assert.Equal(1, Game.Save.availableInventory.myItem[5]);
    }

    [Fact]
    public void CharactersNeedTheirLevelThenAreBoughtSelectedAndPreviewedWithTheGun()
    {
        Game.Fresh();
        Game.ToMenu();
        Game.Save.IncreaseCoins(2000);
        Game.Do("click Menu/StartPanel/Shop");
        Game.Do("click Menu/ShopPanel/CharactersTab");
        const string c2 = "Menu/ShopPanel/Characters/Content/List/Character2";
        // Character 2 is level-locked: Buy shows the XP warning and nothing is added to
        // buyedCharacter.
        Assert.True(Game.Active(c2 + "/LevelLock"));
        Game.Do("click " + c2 + "/Buy");
        Assert.True(Game.Active("Menu/WarningXP"));
        Assert.False(Game.Save.availableCharacter.buyedCharacter.ContainsKey(2));

        // After a level-up, the tabs are switched away and back before the price is read.
        Game.Save.IncreaseLevelXP();
        Game.Do("click Menu/ShopPanel/CharactersTab");
        Game.Do("click Menu/ShopPanel/WeaponsTab");
        Game.Do("click Menu/ShopPanel/CharactersTab");
        Assert.Equal("480", Game.Text(c2 + "/PricePanel/Price"));
        // The first Buy pays 480, 2075 to 1595, and selects the character; a second Buy on the
        // owned character raises its level to 1 and lights its first star.
        Game.Do("click " + c2 + "/Buy");
        Assert.Equal(2, Game.Save.availableCharacter.currentCharacter);
        Assert.Equal(2075 - 480, (int)Game.Save.coinsCount);
        Game.Do("click " + c2 + "/Buy");
        Assert.Equal(1, Game.Save.availableCharacter.buyedCharacter[2]);
        Assert.True(Game.Active(c2 + "/Card/Stars/Star0/Lit"));

        // Selecting character 1 shows only its preview model; choosing gun 4 puts that model in a
        // rifle pose with the gun4 sprite, and playerObject becomes character 1's own object.
        Game.Do("click Menu/ShopPanel/Characters/Content/List/Character1/Card/Select");
        Assert.Equal(1, Game.Save.availableCharacter.currentCharacter);
        Assert.True(Game.Active("Menu/ShopPanel/Preview/Models/Model1"));
        Assert.False(Game.Active("Menu/ShopPanel/Preview/Models/Model2"));
        Game.Do("click Menu/ShopPanel/WeaponsTab");
        Game.Do("click Menu/ShopPanel/Weapons/Content/List/Gun4/Card");
        Assert.True(Game.Active("Menu/ShopPanel/Preview/Models/Model1/RiflePose"));
        Assert.Equal("gun4", Game.Get<SpriteRenderer>("Menu/ShopPanel/Preview/Models/Model1/RiflePose/Gun").sprite.name);
        Assert.Same(CharacterManager.instance.character[1].character, CharacterManager.instance.playerObject);
        // the first character has a model of its own
        Game.Do("click Menu/ShopPanel/CharactersTab");
        Game.Do("click Menu/ShopPanel/Characters/Content/List/Character0/Buy");
        Assert.Equal(0, Game.Save.availableCharacter.currentCharacter);
        Assert.Same(Host.Prefab("Player0"), CharacterManager.instance.playerObject);
    }

    [Fact]
    public void EscapeWalksBackThroughEveryMenuPanelAndExitQuits()
    {
        Game.Fresh();
        Game.ToMenu();
        // Escape on the start panel opens the exit panel, and a second Escape closes it.
        Game.Do("key Escape");
        Assert.True(Game.Active("Menu/ExitPanel"));
        Game.Do("key Escape");
        Host.RunSeconds(0.5f);
        Assert.False(Game.Active("Menu/ExitPanel"));

        // Each Escape steps back one panel: map to start, ready to map, and the item slot view to
        // ready. The shop and the buy panel both step back to the map panel.
        Game.Do("click Menu/StartPanel/Play");
        Game.Do("key Escape");
        Assert.True(Game.Active("Menu/StartPanel"));
        Game.Do("click Menu/StartPanel/Play");
        Game.Do("click Menu/MapPanel/Deploy");
        Game.Do("key Escape");
        Assert.True(Game.Active("Menu/MapPanel"));
        Game.Do("click Menu/MapPanel/Deploy");
        Game.Do("click Menu/ReadyPanel/Items/Slot0");
        Game.Do("key Escape");
        Assert.True(Game.Active("Menu/ReadyPanel"));
        Game.Do("key Escape");
        Assert.True(Game.Active("Menu/MapPanel"));
        Game.Do("key Escape");
        Assert.True(Game.Active("Menu/StartPanel"));
        Game.Do("click Menu/StartPanel/Shop");
        Game.Do("key Escape");
        Assert.True(Game.Active("Menu/MapPanel"));
        Game.Do("click Menu/MapPanel/Buy");
        Game.Do("key Escape");
        Assert.True(Game.Active("Menu/MapPanel"));
        Assert.False(Game.Active("Menu/BuyPanel"));

        // From the start panel, Escape opens the exit panel and Yes quits the host.
        Game.Do("click Menu/MapPanel/Back");
        Game.Do("key Escape");
        Game.Do("click Menu/ExitPanel/Yes");
        Assert.True(Host.Quit);
    }

    [Fact]
    public void AllProgressIsSavedAndLoadedAcrossARestart()
    {
        Game.Fresh();
        Game.ToMenu();
        // s holds this run's Save object; after the restart it is taken again from Game.Save.
        var s = Game.Save;
        // 75 + 100 gives 175 coins after the restart; XP level and game level each go from 1 to 2,
        // and the score from 1 to 41.
        s.IncreaseCoins(100);
        s.IncreaseLevelXP();
        s.IncreaseLevelGame();
        s.IncreaseScores(40);
        // Dictionary changes are stored through their own Save calls, so they survive the restart.
        s.availableInventory.myGun.Add(3, 2);
        s.SaveAvailableInventoryData(s.availableInventory);
        s.availableCharacter.buyedCharacter.Add(4, 1);
        s.SaveAvailableCharacterData(s.availableCharacter);
        s.SaveTheRegistrationData("ali", "ali@mail", "secret");
        s.SaveTutorialData("GunPurchased");
        s.Voted();
        s.SaveMutted(1);
        s.CharacterRequestedForPlayer();
        s.SetRequestOnlineUnLimited();
        s.SaveTapsellCount();

        Game.Restart();
        Game.ToMenu();
        s = Game.Save;
        Assert.Equal(175, (int)s.coinsCount);
        Assert.Equal(2, (int)s.playerXPLevel);
        Assert.Equal(2, (int)s.gameLevel);
        Assert.Equal(41, (int)s.scoreCount);
        Assert.Equal(2, s.availableInventory.myGun[3]);
        Assert.Equal(1, s.availableCharacter.buyedCharacter[4]);
        Assert.Equal("ali", s.registrationData.username);
        Assert.True(s.tutorialData.tutorial["GunPurchased"]);
        Assert.Equal(1, s.hastVote);
        Assert.Equal(1, s.muteMusic);
        Assert.Equal(1, (int)s.characterRequested);
        Assert.Equal(1, (int)s.onlineRequested);
        Assert.Equal(1, s.videoCount.count);
        // The saved gun level reaches the character manager's gun list after loading.
        Assert.Equal(2, CharacterManager.instance.gun[3].currentIndexUpdate);
        // the values themselves are not stored in the clear
        var prefs = System.IO.File.ReadAllText(System.IO.Path.Combine(Game.DataDir, "PlayerPrefs.json"));
        Assert.DoesNotContain("ali@mail", prefs);
    }

    [Fact]
    public void TheOlderCharacterLayoutIsConverted()
    {
        Game.Fresh();
        // Writes character data in the older layout, a list of owned indices, under the key read
        // at startup.
        ObscuredPrefs.SetString("avai", JsonConvert.SerializeObject(new AvailableCharacterData { buyedCharacter = new List<int> { 1, 3 }, currentCharacter = 3 }));
        ObscuredPrefs.Save();
        Game.ToMenu();
        // Each listed index becomes a dictionary entry at level 0 and the current character stays
        // 3; after a restart the converted form reads back with the same two entries.
        Assert.Equal(new Dictionary<int, int> { { 1, 0 }, { 3, 0 } }, Game.Save.availableCharacter.buyedCharacter);
        Assert.Equal(3, Game.Save.availableCharacter.currentCharacter);
        Game.Restart();
        Game.ToMenu();
        Assert.Equal(2, Game.Save.availableCharacter.buyedCharacter.Count);
        Assert.True(Game.Active("Menu/ShopPanel/Preview/Models/Model3") || CharacterManager.instance.characterIndex == 3);
    }
}
