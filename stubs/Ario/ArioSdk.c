/* Stand-in for the Ario store SDK module (ArioSdk) with the entry points Ario.cs declares.
 * Init succeeds. In-app billing is a billing stand-in and answers unpaid (UserCancelled) unless a
 * test's own call of StandIn_SetBillingPaid(1) switches it. Leaderboards and achievements keep
 * what was submitted in memory and answer from it. Each answer calls back with (requestCode,
 * result, size), and its JSON is fetched with GetJsonResult, as Ario.cs expects. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef void (*json_cb)(int requestCode, int result, int size);

enum { OK = 0, USER_CANCELLED = 1, ITEM_NOT_OWNED = 8, NO_LEADERBOARD = 100,
       NO_ACHIEVEMENT = 200, INACTIVE_ACHIEVEMENT = 201, ACHIEVEMENT_ALREADY_UNLOCKED = 202 };

#define SLOTS 64
static struct { int code; char *json; } results[SLOTS];
static int next_slot;
static char package[256];
static int billing_paid;

static void answer(int code, int result, json_cb cb, const char *json)
{
    int size = 0;
    if (json) {
        int slot = -1;
        for (int i = 0; i < SLOTS; i++) if (results[i].json && results[i].code == code) slot = i;
        if (slot < 0) { slot = next_slot; next_slot = (next_slot + 1) % SLOTS; }
        free(results[slot].json);
        results[slot].code = code;
        results[slot].json = strdup(json);
        size = (int)strlen(json);
    }
    if (cb) cb(code, result, size);
}

void GetJsonResult(int requestCode, char *buffer, int size)
{
    for (int i = 0; i < SLOTS; i++)
        if (results[i].json && results[i].code == requestCode) {
            strncpy(buffer, results[i].json, (size_t)size);
            return;
        }
}

static void escape(char *out, size_t n, const char *in)
{
    size_t j = 0;
    for (; in && *in && j + 2 < n; in++) {
        if (*in == '"' || *in == '\\') out[j++] = '\\';
        out[j++] = *in;
    }
    out[j] = 0;
}

int Api_Init(const char *packageName) { snprintf(package, sizeof package, "%s", packageName); return OK; }

/* ---- user */
int ArioUser_IsLogin(void *instance) { (void)instance; return 1; }
uint32_t ArioUser_GetId(void *instance) { (void)instance; return 1001; }
uint32_t ArioUser_GetAvatarId(void) { return 3; }
int ArioUser_GetLevel(void) { return 1; }

/* ---- in-app billing */
#define MAX_OWNED 32
static struct { int orderId; char sku[128], token[64], payload[128]; long long time; } owned[MAX_OWNED];
static int owned_count, next_order = 1;

void StandIn_SetBillingPaid(int paid) { billing_paid = paid; }
int ArioIabHelper_StartSetup(const char *key) { (void)key; return OK; }

void ArioIabHelper_LaunchPurchaseFlow(const char *sku, const char *type, const char *payload, int code, json_cb cb)
{
    (void)type;
    if (!billing_paid || owned_count >= MAX_OWNED) { answer(code, USER_CANCELLED, cb, NULL); return; }
    int i = owned_count++;
    owned[i].orderId = next_order++;
    owned[i].time = (long long)time(NULL) * 1000;
    escape(owned[i].sku, sizeof owned[i].sku, sku);
    escape(owned[i].payload, sizeof owned[i].payload, payload);
    snprintf(owned[i].token, sizeof owned[i].token, "token-%d", owned[i].orderId);
    char json[1024];
    snprintf(json, sizeof json, "{\"result\":0,\"orderId\":%d,\"purchaseState\":0,\"purchaseTime\":%lld,\"developerPayload\":\"%s\",\"packageName\":\"%s\",\"sku\":\"%s\",\"purchaseToken\":\"%s\"}",
             owned[i].orderId, owned[i].time, owned[i].payload, package, owned[i].sku, owned[i].token);
    answer(code, OK, cb, json);
}

void ArioIabHelper_Cunsume(const char *token, int code, json_cb cb)
{
    for (int i = 0; i < owned_count; i++)
        if (strcmp(owned[i].token, token) == 0) {
            char json[512];
            snprintf(json, sizeof json, "{\"result\":0,\"price\":0,\"sku\":\"%s\"}", owned[i].sku);
            owned[i] = owned[--owned_count];
            answer(code, OK, cb, json);
            return;
        }
    answer(code, ITEM_NOT_OWNED, cb, NULL);
}

void ArioIabHelper_GetInventory(const char *type, int code, json_cb cb)
{
    (void)type;
    char json[8192];
    int n = snprintf(json, sizeof json, "{\"result\":0,\"result_number\":%d,\"purchases\":[", owned_count);
    for (int i = 0; i < owned_count; i++)
        n += snprintf(json + n, sizeof json - n, "%s{\"orderId\":%d,\"purchaseState\":0,\"purchaseTime\":%lld,\"developerPayload\":\"%s\",\"packageName\":\"%s\",\"sku\":\"%s\",\"purchaseToken\":\"%s\",\"title\":\"%s\"}",
                      i ? "," : "", owned[i].orderId, owned[i].time, owned[i].payload, package, owned[i].sku, owned[i].token, owned[i].sku);
    snprintf(json + n, sizeof json - n, "]}");
    answer(code, OK, cb, json);
}

/* ---- leaderboards: two boards, each keeping the user's best submitted score */
static const char *board_names[] = { "Stars", "Badges" };
static int board_has[2];
static long long board_score[2];

int ArioLeaderboard_StartSetup(const char *key) { (void)key; return OK; }

void ArioLeaderboard_GetLeaderboards(int code, json_cb cb)
{
    char json[1024];
    snprintf(json, sizeof json, "{\"result\":0,\"result_number\":2,\"message\":["
             "{\"id\":1,\"name\":\"%s\",\"icon_id\":0,\"cheat_range\":0,\"replace_best_only\":true,\"sort_order\":\"desc\"},"
             "{\"id\":2,\"name\":\"%s\",\"icon_id\":0,\"cheat_range\":0,\"replace_best_only\":true,\"sort_order\":\"desc\"}]}", board_names[0], board_names[1]);
    answer(code, OK, cb, json);
}

void ArioLeaderboard_SubmitScore(int64_t value, int id, const char *metadata, int code, json_cb cb)
{
    (void)metadata;
    if (id < 1 || id > 2) { answer(code, NO_LEADERBOARD, cb, NULL); return; }
    int best = !board_has[id - 1] || value > board_score[id - 1];
    if (best) { board_has[id - 1] = 1; board_score[id - 1] = value; }
    char json[512];
    snprintf(json, sizeof json, "{\"is_best\":%s,\"namespace_id\":%d,\"result\":0,\"score\":%lld,\"submission_timestamp\":\"%lld\",\"user_id\":\"1001\"}",
             best ? "true" : "false", id, (long long)value, (long long)time(NULL));
    answer(code, OK, cb, json);
}

static void scores(int id, int code, json_cb cb)
{
    if (id < 1 || id > 2) { answer(code, NO_LEADERBOARD, cb, NULL); return; }
    char rows[256] = "";
    if (board_has[id - 1])
        snprintf(rows, sizeof rows, "{\"level\":1,\"nickname\":\"player\",\"rank\":1,\"score\":%lld,\"user_id\":1001,\"avatar_id\":3}", board_score[id - 1]);
    char json[1024];
    snprintf(json, sizeof json, "{\"result\":0,\"namespace\":{\"id\":%d,\"name\":\"%s\",\"sort_order\":\"desc\"},\"leaderboard\":[%s]}", id, board_names[id - 1], rows);
    answer(code, OK, cb, json);
}

void ArioLeaderboard_GetScores(int id, int collection, int frame, int offset, int limit, int code, json_cb cb)
{
    (void)collection; (void)frame;
    /* one user: only the first page holds a row */
    if ((offset > 0 || limit <= 0) && id >= 1 && id <= 2) {
        char json[512];
        snprintf(json, sizeof json, "{\"result\":0,\"namespace\":{\"id\":%d,\"name\":\"%s\",\"sort_order\":\"desc\"},\"leaderboard\":[]}", id, board_names[id - 1]);
        answer(code, OK, cb, json);
        return;
    }
    scores(id, code, cb);
}

void ArioLeaderboard_GetMyRank(int id, int collection, int frame, int up, int down, int code, json_cb cb)
{
    (void)collection; (void)frame; (void)up; (void)down;
    scores(id, code, cb);
}

/* ---- achievements */
#define ACHIEVEMENTS 3
static struct { int id; const char *name, *description; int active, init, set, value, accepted; long long date; } ach[ACHIEVEMENTS] = {
    { 1, "first-mission", "Finish the first mission", 1, 0, 1, 0, 0, 0 },
    { 2, "hundred-kills", "Kill a hundred enemies", 1, 0, 100, 0, 0, 0 },
    { 3, "retired", "No longer awarded", 0, 0, 1, 0, 0, 0 },
};

int ArioAchievement_StartSetup(const char *key) { (void)key; return OK; }

void ArioAchievement_GetGameAchievements(int code, json_cb cb)
{
    char json[2048];
    int n = snprintf(json, sizeof json, "{\"result\":0,\"result_number\":%d,\"message\":[", ACHIEVEMENTS);
    for (int i = 0; i < ACHIEVEMENTS; i++)
        n += snprintf(json + n, sizeof json - n, "%s{\"active\":%s,\"achievement_id\":%d,\"name\":\"%s\",\"description\":\"%s\",\"init_value\":%d,\"set_value\":%d}",
                      i ? "," : "", ach[i].active ? "true" : "false", ach[i].id, ach[i].name, ach[i].description, ach[i].init, ach[i].set);
    snprintf(json + n, sizeof json - n, "]}");
    answer(code, OK, cb, json);
}

static int find(int id) { for (int i = 0; i < ACHIEVEMENTS; i++) if (ach[i].id == id) return i; return -1; }

static void status(int i, int code, json_cb cb)
{
    char json[1024];
    snprintf(json, sizeof json, "{\"active\":%s,\"achievement_id\":%d,\"name\":\"%s\",\"description\":\"%s\",\"init_value\":%d,\"set_value\":%d,\"accepted\":%s,\"date\":%lld,\"value\":%d,\"result\":0}",
             ach[i].active ? "true" : "false", ach[i].id, ach[i].name, ach[i].description, ach[i].init, ach[i].set, ach[i].accepted ? "true" : "false", ach[i].date, ach[i].value);
    answer(code, OK, cb, json);
}

/* Finds an active achievement or answers the error; returns its index or -1. */
static int usable(int id, int code, json_cb cb)
{
    int i = find(id);
    if (i < 0) { answer(code, NO_ACHIEVEMENT, cb, NULL); return -1; }
    if (!ach[i].active) { answer(code, INACTIVE_ACHIEVEMENT, cb, NULL); return -1; }
    return i;
}

static void set_value(int i, int value)
{
    ach[i].value = value;
    if (value >= ach[i].set && !ach[i].accepted) { ach[i].accepted = 1; ach[i].date = (long long)time(NULL); }
}

void ArioAchievement_GetStatus(int id, int code, json_cb cb)
{
    int i = find(id);
    if (i < 0) { answer(code, NO_ACHIEVEMENT, cb, NULL); return; }
    status(i, code, cb);
}

void ArioAchievement_Increment(int id, int steps, int code, json_cb cb)
{
    int i = usable(id, code, cb);
    if (i < 0) return;
    set_value(i, ach[i].value + steps);
    status(i, code, cb);
}

void ArioAchievement_SetSteps(int id, int steps, int code, json_cb cb)
{
    int i = usable(id, code, cb);
    if (i < 0) return;
    set_value(i, steps);
    status(i, code, cb);
}

void ArioAchievement_Unlock(int id, int code, json_cb cb)
{
    int i = usable(id, code, cb);
    if (i < 0) return;
    if (ach[i].accepted) { answer(code, ACHIEVEMENT_ALREADY_UNLOCKED, cb, NULL); return; }
    set_value(i, ach[i].set);
    status(i, code, cb);
}

void ArioAchievement_ResetStatus(int id, int code, json_cb cb)
{
    int i = find(id);
    if (i < 0) { answer(code, NO_ACHIEVEMENT, cb, NULL); return; }
    ach[i].value = ach[i].init; ach[i].accepted = 0; ach[i].date = 0;
    status(i, code, cb);
}

void ArioAchievement_ShowAchievements(void) { printf("[ario] achievements view (%d achievements)\n", ACHIEVEMENTS); fflush(stdout); }
