/*
 * Exposes the Ario native SDK to Unity scripts as nested static classes for user info, in-app
 * billing, leaderboards, achievements and purchase validation, all backed by P/Invoke into the
 * ArioSdk and StoreSdk libraries. Init must run first: it loads both libraries, initialises the
 * API with the package name, sets up each module whose key is given, and only then creates the
 * callback handler. Each async call passes a request code and a lambda to native code. When native
 * code reports back, HelperCallbackJson fetches the JSON reply by that request code and queues it
 * on the handler, whose Update invokes the user callback on the main thread. Typed overloads wrap
 * a CallbackJson that parses the reply with JsonUtility.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Arinternalio;

public static class Ario
{
    /**
     * Result of some Ario functions with detailed error codes
     */
    public enum Result
    {
        /// <summary>
        /// Native int results are cast straight to this enum, so each number must match the native
        /// code. Values from 100 belong to leaderboards and from 200 to achievements. A number not
        /// listed here stays as its raw value after the cast.
        /// </summary>
        Ok = 0,
        UserCancelled = 1,
        ServiceUnavailable = 2,
        BillingUnavailable = 3,
        ItemUnavailable =4,
        DevelopperError =5,
        ResultError = 6,
        ItemAlreadyOwned =7,
        ItemNotOwned = 8,
        verificationFailed =9,
        InvalidConsumption = 10,
        GameNotOwned = 11,
        ServiceNotSupported = 12,
        NoLeaderboard = 100,
        FraudLimitExceed = 101,
        NoAchievement = 200,
        InactiveAchievement = 201,
        AchievementAlreadyUnclocked = 202,
    }

    /**
     * Sku Type
     */
    public enum SkuType
    {
      /// <summary>
      /// Billing calls turn Purchase into the string "inapp" and any other value into "subs", so
      /// adding a third type would silently send "subs".
      /// </summary>
      Purchase = 0,
      Subscription = 1
    }

    /**
     * Time frame type for Leaderboard module
     */
    public enum TimeFrame
    {
        /// <summary>
        /// Passed to native code as its int value, so each number here must stay as it is.
        /// </summary>
        DAILY = 0,
        WEEKLY = 1,
        ALL_TIME = 2,

    }

    /**
     * Collection type for Leaderboard module
     */
    public enum CollectionType
    {
      /// <summary>
      /// Sent as its int value, for example FRIENDS as 1, in GetScores and GetMyRank.
      /// </summary>
      ALL_USER = 0,
      FRIENDS = 1
    }

    /**
     * Lock response code for lock API
     */
    public enum LockResultCode
    {
        /// <summary>
        /// Cast straight from the StoreSdk int result. Any code not listed keeps its raw negative
        /// number after the cast.
        /// </summary>
        Ok = 0,
        KeyNotFound = -4,
        InvalidPackageName = -5,
        InvalidParam = -6,
        NotRunFromArio = -7,
        Unknown = -100,
    }

    /// <summary>
    /// The LockResultCode form is what callers supply. The int form below is the signature native
    /// code calls, and ValidatePurchaseAsync converts between the two before the callback reaches
    /// the caller.
    /// </summary>
    public delegate void ValidatePurchaseCallback(int payload, string orderID, LockResultCode result);
    public delegate void ValidatePurchaseCallbackDelegate(int payload, string orderID, int result);

    public static class Lock
    {
        /**
         *  Sync validate purchase game from lock service
         *  @param packageName Package name to be validated. This must be unity package name (Application.identifier)
         *  @param orderID OrderID to be returned to be used by Ario admin portal.
         *  @returns LockResultCode : Ok if success, LockResultCode.NotRunFromArio if not started from Ario
         */
        public static LockResultCode ValidatePurchaseSync(string packageName, out string orderID)
        {
            // Blocks until StoreSdk returns. orderID is filled through the out parameter by the
            // native call and returned alongside the cast status.
            int result = StoreSdk_SyncValidatePurchase(packageName, out orderID);
            return (LockResultCode)result;
        }

        /**
         *  Validate purchase game from lock service
         *  @param packageName Package name to be validated. This must be unity package name (Application.identifier)
         *  @param payload Custom payload to be returned.
         *  @param callBack Delegate called on the main thread with the result.
         *  @returns LockResultCode : Ok if success, LockResultCode.NotRunFromArio if not started from Ario
         */
        public static LockResultCode ValidatePurchaseAsync(string packageName, int payload, ValidatePurchaseCallback callBack)
        {
            // The value returned here is the cast native status of this call. The lambda
            // separately receives the payload, order ID and int result that native code passes
            // back.
            return (LockResultCode)StoreSdk_AsyncValidatePurchase(
                packageName,
                payload,
                (int returnedPayload, string orderID, int result) => 
                {
                  // The values are not passed to callBack directly. They go to the callback
                  // handler, whose Update invokes callBack on the main thread in a later frame.
                  // This requires Init to have succeeded, since the handler is created only there.
                  Ario.callbackHandler.CreateValidatePurchaseRequest(callBack, returnedPayload, orderID, (LockResultCode)result);
                }
            );
        }
    }

    public static class User
    {
        /// <summary>
        /// Each property calls native code on every read, and nothing is cached. The Id and logon
        /// queries pass IntPtr.Zero as the instance pointer.
        /// </summary>
        public static bool isLoggedOn { get { return User_IsLoggedOn(IntPtr.Zero); } }
        public static uint Id { get { return User_GetArioID(IntPtr.Zero); } }
        public static uint avatar { get { return User_GetAvatarID(); } }
        public static int level { get { return User_GetPlayerArioLevel(); } }
    }
    /// <summary>
    /// Receives the Result and the JSON text. When a request fails or returns no data, the text is
    /// only {"result":N}, for example {"result":3} for BillingUnavailable.
    /// </summary>
    public delegate void CallbackJson(Result result, string json);

    public static class IAB
    {
        [Serializable]
        public class PurchaseInvoice
        {
            /// <summary>
            /// JsonUtility fills fields by matching JSON key names, so renaming a field here breaks
            /// parsing of that key.
            /// </summary>
            public Result result;           // Result code from 'Result' enum
            public int orderId;
            public int purchaseState;
            public long purchaseTime;
            public string developerPayload = string.Empty;
            public string packageName = string.Empty;
            public string sku = string.Empty;
            public string purchaseToken = string.Empty;
        }

        [Serializable]
        public class ConsumeInvoice
        {
            public Result result;       // Result code in 'Result' enum
            public int price;
            public string sku = string.Empty;
        }

        [Serializable]
        public class InventoryInvoice
        {
            [Serializable]
            public class Purchase
            {
                public int orderId;
                public int purchaseState;
                public long purchaseTime;
                public string developerPayload = string.Empty;
                public string packageName = string.Empty;
                public string sku = string.Empty;
                public string purchaseToken = string.Empty;
                public string title = string.Empty;
            }
            public Result result;
            public int result_number;
            /// <summary>
            /// Filled from the reply's purchases array. It comes straight from the JSON, so its
            /// length is whatever the reply holds.
            /// </summary>
            public Purchase[] purchases;
        }

        public static void LaunchPurchaseFlow(string sku, SkuType skuType, string userPayload, CallbackJson callback)
        {
            // The current millisecond, 0 to 999, serves as the request code. The lambda captures
            // it and hands it to HelperCallbackJson, which uses it to fetch this reply, so the
            // requestCode native code passes back is not used.
            int userCode = System.DateTime.Now.Millisecond;
            string type = (skuType == SkuType.Purchase) ? "inapp" : "subs";
            // The lambda is invoked by native code and goes through HelperCallbackJson. The user
            // callback therefore runs later, from the handler's Update.
            ArioIabHelper_LaunchPurchaseFlow(sku, type, userPayload, userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void LaunchPurchaseFlow(string sku, SkuType skuType, string userPayload, System.Action<PurchaseInvoice> callback)
        {
            // The JSON is parsed whatever cbresult is. On failure the invoice carries only result:
            // {"result":7} gives ItemAlreadyOwned, and the other fields keep their defaults.
            LaunchPurchaseFlow(sku,  skuType, userPayload, new CallbackJson(
                (Result cbresult, string cbjson) => {
                {
                    callback.Invoke(JsonUtility.FromJson<PurchaseInvoice>(cbjson));
                }
            }));
        }

        public static void Consume(string token, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // Uses the same request-code scheme as LaunchPurchaseFlow. The token is forwarded
            // unchanged to native code.
            ArioIabHelper_Cunsume(token, userCode, (int requestCode, int res, int size)=> HelperCallbackJson(res, size, userCode, callback));
        }

        public static void Consume(string token, System.Action<ConsumeInvoice> callback)
        {
            // Parses the reply into ConsumeInvoice even when it is only a failure object holding a
            // result.
            Consume(token, new CallbackJson(
                (Result cbresult, string cbjson) => {
                {
                    callback.Invoke(JsonUtility.FromJson<ConsumeInvoice>(cbjson));
                 }
            }));
        }

        public static void GetInventory(SkuType skuType, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // Uses the same sku-type mapping as LaunchPurchaseFlow: Purchase sends "inapp",
            // Subscription sends "subs".
            string type = (skuType == SkuType.Purchase) ? "inapp" : "subs";
            ArioIabHelper_GetInventory(type, userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void GetInventory(SkuType skuType, System.Action<InventoryInvoice> callback)
        {
            // On failure InventoryInvoice holds only result, so callers should check result before
            // reading purchases.
            GetInventory(skuType,new CallbackJson(
                (Result cbresult, string cbjson) => {
                {
                    callback.Invoke(JsonUtility.FromJson<InventoryInvoice>(cbjson));
                }
            }));
        }
    }

    public static class Leaderboard
    {
        [Serializable]
        public class Leaderboards
        {
            [Serializable]
            public class Leaderboard
            {
                public int id;
                public string name = string.Empty;
                public int icon_id;
                public int cheat_range;
                public bool replace_best_only;
                public string sort_order = string.Empty;

                public override string ToString()
                {
                    return "id[" + id + "] " + name;
                }
            }
            /// <summary>
            /// The result key lets a failure reply {"result":N} still parse into this class.
            /// </summary>
            public Result result;
            public int result_number;
            /// <summary>
            /// The leaderboard list arrives under the JSON key "message", so the field carries that
            /// name.
            /// </summary>
            public Leaderboard[] message;
        }
        [Serializable]
        public class ScoreSubmission
        {
            public bool is_best;
            public int namespace_id;
            public Result result;
            public int score;
            public string submission_timestamp = string.Empty;
            public string user_id = string.Empty;
            public override string ToString()
            {
                return "score" + score + " is" + (is_best? " " : " not") +"best";
            }
        }
        [Serializable]
        public class Scores
        {
            [Serializable]
            public class UserScore
            {
                public int level;
                public string nickname = string.Empty;
                public int rank;
                public int score;
                public int user_id;
                public int avatar_id;

                public override string ToString()
                {
                    return "#" +rank+ " -" + nickname  + " score: "+ score;
                }

            }
            [Serializable]
            public class nameSpace
            {
                public int id;
                public string name = string.Empty;
                public string sort_order = string.Empty;
            }
            public Result result;
            /// <summary>
            /// Named namespace1 because namespace is a C# keyword and cannot be a field name.
            /// GetScores and GetMyRank rename the JSON key to namespace1 before parsing so
            /// JsonUtility can fill this field.
            /// </summary>
            public nameSpace namespace1;
            public UserScore[] leaderboard;

            public override string ToString()
            {
                return "nickname"+ result;
            }

        }

        public static void GetLeaderboards(CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // Follows the same pattern as the billing calls: a millisecond request code, and a
            // lambda that routes the reply through HelperCallbackJson.
            ArioLeaderboard_GetLeaderboards(userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void GetLeaderboards(System.Action<Leaderboards> callback)
        {
            GetLeaderboards(new CallbackJson(
               (Result cbresult, string cbjson) => {
               {
                    callback.Invoke(JsonUtility.FromJson<Leaderboards>(cbjson));
                }
            }));
        }

        public static void SubmitScore(long value, int leaderboardId, string text, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // value goes to native code as a 64-bit integer and text as the metadata argument,
            // alongside the leaderboard id.
            ArioLeaderboard_SubmitScore(value, leaderboardId, text, userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void SubmitScore(long value, int leaderboardId, string text, System.Action<ScoreSubmission> callback)
        {
            SubmitScore(value, leaderboardId, text, new CallbackJson(
                (Result cbresult, string cbjson) => {
                    {
                        callback.Invoke(JsonUtility.FromJson<ScoreSubmission>(cbjson));
                    }
            }));
        }

        public static void GetScores(int leaderboardId, CollectionType collectionType, TimeFrame timeFrame, int offset, int limit, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // The enums are sent as ints: ALL_USER with DAILY sends 0 and 0, and FRIENDS with
            // ALL_TIME sends 1 and 2. offset and limit are forwarded unchanged.
            ArioLeaderboard_GetScores(leaderboardId, (int)collectionType, (int)timeFrame, offset, limit, userCode, (int requestCode, int res, int size)=> HelperCallbackJson(res, size, userCode, callback));
        }

        public static void GetScores(int leaderboardId, CollectionType collectionType, TimeFrame timeFrame, int offset, int limit, System.Action<Scores> callback)
        {
            GetScores(leaderboardId, collectionType, timeFrame, offset, limit, new CallbackJson(
                (Result cbresult, string cbjson) => {
                {
                    // Textual rename of the quoted key so it matches the namespace1 field. Without
                    // it, namespace1 would stay unfilled after parsing.
                    string json2 = cbjson.Replace("\"namespace\"", "\"namespace1\"");
                    callback.Invoke(JsonUtility.FromJson<Scores>(json2));
                }
            }));
        }

        public static void GetMyRank(int leaderboardId, CollectionType collectionType, TimeFrame timeFrame, int upLimit, int downLimit, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // upLimit and downLimit are forwarded unchanged along with the int values of the two
            // enums.
            ArioLeaderboard_GetMyRank(leaderboardId, (int)collectionType, (int)timeFrame, upLimit, downLimit, userCode, (int requestCode, int res, int size)=> HelperCallbackJson(res, size, userCode, callback));
        }

        public static void GetMyRank(int leaderboardId, CollectionType collectionType, TimeFrame timeFrame, int upLimit, int downLimit, System.Action<Scores> callback)
        {
            GetMyRank(leaderboardId, collectionType, timeFrame, upLimit, downLimit, new CallbackJson(
                (Result cbresult, string cbjson) => {
                {
                    // Applies the same key rename as GetScores because the reply also parses into
                    // Scores.
                    string json2 = cbjson.Replace("\"namespace\"", "\"namespace1\"");
                    callback.Invoke(JsonUtility.FromJson<Scores>(json2));
                }
            }));
        }
    }

    public static class Achievement
    {
        [Serializable]
        public class Achievements
        {
            [Serializable]
            public class AchievementProperties
            {
                public bool active;
                public int achievement_id;
                public string name = string.Empty;
                public string description = string.Empty;
                public int init_value;
                public int set_value;
            }
            public Result result;
            public int result_number;
            /// <summary>
            /// Like the leaderboard list, the achievement list arrives under the JSON key
            /// "message".
            /// </summary>
            public AchievementProperties[] message;
        }
        [Serializable]
        public class UserAchievement
        {
            public bool active;
            public int achievement_id;
            public string name = string.Empty;
            public string description = string.Empty;
            public int init_value;
            public int set_value;
            public bool accepted;
            public long date;
            public int value;
            /// <summary>
            /// The result field lets every achievement reply, including failure objects, parse into
            /// this same class.
            /// </summary>
            public Result result;
        }

        public static void GetGameAchievements(CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // Follows the same request-code and HelperCallbackJson pattern as the other async
            // calls.
            ArioAchievement_GetGameAchievements(userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void GetGameAchievements(System.Action<Achievements> callback)
        {
            GetGameAchievements(new CallbackJson(
               (Result cbresult, string cbjson) => {
               {
                    callback.Invoke(JsonUtility.FromJson<Achievements>(cbjson));
                }
            }));
        }

        public static void GetUserStatus(int achievement_id, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // achievement_id is forwarded unchanged. The reply is parsed into UserAchievement by
            // the typed overload.
            ArioAchievement_GetStatus(achievement_id, userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void GetUserStatus(int achievement_id, System.Action<UserAchievement> callback)
        {
            GetUserStatus(achievement_id, new CallbackJson(
               (Result cbresult, string cbjson) => {
               {
                    callback.Invoke(JsonUtility.FromJson<UserAchievement>(cbjson));
                }
            }));
        }

        public static void IncrementValue(int achievementId, int num_steps, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // achievementId and num_steps are passed unchanged to native code. The reply comes
            // back through HelperCallbackJson like the other calls.
            ArioAchievement_Increment(achievementId, num_steps, userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void IncrementValue(int achievementId, int num_steps, System.Action<UserAchievement> callback)
        {
            IncrementValue(achievementId, num_steps,  new CallbackJson(
               (Result cbresult, string cbjson) => {
               {
                    // IncrementValue, SetStep, UnlockAchievement and ResetStatus each parse their
                    // reply into UserAchievement.
                    callback.Invoke(JsonUtility.FromJson<UserAchievement>(cbjson));
                }
            }));
        }

        public static void SetStep(int achievementId, int num_steps, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // Same argument shape as IncrementValue, but calls a different native entry point.
            ArioAchievement_SetSteps(achievementId, num_steps, userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void SetStep(int achievementId, int num_steps, System.Action<UserAchievement> callback)
        {
            SetStep(achievementId, num_steps, new CallbackJson(
               (Result cbresult, string cbjson) => {
               {
                    callback.Invoke(JsonUtility.FromJson<UserAchievement>(cbjson));
                }
            }));
        }

        public static void UnlockAchievement(int achievementId, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // Takes only the achievement id and request code, and returns its reply through the
            // same callback path.
            ArioAchievement_Unlock(achievementId, userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void UnlockAchievement(int achievementId, System.Action<UserAchievement> callback)
        {
            UnlockAchievement(achievementId,  new CallbackJson(
               (Result cbresult, string cbjson) => {
               {
                    callback.Invoke(JsonUtility.FromJson<UserAchievement>(cbjson));
                }
            }));
        }

        public static void ResetStatus(int achievementId, CallbackJson callback)
        {
            int userCode = System.DateTime.Now.Millisecond;
            // Follows the same request-code and callback path as UnlockAchievement.
            ArioAchievement_ResetStatus(achievementId, userCode, (int requestCode, int res, int size) => HelperCallbackJson(res, size, userCode, callback));
        }

        public static void ResetStatus(int achievementId, System.Action<UserAchievement> callback)
        {
            ResetStatus(achievementId, new CallbackJson(
               (Result cbresult, string cbjson) => {
               {
                    callback.Invoke(JsonUtility.FromJson<UserAchievement>(cbjson));
                }
            }));
        }

        public static void ShowAchievements()
        {
            // A plain native call with no request code, no callback and no result.
            ArioAchievement_ShowAchievements();
        }
    }

    // Callback handler
    private static ArioCallbacks callbackHandler;

    /**
     * Module name for DLLImport
     */
    private const string modulName = "ArioSdk";
    /// <summary>
    /// StoreSdk holds the lock functions. Init loads it before ArioSdk and returns ResultError if
    /// it cannot be loaded.
    /// </summary>
    private const string storeModule = "StoreSdk";

    #region Generic Module DllImport
    /**
     * Dll Imports
     */
    [DllImport("kernel32", SetLastError = true)]
    static extern IntPtr LoadLibrary(string lpFileName);

    /// <summary>
    /// Returns a Result code as an int. Init calls it after both libraries are loaded and before
    /// any module setup.
    /// </summary>
    [DllImport(modulName)]
    static extern int Api_Init(string packageName);

    /// <summary>
    /// Copies up to buffer_size bytes of the JSON stored for requestCode into result_buffer.
    /// </summary>
    [DllImport(modulName, EntryPoint = "GetJsonResult", CharSet = CharSet.Ansi)]
    static extern void Api_GetJsonResult(int requestCode, [MarshalAs(UnmanagedType.LPArray)]byte[] result_buffer, int buffer_size);

    #endregion // Generic Module DllImport

    #region User
    /// <summary>
    /// These entry points back the User properties. Two take an instance pointer, and the other two
    /// take no arguments.
    /// </summary>
    [DllImport(modulName, EntryPoint = "ArioUser_IsLogin")]
    static extern bool User_IsLoggedOn(IntPtr instancePtr);

    [DllImport(modulName, EntryPoint = "ArioUser_GetId")]
    static extern UInt32 User_GetArioID(IntPtr instancePtr);

    [DllImport(modulName, EntryPoint = "ArioUser_GetAvatarId")]
    static extern UInt32 User_GetAvatarID();

    [DllImport(modulName, EntryPoint = "ArioUser_GetLevel")]
    static extern int User_GetPlayerArioLevel();
    #endregion // User

    #region IAB
    /**
     * IAB helper functions
     */
    [DllImport(modulName, CharSet = CharSet.Ansi)]
    static extern int ArioIabHelper_StartSetup(string base64PublicKey);

    /// <summary>
    /// Strings are marshalled as ANSI. The modulCallbackJson delegate is the signature native code
    /// calls back with the request code, result and response size.
    /// </summary>
    [DllImport(modulName, CharSet = CharSet.Ansi)]
    static extern void ArioIabHelper_LaunchPurchaseFlow(string sku, string sku_type, string developr_payload, int requestCode, modulCallbackJson callback);

    [DllImport(modulName, CharSet = CharSet.Ansi)]
    static extern void ArioIabHelper_Cunsume(string token, int requestCode, modulCallbackJson callback);

    [DllImport(modulName, CharSet = CharSet.Ansi)]
    static extern void ArioIabHelper_GetInventory(string sku_type, int request_code, modulCallbackJson callback);

    #endregion  // IAB

    #region Leaderboard
    [DllImport(modulName)]
    static extern int ArioLeaderboard_StartSetup(string base64Key);

    [DllImport(modulName)]
    static extern void ArioLeaderboard_GetLeaderboards(int request_code, modulCallbackJson fp);

    [DllImport(modulName)]
    static extern void ArioLeaderboard_SubmitScore(Int64 value, int leaderboard_id, string metadata, int request_code, modulCallbackJson fp);

    [DllImport(modulName)]
    static extern void ArioLeaderboard_GetScores(int leaderboard_id, int collection_type, int time_frame, int offset, int limit, int request_code, modulCallbackJson fp);

    [DllImport(modulName)]
    static extern void ArioLeaderboard_GetMyRank(int leaderboard_id, int collection_type, int time_frame, int up_limit, int down_limit, int request_code, modulCallbackJson fp);
    #endregion  // Leaderboard

    #region Achievement
    [DllImport(modulName)]
    static extern int ArioAchievement_StartSetup(string base64Key);

    [DllImport(modulName)]
    static extern void ArioAchievement_GetGameAchievements(int request_code, modulCallbackJson fp);

    [DllImport(modulName)]
    static extern void ArioAchievement_GetStatus(int achievement_id, int request_code, modulCallbackJson fp);

    [DllImport(modulName)]
    static extern void ArioAchievement_Increment(int achievementId, int num_steps, int request_code, modulCallbackJson fp);

    [DllImport(modulName)]
    static extern void ArioAchievement_SetSteps(int achievementId, int num_steps, int request_code, modulCallbackJson fp);

    [DllImport(modulName)]
    static extern void ArioAchievement_Unlock(int achievementId, int request_code, modulCallbackJson fp);

    [DllImport(modulName)]
    static extern void ArioAchievement_ResetStatus(int achievementId, int request_code, modulCallbackJson fp);

    [DllImport(modulName)]
    static extern void ArioAchievement_ShowAchievements();
    #endregion // Achievement

    #region Lock
    /// <summary>
    /// The out string is marshalled back from native memory when the call returns.
    /// </summary>
    [DllImport(storeModule, EntryPoint = "ValidatePurchase")]
    static extern int StoreSdk_SyncValidatePurchase(string productID, out string orderID);

    /// <summary>
    /// Native code calls callBack with the payload it was given, an order ID and an int result.
    /// </summary>
    [DllImport(storeModule, EntryPoint = "ValidatePurchaseAsync")]
    static extern int StoreSdk_AsyncValidatePurchase(string packageName, int payload, ValidatePurchaseCallbackDelegate callBack);
    #endregion // Lock

    /**
     *  Add the Plugins folder to PATH so the native modules can be found.
     */
    static Ario()
    {
        // Reads and updates only the process-level PATH, so the system and user settings are left
        // as they are. If PATH is null, nothing is added.
        var pathVariable = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);
        // For example, a data folder Game_Data gives Game_Data, then the separator, then Plugins.
        var arioModulePath = Application.dataPath + Path.DirectorySeparatorChar + "Plugins";
        // The Contains check prevents adding the same folder a second time when it is already on
        // PATH.
        if (pathVariable != null && !pathVariable.Contains(arioModulePath))
        {
            Environment.SetEnvironmentVariable("PATH", pathVariable + Path.PathSeparator + arioModulePath, EnvironmentVariableTarget.Process);
        }
    }

    public static Result Init(string packageName, string iabPublicKey = "", string leaderboardPublicKey = "", string achievementPublicKey = "")
    {
        // LoadLibrary is the Windows loader. Loading by a bare name relies on the Plugins folder
        // added to PATH in the static constructor. StoreSdk is tried first, so if it is missing,
        // ArioSdk is never attempted.
        IntPtr ModulePointer = LoadLibrary(storeModule);
        if (ModulePointer == IntPtr.Zero)
        {
            Debug.Log("StoreSdk is not found");
            return Result.ResultError;
        }
 
        ModulePointer = LoadLibrary(modulName);
        if (ModulePointer == IntPtr.Zero)
        {
            Debug.Log("ArioSdk is not found");
            return Result.ResultError;
        }

        // A null or empty package name returns DevelopperError without calling native code.
        // Otherwise, Api_Init's int result is cast to Result.
        Result result = (string.IsNullOrEmpty(packageName)) ? Result.DevelopperError : (Result)Api_Init(packageName);
        if( result != Result.Ok )
        {
            return result;
        }

        // Setup IAB
        if (!string.IsNullOrEmpty(iabPublicKey))
        {
            // A module is set up only when its key is non-empty. The first non-Ok result returns
            // at once, leaving later modules unset and no callback handler created.
            result = (Result)ArioIabHelper_StartSetup(iabPublicKey);
            if (result != Result.Ok)
            {
                return result;
            }
        }

        // Setup Leaderboard
        if (!string.IsNullOrEmpty(leaderboardPublicKey))
        {
            // With leaderboardPublicKey empty this step is skipped, and result still holds the
            // previous Ok.
            result = (Result)ArioLeaderboard_StartSetup(leaderboardPublicKey);
            if (result != Result.Ok)
            {
                return result;
            }
        }

        // Setup Achievement
        if (!string.IsNullOrEmpty(achievementPublicKey))
        {
            // Runs last among the setups, after IAB and Leaderboard have either been skipped or
            // returned Ok.
            result = (Result)ArioAchievement_StartSetup(achievementPublicKey);
            if (result != Result.Ok)
            {
                return result;
            }
        }

        // Reached only when every requested setup returned Ok. Until then, HelperCallbackJson and
        // ValidatePurchaseAsync have no handler to queue on. Create builds a GameObject, so Init
        // must run on the main thread. Each successful Init creates a new handler and replaces the
        // stored reference.
        callbackHandler = ArioCallbacks.Create();
        // Always Ok here, either from Api_Init or from the last module setup that ran.
        return result;
    }


    /**
     * Json Callback Wrapper
     */
    delegate void modulCallbackJson(int requestCode, int result, int responseSize);
    static private string GetJsonResult(int usercode, int size)
    {
        byte[] byteBuffer = new byte[size + 1];
        Api_GetJsonResult(usercode, byteBuffer, size);

        String json = Encoding.UTF8.GetString(byteBuffer);

        return json;
    }

    static private void HelperCallbackJson(int res, int size, int usercode, CallbackJson callback)
    {
        // Native code reports a plain int result, which is cast without any range check.
        Result cbresult = (Result)res;

        // A failure code, or an Ok with no data, yields a synthetic object holding only the
        // result. For example, res=8 gives {"result":8}, which the typed overloads parse as
        // ItemNotOwned, and Ok with size 0 gives {"result":0}.
        if((cbresult != Result.Ok)||(size<=0))
        {
            callbackHandler.AddUserCallback(callback, cbresult, "{\"result\":" + res + "}");
        }
        else
        {
            // Native code reports only the size. The bytes are then fetched by usercode into a
            // buffer one byte longer than size and decoded as UTF-8.
            byte[] byteBuffer = new byte[size + 1];
            Api_GetJsonResult(usercode, byteBuffer, size);
            string json = Encoding.UTF8.GetString(byteBuffer);
            // The callback is queued rather than invoked here, so it runs from
            // ArioCallbacks.Update on the main thread. Replies are handled in arrival order, one
            // per frame.
            callbackHandler.AddUserCallback(callback, cbresult, json);
        }
    }
}
