using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ArioTests
{
    [DllImport("ArioSdk")] static extern void StandIn_SetBillingPaid(int paid);

    static void Frames(int n) => Host.RunFrames(n);

    [Fact]
    public void InitThenLockIsRefusedPurchaseIsUnpaidAndScoresAreKept()
    {
        Host.Reset();
        Assert.Equal(Ario.Result.Ok, Ario.Init("ir.test.game", "iab-key", "lb-key", "ach-key"));

        Assert.Equal(Ario.LockResultCode.NotRunFromArio, Ario.Lock.ValidatePurchaseSync("ir.test.game", out _));
        Ario.LockResultCode? asyncLock = null;
        Ario.Lock.ValidatePurchaseAsync("ir.test.game", 7, (payload, order, result) => asyncLock = result);

        Ario.IAB.PurchaseInvoice invoice = null;
        Ario.IAB.LaunchPurchaseFlow("coins-800", Ario.SkuType.Purchase, "p", (Ario.IAB.PurchaseInvoice i) => invoice = i);
        Ario.Leaderboard.ScoreSubmission submission = null;
        Ario.Leaderboard.SubmitScore(1234, 1, "", (Ario.Leaderboard.ScoreSubmission s) => submission = s);
        Frames(5);

        Assert.Equal(Ario.LockResultCode.NotRunFromArio, asyncLock);
        Assert.Equal(Ario.Result.UserCancelled, invoice.result);
        Assert.Equal(1234, submission.score);
        Ario.Leaderboard.Scores scores = null;
        Ario.Leaderboard.GetScores(1, Ario.CollectionType.ALL_USER, Ario.TimeFrame.ALL_TIME, 0, 10, (Ario.Leaderboard.Scores s) => scores = s);
        Frames(2);
        Assert.Equal(1234, scores.leaderboard[0].score);
    }
}
