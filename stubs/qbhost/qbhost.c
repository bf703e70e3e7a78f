/*
 * Stand-in for QuickBooks Desktop, the host program that loads RealmMgmtManaged: the exports of
 * FeaturesBridge.DLL, RealmMgmt.DLL, QBONLI32.DLL and DiscoManager.DLL that the component calls on the
 * paths that run here, and kernel32's GetPrivateProfileString. Mono reaches it through the dllmap in
 * RealmMgmtManaged.dll.config.
 *
 * State is the INI file named by QBHOST_FILE (layout in README.md), re-read on every call; setters and
 * counters write it back. Strings follow Mono's marshalling: `string` returns are malloc'd (Mono frees
 * them), IntPtr returns the code never frees are static, BSTR outputs are laid out as Mono's are
 * (4-byte byte length, UTF-16, NUL).
 *
 * GetEncryptedPayloadToSendEmail encodes each payload as base64 of "<e-mail>|<timestamp>" (user e-mail
 * in the user payload, admin e-mail in the admin payload); the services stand-in decodes it.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

enum { SUCCESS = 0, SUCCESS_NO_ERROR = 1, OTHERS = 2 }; /* ROAHelper.Utils.RealmUserExecutionStatus */

static const char *host(void)
{
    const char *h = getenv("QBHOST_FILE");
    return h ? h : "";
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Value of key in [section] of an INI file, malloc'd, or NULL. */
static char *ini_get(const char *path, const char *section, const char *key)
{
    FILE *f = *path ? fopen(path, "r") : NULL;
    char line[4096], cur[512] = "", *result = NULL;
    if (!f) return NULL;
    while (!result && fgets(line, sizeof line, f)) {
        char *t = trim(line), *eq;
        size_t n = strlen(t);
        if (t[0] == '[' && n > 1 && t[n - 1] == ']') {
            t[n - 1] = 0;
            snprintf(cur, sizeof cur, "%s", trim(t + 1));
        } else if (!strcasecmp(cur, section) && (eq = strchr(t, '=')) && eq != t) {
            *eq = 0;
            if (!strcasecmp(trim(t), key)) result = strdup(trim(eq + 1));
        }
    }
    fclose(f);
    return result;
}

/* Writes key=value into [section] of the host file, adding the key or the section when missing. */
static void ini_set(const char *section, const char *key, const char *value)
{
    FILE *f = fopen(host(), "r");
    char buf[4096], cur[512] = "", **lines = NULL;
    size_t count = 0, i;
    long insert_at = -1;
    int done = 0;
    if (f) {
        while (fgets(buf, sizeof buf, f)) {
            buf[strcspn(buf, "\r\n")] = 0;
            lines = realloc(lines, (count + 1) * sizeof *lines);
            lines[count++] = strdup(buf);
        }
        fclose(f);
    }
    for (i = 0; i < count && !done; i++) {
        char tmp[4096], *t, *eq;
        size_t n;
        snprintf(tmp, sizeof tmp, "%s", lines[i]);
        t = trim(tmp);
        n = strlen(t);
        if (t[0] == '[' && n > 1 && t[n - 1] == ']') {
            t[n - 1] = 0;
            snprintf(cur, sizeof cur, "%s", trim(t + 1));
            if (!strcasecmp(cur, section)) insert_at = (long)i + 1;
        } else if (!strcasecmp(cur, section)) {
            if ((eq = strchr(t, '=')) && eq != t) {
                *eq = 0;
                if (!strcasecmp(trim(t), key)) {
                    snprintf(buf, sizeof buf, "%s=%s", key, value);
                    free(lines[i]);
                    lines[i] = strdup(buf);
                    done = 1;
                }
            }
            if (*t) insert_at = (long)i + 1;
        }
    }
    f = fopen(host(), "w");
    if (!f) return;
    for (i = 0; i < count; i++) {
        if (!done && (long)i == insert_at) fprintf(f, "%s=%s\n", key, value);
        fprintf(f, "%s\n", lines[i]);
        free(lines[i]);
    }
    if (!done && insert_at == (long)count) fprintf(f, "%s=%s\n", key, value);
    if (!done && insert_at < 0) fprintf(f, "[%s]\n%s=%s\n", section, key, value);
    fclose(f);
    free(lines);
}

/* Host file value, malloc'd; "" when missing. */
static char *get(const char *section, const char *key)
{
    char *v = ini_get(host(), section, key);
    return v ? v : strdup("");
}

static int get_int(const char *section, const char *key)
{
    char *v = get(section, key);
    int n = atoi(v);
    free(v);
    return n;
}

static void set_int(const char *section, const char *key, int n)
{
    char buf[32];
    snprintf(buf, sizeof buf, "%d", n);
    ini_set(section, key, buf);
}

static char *beside_host(const char *name)
{
    const char *h = host(), *slash = strrchr(h, '/');
    size_t dir = slash ? (size_t)(slash - h + 1) : 0;
    char *r = malloc(dir + strlen(name) + 1);
    memcpy(r, h, dir);
    strcpy(r + dir, name);
    return r;
}

static void log_line(const char *level, const char *message)
{
    char *path = get("Host", "LogFile"), ts[32];
    time_t now = time(NULL);
    FILE *f;
    if (!*path) {
        free(path);
        path = beside_host("qbhost.log");
    }
    f = fopen(path, "a");
    free(path);
    if (!f) return;
    strftime(ts, sizeof ts, "%Y-%m-%d %H:%M:%S", localtime(&now));
    fprintf(f, "%s [%s] %s\n", ts, level, message ? message : "");
    fclose(f);
}

/* A BSTR as Mono lays it out, from UTF-8. */
static void *bstr(const char *s)
{
    size_t n = 0, len = strlen(s);
    uint16_t *out = malloc(4 + (len + 1) * 2), *w = (uint16_t *)((char *)out + 4);
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        unsigned c = *p++;
        if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p += 1; }
        w[n++] = (uint16_t)c;
    }
    w[n] = 0;
    *(uint32_t *)out = (uint32_t)(n * 2);
    return w;
}

/* Puts a host file value into a BSTR output (the old BSTR stays with the caller). */
static void out_bstr(void **target, const char *section, const char *key)
{
    char *v = get(section, key);
    *target = bstr(v);
    free(v);
}

/* ---------------- FeaturesBridge.DLL ---------------- */

void TrackLoginSync(const char *code) { log_line("Track", code); }

void updateOIISkipCount(const char *nonAdminSkipCount)
{
    set_int("RealmMgmt", "SomeoneElseSkipCount", get_int("RealmMgmt", "SomeoneElseSkipCount") + atoi(nonAdminSkipCount));
}

void GetTheAdminEmailID(void **adminEmailID) { out_bstr(adminEmailID, "Company", "AdminEmail"); }
void SetTheAdminEmailID(const char *emailID) { ini_set("Company", "AdminEmail", emailID); }

int IsOfferingIDPresentInGrants(const char *realmID, const char *offeringID)
{
    char *realm = get("Company", "RealmId"), *grants = get("Company", "Grants"), *tok;
    int found = 0;
    if (*realm && realmID && !strcmp(realm, realmID))
        for (tok = strtok(grants, ","); tok && !found; tok = strtok(NULL, ","))
            found = !strcasecmp(trim(tok), offeringID);
    free(realm);
    free(grants);
    return found;
}

void WriteUserPreferencesToDB(const char *prefName, const char *prefValue) { ini_set("UserPreferences", prefName, prefValue); }
void ReadUserDBPreferences(const char *prefName, void **prefValue) { out_bstr(prefValue, "UserPreferences", prefName); }
void UpdateBlockFlagForCF(const char *blocked) { ini_set("Company", "Blocked", blocked); }
void updateOII_REALMRECLAIMREMINDMEDATE(const char *date) { ini_set("Company", "RealmReclaimRemindMeDate", date); }

int IsTSheetsActivated(void) { return get_int("Company", "TSheets") != 0; }
int UserHasMAS(void) { return get_int("Company", "MAS") != 0; }
int IsMASEnable(void) { return get_int("Company", "MAS") != 0; }
int IsCRMConfigured(void) { return get_int("Company", "CRM") != 0; }
int IsWC3AppsConfigured(void) { return get_int("Company", "WC3Apps") != 0; }
int IsTrial(void) { return get_int("Company", "Trial") != 0; }
int IsAdminUser(void) { return get_int("User", "IsAdmin") != 0; }
int CanShowRFAEducationPopup(void) { return get_int("User", "CanShowRFAEducationPopup") != 0; }
int HasInviteBeenSentForCurrentSybaseUser(void) { return get_int("User", "InviteSent") != 0; }
char IsRFAOccurrenceOnCFOpen(void) { return get_int("Company", "RFAOccurrenceOnCFOpen") != 0; }
int GetQBMajorVersion(void) { return get_int("Company", "QBMajorVersion"); }

int GetKillSwitchValue(const char *sectionName, const char *keyName)
{
    char key[512];
    snprintf(key, sizeof key, "%s.%s", sectionName, keyName);
    return get_int("KillSwitch", key) != 0;
}

char *GetCompanyName(void) { return get("Company", "CompanyFileName"); }
char *GetCompanyNameForTemplate(void) { return get("Company", "CompanyName"); }
char *GetRealmId(void) { return get("Company", "RealmId"); }
char *GetSyncRealmId(void) { return get("Company", "SyncRealmId"); }
char *GetRealmIdBeUsedforSetUpbackup(void) { return get("Company", "SetupBackupRealmId"); }
char *GetMMAUserIdOfRealm(void) { return get("Company", "MMAUserId"); }
char *GetMMAUserIdOfRealmInSybaseNonAdminMode(void) { return get("Company", "MMAUserId"); }
char *GetUserEmailForWhichInviteWasSent(void) { return get("Company", "InviteSentTo"); }
char *GetReleaseString(void) { return get("Company", "ReleaseString"); }
char *GetActiveSku(void) { return get("Company", "ActiveSku"); }
char *GetIAMUserId(void) { return get("User", "IAMUserId"); }
char *GetIAMUserFirstName(void) { return get("User", "FirstName"); }
char *GetIAMUserLastName(void) { return get("User", "LastName"); }
char *ReadDBPreference(const char *prefName) { return get("CompanyPreferences", prefName); }

/* The company file's name without folder and extension. */
char *GetCompanyFileNameOnly(void)
{
    char *name = get("Company", "CompanyFileName"), *base = strrchr(name, '/'), *r, *dot;
    if (!base) base = strrchr(name, '\\');
    r = strdup(base ? base + 1 : name);
    if ((dot = strrchr(r, '.'))) *dot = 0;
    free(name);
    return r;
}

char *GetQBDataFolder(void)
{
    char *folder = get("Company", "QBDataFolder");
    if (*folder) return folder;
    free(folder);
    return beside_host("");
}

void GetCompanyGuid(char **companyGuid) { *companyGuid = get("Company", "CompanyGuid"); }
int DeleteString(char *ptrString) { free(ptrString); return 1; }

const char *GetCurrentUserName(void)
{
    static char name[256];
    char *v = get("User", "SybaseName");
    snprintf(name, sizeof name, "%s", v);
    free(v);
    return name;
}

void *GetQBMainWindow(void) { return NULL; }

/* The signed-in Intuit user (the [Identity] AuthId) against the realm's primary admin. */
int IsUserMMAAndSuperAdminOfRealm(int *executionStatus)
{
    char *auth = get("Identity", "AuthId"), *mma = get("Company", "MMAUserId");
    int is_mma = *auth && !strcmp(auth, mma);
    *executionStatus = *auth ? SUCCESS : OTHERS;
    free(auth);
    free(mma);
    return is_mma;
}

int IsUserMMAorCAofRealm(int *executionStatus)
{
    char *auth = get("Identity", "AuthId");
    *executionStatus = *auth ? SUCCESS : OTHERS;
    free(auth);
    return get_int("User", "MMAorCA") != 0;
}

int IsUserPartOfRealm(int *executionStatus)
{
    char *auth = get("Identity", "AuthId");
    *executionStatus = *auth ? SUCCESS : OTHERS;
    free(auth);
    return get_int("User", "PartOfRealm") != 0;
}

int GetRealmUserAssociation(void *realmUserAssociation)
{
    return get_int("User", "PartOfRealm") ? SUCCESS : OTHERS;
}

/* The value of a JSON (or single-quoted) string member named key between from and to. */
static char *json_member(const char *from, const char *to, const char *key)
{
    size_t len = (size_t)(to - from);
    char *obj = strndup(from, len), *p = strstr(obj, key), *r = NULL, q;
    if (p) {
        p += strlen(key);
        while (*p == '"' || *p == '\'' || isspace((unsigned char)*p) || *p == ':') p++;
        if (p > obj && (p[-1] == '"' || p[-1] == '\'')) {
            q = p[-1];
            r = strndup(p, strcspn(p, q == '"' ? "\"" : "'"));
        }
    }
    free(obj);
    return r;
}

static int in_list(const char *list, const char *item)
{
    char *copy = strdup(list), *tok;
    int found = 0;
    for (tok = strtok(copy, ","); tok && !found; tok = strtok(NULL, ","))
        found = !strcasecmp(trim(tok), item);
    free(copy);
    return found;
}

/* The user's Sybase roles ([User] SybaseRoles) that the DCE mapping takes to IUS roles: both lists, each entry followed by a comma. */
void CheckEligibilityOfNonAdminUserForRFA(const char *mapping, void **strUserIUSRolesForRFA, void **strUserSybaseRolesForRFA)
{
    char *roles = get("User", "SybaseRoles"), ius[2048] = "", syb[2048] = "";
    const char *p, *open = NULL;
    for (p = mapping ? mapping : ""; *p; p++) {
        if (*p == '{') open = p;
        else if (*p == '}' && open) {
            char *s = json_member(open, p, "SybaseRoleName"), *i = json_member(open, p, "IUSRoleName");
            if (s && i && in_list(roles, s)) {
                snprintf(ius + strlen(ius), sizeof ius - strlen(ius), "%s,", i);
                snprintf(syb + strlen(syb), sizeof syb - strlen(syb), "%s,", s);
            }
            free(s);
            free(i);
            open = NULL;
        }
    }
    free(roles);
    *strUserIUSRolesForRFA = bstr(ius);
    *strUserSybaseRolesForRFA = bstr(syb);
}

void CheckTheTypeOfRoleAssignedToNonAdminUser(int *hasPreCannedRole, int *hasCustomRole)
{
    *hasPreCannedRole = get_int("User", "HasPreCannedRole") != 0;
    *hasCustomRole = get_int("User", "HasCustomRole") != 0;
}

/* ---------------- DiscoManager.DLL ---------------- */

char CanLaunchFeature(const char *context, int showWarningMessage)
{
    char *v = ini_get(host(), "Disco", context);
    int can = v ? atoi(v) != 0 : 1;
    free(v);
    return (char)can;
}

/* ---------------- RealmMgmt.DLL ---------------- */

int getOIISomeOneElseSkipCount(void) { return get_int("RealmMgmt", "SomeoneElseSkipCount"); }
int getDCE_OIIUserSkipCount(void) { return get_int("RealmMgmt", "UserSkipCount"); }
int IsCFFrequencyEnabled(void) { return get_int("RealmMgmt", "CFFrequencyEnabled") != 0; }
int GetAltF4Days(void) { return get_int("RealmMgmt", "AltF4Days"); }
int GetTotalSkipDays(int gettotal) { return get_int("RealmMgmt", "TotalSkipDays"); }
int CheckSomeoneElseSkipEnabled(void) { return get_int("RealmMgmt", "SomeoneElseSkipEnabled") != 0; }
int IsSkipCountSofBlock(void) { return get_int("RealmMgmt", "SkipCountSoftBlock") != 0; }
int CheckForPayrollSubscription(void) { return get_int("Company", "Payroll") != 0; }
int GetDCEStatusOfBackButton(void) { return get_int("RealmMgmt", "BackButtonHardBlockDisabled") != 0; }
int GetIfPreroaRoaV3IsEnabledForAll(void) { return get_int("RealmMgmt", "PreroaV3ForAll") != 0; }
int CheckPreroaV3IsEnabledForAccountant(void) { return get_int("RealmMgmt", "PreroaV3ForAccountant") != 0; }
char *getNonAdminReccurrenceInDays(void) { return get("RealmMgmt", "NonAdminRecurrenceDays"); }
char *GetSimpleAuthTokenForUserMgmtService(void) { return get("RealmMgmt", "SimpleAuthToken"); }

int CheckIfUserHasExahaustedBackButton(void)
{
    return get_int("RealmMgmt", "BackButtonCount") >= get_int("RealmMgmt", "BackButtonLimit");
}

int UpdateBackButtonStatus(void)
{
    set_int("RealmMgmt", "BackButtonCount", get_int("RealmMgmt", "BackButtonCount") + 1);
    return 1;
}

void UpdateIAmNotAdminButtonCount(void)
{
    set_int("RealmMgmt", "IAmNotAdminCount", get_int("RealmMgmt", "IAmNotAdminCount") + 1);
}

/* The skip-for-now count is the company preference SKIPFORNOWCOUNT that Helper.GetSkipforNowCount_v2 reads. */
void UpdateSkipForNowCount(void)
{
    set_int("CompanyPreferences", "SKIPFORNOWCOUNT", get_int("CompanyPreferences", "SKIPFORNOWCOUNT") + 1);
}

int CheckIfSkipForNowIsExhausted(void)
{
    return get_int("CompanyPreferences", "SKIPFORNOWCOUNT") >= get_int("RealmMgmt", "SkipForNowLimit");
}

/* Fills each value the host file holds; the others keep the caller's defaults. */
int OIIRealmMgt_readDCEValues(int *someElseMaxSkipCount, int *someOneElseRemindDays, int *someoneElseSkipEnabled, int *adminSkipDaysMax, int *isLimitedSkipEnabledAdmin)
{
    const char *keys[] = { "SomeElseMaxSkipCount", "SomeOneElseRemindDays", "SomeoneElseSkipEnabled", "AdminSkipDaysMax", "LimitedSkipForAdmin" };
    int *values[] = { someElseMaxSkipCount, someOneElseRemindDays, someoneElseSkipEnabled, adminSkipDaysMax, isLimitedSkipEnabledAdmin };
    int i;
    for (i = 0; i < 5; i++) {
        char *v = ini_get(host(), "RealmMgmt", keys[i]);
        if (v) *values[i] = atoi(v);
        free(v);
    }
    return 1;
}

static int base64(const char *email, const char *timestamp, char *out, size_t room)
{
    static const char digits[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    size_t len = strlen(email) + 1 + strlen(timestamp), i, o = 0;
    char *in = malloc(len + 1);
    sprintf(in, "%s|%s", email, timestamp);
    if ((len + 2) / 3 * 4 >= room) { free(in); return 0; }
    for (i = 0; i < len; i += 3) {
        unsigned n = (unsigned char)in[i] << 16 | (i + 1 < len ? (unsigned char)in[i + 1] << 8 : 0) | (i + 2 < len ? (unsigned char)in[i + 2] : 0);
        out[o++] = digits[n >> 18 & 63];
        out[o++] = digits[n >> 12 & 63];
        out[o++] = i + 1 < len ? digits[n >> 6 & 63] : '=';
        out[o++] = i + 2 < len ? digits[n & 63] : '=';
    }
    out[o] = 0;
    free(in);
    return 1;
}

/* Both payloads, or FALSE when there is no admin e-mail or a payload would not fit the 1024-character buffers. */
int GetEncryptedPayloadToSendEmail(const char *adminEmailId, const char *userEmailId, const char *timestamp, char *userEncryptedContent, char *adminEncryptedContent)
{
    if (!adminEmailId || !*adminEmailId || !timestamp) return 0;
    return base64(userEmailId ? userEmailId : "", timestamp, userEncryptedContent, 1025) &&
           base64(adminEmailId, timestamp, adminEncryptedContent, 1025);
}

void GetCFOriginVersion(int *nMajorVer, int *nMinorVer)
{
    *nMajorVer = get_int("Company", "CFOriginMajor");
    *nMinorVer = get_int("Company", "CFOriginMinor");
}

void GetRealmCreatedDate(void **realmCreatedDate) { out_bstr(realmCreatedDate, "Company", "RealmCreatedDate"); }
void GetRealmReclaimDate(void **realmReclaimDate) { out_bstr(realmReclaimDate, "Company", "RealmReclaimDate"); }

/* ---------------- QBONLI32.DLL: the company preferences ---------------- */

void WritePreferencesToDB(const char *prefName, const char *prefValue, int bEncrypt) { ini_set("CompanyPreferences", prefName, prefValue); }

void ReadPreferencesFromDB(const char *prefName, char *prefValue, int bEncrypt)
{
    char *v = get("CompanyPreferences", prefName);
    strcpy(prefValue, v);
    free(v);
}

/* ---------------- kernel32 ---------------- */

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *retVal, int size, const char *filePath)
{
    char *v = ini_get(filePath ? filePath : "", section, key);
    if (size <= 0) { free(v); return 0; }
    snprintf(retVal, (size_t)size, "%s", v ? v : (def ? def : ""));
    free(v);
    return (int)strlen(retVal);
}
