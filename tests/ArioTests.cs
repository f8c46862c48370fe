/*
 * Runs the Ario store bindings through the host: init, lock checks, user login, in-app billing,
 * leaderboards and achievements. Each of the three tests starts from Game.Fresh(). Each store call
 * answers through a callback that stores its argument in a local variable. Wait then runs host
 * frames until that variable is set. Purchases only succeed while the native
 * StandIn_SetBillingPaid flag is on. The flag is switched off again in a finally block, so a
 * failing assertion cannot leave billing paid for the tests that follow. Test parallelization is
 * off for the assembly because every test drives the same static Host and Game.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ArioTests
{
    /// <summary>
    /// Native entry point of the ArioSdk library. Below, 1 makes the next purchase flow answer Ok
    /// rather than UserCancelled, and 0 restores the cancelling answer.
    /// </summary>
    [DllImport("ArioSdk")] static extern void StandIn_SetBillingPaid(int paid);

    /// <summary>
    /// Runs one frame at a time, at most ten frames, while result() is still null, then reads it
    /// once more. The class constraint allows the null check; after ten empty frames the returned
    /// value is still null.
    /// </summary>
    static T Wait<T>(System.Func<T> result) where T : class
    {
        for (int i = 0; i < 10 && result() == null; i++) Host.RunFrames(1);
        return result();
    }

    [Fact]
    public void InitLockUserAndBillingAnswerAsTheStoreDoes()
    {
        Game.Fresh();
        Assert.Equal(Ario.Result.Ok, Ario.Init("ir.test.game", "iab-key", "lb-key", "ach-key"));
        // An empty package name is refused with DevelopperError, while the full four-key call
        // above gives Ok.
        Assert.Equal(Ario.Result.DevelopperError, Ario.Init(""));
        Assert.Equal(Ario.LockResultCode.NotRunFromArio, Ario.Lock.ValidatePurchaseSync("ir.test.game", out _));
        Ario.LockResultCode? asyncLock = null;
        // The asynchronous lock check does not answer inside the call; its result is present after
        // one host frame and matches the synchronous NotRunFromArio.
        Ario.Lock.ValidatePurchaseAsync("ir.test.game", 7, (payload, order, result) => asyncLock = result);
        Host.RunFrames(1);
        Assert.Equal(Ario.LockResultCode.NotRunFromArio, asyncLock);
        Assert.True(Ario.User.isLoggedOn);
        Assert.Equal(1001u, Ario.User.Id);

        Ario.IAB.PurchaseInvoice invoice = null;
        Ario.IAB.LaunchPurchaseFlow("coins-800", Ario.SkuType.Purchase, "p", (Ario.IAB.PurchaseInvoice i) => invoice = i);
        // Billing is not yet paid, so the purchase flow ends as UserCancelled and the inventory
        // that follows holds no purchases.
        Assert.Equal(Ario.Result.UserCancelled, Wait(() => invoice).result);
        Ario.IAB.InventoryInvoice inventory = null;
        Ario.IAB.GetInventory(Ario.SkuType.Purchase, (Ario.IAB.InventoryInvoice i) => inventory = i);
        Assert.Empty(Wait(() => inventory).purchases);

        StandIn_SetBillingPaid(1);
        // The finally turns billing back off even if the Ok assertion fails, so later purchase
        // flows are cancelled again.
        try
        {
            invoice = null;
            Ario.IAB.LaunchPurchaseFlow("coins-800", Ario.SkuType.Purchase, "p", (Ario.IAB.PurchaseInvoice i) => invoice = i);
            Assert.Equal(Ario.Result.Ok, Wait(() => invoice).result);
        }
        finally { StandIn_SetBillingPaid(0); }
        Assert.Equal("coins-800", invoice.sku);
        Ario.IAB.ConsumeInvoice consumed = null;
        Ario.IAB.Consume(invoice.purchaseToken, (Ario.IAB.ConsumeInvoice c) => consumed = c);
        Assert.Equal(Ario.Result.Ok, Wait(() => consumed).result);
        consumed = null;
        // The same token consumed a second time gives ItemNotOwned: the first Ok consume removed
        // the purchase.
        Ario.IAB.Consume(invoice.purchaseToken, (Ario.IAB.ConsumeInvoice c) => consumed = c);
        Assert.Equal(Ario.Result.ItemNotOwned, Wait(() => consumed).result);
    }

    [Fact]
    public void LeaderboardsKeepTheBestSubmittedScore()
    {
        Game.Fresh();
        // Only the leaderboard key is given here; the billing key is left empty and no achievement
        // key is passed.
        Ario.Init("ir.test.game", "", "lb-key");
        Ario.Leaderboard.Leaderboards boards = null;
        Ario.Leaderboard.GetLeaderboards((Ario.Leaderboard.Leaderboards b) => boards = b);
        Assert.Equal(2, Wait(() => boards).message.Length);
        Ario.Leaderboard.ScoreSubmission s = null;
        Ario.Leaderboard.SubmitScore(5000, 2, "", (Ario.Leaderboard.ScoreSubmission x) => s = x);
        Assert.True(Wait(() => s).is_best);
        s = null;
        // A lower score (10 after 5000) on the same board is reported as not best, and GetMyRank
        // still shows 5000 at the top of that board.
        Ario.Leaderboard.SubmitScore(10, 2, "", (Ario.Leaderboard.ScoreSubmission x) => s = x);
        Assert.False(Wait(() => s).is_best);
        Ario.Leaderboard.Scores scores = null;
        Ario.Leaderboard.GetMyRank(2, Ario.CollectionType.ALL_USER, Ario.TimeFrame.ALL_TIME, 2, 2, (Ario.Leaderboard.Scores x) => scores = x);
        Assert.Equal(5000, Wait(() => scores).leaderboard[0].score);
        Assert.Equal("Badges", scores.namespace1.name);
        s = null;
        // A board number the game does not have (9) answers NoLeaderboard instead of a submission.
        Ario.Leaderboard.SubmitScore(1, 9, "", (Ario.Leaderboard.ScoreSubmission x) => s = x);
        Assert.Equal(Ario.Result.NoLeaderboard, Wait(() => s).result);
    }

    [Fact]
    public void AchievementsAdvanceUnlockAndReset()
    {
        Game.Fresh();
        Ario.Init("ir.test.game", "", "", "ach-key");
        Ario.Achievement.Achievements list = null;
        Ario.Achievement.GetGameAchievements((Ario.Achievement.Achievements a) => list = a);
        Assert.Equal(3, Wait(() => list).message.Length);
        Ario.Achievement.UserAchievement a2 = null;
        // Resets achievement 2 first, so the increment of 60 below starts from a known zero.
        Ario.Achievement.ResetStatus(2, (Ario.Achievement.UserAchievement a) => a2 = a);
        Wait(() => a2);
        a2 = null;
        Ario.Achievement.IncrementValue(2, 60, (Ario.Achievement.UserAchievement a) => a2 = a);
        Assert.Equal(60, Wait(() => a2).value);
        Assert.False(a2.accepted);
        a2 = null;
        // Setting the step to 100 after the 60 increment marks the achievement accepted, and
        // unlocking it afterwards gives AchievementAlreadyUnclocked.
        Ario.Achievement.SetStep(2, 100, (Ario.Achievement.UserAchievement a) => a2 = a);
        Assert.True(Wait(() => a2).accepted);
        a2 = null;
        Ario.Achievement.UnlockAchievement(2, (Ario.Achievement.UserAchievement a) => a2 = a);
        Assert.Equal(Ario.Result.AchievementAlreadyUnclocked, Wait(() => a2).result);
        a2 = null;
        Ario.Achievement.UnlockAchievement(3, (Ario.Achievement.UserAchievement a) => a2 = a);
        // Achievement 3 is among the three listed, yet unlocking it answers InactiveAchievement.
        Assert.Equal(Ario.Result.InactiveAchievement, Wait(() => a2).result);
        a2 = null;
        Ario.Achievement.ResetStatus(2, (Ario.Achievement.UserAchievement a) => a2 = a);
        Assert.False(Wait(() => a2).accepted);
        a2 = null;
        // After the second reset, the user status of achievement 2 shows value 0 and is no longer
        // accepted.
        Ario.Achievement.GetUserStatus(2, (Ario.Achievement.UserAchievement a) => a2 = a);
        Assert.Equal(0, Wait(() => a2).value);
        // Checks only that showing the achievements list does not throw; nothing is asserted on
        // it.
        Ario.Achievement.ShowAchievements();
    }
}
