// Stand-in for the vendor's native library FenleViaAPI_x64 and the market-data service behind it,
// neither of which can be had here. It exports the calls that FenleViaAPI makes through ApiC, with
// the struct layouts of Struct.cs and the codes of OptionEnums.EQErr, and computes every answer from
// the call's input and its data file, data.csv (code,indicator,date,value), in the server-list folder.
#define getdate system_getdate  // glibc declares a getdate of its own; the export below takes the name
#include <dlfcn.h>
#include <algorithm>
#include <cerrno>
#include <cmath>
#include <condition_variable>
#include <cstdint>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <fstream>
#include <functional>
#include <map>
#include <memory>
#include <mutex>
#include <set>
#include <sstream>
#include <string>
#include <thread>
#include <vector>
#undef getdate

#define EXPORT extern "C" __attribute__((visibility("default")))

enum EQErr
{
    EQERR_SECUSS = 0,
    EQERR_NO_DATA = 10000009,
    EQERR_GETSERVERLIST_FAIL = 10000014,
    EQERR_NO_LOGIN = 10001001,
    EQERR_IS_LOGIN = 10001013,
    EQERR_NEED_ACTIVATE = 10001014,
    EQERR_INPARAM_EMPTY = 10003001,
    EQERR_PARAM_ERR = 10003003,
    EQERR_START_DATE_ERR = 10003004,
    EQERR_END_DATE_ERR = 10003005,
    EQERR_START_BIGTHAN_END = 10003006,
    EQERR_DATE_ERR = 10003007,
    EQERR_CODE_INVALIED = 10003008,
    EQERR_INDICATOR_INVALIED = 10003010,
    EQERR_USERNAME_EMPTY = 10003011,
    EQERR_PASSWORD_EMPTY = 10003012,
    EQERR_NO_SUPPORT_ORDERINFO = 10003021,
};
enum EQVarType { Type_Null = 0, Type_Int = 6, Type_Int64 = 8, Type_Double = 11, Type_AsciiString = 13 };
enum EQMsgType { Type_Response = 1, Type_PartialResponse = 2 };
enum OperateType { DEFAULT = 0, BUY, SELL, PURCHASE, REDEMPTION };
enum CfnMode { StartToEnd = 1, EndCount };

struct EQLOGININFO { char UserName[255]; char Password[255]; };
struct EQCHAR { char* pChar; unsigned Size; };
struct EQCHARARRAY { EQCHAR* pCharArray; unsigned Size; };
struct EQVARIENT
{
    int Vartype;
    union { int Val_Int; int64_t Val_Int64; double Val_Double; } UnionValue;
    EQCHAR Eqchar;
};
struct EQVARIENTARRAY { EQVARIENT* pEQVarient; unsigned Size; };
struct EQDATA { EQCHARARRAY CodeArray, IndicatorArray, DateArray; EQVARIENTARRAY ValueArray; };
struct EQCtrData { int Row, Column; EQCHARARRAY IndicatorArray; EQVARIENTARRAY ValueArray; };
struct EQMSG { int Version, MsgType, Err, RequestID, SerialID; EQDATA* pEQData; };
struct ORDERINFO { char Code[20]; double Volume; float Price; int Date, Time, Optype; float Cost, Rate; int Reserve; };

typedef void (*ILogCallback)(const char* strLog);
typedef void (*IDataCallback)(void* pData, void* pUserParam);
typedef std::vector<std::string> Strs;

// The data file: codes and indicators as it writes them, in the order they first appear; dates sorted.
struct Data
{
    Strs codes, indicators, dates;
    std::map<std::string, std::map<std::string, std::map<std::string, std::string>>> values;  // CODE -> INDICATOR -> date -> value
};

struct Subscription { std::thread thread; std::mutex mutex; std::condition_variable wake; bool ended = false; };

struct Portfolio { std::string code, name; double cash; std::map<std::string, double> held; };

static std::mutex g_mutex;  // every exported call holds it
static std::string g_dir = "lib", g_user, g_activated, g_proxy;
static std::shared_ptr<const Data> g_data;  // replaced only after every subscription has ended
static std::map<void*, bool> g_handed;      // results handed out and not released: true for EQCtrData
static std::map<int, std::shared_ptr<Subscription>> g_subs;
static int g_serial = 0;
static IDataCallback g_callback = nullptr;
static std::vector<Portfolio> g_portfolios;

// ---- text, options and dates

static std::string text(const char* s) { return s ? s : ""; }

static std::string upper(std::string s)
{
    for (char& c : s) c = (char)toupper((unsigned char)c);
    return s;
}

static std::string trim(const std::string& s)
{
    size_t b = s.find_first_not_of(" \t\r\n"), e = s.find_last_not_of(" \t\r\n");
    return b == std::string::npos ? "" : s.substr(b, e - b + 1);
}

static Strs split(const char* s)
{
    Strs items;
    std::istringstream in(text(s));
    for (std::string item; std::getline(in, item, ',');)
        if (!trim(item).empty()) items.push_back(trim(item));
    return items;
}

static size_t index_of(const Strs& items, const std::string& s)
{
    for (size_t n = 0; n < items.size(); n++)
        if (upper(items[n]) == upper(s)) return n;
    return std::string::npos;
}

// The value of Key in "Key=Value,Key=Value", keys without regard to case; "" where it is absent.
static std::string opt(const char* options, const std::string& key)
{
    for (const std::string& item : split(options))
    {
        size_t eq = item.find('=');
        if (eq != std::string::npos && upper(trim(item.substr(0, eq))) == upper(key)) return trim(item.substr(eq + 1));
    }
    return "";
}

static long days_from_civil(long y, long m, long d)
{
    y -= m <= 2;
    long era = (y >= 0 ? y : y - 399) / 400, yoe = y - era * 400;
    long doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
    return era * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + doy - 719468;
}

static std::string civil(long z)
{
    z += 719468;
    long era = (z >= 0 ? z : z - 146096) / 146097, doe = z - era * 146097;
    long yoe = (doe - doe / 1460 + doe / 36524 - doe / 146096) / 365;
    long doy = doe - (365 * yoe + yoe / 4 - yoe / 100), mp = (5 * doy + 2) / 153;
    long d = doy - (153 * mp + 2) / 5 + 1, m = mp + (mp < 10 ? 3 : -9);
    char buf[64];
    snprintf(buf, sizeof buf, "%04ld-%02ld-%02ld", yoe + era * 400 + (m <= 2), m, d);
    return buf;
}

// YYYY-MM-DD or YYYYMMDD, a real calendar date.
static bool parse_date(const std::string& s, long& day)
{
    std::string t = trim(s);
    if (t.size() == 10 && t[4] == '-' && t[7] == '-') t = t.substr(0, 4) + t.substr(5, 2) + t.substr(8, 2);
    if (t.size() != 8 || t.find_first_not_of("0123456789") != std::string::npos) return false;
    day = days_from_civil(std::stol(t.substr(0, 4)), std::stol(t.substr(4, 2)), std::stol(t.substr(6, 2)));
    return civil(day) == t.substr(0, 4) + "-" + t.substr(4, 2) + "-" + t.substr(6, 2);
}

static bool trading(long day)  // Monday to Friday; day 0, 1970-01-01, was a Thursday
{
    long weekday = ((day % 7) + 11) % 7;
    return weekday != 0 && weekday != 6;
}

static int bounds(const std::string& startDate, const std::string& endDate, long& from, long& to)
{
    if (!parse_date(startDate, from)) return EQERR_START_DATE_ERR;
    if (!parse_date(endDate, to)) return EQERR_END_DATE_ERR;
    return from > to ? EQERR_START_BIGTHAN_END : EQERR_SECUSS;
}

static int days(const char* startDate, const char* endDate, Strs& dates)
{
    long from, to;
    if (int err = bounds(text(startDate), text(endDate), from, to)) return err;
    for (long day = from; day <= to; day++)
        if (trading(day)) dates.push_back(civil(day));
    return EQERR_SECUSS;
}

// ---- the data file

static std::shared_ptr<const Data> load(const std::string& path)
{
    std::ifstream in(path);
    auto data = std::make_shared<Data>();
    std::set<std::string> dates;
    for (std::string line; std::getline(in, line);)
    {
        std::istringstream fields(line);
        std::string code, indicator, date, value;
        long day;
        if (!std::getline(fields, code, ',') || !std::getline(fields, indicator, ',') || !std::getline(fields, date, ',') || !parse_date(date, day)) continue;
        std::getline(fields, value);
        auto& byIndicator = data->values[upper(trim(code))];
        if (byIndicator.empty()) data->codes.push_back(trim(code));
        if (index_of(data->indicators, trim(indicator)) == std::string::npos) data->indicators.push_back(trim(indicator));
        byIndicator[upper(trim(indicator))][civil(day)] = trim(value);
        dates.insert(civil(day));
    }
    data->dates.assign(dates.begin(), dates.end());
    return data->dates.empty() ? nullptr : data;
}

static std::string server_list_folder()
{
    if (!g_dir.empty() && g_dir[0] == '/') return g_dir;
    Dl_info info;
    dladdr((void*)&server_list_folder, &info);
    std::string lib = info.dli_fname;
    return lib.substr(0, lib.rfind('/') + 1) + g_dir;
}

// The record of (code, indicator) with the latest date on or before date; "" where there is none.
static std::string value_at(const std::string& code, const std::string& indicator, const std::string& date)
{
    auto c = g_data->values.find(upper(code));
    if (c == g_data->values.end()) return "";
    auto i = c->second.find(upper(indicator));
    if (i == c->second.end()) return "";
    auto v = i->second.upper_bound(date);
    return v == i->second.begin() ? "" : std::prev(v)->second;
}

static std::string latest() { return g_data->dates.back(); }

static int check(const Strs& codes, const Strs& indicators)
{
    for (const std::string& code : codes)
        if (!g_data->values.count(upper(code))) return EQERR_CODE_INVALIED;
    for (const std::string& indicator : indicators)
        if (index_of(g_data->indicators, indicator) == std::string::npos) return EQERR_INDICATOR_INVALIED;
    return EQERR_SECUSS;
}

static int lists(const char* codes, const char* indicators, Strs& c, Strs& i)
{
    c = split(codes);
    i = split(indicators);
    return c.empty() || i.empty() ? EQERR_INPARAM_EMPTY : check(c, i);
}

static int day_or_latest(const std::string& s, std::string& date)
{
    long day;
    if (trim(s).empty()) date = latest();
    else if (parse_date(s, day)) date = civil(day);
    else return EQERR_DATE_ERR;
    return EQERR_SECUSS;
}

static int trade_date(const char* options, std::string& date) { return day_or_latest(opt(options, "TradeDate"), date); }

// The indicators that the data file holds for the codes, in its order.
static Strs held(const Strs& codes)
{
    Strs indicators;
    for (const std::string& indicator : g_data->indicators)
        for (const std::string& code : codes)
            if (g_data->values.at(upper(code)).count(upper(indicator)) && index_of(indicators, indicator) == std::string::npos) indicators.push_back(indicator);
    return indicators;
}

// As lists, with every indicator that the data file holds for the codes.
static int held_lists(const char* codes, Strs& c, Strs& i)
{
    c = split(codes);
    if (c.empty()) return EQERR_INPARAM_EMPTY;
    if (int err = check(c, {})) return err;
    i = held(c);
    return EQERR_SECUSS;
}

// The dates on which the data file holds a record of the codes (of the indicators, where any are given).
static Strs record_dates(const Strs& codes, const Strs& indicators)
{
    std::set<std::string> dates;
    for (const std::string& code : codes)
        for (const auto& byIndicator : g_data->values.at(upper(code)))
            if (indicators.empty() || index_of(indicators, byIndicator.first) != std::string::npos)
                for (const auto& record : byIndicator.second) dates.insert(record.first);
    return Strs(dates.begin(), dates.end());
}

// The securities whose SECTOR value at date is sector.
static Strs members(const std::string& sector, const std::string& date)
{
    Strs codes;
    for (const std::string& code : g_data->codes)
        if (upper(value_at(code, "SECTOR", date)) == upper(trim(sector))) codes.push_back(code);
    return codes;
}

// ---- results

static char* copy(const std::string& s) { return (char*)memcpy(malloc(s.size() + 1), s.c_str(), s.size() + 1); }

static EQCHARARRAY chars(const Strs& strs)
{
    EQCHARARRAY a{(EQCHAR*)calloc(strs.size() + 1, sizeof(EQCHAR)), (unsigned)strs.size()};
    for (size_t n = 0; n < strs.size(); n++) a.pCharArray[n] = EQCHAR{copy(strs[n]), (unsigned)strs[n].size() + 1};
    return a;
}

// A whole number is an int (an int64 where it does not fit), one with a decimal point a double, other text a string.
static EQVARIENT variant(const std::string& s)
{
    EQVARIENT v{};
    size_t digits = 0, points = 0, others = 0;
    for (size_t n = s[0] == '-'; n < s.size(); n++)
    {
        if (isdigit((unsigned char)s[n])) digits++;
        else if (s[n] == '.') points++;
        else others++;
    }
    errno = 0;
    long long whole = points ? 0 : strtoll(s.c_str(), nullptr, 10);
    if (s.empty()) v.Vartype = Type_Null;
    else if (others || !digits || points > 1 || errno) v = EQVARIENT{Type_AsciiString, {}, EQCHAR{copy(s), (unsigned)s.size() + 1}};
    else if (points)
    {
        v.Vartype = Type_Double;
        v.UnionValue.Val_Double = strtod(s.c_str(), nullptr);
    }
    else if (whole == (int)whole)
    {
        v.Vartype = Type_Int;
        v.UnionValue.Val_Int = (int)whole;
    }
    else
    {
        v.Vartype = Type_Int64;
        v.UnionValue.Val_Int64 = whole;
    }
    return v;
}

static EQVARIENTARRAY variants(size_t n) { return EQVARIENTARRAY{(EQVARIENT*)calloc(n + 1, sizeof(EQVARIENT)), (unsigned)n}; }

// Values at codes x indicators x dates * dateIndex + indicators * codeIndex + indicatorIndex, as EQDATA.Operator reads them.
static EQDATA* make_data(const Strs& codes, const Strs& indicators, const Strs& dates, std::function<std::string(size_t, size_t, size_t)> cell)
{
    EQDATA* data = new EQDATA{chars(codes), chars(indicators), chars(dates), variants(codes.size() * indicators.size() * dates.size())};
    for (size_t d = 0; d < dates.size(); d++)
        for (size_t c = 0; c < codes.size(); c++)
            for (size_t i = 0; i < indicators.size(); i++) data->ValueArray.pEQVarient[(d * codes.size() + c) * indicators.size() + i] = variant(cell(c, i, d));
    return data;
}

static EQDATA* cube(const Strs& codes, const Strs& indicators, const Strs& dates)
{
    return make_data(codes, indicators, dates, [&](size_t c, size_t i, size_t d) { return value_at(codes[c], indicators[i], dates[d]); });
}

// Values row by row, at Column * row + column, as EQCtrData.Operator reads them.
static EQCtrData* make_table(const Strs& columns, size_t rows, std::function<std::string(size_t, size_t)> cell)
{
    EQCtrData* table = new EQCtrData{(int)rows, (int)columns.size(), chars(columns), variants(rows * columns.size())};
    for (size_t r = 0; r < rows; r++)
        for (size_t c = 0; c < columns.size(); c++) table->ValueArray.pEQVarient[r * columns.size() + c] = variant(cell(r, c));
    return table;
}

static void free_chars(EQCHARARRAY& a)
{
    for (unsigned n = 0; n < a.Size; n++) free(a.pCharArray[n].pChar);
    free(a.pCharArray);
}

static void free_values(EQVARIENTARRAY& a)
{
    for (unsigned n = 0; n < a.Size; n++) free(a.pEQVarient[n].Eqchar.pChar);
    free(a.pEQVarient);
}

static void free_data(EQDATA* data)
{
    free_chars(data->CodeArray);
    free_chars(data->IndicatorArray);
    free_chars(data->DateArray);
    free_values(data->ValueArray);
    delete data;
}

static int hand_out(EQDATA* data, void** out)
{
    g_handed[*out = data] = false;
    return EQERR_SECUSS;
}

static int hand_out(EQCtrData* table, void** out)
{
    g_handed[*out = table] = true;
    return EQERR_SECUSS;
}

// ---- sign-in and settings

// Holds the stand-in's lock for one call; true while signed in.
struct Session
{
    std::lock_guard<std::mutex> lock{g_mutex};
    explicit operator bool() const { return !g_user.empty(); }
};

static int logged(ILogCallback callback, const char* call, int err, const std::string& done)
{
    std::string line = std::string(call) + ": " + (err ? "error " + std::to_string(err) : done);
    if (callback) callback(line.c_str());
    return err;
}

static int account(const EQLOGININFO* info, std::string& user)
{
    user = std::string(info->UserName, strnlen(info->UserName, sizeof info->UserName));
    if (user.empty()) return EQERR_USERNAME_EMPTY;
    return info->Password[0] ? EQERR_SECUSS : EQERR_PASSWORD_EMPTY;
}

static void end(const std::shared_ptr<Subscription>& sub)
{
    {
        std::lock_guard<std::mutex> lock(sub->mutex);
        sub->ended = true;
    }
    sub->wake.notify_all();
    if (sub->thread.get_id() == std::this_thread::get_id()) sub->thread.detach();
    else sub->thread.join();
}

static void end_all()
{
    for (auto& sub : g_subs) end(sub.second);
    g_subs.clear();
}

EXPORT int start(const EQLOGININFO* pLoginInfo, const char* options, ILogCallback pCallback)
{
    Session session;
    std::string user = g_activated;
    int err = session && opt(options, "ForceLogin") != "1" ? EQERR_IS_LOGIN
              : pLoginInfo                                 ? account(pLoginInfo, user)
              : user.empty()                               ? EQERR_NEED_ACTIVATE
                                                           : EQERR_SECUSS;
    std::shared_ptr<const Data> data = err ? nullptr : load(server_list_folder() + "/data.csv");
    if (!err && !data) err = EQERR_GETSERVERLIST_FAIL;
    if (!err)
    {
        end_all();
        g_data = data;
        g_user = user;
    }
    return logged(pCallback, "start", err, "signed in as " + user);
}

EXPORT int stop()
{
    Session session;
    if (!session) return EQERR_NO_LOGIN;
    end_all();
    g_user.clear();
    return EQERR_SECUSS;
}

EXPORT int manualactivate(const EQLOGININFO* pLoginInfo, const char* options, ILogCallback pCallback)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    std::string user;
    int err = pLoginInfo ? account(pLoginInfo, user) : EQERR_INPARAM_EMPTY;
    if (!err) g_activated = user;
    return logged(pCallback, "manualactivate", err, "activated " + user);
}

EXPORT int setproxy(int type, const char* proxyip, unsigned short proxyPort, int verify, const char* proxyUser, const char* proxyPwd)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (type == 0) return EQERR_SECUSS;
    if (trim(text(proxyip)).empty() || proxyPort == 0) return EQERR_PARAM_ERR;
    g_proxy = trim(proxyip) + ":" + std::to_string(proxyPort);
    return EQERR_SECUSS;
}

EXPORT void setserverlistdir(const char* dirPath)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (dirPath) g_dir = dirPath;
}

EXPORT int setcallback(IDataCallback pCallback)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    g_callback = pCallback;
    return EQERR_SECUSS;
}

EXPORT int releasedata(void* pEqData)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    if (!pEqData) return EQERR_INPARAM_EMPTY;
    auto handed = g_handed.find(pEqData);
    if (handed == g_handed.end()) return EQERR_PARAM_ERR;
    if (handed->second)
    {
        EQCtrData* table = (EQCtrData*)pEqData;
        free_chars(table->IndicatorArray);
        free_values(table->ValueArray);
        delete table;
    }
    else free_data((EQDATA*)pEqData);
    g_handed.erase(handed);
    return EQERR_SECUSS;
}

// ---- data queries

EXPORT int csd(const char* codes, const char* indicators, const char* startDate, const char* endDate, const char* options, void** pEqData)
{
    Session session;
    Strs c, i, dates;
    if (!session) return EQERR_NO_LOGIN;
    if (int err = lists(codes, indicators, c, i)) return err;
    if (int err = days(startDate, endDate, dates)) return err;
    return dates.empty() ? EQERR_NO_DATA : hand_out(cube(c, i, dates), pEqData);
}

EXPORT int csc(const char* codes, const char* indicators, const char* startDate, const char* endDate, const char* options, void** pEqData)
{
    return csd(codes, indicators, startDate, endDate, options, pEqData);
}

EXPORT int cmc(const char* codes, const char* indicators, const char* startDate, const char* endDate, const char* options, void** pEqData)
{
    return csd(codes, indicators, startDate, endDate, options, pEqData);
}

EXPORT int chmc(const char* codes, const char* indicators, const char* startDate, const char* endDate, const char* options, void** pEqData)
{
    return csd(codes, indicators, startDate, endDate, options, pEqData);
}

EXPORT int css(const char* codes, const char* indicators, const char* options, void** pEqData)
{
    Session session;
    Strs c, i;
    std::string date;
    if (!session) return EQERR_NO_LOGIN;
    if (int err = lists(codes, indicators, c, i)) return err;
    if (int err = trade_date(options, date)) return err;
    return hand_out(cube(c, i, {date}), pEqData);
}

EXPORT int csqsnapshot(const char* codes, const char* indicators, const char* options, void** pEqData)
{
    return css(codes, indicators, options, pEqData);
}

EXPORT int chqsnapshot(const char* blockCodes, const char* indicators, const char* options, void** pEqData)
{
    return css(blockCodes, indicators, options, pEqData);
}

EXPORT int edbquery(const char* edbIDs, const char* indicators, const char* options, void** pEqData)
{
    return css(edbIDs, indicators, options, pEqData);
}

EXPORT int cses(const char* blockCodes, const char* indicators, const char* options, void** pEqData)
{
    return css(blockCodes, indicators, options, pEqData);
}

EXPORT int edb(const char* edbIDs, const char* options, void** pEqData)
{
    Session session;
    Strs c, i;
    if (!session) return EQERR_NO_LOGIN;
    if (int err = held_lists(edbIDs, c, i)) return err;
    return hand_out(cube(c, i, record_dates(c, {})), pEqData);
}

EXPORT int sector(const char* pukeyCode, const char* tradeDate, const char* options, void** pEqData)
{
    Session session;
    std::string date;
    if (!session) return EQERR_NO_LOGIN;
    if (trim(text(pukeyCode)).empty()) return EQERR_INPARAM_EMPTY;
    if (int err = day_or_latest(text(tradeDate), date)) return err;
    Strs codes = members(pukeyCode, date);
    return codes.empty() ? EQERR_NO_DATA : hand_out(cube(codes, {"NAME"}, {date}), pEqData);
}

// The pool's codes, a sector code standing for its members at TradeDate, for which every clause
// "[k] op number" of the conditions, joined by " and ", holds at TradeDate.
EXPORT int cps(const char* codes, const char* indicators, const char* conditions, const char* options, void** pEqData)
{
    Session session;
    Strs pool, i = split(indicators), kept;
    std::string date, all = text(conditions);
    if (!session) return EQERR_NO_LOGIN;
    if (split(codes).empty() || i.empty()) return EQERR_INPARAM_EMPTY;
    if (int err = trade_date(options, date)) return err;
    for (const std::string& code : split(codes))
    {
        Strs m = members(code, date);
        if (m.empty()) m.push_back(code);
        pool.insert(pool.end(), m.begin(), m.end());
    }
    if (int err = check(pool, i)) return err;

    struct Clause { size_t k; std::string op; double number; };
    std::vector<Clause> clauses;
    for (size_t from = 0; !trim(all).empty() && from <= all.size();)
    {
        size_t to = std::min(upper(all).find(" AND ", from), all.size()), k = 0;
        std::string clause = trim(all.substr(from, to - from)), ops[] = {">=", "<=", ">", "<", "="};
        char op[3] = "";
        double number;
        int used = -1;
        sscanf(clause.c_str(), "[%zu] %2[<>=] %lf%n", &k, op, &number, &used);
        if (used != (int)clause.size() || k < 1 || k > i.size() || std::find(std::begin(ops), std::end(ops), op) == std::end(ops)) return EQERR_PARAM_ERR;
        clauses.push_back(Clause{k - 1, op, number});
        from = to + 5;
    }
    for (const std::string& code : pool)
    {
        bool holds = true;
        for (const Clause& clause : clauses)
        {
            std::string value = value_at(code, i[clause.k], date);
            char* end;
            double x = strtod(value.c_str(), &end);
            const std::string& op = clause.op;
            holds = holds && !value.empty() && !*end &&
                    (op == ">" ? x > clause.number : op == ">=" ? x >= clause.number : op == "<" ? x < clause.number : op == "<=" ? x <= clause.number : x == clause.number);
        }
        if (holds) kept.push_back(code);
    }
    return hand_out(cube(kept, i, {date}), pEqData);
}

EXPORT int tradedates(const char* startDate, const char* endDate, const char* options, void** pEqData)
{
    Session session;
    Strs dates;
    if (!session) return EQERR_NO_LOGIN;
    if (int err = days(startDate, endDate, dates)) return err;
    return hand_out(cube({}, {}, dates), pEqData);
}

EXPORT int tradedatesnum(const char* startDate, const char* endDate, const char* options, int* num)
{
    Session session;
    Strs dates;
    if (!session) return EQERR_NO_LOGIN;
    if (int err = days(startDate, endDate, dates)) return err;
    *num = (int)dates.size();
    return EQERR_SECUSS;
}

// The trading day offDay trading days from tradeDate; offDay 0 gives tradeDate, or the trading day before it.
EXPORT int getdate(const char* tradeDate, int offDay, const char* options, void** pEqData)
{
    Session session;
    long day;
    if (!session) return EQERR_NO_LOGIN;
    if (!parse_date(text(tradeDate), day)) return EQERR_DATE_ERR;
    while (offDay == 0 && !trading(day)) day--;
    for (int n = std::abs(offDay); n > 0;)
        if (trading(day += offDay < 0 ? -1 : 1)) n--;
    return hand_out(cube({}, {}, {civil(day)}), pEqData);
}

// A row for each date on which the data file holds a record of name, the indicators as columns.
EXPORT int ctr(const char* ctrName, const char* indicators, const char* options, void** pEqCtrData)
{
    Session session;
    Strs c, i;
    if (!session) return EQERR_NO_LOGIN;
    if (int err = lists(ctrName, indicators, c, i)) return err;
    Strs dates = record_dates({c[0]}, {});
    return hand_out(make_table(i, dates.size(), [&](size_t r, size_t k) { return value_at(c[0], i[k], dates[r]); }), pEqCtrData);
}

EXPORT int datastatistics(const char* funcname, const char* indicators, const char* options, void** pEqCtrData)
{
    return ctr(funcname, indicators, options, pEqCtrData);
}

// A row for each code, the indicators as columns, at TradeDate.
static int rows(const Strs& c, const Strs& i, const char* options, void** pEqCtrData)
{
    std::string date;
    if (int err = trade_date(options, date)) return err;
    return hand_out(make_table(i, c.size(), [&](size_t r, size_t k) { return value_at(c[r], i[k], date); }), pEqCtrData);
}

EXPORT int cfc(const char* codes, const char* indicators, const char* options, void** pEqCfcData)
{
    Session session;
    Strs c, i;
    if (!session) return EQERR_NO_LOGIN;
    if (int err = lists(codes, indicators, c, i)) return err;
    return rows(c, i, options, pEqCfcData);
}

EXPORT int cec(const char* codes, const char* options, void** pEqCtrData)
{
    Session session;
    Strs c, i;
    if (!session) return EQERR_NO_LOGIN;
    if (int err = held_lists(codes, c, i)) return err;
    return rows(c, i, options, pEqCtrData);
}

// ---- pushed data and news

// From a thread of its own, pushes codes x indicators x dates to the callback (or setcallback's), once
// for a Type_Response, else once at once and then once a second until the subscription ends.
static int subscribe(const Strs& codes, const Strs& indicators, const Strs& dates, int msgType, IDataCallback callback, void* pUserParam, int* nErrorID)
{
    if (!callback) callback = g_callback;
    if (!callback)
    {
        *nErrorID = EQERR_INPARAM_EMPTY;
        return 0;
    }
    int serial = ++g_serial;
    auto sub = std::make_shared<Subscription>();
    sub->thread = std::thread([=] {
        std::unique_lock<std::mutex> lock(sub->mutex);
        while (!sub->ended)
        {
            lock.unlock();
            EQDATA* data = cube(codes, indicators, dates);
            EQMSG msg{0, msgType, EQERR_SECUSS, serial, serial, data};
            callback(&msg, pUserParam);
            free_data(data);
            lock.lock();
            if (msgType == Type_Response) break;
            sub->wake.wait_for(lock, std::chrono::seconds(1), [&] { return sub->ended; });
        }
    });
    g_subs[serial] = sub;
    *nErrorID = EQERR_SECUSS;
    return serial;
}

EXPORT int csq(const char* codes, const char* indicators, const char* options, IDataCallback pCallback, void* pUserParam, int* nErrorID)
{
    Session session;
    Strs c, i;
    std::string date;
    *nErrorID = !session ? EQERR_NO_LOGIN : lists(codes, indicators, c, i);
    if (!*nErrorID) *nErrorID = trade_date(options, date);
    return *nErrorID ? 0 : subscribe(c, i, {latest()}, Type_PartialResponse, pCallback, pUserParam, nErrorID);
}

EXPORT int chq(const char* blockCodes, const char* indicators, const char* options, IDataCallback pCallback, void* pUserParam, int* nErrorID)
{
    return csq(blockCodes, indicators, options, pCallback, pUserParam, nErrorID);
}

EXPORT int cnq(const char* codes, const char* content, const char* options, IDataCallback pCallback, void* pUserParam, int* nErrorID)
{
    return csq(codes, content, options, pCallback, pUserParam, nErrorID);
}

EXPORT int cst(const char* codes, const char* indicators, const char* startDate, const char* endDate, const char* options, IDataCallback pCallback, void* pUserParam, int* nErrorID)
{
    Session session;
    Strs c, i, dates;
    *nErrorID = !session ? EQERR_NO_LOGIN : lists(codes, indicators, c, i);
    if (!*nErrorID) *nErrorID = days(startDate, endDate, dates);
    if (!*nErrorID && dates.empty()) *nErrorID = EQERR_NO_DATA;
    return *nErrorID ? 0 : subscribe(c, i, dates, Type_Response, pCallback, pUserParam, nErrorID);
}

EXPORT int csqcancel(int serialID)
{
    std::lock_guard<std::mutex> lock(g_mutex);
    auto sub = g_subs.find(serialID);
    if (sub == g_subs.end()) return EQERR_PARAM_ERR;
    end(sub->second);
    g_subs.erase(sub);
    return EQERR_SECUSS;
}

EXPORT int chqcancel(int serialID) { return csqcancel(serialID); }

EXPORT int cnqcancel(int serialID) { return csqcancel(serialID); }

// StartToEnd: the dates from StartDate to EndDate that hold a record of the codes and contents;
// EndCount: the last Count of them on or before EndDate.
EXPORT int cfn(const char* codes, const char* content, int mode, const char* options, void** pEqData)
{
    Session session;
    Strs c, i, dates;
    long from = 0, to, count = 0;
    if (!session) return EQERR_NO_LOGIN;
    if (int err = lists(codes, content, c, i)) return err;
    if (mode == StartToEnd)
    {
        if (int err = bounds(opt(options, "StartDate"), opt(options, "EndDate"), from, to)) return err;
    }
    else if (mode == EndCount)
    {
        if (!parse_date(opt(options, "EndDate"), to)) return EQERR_END_DATE_ERR;
        if ((count = atol(opt(options, "Count").c_str())) < 1) return EQERR_PARAM_ERR;
    }
    else return EQERR_PARAM_ERR;
    for (const std::string& date : record_dates(c, i))
        if (date <= civil(to) && (mode == EndCount || date >= civil(from))) dates.push_back(date);
    if (count && (long)dates.size() > count) dates.erase(dates.begin(), dates.end() - count);
    return dates.empty() ? EQERR_NO_DATA : hand_out(cube(c, i, dates), pEqData);
}

// What can be asked for: every code and every indicator of the data file.
EXPORT int cfnquery(const char* options, void** pEqData)
{
    Session session;
    if (!session) return EQERR_NO_LOGIN;
    return hand_out(cube(g_data->codes, g_data->indicators, {}), pEqData);
}

// ---- portfolios, kept in memory for the life of the process

static Portfolio* portfolio(const char* combinCode)
{
    for (Portfolio& p : g_portfolios)
        if (upper(p.code) == upper(trim(text(combinCode)))) return &p;
    return nullptr;
}

static std::string number(const char* format, double x)
{
    char buf[64];
    snprintf(buf, sizeof buf, format, x);
    return buf;
}

EXPORT int pcreate(const char* combinCode, const char* combinName, long long initialFound, const char* remark, const char* options)
{
    Session session;
    if (!session) return EQERR_NO_LOGIN;
    if (trim(text(combinCode)).empty() || trim(text(combinName)).empty()) return EQERR_INPARAM_EMPTY;
    if (portfolio(combinCode)) return EQERR_PARAM_ERR;
    g_portfolios.push_back(Portfolio{trim(combinCode), trim(combinName), (double)initialFound, {}});
    return EQERR_SECUSS;
}

// A call's orders all take effect, or none.
EXPORT int porder(const ORDERINFO* pOrderInfo, int orderInfoSize, const char* combinCode, const char* remark, const char* options)
{
    Session session;
    if (!session) return EQERR_NO_LOGIN;
    if (!pOrderInfo || orderInfoSize < 1) return EQERR_INPARAM_EMPTY;
    Portfolio* p = portfolio(combinCode);
    if (!p) return EQERR_PARAM_ERR;
    Portfolio next = *p;
    for (const ORDERINFO* o = pOrderInfo; o < pOrderInfo + orderInfoSize; o++)
    {
        size_t known = index_of(g_data->codes, std::string(o->Code, strnlen(o->Code, sizeof o->Code)));
        if (known == std::string::npos) return EQERR_CODE_INVALIED;
        double& held = next.held[g_data->codes[known]];
        if (o->Optype == BUY || o->Optype == PURCHASE)
        {
            held += o->Volume;
            next.cash -= o->Volume * o->Price + o->Cost;
        }
        else if (o->Optype == SELL || o->Optype == REDEMPTION)
        {
            if (o->Volume > held) return EQERR_PARAM_ERR;
            held -= o->Volume;
            next.cash += o->Volume * o->Price - o->Cost;
        }
        else return EQERR_NO_SUPPORT_ORDERINFO;
        if (held == 0) next.held.erase(g_data->codes[known]);
    }
    *p = next;
    return EQERR_SECUSS;
}

EXPORT int pctransfer(const char* combinCode, const char* transferdirect, const char* date, double opCash, const char* remark, const char* options)
{
    Session session;
    std::string direct = upper(trim(text(transferdirect)));
    long day;
    if (!session) return EQERR_NO_LOGIN;
    Portfolio* p = portfolio(combinCode);
    if (!p || (direct != "IN" && direct != "OUT")) return EQERR_PARAM_ERR;
    if (!parse_date(text(date), day)) return EQERR_DATE_ERR;
    if (direct == "OUT" && opCash > p->cash) return EQERR_PARAM_ERR;
    p->cash += direct == "IN" ? opCash : -opCash;
    return EQERR_SECUSS;
}

EXPORT int pquery(const char* options, void** pEqData)
{
    Session session;
    Strs codes;
    if (!session) return EQERR_NO_LOGIN;
    if (g_portfolios.empty()) return EQERR_NO_DATA;
    for (const Portfolio& p : g_portfolios) codes.push_back(p.code);
    return hand_out(make_data(codes, {"NAME", "CASH"}, {latest()}, [](size_t c, size_t i, size_t) {
                        return i == 0 ? g_portfolios[c].name : number("%.2f", g_portfolios[c].cash);
                    }),
                    pEqData);
}

// A code per security held; VOLUME is the amount held, any other indicator the data file's value at the latest date.
EXPORT int preport(const char* combinCode, const char* indicator, const char* options, void** pEqData)
{
    Session session;
    Strs codes, i = split(indicator);
    if (!session) return EQERR_NO_LOGIN;
    Portfolio* p = portfolio(combinCode);
    if (!p) return EQERR_PARAM_ERR;
    if (i.empty()) return EQERR_INPARAM_EMPTY;
    if (int err = check({}, i)) return err;
    for (const auto& held : p->held) codes.push_back(held.first);
    return hand_out(make_data(codes, i, {latest()}, [&](size_t c, size_t k, size_t) {
                        return upper(i[k]) == "VOLUME" ? number("%.15g", p->held[codes[c]]) : value_at(codes[c], i[k], latest());
                    }),
                    pEqData);
}

EXPORT int pdelete(const char* combinCode, const char* options)
{
    Session session;
    if (!session) return EQERR_NO_LOGIN;
    Portfolio* p = portfolio(combinCode);
    if (!p) return EQERR_PARAM_ERR;
    g_portfolios.erase(g_portfolios.begin() + (p - g_portfolios.data()));
    return EQERR_SECUSS;
}
