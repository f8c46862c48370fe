/*
 * Checks play inside a mission: movement, shooting, melee, enemy waves and attacks, kill rewards,
 * coins, pickups, the item bar and the grenade. Most tests enter level 1 with Mission.Enter and
 * call Mission.Quiet, so the only enemies present are those they place. Tests that need another
 * loadout go through the shop and ready panel themselves and skip the offer step. Enemy health is
 * read as the fraction given by Mission.Health, and most checks read HUD texts after a number of
 * simulated seconds.
 */
using System.Linq;
using DefendersOfShrine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionTests
{
    [Fact]
    public void TheChosenCharacterSpawnsWithItsHealthSpeedGunsAndHud()
    {
        Game.Fresh();
        Game.ToMenu();
        // One XP level and 500 coins are given, so that Character2 can be bought.
        Game.Save.IncreaseLevelXP();
        Game.Save.IncreaseCoins(500);
        Game.Do("click Menu/StartPanel/Shop");
        Game.Do("click Menu/ShopPanel/CharactersTab");
        Game.Do("click Menu/ShopPanel/Characters/Content/List/Character2/Buy");
        Game.Do("click Menu/ShopPanel/Back");
        Game.Do("click Menu/MapPanel/Deploy");
        Game.Do("click Menu/ReadyPanel/Go");
        Host.RunSeconds(4);
        Assert.NotNull(Game.Find("Player2(Clone)"));
        // Character2 starts with 150 health and speed 3.65. It carries gun0 with a magazine of 28
        // and three of item 0.
        Assert.Equal("150", Game.Text("HUD/HealthText"));
        Assert.Equal(3.65f, PlayerInput.speed);
        Assert.Equal("28", Game.Text("HUD/Magazine"));
        Assert.Equal("gun0", Game.Get<Image>("HUD/GunIcon").sprite.name);
        Assert.Equal("3", Game.Text("HUD/Items/Item0/Count"));
    }

    [Fact]
    public void ThePlayerMovesWithinTheBoundaryFacingItsWay()
    {
        Mission.Enter(1);
        Mission.Quiet();
        // Moving left and up for 5 s pins the player at the boundary, near x -10.1 and y 2.1. The
        // negative x scale shows that the player faces left.
        Game.Do("axis Horizontal -1");
        Game.Do("axis Vertical 1");
        Host.RunSeconds(5);
        var p = Mission.Player.transform;
        Assert.InRange(p.position.x, -10.2f, -10f);
        Assert.InRange(p.position.y, 2f, 2.2f);
        Assert.True(p.localScale.x < 0);
        Assert.True(Mission.Player.playerAnimationController.GetCurrentAnimatorStateInfo(0).IsName("PlayerMove"));
        Game.Do("axis Horizontal 1");
        Game.Do("axis Vertical 0");
        Host.RunSeconds(1);
        Assert.True(p.localScale.x > 0);
        Game.Do("axis Horizontal 0");
        // Two frames after the axis returns to 0, the animator is in PlayerIdle.
        Host.RunFrames(2);
        Assert.True(Mission.Player.playerAnimationController.GetCurrentAnimatorStateInfo(0).IsName("PlayerIdle"));
    }

    /// <summary>
    /// Builds a pistol-and-rifle loadout on a fresh save, as in the menu loadout test, then enters
    /// the mission and quiets it.
    /// </summary>
    static void EnterWithRifle()
    {
        Game.Fresh();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Shop");
        Game.Do("click Menu/ShopPanel/Weapons/Content/List/Gun1/Upgrade");
        Game.Do("click Menu/ShopPanel/Back");
        Game.Do("click Menu/MapPanel/Deploy");
        Game.Do("click Menu/ReadyPanel/Weapons/Slot1");
        Game.Do("click Menu/InventoryPanel/Weapons/Content/List/Gun1/Card");
        Game.Do("click Menu/InventoryPanel/Back");
        Game.Do("click Menu/ReadyPanel/Go");
        Host.RunSeconds(4);
        Mission.Quiet();
    }

    [Fact]
    public void PistolFiresPerTapRifleWhileHeldHittingEnemiesAndObjectsUntilTheMagazineIsEmpty()
    {
        EnterWithRifle();
        var enemy = Mission.Enemy("EnemyDagger", 4, 0);
        Host.RunFrames(1);
        // One press and release fires one pistol shot: the magazine drops from 28 to 27 and the
        // enemy from 85 to 70 health. A pistol bullet therefore does 15 damage, and 70/85 ≈ 0.82
        // is compared to two decimals.
        Game.Do("press HUD/Shoot");
        Game.Do("release HUD/Shoot");
        Host.RunSeconds(0.3f);
        Assert.Equal("27", Game.Text("HUD/Magazine"));
        Assert.Equal(70f / 85f, Mission.Health(enemy), 2);
        Assert.True(Mission.Player.pistolParticle.isPlaying);

        Game.Do("click HUD/ChangeGun");
        // Changing guns shows the rifle's magazine of 66, its icon and the rifle pose.
        Assert.Equal("66", Game.Text("HUD/Magazine"));
        Assert.Equal("gun1", Game.Get<Image>("HUD/GunIcon").sprite.name);
        Assert.True(Game.Active("Player1(Clone)/RiflePose"));
        // Holding fire for 1 s uses 4 to 16 rounds, enough to finish the 70 remaining health and
        // count one kill of six.
        Mission.Shoot(1);
        Assert.InRange(int.Parse(Game.Text("HUD/Magazine")), 50, 62);
        Assert.True(enemy == null);
        Assert.Equal("1/6", Game.Text("HUD/Target"));

        var crate = Game.Get<ObjectProperty>("Crate");
        // Moving down for 0.7 s puts the player in line with the crate, and 0.5 s of fire takes it
        // below 60 health.
        Game.Do("axis Vertical -1");
        Host.RunSeconds(0.7f);
        Game.Do("axis Vertical 0");
        Mission.Shoot(0.5f);
        Assert.True(crate.healthBar < 60);

        // Twelve seconds of fire empty the rifle. Switching back shows the pistol's 27 rounds,
        // unchanged since the first shot.
        Mission.Shoot(12);
        Assert.Equal("0", Game.Text("HUD/Magazine"));
        Game.Do("click HUD/ChangeGun");
        Assert.Equal("27", Game.Text("HUD/Magazine"));
    }

    [Fact]
    public void TheDaggerHitsWithTheCharactersPower()
    {
        Mission.Enter(1);
        Mission.Quiet();
        // At x 1.2 the dagger is in melee reach. One attack takes 85 to 75, the same 10 as the
        // dagger's fireRate.
        var enemy = Mission.Enemy("EnemyDagger", 1.2f, 0);
        Host.RunFrames(1);
        Game.Do("click HUD/Attack");
        Host.RunSeconds(0.3f);
        Assert.True(Game.Active("Player1(Clone)/PistolPose/Dagger"));
        Assert.Equal(75f / 85f, Mission.Health(enemy), 2);
        Assert.Equal(10, Game.Get<DaggerAttack>("Player1(Clone)/PistolPose/Dagger").fireRate);
    }

    [Fact]
    public void EnemiesComeInWavesWalkToThePlayerAndHurtIt()
    {
        Mission.Enter(1);
        Host.RunSeconds(2);
        // After 2 s the first wave is out; 4.5 s later more enemies are present.
        var first = Host.Objects.Where(g => g.GetComponent<EnemyHealth>() != null).ToList();
        Assert.NotEmpty(first);
        float x = first[0].transform.position.x;
        Host.RunSeconds(4.5f);
        Assert.True(Host.Objects.Count(g => g.GetComponent<EnemyHealth>() != null) > first.Count);
        // The first enemy, if still alive, has moved left from where it was.
        if (first[0] != null) Assert.True(first[0].transform.position.x < x);
        Host.RunSeconds(12);
        // After 18.5 s in all, the enemies have hurt the player below 100 or brought up the
        // save-me panel.
        Assert.True(int.Parse(Game.Text("HUD/HealthText")) < 100 || Game.Active("HUD/SaveMePanel"));
    }

    [Fact]
    public void GunnerBulletsAndDaggerStabsHurtThePlayer()
    {
        Mission.Enter(1);
        Mission.Quiet();
        // The gunner at (5, 0.2) shoots for 3 s, leaving the player between 1 and 99 health.
        Mission.Enemy("EnemyGunner", 5, 0.2f);
        Host.RunSeconds(3);
        int afterBullets = int.Parse(Game.Text("HUD/HealthText"));
        Assert.InRange(afterBullets, 1, 99);
        // Quiet removes the gunner, so further loss is put down to the dagger placed next to the
        // player.
        Mission.Quiet();
        Mission.Enemy("EnemyDagger", 0.6f, 0);
        Host.RunSeconds(2);
        Assert.True(int.Parse(Game.Text("HUD/HealthText")) < afterBullets);
    }

    [Fact]
    public void AKilledEnemyGivesAnXpPopupXpCoinsAndAKill()
    {
        Mission.Enter(1);
        Mission.Quiet();
        var enemy = Mission.Enemy("EnemyDagger", 3, 0);
        enemy.GetComponent<EnemyHealth>().factorCoin = 2;
        Host.RunFrames(1);
        // Taps are 0.4 s apart, and the loop stops once the enemy is destroyed; at 15 per shot, 85
        // health needs 6 taps.
        for (int i = 0; i < 12 && enemy != null; i++) { Game.Do("press HUD/Shoot"); Game.Do("release HUD/Shoot"); Host.RunSeconds(0.4f); }
        Host.RunFrames(2);
        Assert.True(enemy == null);
        Assert.Equal("1/6", Game.Text("HUD/Target"));
        Assert.Equal(2, (int)CoinUI.instance.xpCounter);
        Assert.True(Game.Active("HUD/ExpPopups/Popup0"));
        Assert.EndsWith("2+", Game.Text("HUD/ExpPopups/Popup0"));
        // Coins still on the ground plus those already counted must total 2, so the check holds
        // whether or not the coins were picked up yet.
        Assert.Equal(2, Host.Objects.Count(g => g.GetComponent<CoinStuff>() != null) + CoinUI.instance.coinCounter);
        Host.RunSeconds(2);
        // Two seconds later the courage count shows 2 and the popup is hidden.
        Assert.Equal("2", Game.Text("courage-count"));
        Assert.False(Game.Active("HUD/ExpPopups/Popup0"));
    }

    [Fact]
    public void CoinsArePulledByTheMagnetPickedUpAndCounted()
    {
        Mission.Enter(1);
        Mission.Quiet();
        // The near coin at 1.5 is pulled in and counted within 1 s. The far coin at 6 stays
        // exactly where it was placed.
        var near = UnityEngine.Object.Instantiate(Host.Prefab("Coin"), new Vector3(1.5f, 0, 0), Quaternion.identity);
        var far = UnityEngine.Object.Instantiate(Host.Prefab("Coin"), new Vector3(6, 0, 0), Quaternion.identity);
        Host.RunSeconds(1);
        Assert.True(near == null);
        Assert.Equal("1", Game.Text("HUD/Coins/Count"));
        Assert.True(far != null);
        Assert.Equal(6, far.transform.position.x, 2);
        Game.Do("click HUD/Items/Item0");
        // The magnet coroutine is started directly on UIManager; within 2 s it pulls in the far
        // coin.
        UIManager.instance.StartCoroutine(UIManager.instance.MagnetUse());
        Host.RunSeconds(2);
        Assert.True(far == null);
        Assert.Equal("2", Game.Text("HUD/Coins/Count"));
        // After 30 s the pull distance is back to 2.
        Host.RunSeconds(30);
        Assert.Equal(2f, CoinUI.distGravity);
    }

    [Fact]
    public void BreakableObjectsBreakAndDropPickupsThatWork()
    {
        Mission.Enter(1);
        Mission.Quiet();
        var crate = Game.Get<ObjectProperty>("Crate");
        var player = Mission.Player;
        // Health goes from 100 to 40 and capacity is set to 2, so each pickup's effect can be
        // measured.
        player.GetComponent<PlayerHealth>().DecreaseHealthAmount(60);
        player.currentCapacity = 2;
        // Each call passes a fixed roll. Five rolls give four pickups, so the 0.05 roll spawns
        // nothing.
        crate.SpawnItem(0.91f);
        crate.SpawnItem(0.82f);
        crate.SpawnItem(0.96f);
        crate.SpawnItem(0.76f);
        crate.SpawnItem(0.05f);
        Assert.Equal(4, Host.Objects.Count(g => g.GetComponent<ItemUse>() != null));
        // Standing on the crate picks up all four within 0.2 s. Health rises from 40 to 90 and
        // capacity from 2 to 16, invulnerability turns on, and the pull distance becomes 12.
        GameController.player.position = crate.transform.position;
        Host.RunSeconds(0.2f);
        Assert.Equal(0, Host.Objects.Count(g => g.GetComponent<ItemUse>() != null));
        Assert.Equal("90", Game.Text("HUD/HealthText"));
        Assert.Equal(16, player.currentCapacity);
        Assert.True(GameController.invulnerable);
        Assert.Equal(12f, CoinUI.distGravity);

        GameController.player.position = Vector3.zero;
        // Sixty damage empties the bar but the crate remains; one more point destroys it after a
        // frame.
        crate.DecreaseHealth(60);
        Assert.Equal(0.0f, Mission.Health(crate.gameObject), 2);
        crate.DecreaseHealth(1);
        Host.RunFrames(1);
        Assert.True(crate == null);
    }

    [Fact]
    public void ItemBarUsesItemsBuysThemWhenOutAndTimesThem()
    {
        Mission.Enter(1);
        Mission.Quiet();
        var player = Mission.Player;
        // Capacity 5 plus one item-0 use gives 19, and both the HUD count and the saved inventory
        // drop from 3 to 2.
        player.currentCapacity = 5;
        Game.Do("click HUD/Items/Item0");
        Assert.Equal("19", Game.Text("HUD/Magazine"));
        Assert.Equal("2", Game.Text("HUD/Items/Item0/Count"));
        Assert.Equal(2, Game.Save.availableInventory.myItem[0]);
        // Two more uses leave none, so the Buy button appears with a price of 15.
        Game.Do("click HUD/Items/Item0");
        Game.Do("click HUD/Items/Item0");
        Assert.True(Game.Active("HUD/Items/Item0/Buy"));
        Assert.Contains("15", Game.Text("HUD/Items/Item0/Count"));

        Game.Do("click HUD/Items/Item0");
        Assert.Equal(60, (int)Game.Save.coinsCount);
        // The save now holds 5 coins and the mission counter 20. The 15-coin buy takes all 5 from
        // the save and 10 from the counter (5 + 20 - 15 = 10 left), giving 0 and 10.
        Game.Save.CheckingTheDecreaseCoins(55);
        CoinUI.instance.coinCounter = 20;
        Game.Do("click HUD/Items/Item0/Buy");
        Assert.Equal(0, (int)Game.Save.coinsCount);
        Assert.Equal(10, (int)CoinUI.instance.coinCounter);
        CoinUI.instance.coinCounter = 0;
        // With no coins anywhere, the click goes to the coins_800 purchase. The host cancels it,
        // so the saved coins stay 0.
        Game.Do("click HUD/Items/Item0");
        Host.RunFrames(3);
        Assert.True(Game.Logged("Purchase coins_800 : UserCancelled"));
        Assert.Equal(0, (int)Game.Save.coinsCount);

        // The armor coroutine turns on invulnerability and shows item4 in the first timer slot.
        UIManager.instance.StartCoroutine(UIManager.instance.ArmorUse());
        Assert.True(GameController.invulnerable);
        Assert.Equal("item4", ItemTime.itemTime.item1.sprite.name);
        Host.RunSeconds(10);
        // Ten seconds in, the timer is part-way filled, and a 10-point hit leaves health
        // unchanged.
        Assert.InRange(ItemTime.itemTime.itemTime1.fillAmount, 0.2f, 0.8f);
        int health = int.Parse(Game.Text("HUD/HealthText"));
        player.DecreaseHealthAmount(10);
        Assert.Equal(health.ToString(), Game.Text("HUD/HealthText"));
        // After 26 s in all, invulnerability is off and the slot shows uiMask again.
        Host.RunSeconds(16);
        Assert.False(GameController.invulnerable);
        Assert.Equal("uiMask", ItemTime.itemTime.item1.sprite.name);
    }

    [Fact]
    public void TheGrenadeHurtsEnemiesAround()
    {
        // Item 5 is bought and put in slot 2, so the HUD's Item2 button throws it.
        Game.Fresh();
        Game.ToMenu();
        Game.Do("click Menu/StartPanel/Shop");
        Game.Do("click Menu/ShopPanel/ItemsTab");
        Game.Do("click Menu/ShopPanel/Items/Content/List/Item5/Buy");
        Game.Do("click Menu/ShopPanel/Back");
        Game.Do("click Menu/MapPanel/Deploy");
        Game.Do("click Menu/ReadyPanel/Items/Slot2");
        Game.Do("click Menu/InventoryPanel/Items/Content/List/Item5/Card");
        Game.Do("click Menu/InventoryPanel/Back");
        Game.Do("click Menu/ReadyPanel/Go");
        Host.RunSeconds(4);
        Mission.Quiet();
        // Enemies are placed at distances 3, 9 and 0.5. The grenade kills the 85-health enemy at 3
        // and the 150-health enemy at 0.5, and leaves the one at 9 at full health.
        var near = Mission.Enemy("EnemyDagger", 3, 0);
        var far = Mission.Enemy("EnemyDagger", 9, 0);
        var closest = Mission.Enemy("EnemyDagger", 0.5f, 0);
        closest.GetComponent<EnemyHealth>().fullHealth = 150; // under a unit away: the full 160
        Host.RunFrames(1);
        Game.Do("click HUD/Items/Item2");
        Host.RunFrames(1);
        Assert.True(near == null);
        Assert.True(closest == null);
        Assert.Equal(1f, Mission.Health(far));
        // The only grenade is used up in the saved inventory.
        Assert.Equal(0, Game.Save.availableInventory.myItem[5]);
    }
}
