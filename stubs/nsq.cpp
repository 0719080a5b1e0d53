// Stand-in for the market-data (NSQ) part of the vendor's native SDK "Alnonex", and for the
// market-data server behind it; neither can be had here. It exports the functions that
// src/HsNsqApiWrapper.cs declares, with the structs laid out as HsNsqApiStructures has them
// (Pack = 4). No network: on its own thread it answers the requests and replays the records of
// the plain text file that the config's [nsq] replay_file names (see README.md), then closes.
#include "standin.h"

#include <cstdint>
#include <cstdlib>
#include <set>
#include <vector>

#pragma pack(push, 4)
struct NsqSecuDepthMarketDataField {
    char ExchangeID[5];
    char InstrumentID[81];
    double LastPrice, PreClosePrice, OpenPrice, HighPrice, LowPrice, ClosePrice, UpperLimitPrice, LowerLimitPrice;
    int32_t TradeDate, UpdateTime;
    int64_t TradeVolume;
    double TradeBalance, AveragePrice;
    double BidPrice[10], AskPrice[10];
    int64_t BidVolume[10], AskVolume[10];
    int64_t TradesNum;
    char InstrumentTradeStatus;
    int64_t TotalBidVolume, TotalAskVolume;
    double MaBidPrice, MaAskPrice, MaBondBidPrice, MaBondAskPrice, YieldToMaturity, IOPV;
    int32_t EtfBuycount, EtfSellCount;
    int64_t EtfBuyVolume;
    double EtfBuyBalance;
    int64_t EtfSellVolume;
    double EtfSellBalance;
    int64_t TotalWarrantExecVolume;
    double WarrantLowerPrice, WarrantUpperPrice;
    int32_t CancelBuyNum, CancelSellNum;
    int64_t CancelBuyVolume, CancelSellVolume;
    double CancelBuyValue, CancelSellValue;
    int32_t TotalBuyNum, TotalSellNum, DurationAfterBuy, DurationAfterSell, BidOrdersNum, AskOrdersNum;
    double PreIOPV;
    int32_t ChannelNo;
    double BondLastAuctionPrice;
    int64_t BondAuctionVolume;
    double BondAuctionBalance;
    char BondLastTradeType;
    char BondTradeStatus[5];
    char R1[16];
};

struct NsqSecuTransactionEntrustDataField {
    char ExchangeID[5];
    char InstrumentID[81];
    int32_t TransFlag;
    int64_t SeqNo;
    int32_t ChannelNo, TradeDate, TransactTime;
    double OrdPrice;
    int64_t OrdVolume;
    char OrdSide, OrdType, TickStatus;
    int64_t OrdNo, BizIndex, TrdVolume;
};

struct NsqSecuTransactionTradeDataField {
    char ExchangeID[5];
    char InstrumentID[81];
    int32_t TransFlag;
    int64_t SeqNo;
    int32_t ChannelNo, TradeDate, TransactTime;
    double TrdPrice;
    int64_t TrdVolume;
    double TrdMoney;
    int64_t TrdBuyNo, TrdSellNo;
    char TrdBSFlag;
    int64_t BizIndex;
};

struct NsqReqSecuDepthMarketDataField {
    char ExchangeID[5];
    char InstrumentID[81];
};

struct NsqReqUserLoginField {
    char AccountID[19];
    char Password[16];
    char UserApplicationType;
    char UserApplicationInfo[32];
    char MacAddress[32];
    char IPAddress[64];
};

struct NsqRspInfoField {
    int32_t ErrorID;
    char ErrorMsg[256];
};

struct NsqRspUserLoginField {
    int32_t BranchID;
    char AccountID[19];
    char UserName[32];
    int32_t TradingDay, PreTradingDay;
    char BillConfirmFlag;
    int32_t SessionID;
    char UserApplicationType;
    char UserApplicationInfo[32];
    char RiskLevel;
    char LastMacAddress[32];
    char LastIPAddress[64];
    int32_t LastLoginTime, CZCETime, DCETime, SHFETime, CFFEXTime, INETime;
};
#pragma pack(pop)

// The sizes that Marshal and sizeof report for the C# structs.
static_assert(sizeof(NsqSecuDepthMarketDataField) == 768, "depth layout");
static_assert(offsetof(NsqSecuDepthMarketDataField, ChannelNo) == 716, "depth layout");
static_assert(sizeof(NsqSecuTransactionEntrustDataField) == 156, "entrust layout");
static_assert(sizeof(NsqSecuTransactionTradeDataField) == 164, "trade layout");
static_assert(sizeof(NsqReqSecuDepthMarketDataField) == 86, "request layout");
static_assert(sizeof(NsqReqUserLoginField) == 164, "login request layout");
static_assert(sizeof(NsqRspUserLoginField) == 228, "login reply layout");

typedef void (*OnConnectedFn)();
typedef void (*OnDisconnectedFn)(int);
typedef void (*OnLoginFn)(NsqRspUserLoginField*, NsqRspInfoField*, int, uint8_t);
typedef void (*OnMarketDataFn)(NsqSecuDepthMarketDataField*, void*, int, int, void*, int, int);
typedef void (*OnEntrustFn)(NsqSecuTransactionEntrustDataField*);
typedef void (*OnTradeFn)(NsqSecuTransactionTradeDataField*);

namespace {

const int kErrEmptyAccount = 1001;
const char kTransAll = '0', kTransTrade = '1', kTransEntrust = '2';

// One line of the replay file: 'S' depth snapshot, 'E' entrust, 'T' trade.
struct Record {
    char kind;
    std::string key;  // the instrument: subscriptions are kept by instrument code
    NsqSecuDepthMarketDataField depth{};
    NsqSecuTransactionEntrustDataField entrust{};
    NsqSecuTransactionTradeDataField trade{};
};

struct Request {
    enum Kind { Login, Subscribe, Cancel } kind;
    char what;  // 'S' snapshots, or the HSTransType code
    std::vector<std::string> keys;
    NsqReqUserLoginField login;
    int requestId;
};

// Parses the replay file; a line it cannot read fails the whole file.
bool load_records(const std::string& path, std::vector<Record>& records) {
    std::ifstream in(path);
    if (!in) return false;
    std::string line;
    int lineNo = 0, date = standin::today();
    while (std::getline(in, line)) {
        ++lineNo;
        std::istringstream s(line);
        Record r{};
        std::string exchange, instrument;
        if (!(s >> r.kind) || r.kind == '#') continue;
        bool ok = bool(s >> exchange >> instrument);
        r.key = instrument;
        // Every kind of record carries the exchange, the instrument and the trading day alike.
        auto stamp = [&](auto& f) {
            standin::put(f.ExchangeID, exchange);
            standin::put(f.InstrumentID, instrument);
            f.TradeDate = date;
        };
        if (r.kind == 'S') {
            auto& d = r.depth;
            ok = ok && (s >> d.UpdateTime >> d.LastPrice >> d.TradeVolume);
            for (int i = 0; ok && i < 10 && (s >> d.BidPrice[i]); ++i)
                ok = bool(s >> d.BidVolume[i] >> d.AskPrice[i] >> d.AskVolume[i]);
            stamp(d);
            d.TradeBalance = d.LastPrice * d.TradeVolume;
        } else if (r.kind == 'E') {
            auto& e = r.entrust;
            ok = ok && (s >> e.ChannelNo >> e.SeqNo >> e.TransactTime >> e.OrdPrice >> e.OrdVolume
                          >> e.OrdSide >> e.OrdType >> e.OrdNo);
            stamp(e);
            e.BizIndex = e.SeqNo;
        } else if (r.kind == 'T') {
            auto& t = r.trade;
            ok = ok && (s >> t.ChannelNo >> t.SeqNo >> t.TransactTime >> t.TrdPrice >> t.TrdVolume
                          >> t.TrdBuyNo >> t.TrdSellNo >> t.TrdBSFlag);
            stamp(t);
            t.TrdMoney = t.TrdPrice * t.TrdVolume;
            t.BizIndex = t.SeqNo;
        } else {
            ok = false;
        }
        if (!ok) {
            fprintf(stderr, "Alnonex stand-in: %s line %d cannot be read\n", path.c_str(), lineNo);
            return false;
        }
        records.push_back(r);
    }
    return true;
}

class NsqApi {
public:
    explicit NsqApi(const std::string& logPath) : log_(logPath, "nsq.log") {}

    std::vector<Record> records;
    OnConnectedFn onConnected = nullptr;
    OnDisconnectedFn onDisconnected = nullptr;
    OnLoginFn onLogin = nullptr;
    OnMarketDataFn onMarketData = nullptr;
    OnEntrustFn onEntrust = nullptr;
    OnTradeFn onTrade = nullptr;

    int init() { return thread_.start([this] { run(); }); }
    int post(Request r) { return thread_.post(std::move(r)); }
    int join() { thread_.join(); return 0; }
    bool stop() { return thread_.stop(); }

private:
    void run() {
        log_.write("connected");
        if (onConnected) onConnected();
        size_t next = 0;
        int reason = 0;
        for (;;) {
            std::optional<Request> r;
            if (!thread_.wait(r, [&] { return loggedIn_ && subscribed_; })) return;
            if (r) {
                if (!handle(*r)) {
                    reason = kErrEmptyAccount;
                    break;
                }
                continue;
            }
            if (next == records.size()) break;
            emit(records[next++]);
        }
        log_.write("disconnected " + std::to_string(reason));
        if (onDisconnected) onDisconnected(reason);
    }

    // Returns false when the feed must close.
    bool handle(Request& r) {
        if (r.kind == Request::Login) {
            NsqRspUserLoginField rsp{};
            NsqRspInfoField info{};
            std::string account = standin::get(r.login.AccountID);
            if (account.empty()) {
                info.ErrorID = kErrEmptyAccount;
                standin::put(info.ErrorMsg, "login refused: the account is empty");
            } else {
                rsp.BranchID = 1;
                standin::put(rsp.AccountID, account);
                rsp.TradingDay = standin::today();
                rsp.SessionID = ++sessions_;
                rsp.UserApplicationType = r.login.UserApplicationType;
                standin::put(rsp.UserApplicationInfo, standin::get(r.login.UserApplicationInfo));
            }
            log_.write("login " + account + " -> " + std::to_string(info.ErrorID));
            if (onLogin) onLogin(&rsp, &info, r.requestId, 1);
            std::lock_guard<std::mutex> lock(thread_.mutex);
            loggedIn_ = info.ErrorID == 0;
            return loggedIn_;
        }
        bool add = r.kind == Request::Subscribe;
        std::lock_guard<std::mutex> lock(thread_.mutex);
        for (const auto& key : r.keys) {
            log_.write(std::string(add ? "subscribe " : "cancel ") + r.what + " " + key);
            if (r.what == 'S') change(snapshots_, key, add);
            if (r.what == kTransEntrust || r.what == kTransAll) change(entrusts_, key, add);
            if (r.what == kTransTrade || r.what == kTransAll) change(trades_, key, add);
        }
        subscribed_ = subscribed_ || add;
        return true;
    }

    static void change(std::set<std::string>& set, const std::string& key, bool add) {
        if (add) set.insert(key); else set.erase(key);
    }

    void emit(Record& r) {
        bool wanted;
        {
            std::lock_guard<std::mutex> lock(thread_.mutex);
            auto& set = r.kind == 'S' ? snapshots_ : r.kind == 'E' ? entrusts_ : trades_;
            wanted = set.count(r.key) != 0;
        }
        if (!wanted) return;
        if (r.kind == 'S' && onMarketData) onMarketData(&r.depth, nullptr, 0, 0, nullptr, 0, 0);
        if (r.kind == 'E' && onEntrust) onEntrust(&r.entrust);
        if (r.kind == 'T' && onTrade) onTrade(&r.trade);
    }

    standin::Log log_;
    standin::ApiThread<Request> thread_;
    std::set<std::string> snapshots_, entrusts_, trades_;
    bool loggedIn_ = false, subscribed_ = false;
    int sessions_ = 0;
};

int post_symbols(void* api, Request::Kind kind, char what, const NsqReqSecuDepthMarketDataField* req,
                 int count, int requestId) {
    Request r{kind, what, {}, {}, requestId};
    for (int i = 0; i < count; ++i)
        r.keys.push_back(standin::get(req[i].InstrumentID));
    return static_cast<NsqApi*>(api)->post(std::move(r));
}

}  // namespace

extern "C" {

// Static text owned by the library; the caller only reads it.
const char* GetApiVersion() { return "Alnonex NSQ stand-in 1.0.0"; }

void* CreateNsqApiExt(const char* logPath, const char* configPath) {
    std::map<std::string, std::string> config;
    if (!configPath || !standin::read_config(configPath, config)) return nullptr;
    auto* api = new NsqApi(logPath ? logPath : "");
    if (!load_records(standin::beside(configPath, config["nsq.replay_file"]), api->records)) {
        delete api;
        return nullptr;
    }
    return api;
}

void ReleaseNsqApi(void* api) {
    auto* nsq = static_cast<NsqApi*>(api);
    if (nsq && nsq->stop()) delete nsq;
}

// A licence file cannot be checked here, so one that is given is always refused.
int Init(void* api, const char* licenseFile) {
    if (licenseFile && *licenseFile) return -2;
    return static_cast<NsqApi*>(api)->init();
}

int ReqUserLogin(void* api, NsqReqUserLoginField* req, int requestId) {
    Request r{Request::Login, 0, {}, *req, requestId};
    return static_cast<NsqApi*>(api)->post(std::move(r));
}

int ReqSecuDepthMarketDataSubscribe(void* api, NsqReqSecuDepthMarketDataField* req, int count, int requestId) {
    return post_symbols(api, Request::Subscribe, 'S', req, count, requestId);
}

int ReqSecuDepthMarketDataCancel(void* api, NsqReqSecuDepthMarketDataField* req, int count, int requestId) {
    return post_symbols(api, Request::Cancel, 'S', req, count, requestId);
}

int ReqSecuTransactionSubscribe(void* api, char transType, NsqReqSecuDepthMarketDataField* req, int count, int requestId) {
    return post_symbols(api, Request::Subscribe, transType, req, count, requestId);
}

int ReqSecuTransactionCancel(void* api, char transType, NsqReqSecuDepthMarketDataField* req, int count, int requestId) {
    return post_symbols(api, Request::Cancel, transType, req, count, requestId);
}

void RegisterFunctionPointerCallbacks(void* api, OnConnectedFn onConnected, OnDisconnectedFn onDisconnected,
                                      OnLoginFn onLogin, OnMarketDataFn onMarketData,
                                      OnEntrustFn onEntrust, OnTradeFn onTrade) {
    auto* nsq = static_cast<NsqApi*>(api);
    nsq->onConnected = onConnected;
    nsq->onDisconnected = onDisconnected;
    nsq->onLogin = onLogin;
    nsq->onMarketData = onMarketData;
    nsq->onEntrust = onEntrust;
    nsq->onTrade = onTrade;
}

int Join(void* api) { return static_cast<NsqApi*>(api)->join(); }

}  // extern "C"
