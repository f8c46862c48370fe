/*
 * Drives the start menu as a player would, sending Game.Do commands to paths under Menu and
 * checking both the screens shown and what is kept in the save. Tests of persistence change a
 * setting, then call Game.Restart, which keeps the save folder but resets every game static. They
 * then read the value again after Game.ToMenu. Each test begins with Game.Fresh, so none depends
 * on another test's save.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using DefendersOfShrine;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void IntroShowsBothLogosThenTheMenu()
    {
        Game.Fresh();
        Host.Start(0);
        // The intro timing is traced in simulated time: the first logo is shown at 1 s and the
        // second at 4 s, still in the Logo scene. At 8 s the Start scene is active.
        Host.RunSeconds(1);
        Assert.True(Game.Active("Logo/MarsLogo"));
        Host.RunSeconds(3);
        Assert.False(Game.Active("Logo/MarsLogo"));
        Assert.True(Game.Active("Logo/GalbezaLogo"));
        Assert.Equal("Logo", Game.Scene);
        Host.RunSeconds(4);
        Assert.Equal("Start", Game.Scene);
        Assert.True(Game.Active("Menu/StartPanel"));
    }

    [Fact]
    public void FirstRunAsksForChildModeAndTheAnswerIsKeptAndApplied()
    {
        Game.Fresh();
        Host.Start(0);
        // Nine seconds match the wait in Game.ToMenu; on a first run the child-mode question is
        // shown.
        Host.RunSeconds(9);
        Assert.True(Game.Active("Menu/ChildModePanel"));
        Game.Do("click Menu/ChildModePanel/Yes");
        Assert.False(Game.Active("Menu/ChildModePanel"));

        // After the restart the question is not asked again and isChildMode is still set.
        Game.Restart();
        Game.ToMenu();
        Assert.False(Game.Active("Menu/ChildModePanel"));
        Assert.True(Game.Save.isChildMode);
        Game.ToMission();
        ParticleManager.instance.PlayHitParticle(Vector3.zero);
        ParticleManager.instance.PlayExplosionParticle(Vector3.zero);
        // Only particle systems two levels under the ParticleManager count. In child mode, none of
        // them may be playing after the hit and explosion calls.
        Assert.DoesNotContain(Host.Objects.Select(g => g.GetComponent<ParticleSystem>()), p => p != null && p.transform.parent.parent == ParticleManager.instance.transform && p.isPlaying);
    }

    [Fact]
    public void MuteIsToggledShownAndKept()
    {
        Game.Fresh();
        Game.ToMenu();
        // One click mutes the music source and swaps the button sprite to soundOff.
        Game.Do("click Menu/StartPanel/Mute");
        Assert.True(SoundManager.instance.musicSource.mute);
        Assert.Equal("soundOff", Game.Get<Image>("Menu/StartPanel/Mute").sprite.name);

        Game.Restart();
        Game.ToMenu();
        // After the restart the mute is read back into SoundManager and the sprite; a second click
        // unmutes and stores 0 in muteMusic.
        Assert.True(SoundManager.instance.mute);
        Assert.Equal("soundOff", Game.Get<Image>("Menu/StartPanel/Mute").sprite.name);
        Game.Do("click Menu/StartPanel/Mute");
        Assert.False(SoundManager.instance.musicSource.mute);
        Assert.Equal(0, Game.Save.muteMusic);
    }

    [Fact]
    public void MapUnlocksBySavedLevelAndAStageShowsItsMission()
    {
        Game.Fresh();
        Game.ToMenu();
        // Three calls raise the saved level from 1 to 4, which the map reads after the restart.
        Game.Save.IncreaseLevelGame();
        Game.Save.IncreaseLevelGame();
        Game.Save.IncreaseLevelGame();
        Game.Restart();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Play");
        Host.RunSeconds(1);
        // level 4 reached: chapter 0 open, chapter 1 open up to its first stage, which is selected
        Assert.False(Game.Active("Menu/MapPanel/Chapters/Chapter1/Lock"));
        Assert.True(Game.Active("Menu/MapPanel/Chapters/Chapter2/Lock"));
        Assert.True(Game.Get<Toggle>("Menu/MapPanel/Chapters/Chapter1/Stages/Stage0").isOn);
        // The first stage of chapter 1 is selected by default, giving scene number 5.
        Assert.Equal(5, (int)GameController.sceneNumber);
        Assert.False(Game.Get<Toggle>("Menu/MapPanel/Chapters/Chapter1/Stages/Stage1").interactable);

        // A click on the next stage, which is not interactable, leaves the scene number at 5.
        Game.Do("click Menu/MapPanel/Chapters/Chapter1/Stages/Stage1");
        Assert.Equal(5, (int)GameController.sceneNumber);
        // Stage 1 of chapter 0 is still open and gives scene number 3, and the map shows that
        // stage's mission text.
        Game.Do("click Menu/MapPanel/Chapters/Chapter0/Stages/Stage1");
        Assert.Equal(3, (int)GameController.sceneNumber);
        Assert.Equal(System.Collections.Fa.faConvert(" به هدف برس و منطقه رو ازاد کن"), Game.Text("Menu/MapPanel/MissionText"));

        Game.Do("click Menu/MapPanel/Dots/Dot3");
        Host.RunSeconds(0.5f);
        // After 0.5 s, Dot3 moves the chapter strip to x = 1952 - 900 = 1052, compared to one
        // decimal place.
        Assert.Equal(1952 - 900, Game.Find("Menu/MapPanel/Chapters").transform.localPosition.x, 1);
        Assert.True(Game.Active("Menu/MapPanel/Dots/Dot3/Shine"));
        // The mouse moves from 500 to 100, a 400-pixel drag to the left, which carries the strip
        // one chapter on, so Dot4 shines.
        Game.Do("mouse 500 0");
        Game.Do("call ChapterManager.OnBeginDrag");
        Game.Do("mouse 100 0");
        Game.Do("call ChapterManager.OnDrag");
        Game.Do("call ChapterManager.OnEndDrag");
        Host.RunSeconds(0.5f);
        Assert.True(Game.Active("Menu/MapPanel/Dots/Dot4/Shine"));

        Game.Do("click Menu/MapPanel/Deploy");
        Assert.True(Game.Active("Menu/ReadyPanel"));
        Assert.Contains("2", Game.Text("Menu/ReadyPanel/LevelNumber"));
    }

    [Fact]
    public void LoadoutFillsTheSlotsAndStartsWithTheLoadingScreen()
    {
        Game.Fresh();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Shop");
        // Upgrading Gun1 in the shop makes it available for the loadout.
        Game.Do("click Menu/ShopPanel/Weapons/Content/List/Gun1/Upgrade");
        Game.Do("click Menu/ShopPanel/Back");
        Game.Do("click Menu/MapPanel/Deploy");
        Game.Do("click Menu/ReadyPanel/Weapons/Slot1");
        Assert.True(Game.Active("Menu/InventoryPanel/Weapons"));
        // Gun0 is already carried, as the final check of the guns shows, so it is not offered for
        // the second slot.
        Assert.False(Game.Active("Menu/InventoryPanel/Weapons/Content/List/Gun0"));
        Game.Do("click Menu/InventoryPanel/Weapons/Content/List/Gun1/Card");
        Game.Do("click Menu/InventoryPanel/Back");
        Assert.Equal("gun1", Game.Get<Image>("Menu/ReadyPanel/Weapons/Slot1/Icon").sprite.name);
        Game.Do("click Menu/ReadyPanel/Items/Slot2");
        Assert.True(Game.Active("Menu/InventoryPanel/Items"));
        Game.Do("click Menu/InventoryPanel/Items/Content/List/Item4/Card");
        Game.Do("click Menu/InventoryPanel/Back");
        Assert.Equal("1", Game.Text("Menu/ReadyPanel/Items/Slot2/Count/Text"));
        // The item list holds indices 0 and 1 plus item 4, which was just put in slot 2.
        Assert.Equal(new[] { 0, 1, 4 }, CharacterManager.instance.playerData.item.Select(i => i.index));

        Game.Do("click Menu/ReadyPanel/Go");
        Assert.True(Game.Active("Loading/LoadingPanel"));
        // The loading panel shows a tip and 0% right after Go; 4 s later it is gone and Level1 is
        // active.
        Assert.NotEqual("", Game.Text("Loading/LoadingPanel/Tip"));
        Assert.Equal("0%", Game.Text("Loading/LoadingPanel/Progress"));
        Host.RunSeconds(4);
        Assert.False(Game.Active("Loading/LoadingPanel"));
        Assert.Equal("Level1", Game.Scene);
        // Both chosen guns, 0 and 1, are carried into the level.
        Assert.Equal(new[] { 0, 1 }, CharacterManager.instance.playerData.gun.Select(g => g.indexItem));
    }

    [Fact]
    public void StartNeedsAGunInTheLoadout()
    {
        Game.Fresh();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Play");
        Game.Do("click Menu/MapPanel/Deploy");
        // Picking Gun0's card for slot 0 is expected to leave no gun in the loadout, so Go neither
        // loads a level nor shows the loading panel.
        Game.Do("click Menu/ReadyPanel/Weapons/Slot0");
        Game.Do("click Menu/InventoryPanel/Weapons/Content/List/Gun0/Card");
        Game.Do("click Menu/InventoryPanel/Back");
        Game.Do("click Menu/ReadyPanel/Go");
        Host.RunSeconds(4);
        Assert.Equal("Start", Game.Scene);
        Assert.False(Game.Active("Loading/LoadingPanel"));
    }
}
