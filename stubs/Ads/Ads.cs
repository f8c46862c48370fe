// Stand-ins for the ad networks and analytics: TaplighInterface (+ AdResult, TokenResult,
// LoadErrorStatus), UnityEngine.Advertisements and UnityEngine.Analytics. No ad is shown: loads,
// shows and token checks answer on later frames; a token verifies only if this stand-in issued it
// (once). The stand-in-only settings NextLoad / NextShow / Ready / NextResult choose what the next
// answer is, so failures and skips can be run too.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AdResult { AD_VIEWED_COMPLETELY, AD_CLICKED, AD_IMAGE_CLOSED, AD_VIDEO_CLOSED_ON_VIEW, AD_VIDEO_CLOSED_AFTER_FULL_VIEW, NO_AD_READY, INTERNAL_ERROR }
public enum TokenResult { SUCCESS, INVALID_TOKEN, INTERNAL_ERROR, TOKEN_EXPIRED }
public enum LoadErrorStatus { NO_INTERNET_ACCSSES, APP_NOT_FOUND, AD_UNIT_DISABLED, AD_UNIT_NOT_FOUND, INTERNAL_ERROR, NO_AD_AVAILABLE }

public class TaplighInterface
{
    static TaplighInterface instance;
    public static TaplighInterface Instance => instance ??= new TaplighInterface();
    static TaplighInterface() { Host.OnFrame += Pump; Host.OnReset += () => { instance = null; queue.Clear(); NextLoad = null; NextShow = AdResult.AD_VIEWED_COMPLETELY; }; }

    static readonly Queue<Action> queue = new Queue<Action>();
    static void Pump() { int n = queue.Count; for (int i = 0; i < n; i++) Host.Guard(queue.Dequeue()); }

    /// <summary>Stand-in only: null = the next load is ready; a status = the next load fails with it.</summary>
    public static LoadErrorStatus? NextLoad;
    /// <summary>Stand-in only: how the next shown ad ends.</summary>
    public static AdResult NextShow = AdResult.AD_VIEWED_COMPLETELY;

    public Action<string, string> OnLoadReadyListener;
    public Action<string, LoadErrorStatus> OnLoadErrorListener;
    public Action<AdResult, string> OnAdListener;
    public Action<string> OnRewardReadyListener;
    public Action<TokenResult> OnTokenVerifyFinishedListener;

    readonly HashSet<string> issued = new HashSet<string>();
    string loadedToken;
    bool initialized, test;

    public void InitializeTapligh(string key) { initialized = !string.IsNullOrEmpty(key); }
    public void SetTestEnable(bool enable) { test = enable; }

    public void LoadAd(string unit)
    {
        queue.Enqueue(() =>
        {
            if (!initialized) { OnLoadErrorListener?.Invoke(unit, LoadErrorStatus.APP_NOT_FOUND); return; }
            if (NextLoad.HasValue) { var e = NextLoad.Value; NextLoad = null; OnLoadErrorListener?.Invoke(unit, e); return; }
            loadedToken = Guid.NewGuid().ToString("N");
            issued.Add(loadedToken);
            OnLoadReadyListener?.Invoke(unit, loadedToken);
        });
    }

    public void ShowAd(string unit)
    {
        var token = loadedToken;
        loadedToken = null;
        queue.Enqueue(() =>
        {
            if (token == null) { OnAdListener?.Invoke(AdResult.NO_AD_READY, ""); return; }
            var r = NextShow; NextShow = AdResult.AD_VIEWED_COMPLETELY;
            OnAdListener?.Invoke(r, token);
            if (r == AdResult.AD_VIEWED_COMPLETELY || r == AdResult.AD_CLICKED || r == AdResult.AD_VIDEO_CLOSED_AFTER_FULL_VIEW)
                queue.Enqueue(() => OnRewardReadyListener?.Invoke("reward:" + unit));
        });
    }

    public void VerifyToken(string token)
    {
        queue.Enqueue(() => OnTokenVerifyFinishedListener?.Invoke(token != null && issued.Remove(token) ? TokenResult.SUCCESS : TokenResult.INVALID_TOKEN));
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback; public string gamerSid; }

    public static class Advertisement
    {
        static Advertisement() { Host.OnReset += () => { Ready = true; NextResult = ShowResult.Finished; isInitialized = false; }; }
        /// <summary>Stand-in only: whether a video is ready, and how the next shown video ends.</summary>
        public static bool Ready = true;
        public static ShowResult NextResult = ShowResult.Finished;
        public static bool isInitialized { get; private set; }
        public static void Initialize(string gameId) { isInitialized = !string.IsNullOrEmpty(gameId); }
        public static bool IsReady() => isInitialized && Ready;
        public static bool IsReady(string placement) => IsReady();
        public static void Show(string placementId, ShowOptions options)
        {
            var r = IsReady() ? NextResult : ShowResult.Failed;
            NextResult = ShowResult.Finished;
            void Answer() { Host.OnFrame -= Answer; options?.resultCallback?.Invoke(r); }
            Host.OnFrame += Answer;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, InvalidData }
    public static class Analytics
    {
        /// <summary>Every event sent, in order (the stand-in keeps them instead of uploading).</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();
        static Analytics() { Host.OnReset += () => Events.Clear(); }
        public static AnalyticsResult CustomEvent(string name, IDictionary<string, object> data)
        {
            Events.Add((name, data));
            Debug.Log("[analytics] " + name + " " + string.Join(", ", data ?? new Dictionary<string, object>()));
            return AnalyticsResult.Ok;
        }
    }
}
