/*
 * Checks each mission goal end to end. Every test enters a level's mission with Mission.Enter,
 * which starts from a fresh save folder, and most then call Mission.Quiet so that only enemies the
 * test places are present. Each test first drives the game until the goal is met, then enters the
 * same level again and makes it fail. Succeeds and Fails read the static
 * GameController.gameIsFinished flag and the HUD/Finish text, so both must run after the mission
 * has ended.
 */
using System.Linq;
using DefendersOfShrine;
using UnityEngine;
using Xunit;

public class GoalTests
{
    /// <summary>
    /// The expected finish texts are built with the same faConvert call once per class, so each
    /// comparison is against that call's output.
    /// </summary>
    static readonly string Done = System.Collections.Fa.faConvert("ماموریت انجام شد!");
    static readonly string Failed = System.Collections.Fa.faConvert("عدم موفقیت ماموریت!");

    /// <summary>
    /// The game-over panel is checked only after 3.5 simulated seconds, so a panel that is shown
    /// some time after the finish text still passes.
    /// </summary>
    static void Succeeds()
    {
        Assert.True(GameController.gameIsFinished);
        Assert.Equal(Done, Game.Text("HUD/Finish"));
        Host.RunSeconds(3.5f);
        Assert.True(Game.Active("HUD/GameOverPanel"));
    }

    /// <summary>
    /// Failure is checked at once, with no wait for a panel.
    /// </summary>
    static void Fails()
    {
        Assert.True(GameController.gameIsFinished);
        Assert.Equal(Failed, Game.Text("HUD/Finish"));
    }

    /// <summary>The player dies and lets the save-me countdown run out.</summary>
    static void Die()
    {
        // One 10000 hit empties the player's health in a single call; the 8.5 s wait then covers
        // the save-me countdown.
        Mission.Player.DecreaseHealthAmount(10000);
        Assert.True(Game.Active("HUD/SaveMePanel"));
        Host.RunSeconds(8.5f);
    }

    [Fact]
    public void KillEnemies()
    {
        Mission.Enter(1);
        Assert.Equal(MISSION.KILLENEMIES, MissionEnd.instance.missionGoal);
        Mission.Quiet();
        // Six daggers are placed, as many as the 6/6 target text needs.
        for (int i = 0; i < 6; i++) Mission.Enemy("EnemyDagger", 8, 0).GetComponent<EnemyHealth>();
        Host.RunFrames(1);
        // The enemies are copied into a list before the damage, so destroying them does not change
        // the sequence being walked.
        foreach (var e in Host.Objects.Select(g => g.GetComponent<EnemyHealth>()).Where(e => e != null).ToList()) e.DecreaseHealth(1000);
        Assert.Equal("6/6", Game.Text("HUD/Target"));
        Succeeds();
        // Winning level 1 moves the saved level from 1 to 2; the second run starts on a fresh
        // save, so after its failure the level is still 1.
        Assert.Equal(2, (int)Game.Save.gameLevel);

        Mission.Enter(1);
        Die();
        Fails();
        Assert.Equal(1, (int)Game.Save.gameLevel);
    }

    [Fact]
    public void Survive()
    {
        Mission.Enter(3);
        Assert.Equal(MISSION.SURVIVE, MissionEnd.instance.missionGoal);
        Mission.Quiet();
        // Invulnerability lets the player outlive the whole wait.
        GameController.invulnerable = true;
        Host.RunSeconds(15);
        // After 15 s the timer text starts with "0 : 2", and after 29 more seconds (44 in all) the
        // mission is won.
        Assert.StartsWith("0 : 2", Game.Text("HUD/Target"));
        Host.RunSeconds(29);
        Succeeds();

        Mission.Enter(3);
        Die();
        Fails();
    }

    [Fact]
    public void ReachTheTarget()
    {
        Mission.Enter(2);
        Assert.Equal(MISSION.REACHTARGET, MissionEnd.instance.missionGoal);
        Mission.Quiet();
        // Walking right for 4 s gives a target text containing 17, and 10 s in all reach the
        // target.
        Game.Do("axis Horizontal 1");
        Host.RunSeconds(4);
        Assert.Contains("17", Game.Text("HUD/Target"));
        Host.RunSeconds(6);
        Succeeds();

        Mission.Enter(2);
        Die();
        Fails();
    }

    [Fact]
    public void ProtectTheCivilian()
    {
        Mission.Enter(6);
        Assert.Equal(MISSION.PROTECTCIVILIAN, MissionEnd.instance.missionGoal);
        Mission.Quiet();
        var civilian = GameController.civilianClass;
        Assert.Equal(new Vector3(-5, -2, 0), civilian.transform.position);
        Mission.Enemy("EnemyDagger", -4.5f, -2);
        Host.RunSeconds(3);
        // After 3 s next to the dagger, the civilian is hurt but still alive, with health between
        // 1 and 99.
        Assert.InRange(civilian.healthBar, 1, 99);
        civilian.DecreaseHealth(200);
        Fails();

        Mission.Enter(6);
        Mission.Quiet();
        Game.Do("axis Horizontal 1");
        Host.RunSeconds(10);
        Succeeds();
    }

    [Fact]
    public void ProtectTheShrine()
    {
        Mission.Enter(10);
        Assert.Equal(MISSION.PROTECTSHRINE, MissionEnd.instance.missionGoal);
        Mission.Quiet();
        var shrine = Game.Get<ObjectProperty>("Shrine");
        // Shrine health is lowered to 12, so the single dagger placed at (-6.5, -1) can break it
        // within 4 s.
        shrine.healthBar = 12;
        Mission.Enemy("EnemyDagger", -6.5f, -1);
        Host.RunSeconds(4);
        Fails();

        Mission.Enter(10);
        Mission.Quiet();
        GameController.invulnerable = true;
        Host.RunSeconds(51);
        Succeeds();
    }

    [Fact]
    public void KillTheBoss()
    {
        Mission.Enter(11);
        Assert.Equal(MISSION.KILLBOSS, MissionEnd.instance.missionGoal);
        // Single throws unless exactly one enemy has isBossMission set, so this also checks that
        // the level has one boss.
        var boss = Host.Objects.Select(g => g.GetComponent<EnemyHealth>()).Single(e => e != null && e.isBossMission);
        // Only the spawner count is zeroed; Mission.Quiet would also destroy the boss.
        EnemySpawn.instance.normalEnemyCount = 0;
        boss.DecreaseHealth(10000);
        Succeeds();

        Mission.Enter(11);
        Mission.Quiet();
        GameController.invulnerable = true;
        // Surviving 120 s with the boss alive is expected to fail the mission.
        Host.RunSeconds(120);
        Fails();
    }
}
