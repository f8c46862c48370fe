// Stand-in for the PlayFab client SDK (a sign-in service): register, log in, player statistics,
// leaderboards (top and around the player) and title data, with result and error callbacks on a
// later frame. Accounts, passwords, statistics and rankings are kept for real in a file under
// persistentDataPath; title data (the shop offers) is read from TitleData.json beside this file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.ClientModels
{
    public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int StatValue; public int Position; }
    public class StatisticUpdate { public string StatisticName; public int Value; }
    public class RegisterPlayFabUserRequest { public string Username, Email, Password, DisplayName; public bool? RequireBothUsernameAndEmail; }
    public class RegisterPlayFabUserResult { public string PlayFabId, Username; }
    public class LoginWithPlayFabRequest { public string Username, Password; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }
    public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult { }
    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition; public int? MaxResultsCount; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
    public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class GetTitleDataRequest { public List<string> Keys; }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }
}

namespace PlayFab
{
    public class PlayFabError
    {
        public int HttpCode;
        public string Error;
        public string ErrorMessage;
        public string GenerateErrorReport() => Error + ": " + ErrorMessage;
        public override string ToString() => GenerateErrorReport();
    }

    public static class PlayFabClientAPI
    {
        class Account { public string Id, Username, Email, Password, DisplayName; public Dictionary<string, int> Stats = new Dictionary<string, int>(); }
        static List<Account> accounts;
        static Account current;
        static readonly Queue<Action> pending = new Queue<Action>();

        static PlayFabClientAPI()
        {
            Host.OnFrame += () => { int n = pending.Count; for (int i = 0; i < n; i++) pending.Dequeue()(); };
            Host.OnReset += () => { pending.Clear(); accounts = null; current = null; };
        }

        static string Store => Path.Combine(Application.persistentDataPath, "playfab-standin.json");
        static List<Account> Accounts => accounts ??= File.Exists(Store) ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(Store)) : new List<Account>();
        static void Persist() => File.WriteAllText(Store, JsonConvert.SerializeObject(Accounts));
        static void Later(Action a) => pending.Enqueue(a);
        static void Fail(Action<PlayFabError> onError, string code, string message) => Later(() => onError?.Invoke(new PlayFabError { HttpCode = 400, Error = code, ErrorMessage = message }));
        public static bool IsClientLoggedIn() => current != null;

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest r, Action<RegisterPlayFabUserResult> onResult, Action<PlayFabError> onError)
        {
            if (string.IsNullOrEmpty(r.Username) || r.Username.Length < 3 || r.Username.Length > 20) { Fail(onError, "InvalidUsername", "Username must be between 3 and 20 characters"); return; }
            // Only the lower bound is checked here, so a password longer than 100 characters is
            // accepted even though this message and PlayFab itself reject it.
            if (string.IsNullOrEmpty(r.Password) || r.Password.Length < 6) { Fail(onError, "InvalidPassword", "Password must be between 6 and 100 characters"); return; }
            if (Accounts.Any(a => string.Equals(a.Username, r.Username, StringComparison.OrdinalIgnoreCase))) { Fail(onError, "UsernameNotAvailable", "Username not available"); return; }
            // Email is optional here whatever RequireBothUsernameAndEmail holds, since that field
            // is never read; PlayFab requires an email unless that field is false.
            if (!string.IsNullOrEmpty(r.Email) && Accounts.Any(a => string.Equals(a.Email, r.Email, StringComparison.OrdinalIgnoreCase))) { Fail(onError, "EmailAddressNotAvailable", "Email address not available"); return; }
            var acc = new Account { Id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), Username = r.Username, Email = r.Email, Password = r.Password, DisplayName = r.DisplayName ?? r.Username };
            Accounts.Add(acc); Persist();
            current = acc;
            Later(() => onResult?.Invoke(new RegisterPlayFabUserResult { PlayFabId = acc.Id, Username = acc.Username }));
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest r, Action<LoginResult> onResult, Action<PlayFabError> onError)
        {
            var acc = Accounts.FirstOrDefault(a => string.Equals(a.Username, r.Username, StringComparison.OrdinalIgnoreCase));
            if (acc == null) { Fail(onError, "AccountNotFound", "User not found"); return; }
            if (acc.Password != r.Password) { Fail(onError, "InvalidUsernameOrPassword", "Invalid username or password"); return; }
            current = acc;
            Later(() => onResult?.Invoke(new LoginResult { PlayFabId = acc.Id }));
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest r, Action<UpdatePlayerStatisticsResult> onResult, Action<PlayFabError> onError)
        {
            if (current == null) { Fail(onError, "NotAuthenticated", "Must be logged in to call this method"); return; }
            foreach (var s in r.Statistics ?? new List<StatisticUpdate>()) current.Stats[s.StatisticName] = s.Value;
            Persist();
            Later(() => onResult?.Invoke(new UpdatePlayerStatisticsResult()));
        }

        static List<PlayerLeaderboardEntry> Ranking(string stat) =>
            Accounts.Where(a => a.Stats.ContainsKey(stat)).OrderByDescending(a => a.Stats[stat]).ThenBy(a => a.Username)
                .Select((a, i) => new PlayerLeaderboardEntry { PlayFabId = a.Id, DisplayName = a.DisplayName, StatValue = a.Stats[stat], Position = i }).ToList();

        public static void GetLeaderboard(GetLeaderboardRequest r, Action<GetLeaderboardResult> onResult, Action<PlayFabError> onError)
        {
            if (current == null) { Fail(onError, "NotAuthenticated", "Must be logged in to call this method"); return; }
            var list = Ranking(r.StatisticName).Skip(r.StartPosition).Take(r.MaxResultsCount ?? 100).ToList();
            Later(() => onResult?.Invoke(new GetLeaderboardResult { Leaderboard = list }));
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest r, Action<GetLeaderboardAroundPlayerResult> onResult, Action<PlayFabError> onError)
        {
            if (current == null) { Fail(onError, "NotAuthenticated", "Must be logged in to call this method"); return; }
            var all = Ranking(r.StatisticName);
            int max = r.MaxResultsCount ?? 10;
            int me = all.FindIndex(e => e.PlayFabId == current.Id);
            if (me < 0) { all.Add(new PlayerLeaderboardEntry { PlayFabId = current.Id, DisplayName = current.DisplayName, StatValue = 0, Position = all.Count }); me = all.Count - 1; }
            int start = Math.Max(0, Math.Min(me - max / 2, all.Count - max));
            var list = all.Skip(start).Take(max).ToList();
            Later(() => onResult?.Invoke(new GetLeaderboardAroundPlayerResult { Leaderboard = list }));
        }

        public static void GetTitleData(GetTitleDataRequest r, Action<GetTitleDataResult> onResult, Action<PlayFabError> onError)
        {
            // Unlike the other calls here and PlayFab's client API, title data comes back without
            // a login, because current is never checked.
            var file = Path.Combine(AppContext.BaseDirectory, "TitleData.json");
            var all = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
            var data = r.Keys == null || r.Keys.Count == 0 ? all : all.Where(kv => r.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);
            Later(() => onResult?.Invoke(new GetTitleDataResult { Data = data }));
        }
    }
}
