// Stand-in for the trading (LDP) part of the vendor's native SDK "Alnonex", and for the broker's
// trading counter behind it; neither can be had here. It exports the functions that
// src/HsLdpApi.cs declares, with the structs laid out as HsLdpApiStructures marshals them
// (sequential, natural alignment; ByValTStr text is UTF-8, the fixed-byte names and messages are
// GBK). One in-memory counter per API instance answers on its own thread; no network. Its account,
// securities and holdings come from the plain text file that the config's [ldp] account_file names
// (see README.md).
#include "standin.h"

#include <cstdint>
#include <deque>
#include <vector>

struct CHSSecuRspInfoField { int32_t ErrorID; char ErrorMsg[256]; };
struct CHSSecuReqQryStkcodeField { char ExchangeID[5]; char StockCode[7]; };
struct CHSSecuRspQryStkcodeField {
    char ExchangeID[5]; char StockCode[7]; char StockName[33];
    int32_t BuyUnit, PriceStep, StoreUnit;
    double MaxVolume, MinVolume;
    char StockType[5];
    double ParValue;
    char SubStockType[5];
    double MaxBalance, MinBalance;
    char StockCodeStatus, DelistFlag;
    double UpPrice, DownPrice;
    int32_t SellUnit;
    double ClosePrice;
    char StockNameShort[33];
};
struct CHSSecuReqAuthenticateField { char AccountID[19]; char AppID[32]; char AuthCode[128]; };
typedef CHSSecuReqAuthenticateField CHSSecuRspAuthenticateField;
struct CHSSecuReqOrderInsertField {
    char ExchangeID[5]; char StockCode[7];
    int32_t OrderCommand, Direction;
    double OrderPrice, OrderVolume;
    char StockAccount[21]; char OrderRef[33]; char CashGroupProp; char CompactID[33];
    int32_t BatchNo;
    char ChannelType; char StockProperty[3];
    int64_t ClientOrderID;
    char SecuPassword[16]; char UserApplicationType; char UserStationInfo[256]; char ExtOrderRef[33];
    char RelationName[121]; char RelationTel[33]; char PropSeatNo[9]; char ConferId[11]; char ReductionType;
    int32_t StrategyId;
    double SubscribeBalance;
    int32_t DTgwIndex;
};
struct CHSSecuReqOrderActionField {
    int32_t OrderPartition; char BrokerOrderID[32]; int32_t SessionID; char OrderRef[33];
    int64_t ClientOrderID;
    char UserApplicationType; char UserStationInfo[256]; char StockCode[7];
};
struct CHSSecuRspOrderInsertField {
    int32_t OrderPartition; char BrokerOrderID[32]; int32_t SessionID; char OrderRef[33];
    int32_t BatchNo;
    int64_t ClientOrderID;
    char OrderID[11]; char ExtOrderRef[33]; char SysExtendField[33];
};
struct CHSSecuRspOrderActionField {
    int32_t OrderPartition; char BrokerOrderID[32];
    int32_t OrigOrderPartition; char OrigBrokerOrderID[32]; int32_t OrigSessionID; char OrigOrderRef[33];
    int64_t OrigClientOrderID;
    char OrderID[11];
    int32_t OrigBatchNo;
    char OrigExtOrderRef[33]; char SysExtendField[33];
};
struct CHSSecuReqQryFundField { char CurrencyID; };
struct CHSSecuReqQryHoldField { char ExchangeID[5]; char StockCode[7]; };
struct CHSSecuRspQryHoldField {
    char AccountID[19]; char ExchangeID[5]; char StockAccount[21]; char StockCode[7]; char StockName[33]; char StockType[5];
    double CurrentVolume, AvailableVolume, AvBuyPrice, AssetPrice, AchvProfit, BeginVolume, RealBuyVolume,
        RealSellVolume, UncomeBuyVolume, UncomeSellVolume, FloatProfit, MarketValue, LastPrice;
    int32_t DelistDate;
    double CorrectVolume, ETFPurRedAvailableVolume, FrozenVolume, CostBalance, FinCompactAmount, FinUncomeAmount,
        FinCurrentAmount, FinMarketValue, CsfcSloAmount, SloMarketValue, SumBuyAmount, SumBuyBalance, SumSellAmount,
        SumSellBalance;
    char StockNameShort[33];
    double RealBuyBalance, RealSellBalance;
};
struct CHSSecuReqQryOrderField {
    int32_t OrderPartition; char BrokerOrderID[32]; int32_t SessionID; char OrderRef[33]; int64_t ClientOrderID;
};
typedef CHSSecuReqQryOrderField CHSSecuReqQryTradeField;
struct CHSSecuOrderField {
    int32_t TradingDay; char AccountID[19]; int32_t OrderPartition; char BrokerOrderID[32]; int32_t SessionID;
    char OrderRef[33]; char ExchangeID[5]; char StockAccount[21]; char StockCode[7];
    int32_t Direction;
    double OrderPrice, OrderVolume;
    char OrderStatus;
    int32_t OrderCommand, ReportTime;
    char ErrorMsg[256];
    double TradeVolume;
    int32_t BatchNo;
    double WithdrawVolume;
    int32_t OrderTime;
    char BrokerWithdrawOrderID[32];
    double FrozenBalance, FrozenFare;
    int32_t BranchID;
    char OrderAssStatus, WithdrawOrderStatus;
    int32_t OccurTime;
    int64_t ClientOrderID;
    char StockName[33];
    double TradePrice, BusinessBalance;
    char StockType[5]; char OrderID[11]; char CashgroupProp; char ExtOrderRef[33];
    double TotalBusinessFare;
    int32_t SequenceNumber;
    char UserApplicationType, RenewFlag;
    int32_t StrategyId;
    double TotalRealBuyBalance, TotalRealSellBalance;
    int32_t SystemNo, ErrorNo;
    double SubscribeBalance;
    int32_t DTgwIndex, RealDTgwIndex;
    char SysExtendField[33];
};
struct CHSSecuTradeField {
    int32_t TradingDay; char AccountID[19]; int32_t OrderPartition; char BrokerOrderID[32]; int32_t SessionID;
    char OrderRef[33]; char ExchangeID[5]; char StockAccount[21]; char StockCode[7];
    int32_t Direction, OrderCommand;
    char TradeStatus; char TradeID[32];
    double TradeVolume, TradePrice;
    int32_t TradeTime;
    char ErrorMsg[256];
    int32_t BatchNo;
    char BrokerWithdrawOrderID[32];
    double BusinessBalance;
    int32_t BranchID;
    char OrderStatus;
    int32_t OccurTime;
    int64_t ClientOrderID;
    char StockName[33];
    double OrderPrice;
    char OrderID[11]; char ExtOrderRef[33];
    double TotalBusinessFare;
    int32_t SequenceNumber;
    double RealBuyAmount, RealBuyBalance, RealSellAmount, RealSellBalance;
    char UserApplicationType, RenewFlag;
    int32_t StrategyId, SystemNo;
    double SumCashBalance;
    char CompactID[33]; char SysExtendField[33];
};
struct CHSSecuReqUserLoginField {
    char AccountID[19]; char Password[16]; char UserApplicationType; char UserApplicationInfo[32];
    char MacAddress[32]; char IPAddress[64]; char UserStationInfo[256];
};
struct CHSSecuRspUserLoginField {
    int32_t BranchID; char AccountID[19]; char AssetProp; char UserName[32]; int32_t TradingDay; char OrderRef[33];
    int32_t SessionID; char UserID[32]; int32_t CorpRiskLevel; char UserNameLong[65];
};
struct CHSSecuRspFundAllocField { int32_t FundTransSerialID; };
struct CHSSecuReqFundAllocField { char TransDirection; char CurrencyID; double OccurBalance; int32_t SysnodeID; };
struct CHSSecuRspQryFundField {
    char CurrencyID;
    double CurrentBalance, BeginBalance, AvailableBalance, FetchBalance, MarketValue, TotalAsset, CorrectBalance;
};

// The sizes that Marshal.SizeOf reports for the C# structs.
static_assert(sizeof(CHSSecuRspQryStkcodeField) == 200, "stkcode layout");
static_assert(sizeof(CHSSecuReqOrderInsertField) == 648, "order insert layout");
static_assert(sizeof(CHSSecuReqOrderActionField) == 352, "order action layout");
static_assert(sizeof(CHSSecuRspOrderInsertField) == 168, "order insert reply layout");
static_assert(sizeof(CHSSecuRspOrderActionField) == 208, "order action reply layout");
static_assert(sizeof(CHSSecuRspQryHoldField) == 376, "hold layout");
static_assert(sizeof(CHSSecuOrderField) == 744 && offsetof(CHSSecuOrderField, TradeVolume) == 424, "order layout");
static_assert(sizeof(CHSSecuTradeField) == 760 && offsetof(CHSSecuTradeField, SumCashBalance) == 680, "trade layout");
static_assert(sizeof(CHSSecuReqUserLoginField) == 420, "login layout");
static_assert(sizeof(CHSSecuRspUserLoginField) == 204, "login reply layout");
static_assert(sizeof(CHSSecuReqFundAllocField) == 24 && sizeof(CHSSecuRspQryFundField) == 64, "fund layout");

typedef void (*ConnectedFn)();
typedef void (*DisconnectedFn)(int);
typedef void (*RspFn)(void*, CHSSecuRspInfoField*, int, uint8_t);
typedef void (*RtnFn)(void*);

namespace {

// Codes as HsLdpApiStructures names them.
const int32_t kPartitionSecu = 1, kBuy = 1, kSell = 2;
const char kIn = '0', kOut = '1';
const char kReported = '2', kCanceled = '6', kTraded = '8';
const char kAssConfirmed = '2', kAssTraded = '3', kAssCancelConfirmed = '7';

struct Security {
    std::string exchange, code, name;
    int buyUnit = 0, priceStep = 0;
    double up = 0, down = 0, reference = 0;
};

struct Holding {
    std::string exchange, code;
    double begin = 0, volume = 0, frozen = 0, cost = 0, bought = 0, boughtBalance = 0, sold = 0, soldBalance = 0;
};

enum Rsp { Authenticate, UserLogin, FundAlloc, QryStkcode, OrderInsert, OrderAction, QryHold, QryFund, QryOrder, QryTrade, RspCount };

class LdpApi {
public:
    explicit LdpApi(const std::string& logPath) : log_(logPath, "ldp.log") {}

    // The counter's state, read from the account file.
    std::string accountId, password, appId, authCode;
    double beginCash = 0, cash = 0;
    std::vector<Security> securities;
    std::vector<Holding> holdings;

    ConnectedFn onConnected = nullptr;  // no disconnect ever happens, so OnFrontDisconnected is not kept
    RspFn rsp[RspCount] = {};
    RtnFn onRtnOrder = nullptr, onRtnTrade = nullptr;

    bool load(const std::string& path) {
        std::ifstream in(path);
        if (!in) return false;
        std::string line;
        while (std::getline(in, line)) {
            std::istringstream s(line);
            std::string kind;
            if (!(s >> kind) || kind[0] == '#') continue;
            bool ok;
            if (kind == "A") {
                ok = bool(s >> accountId >> password >> appId >> authCode >> beginCash);
                cash = beginCash;
            } else if (kind == "P") {
                Security p;
                ok = bool(s >> p.exchange >> p.code >> p.name >> p.buyUnit >> p.priceStep >> p.up >> p.down >> p.reference);
                securities.push_back(p);
            } else if (kind == "H") {
                Holding h;
                ok = bool(s >> h.exchange >> h.code >> h.volume >> h.cost);
                h.begin = h.volume;
                holdings.push_back(h);
            } else {
                ok = false;
            }
            if (!ok) {
                fprintf(stderr, "Alnonex stand-in: %s cannot read: %s\n", path.c_str(), line.c_str());
                return false;
            }
        }
        return !accountId.empty();
    }

    int init(const std::string& front) {
        log_.write("init " + front);
        return thread_.start([this] { run(); });
    }

    int post(std::function<void()> work) { return thread_.post(std::move(work)); }
    bool stop() { return thread_.stop(); }

    void authenticate(CHSSecuReqAuthenticateField req, int id) {
        bool ok = standin::get(req.AccountID) == accountId && standin::get(req.AppID) == appId &&
                  standin::get(req.AuthCode) == authCode;
        authenticated_ = ok;
        reply(Authenticate, &req, ok ? 0 : 2001, "认证失败：账号、AppID或授权码不符", id);
    }

    void login(CHSSecuReqUserLoginField req, int id) {
        CHSSecuRspUserLoginField rsp{};
        int error = !authenticated_ ? 2002 : standin::get(req.AccountID) != accountId || standin::get(req.Password) != password ? 2003 : 0;
        if (error == 0) {
            session_ = ++sessions_;
            rsp.BranchID = 1;
            standin::put(rsp.AccountID, accountId);
            rsp.TradingDay = standin::today();
            standin::put(rsp.OrderRef, "0");
            rsp.SessionID = session_;
            standin::put(rsp.UserID, accountId);
        }
        reply(UserLogin, &rsp, error, error == 2002 ? "登录失败：尚未认证" : "登录失败：账号或密码错误", id);
    }

    void orderInsert(CHSSecuReqOrderInsertField req, int id) {
        CHSSecuRspOrderInsertField rsp{};
        if (!loggedIn(OrderInsert, &rsp, id)) return;
        Security* p = security(standin::get(req.ExchangeID), standin::get(req.StockCode));
        bool market = req.OrderCommand > 3;  // OrderCommand: Limit, LimitFOK and LimitFAK are 1 to 3
        double price = market && p ? p->reference : req.OrderPrice;
        Holding* h = p ? holding(p->exchange, p->code) : nullptr;
        static const char* const kRefusals[] = {"证券代码不存在", "不支持的委托方向", "委托数量无效",
                                                 "委托价格无效", "可用资金不足", "可用持仓不足"};
        int error =
            !p ? 3001 :
            req.Direction != kBuy && req.Direction != kSell ? 3002 :
            req.OrderVolume <= 0 ? 3003 :
            price <= 0 ? 3004 :
            req.Direction == kBuy && price * req.OrderVolume > available() + 1e-9 ? 3005 :
            req.Direction == kSell && (!h || h->volume - h->frozen < req.OrderVolume) ? 3006 : 0;
        if (error) {
            reply(OrderInsert, &rsp, error, kRefusals[error - 3001], id);
            return;
        }
        CHSSecuOrderField f{};
        f.TradingDay = standin::today();
        standin::put(f.AccountID, accountId);
        f.OrderPartition = kPartitionSecu;
        standin::put(f.BrokerOrderID, std::to_string(++orderIds_));
        f.SessionID = session_;
        standin::put(f.OrderRef, req.OrderRef[0] ? standin::get(req.OrderRef) : std::to_string(orderIds_));
        standin::put(f.ExchangeID, p->exchange);
        standin::put(f.StockAccount, standin::get(req.StockAccount));
        standin::put(f.StockCode, p->code);
        standin::put_gbk(f.StockName, p->name);
        standin::put(f.OrderID, std::to_string(orderIds_));
        f.Direction = req.Direction;
        f.OrderPrice = req.OrderPrice;
        f.OrderVolume = req.OrderVolume;
        f.OrderCommand = req.OrderCommand;
        f.BatchNo = req.BatchNo;
        f.ClientOrderID = req.ClientOrderID;
        f.UserApplicationType = req.UserApplicationType;
        f.ReportTime = f.OrderTime = f.OccurTime = standin::now_hhmmssmmm() / 1000;
        f.BranchID = 1;
        f.OrderStatus = kReported;
        f.OrderAssStatus = kAssConfirmed;
        f.FrozenBalance = req.Direction == kBuy ? price * req.OrderVolume : 0;
        frozenCash_ += f.FrozenBalance;
        if (req.Direction == kSell) h->frozen += req.OrderVolume;

        rsp.OrderPartition = f.OrderPartition;
        std::memcpy(rsp.BrokerOrderID, f.BrokerOrderID, sizeof rsp.BrokerOrderID);
        rsp.SessionID = f.SessionID;
        std::memcpy(rsp.OrderRef, f.OrderRef, sizeof rsp.OrderRef);
        rsp.BatchNo = f.BatchNo;
        rsp.ClientOrderID = f.ClientOrderID;
        std::memcpy(rsp.OrderID, f.OrderID, sizeof rsp.OrderID);
        reply(OrderInsert, &rsp, 0, "", id);
        orders_.push_back(f);
        if (onRtnOrder) onRtnOrder(&orders_.back());
        if (market || (req.Direction == kBuy ? req.OrderPrice >= p->reference : req.OrderPrice <= p->reference))
            fill(orders_.back(), *p);
    }

    void orderAction(CHSSecuReqOrderActionField req, int id) {
        CHSSecuRspOrderActionField rsp{};
        if (!loggedIn(OrderAction, &rsp, id)) return;
        std::string broker = standin::get(req.BrokerOrderID), ref = standin::get(req.OrderRef);
        CHSSecuOrderField* o = nullptr;
        for (auto& each : orders_)
            if (broker.empty() ? standin::get(each.OrderRef) == ref && each.SessionID == req.SessionID
                               : standin::get(each.BrokerOrderID) == broker)
                o = &each;
        if (!o || o->OrderStatus != kReported) {
            reply(OrderAction, &rsp, o ? 4002 : 4001, o ? "撤单失败：委托已成交或已撤销" : "撤单失败：委托不存在", id);
            return;
        }
        auto& f = *o;
        unfreeze(f);
        f.WithdrawOrderStatus = f.OrderStatus;
        f.OrderStatus = kCanceled;
        f.OrderAssStatus = kAssCancelConfirmed;
        f.WithdrawVolume = f.OrderVolume - f.TradeVolume;
        standin::put(f.BrokerWithdrawOrderID, std::to_string(++orderIds_));

        rsp.OrderPartition = f.OrderPartition;
        std::memcpy(rsp.BrokerOrderID, f.BrokerWithdrawOrderID, sizeof rsp.BrokerOrderID);
        rsp.OrigOrderPartition = f.OrderPartition;
        std::memcpy(rsp.OrigBrokerOrderID, f.BrokerOrderID, sizeof rsp.OrigBrokerOrderID);
        rsp.OrigSessionID = f.SessionID;
        std::memcpy(rsp.OrigOrderRef, f.OrderRef, sizeof rsp.OrigOrderRef);
        rsp.OrigClientOrderID = f.ClientOrderID;
        std::memcpy(rsp.OrderID, f.OrderID, sizeof rsp.OrderID);
        rsp.OrigBatchNo = f.BatchNo;
        reply(OrderAction, &rsp, 0, "", id);
        if (onRtnOrder) onRtnOrder(&f);
    }

    void queryHold(CHSSecuReqQryHoldField req, int id) {
        CHSSecuRspQryHoldField rsp{};
        if (!loggedIn(QryHold, &rsp, id)) return;
        std::vector<CHSSecuRspQryHoldField> rows;
        for (auto& h : holdings) {
            if (!matches(req.ExchangeID, h.exchange) || !matches(req.StockCode, h.code)) continue;
            Security* p = security(h.exchange, h.code);
            double last = p ? p->reference : h.cost;
            CHSSecuRspQryHoldField r{};
            standin::put(r.AccountID, accountId);
            standin::put(r.ExchangeID, h.exchange);
            standin::put(r.StockCode, h.code);
            if (p) standin::put_gbk(r.StockName, p->name);
            r.CurrentVolume = h.volume;
            r.AvailableVolume = h.volume - h.frozen;
            r.FrozenVolume = h.frozen;
            r.AvBuyPrice = r.AssetPrice = h.cost;
            r.BeginVolume = h.begin;
            r.RealBuyVolume = r.SumBuyAmount = h.bought;
            r.RealBuyBalance = r.SumBuyBalance = h.boughtBalance;
            r.RealSellVolume = r.SumSellAmount = h.sold;
            r.RealSellBalance = r.SumSellBalance = h.soldBalance;
            r.LastPrice = last;
            r.MarketValue = h.volume * last;
            r.CostBalance = h.volume * h.cost;
            r.FloatProfit = r.MarketValue - r.CostBalance;
            rows.push_back(r);
        }
        replyRows(QryHold, rows, id);
    }

    void queryFund(CHSSecuReqQryFundField req, int id) {
        CHSSecuRspQryFundField rsp{};
        if (!loggedIn(QryFund, &rsp, id)) return;
        rsp.CurrencyID = req.CurrencyID;
        rsp.CurrentBalance = cash;
        rsp.BeginBalance = beginCash;
        rsp.AvailableBalance = rsp.FetchBalance = available();
        for (auto& h : holdings)
            if (Security* p = security(h.exchange, h.code)) rsp.MarketValue += h.volume * p->reference;
        rsp.TotalAsset = cash + rsp.MarketValue;
        rsp.CorrectBalance = cash;
        reply(QryFund, &rsp, 0, "", id);
    }

    // Orders and trades share one filter: empty or zero fields match all.
    template <typename T> bool selected(const CHSSecuReqQryOrderField& q, const T& f) {
        return (q.OrderPartition == 0 || q.OrderPartition == f.OrderPartition) && matches(q.BrokerOrderID, f.BrokerOrderID) &&
               (q.SessionID == 0 || q.SessionID == f.SessionID) && matches(q.OrderRef, f.OrderRef) &&
               (q.ClientOrderID == 0 || q.ClientOrderID == f.ClientOrderID);
    }

    // Orders and trades are queried with the same filter fields.
    template <typename T> void queryRows(Rsp kind, const std::deque<T>& all, const CHSSecuReqQryOrderField& req, int id) {
        T rsp{};
        if (!loggedIn(kind, &rsp, id)) return;
        std::vector<T> rows;
        for (auto& f : all)
            if (selected(req, f)) rows.push_back(f);
        replyRows(kind, rows, id);
    }

    void queryOrder(CHSSecuReqQryOrderField req, int id) { queryRows(QryOrder, orders_, req, id); }
    void queryTrade(CHSSecuReqQryTradeField req, int id) { queryRows(QryTrade, trades_, req, id); }

    void queryStkcode(CHSSecuReqQryStkcodeField req, int id) {
        CHSSecuRspQryStkcodeField rsp{};
        if (!loggedIn(QryStkcode, &rsp, id)) return;
        std::vector<CHSSecuRspQryStkcodeField> rows;
        for (auto& p : securities) {
            if (!matches(req.ExchangeID, p.exchange) || !matches(req.StockCode, p.code)) continue;
            CHSSecuRspQryStkcodeField r{};
            standin::put(r.ExchangeID, p.exchange);
            standin::put(r.StockCode, p.code);
            standin::put_gbk(r.StockName, p.name);
            standin::put_gbk(r.StockNameShort, p.name);
            r.BuyUnit = r.SellUnit = r.StoreUnit = p.buyUnit;
            r.PriceStep = p.priceStep;
            r.UpPrice = p.up;
            r.DownPrice = p.down;
            r.ClosePrice = p.reference;
            rows.push_back(r);
        }
        if (rows.empty())
            reply(QryStkcode, &rsp, 3001, "证券代码不存在", id);
        else
            replyRows(QryStkcode, rows, id);
    }

    void fundAlloc(CHSSecuReqFundAllocField req, int id) {
        CHSSecuRspFundAllocField rsp{};
        if (!loggedIn(FundAlloc, &rsp, id)) return;
        static const char* const kRefusals[] = {"发生金额无效", "转账方向无效", "可用资金不足"};
        int error =
            req.OccurBalance <= 0 ? 5001 :
            req.TransDirection != kIn && req.TransDirection != kOut ? 5002 :
            req.TransDirection == kOut && req.OccurBalance > available() + 1e-9 ? 5003 : 0;
        if (!error) {
            cash += req.TransDirection == kIn ? req.OccurBalance : -req.OccurBalance;
            rsp.FundTransSerialID = ++transfers_;
        }
        reply(FundAlloc, &rsp, error, error ? kRefusals[error - 5001] : "", id);
    }

private:
    void run() {
        log_.write("front connected");
        if (onConnected) onConnected();
        for (;;) {
            std::optional<std::function<void()>> work;
            if (!thread_.wait(work, [] { return false; })) return;
            (*work)();
        }
    }

    void reply(Rsp kind, void* data, int error, const char* message, int id, bool last = true) {
        CHSSecuRspInfoField info{};
        info.ErrorID = error;
        if (error) standin::put_gbk(info.ErrorMsg, message);
        static const char* const kNames[] = {"authenticate", "login", "fund alloc", "query stkcode", "order insert",
                                             "order action", "query hold", "query fund", "query order", "query trade"};
        log_.write(std::string(kNames[kind]) + " request " + std::to_string(id) + " -> " + std::to_string(error) +
                   (error ? std::string(" ") + message : ""));
        if (rsp[kind]) rsp[kind](data, &info, id, last ? 1 : 0);
    }

    // One reply per row, the last flagged; with none, one empty reply flagged last.
    template <typename T> void replyRows(Rsp kind, std::vector<T>& rows, int id) {
        T empty{};
        if (rows.empty()) reply(kind, &empty, 0, "", id);
        for (size_t i = 0; i < rows.size(); ++i) reply(kind, &rows[i], 0, "", id, i + 1 == rows.size());
    }

    template <typename T> bool loggedIn(Rsp kind, T* empty, int id) {
        if (session_ == 0) reply(kind, empty, 2004, "尚未登录", id);
        return session_ != 0;
    }

    template <size_t N> static bool matches(const char (&filter)[N], const std::string& value) {
        return filter[0] == 0 || standin::get(filter) == value;
    }

    double available() const { return cash - frozenCash_; }

    Security* security(const std::string& exchange, const std::string& code) {
        for (auto& p : securities)
            if (p.exchange == exchange && p.code == code) return &p;
        return nullptr;
    }

    Holding* holding(const std::string& exchange, const std::string& code) {
        for (auto& h : holdings)
            if (h.exchange == exchange && h.code == code) return &h;
        return nullptr;
    }

    // Releases what an open order holds: its cash for a buy, its volume for a sell.
    void unfreeze(CHSSecuOrderField& f) {
        frozenCash_ -= f.FrozenBalance;
        f.FrozenBalance = 0;
        if (f.Direction == kSell) holding(standin::get(f.ExchangeID), standin::get(f.StockCode))->frozen -= f.OrderVolume;
    }

    // Fills the whole order at the security's reference price.
    void fill(CHSSecuOrderField& f, const Security& p) {
        unfreeze(f);
        double volume = f.OrderVolume, amount = volume * p.reference;
        Holding* h = holding(p.exchange, p.code);
        if (!h) {
            holdings.push_back(Holding{p.exchange, p.code});
            h = &holdings.back();
        }
        if (f.Direction == kBuy) {
            cash -= amount;
            h->cost = (h->cost * h->volume + amount) / (h->volume + volume);
            h->volume += volume;
            h->bought += volume;
            h->boughtBalance += amount;
        } else {
            cash += amount;
            h->volume -= volume;
            h->sold += volume;
            h->soldBalance += amount;
        }
        f.OrderStatus = kTraded;
        f.OrderAssStatus = kAssTraded;
        f.TradeVolume = volume;
        f.TradePrice = p.reference;
        f.BusinessBalance = amount;
        (f.Direction == kBuy ? f.TotalRealBuyBalance : f.TotalRealSellBalance) = amount;

        CHSSecuTradeField t{};
        t.TradingDay = f.TradingDay;
        std::memcpy(t.AccountID, f.AccountID, sizeof t.AccountID);
        t.OrderPartition = f.OrderPartition;
        std::memcpy(t.BrokerOrderID, f.BrokerOrderID, sizeof t.BrokerOrderID);
        t.SessionID = f.SessionID;
        std::memcpy(t.OrderRef, f.OrderRef, sizeof t.OrderRef);
        std::memcpy(t.ExchangeID, f.ExchangeID, sizeof t.ExchangeID);
        std::memcpy(t.StockAccount, f.StockAccount, sizeof t.StockAccount);
        std::memcpy(t.StockCode, f.StockCode, sizeof t.StockCode);
        std::memcpy(t.StockName, f.StockName, sizeof t.StockName);
        std::memcpy(t.OrderID, f.OrderID, sizeof t.OrderID);
        t.Direction = f.Direction;
        t.OrderCommand = f.OrderCommand;
        t.TradeStatus = '0';
        standin::put(t.TradeID, std::to_string(trades_.size() + 1));
        t.TradeVolume = volume;
        t.TradePrice = p.reference;
        t.TradeTime = t.OccurTime = standin::now_hhmmssmmm() / 1000;
        t.BatchNo = f.BatchNo;
        t.BusinessBalance = amount;
        t.BranchID = f.BranchID;
        t.OrderStatus = kTraded;
        t.ClientOrderID = f.ClientOrderID;
        t.OrderPrice = f.OrderPrice;
        (f.Direction == kBuy ? t.RealBuyAmount : t.RealSellAmount) = volume;
        (f.Direction == kBuy ? t.RealBuyBalance : t.RealSellBalance) = amount;
        t.SumCashBalance = cash;
        trades_.push_back(t);
        if (onRtnOrder) onRtnOrder(&f);
        if (onRtnTrade) onRtnTrade(&trades_.back());
    }

    standin::Log log_;
    standin::ApiThread<std::function<void()>> thread_;
    bool authenticated_ = false;
    int session_ = 0, orderIds_ = 0, transfers_ = 0;
    double frozenCash_ = 0;
    std::deque<CHSSecuOrderField> orders_;
    std::deque<CHSSecuTradeField> trades_;
    static int sessions_;
};

int LdpApi::sessions_ = 1000;

template <typename T> int post(void* api, void (LdpApi::*handler)(T, int), const T* req, int requestId) {
    auto* ldp = static_cast<LdpApi*>(api);
    T copy = *req;
    return ldp->post([ldp, handler, copy, requestId] { (ldp->*handler)(copy, requestId); });
}

}  // namespace

extern "C" {

void* CreateLdpApi(const char* logPath, const char* configPath) {
    std::map<std::string, std::string> config;
    if (!configPath || !standin::read_config(configPath, config)) return nullptr;
    auto* api = new LdpApi(logPath ? logPath : "");
    if (!api->load(standin::beside(configPath, config["ldp.account_file"]))) {
        delete api;
        return nullptr;
    }
    return api;
}

void ReleaseLdpApi(void* api) {
    auto* ldp = static_cast<LdpApi*>(api);
    if (ldp && ldp->stop()) delete ldp;
}

// No connection is made: the front address is only written to the log.
int LdpInit(void* api, const char* frontAddress, const char* accountId, int resumeType, unsigned sequenceNo) {
    return static_cast<LdpApi*>(api)->init(std::string(frontAddress ? frontAddress : "") + " " +
                                           (accountId ? accountId : "") + " " + std::to_string(resumeType) +
                                           " " + std::to_string(sequenceNo));
}

void LdpRegisterFunctionPointerCallbacks(void* api, ConnectedFn onFrontConnected, DisconnectedFn onFrontDisconnected,
                                         RspFn onRspAuthenticate, RspFn onRspUserLogin, RspFn onRspFundAlloc,
                                         RspFn onRspQryStkcode, RspFn onRspOrderInsert, RspFn onRspOrderAction,
                                         RspFn onRspQryHold, RspFn onRspQryFund, RspFn onRspQryOrder,
                                         RspFn onRspQryTrade, RtnFn onRtnOrder, RtnFn onRtnTrade) {
    auto* ldp = static_cast<LdpApi*>(api);
    ldp->onConnected = onFrontConnected;
    (void)onFrontDisconnected;
    RspFn rsp[RspCount] = {onRspAuthenticate, onRspUserLogin, onRspFundAlloc, onRspQryStkcode, onRspOrderInsert,
                           onRspOrderAction, onRspQryHold, onRspQryFund, onRspQryOrder, onRspQryTrade};
    std::memcpy(ldp->rsp, rsp, sizeof rsp);
    ldp->onRtnOrder = onRtnOrder;
    ldp->onRtnTrade = onRtnTrade;
}

int LdpReqAuthenticate(void* api, CHSSecuReqAuthenticateField* req, int id) { return post(api, &LdpApi::authenticate, req, id); }
int LdpReqUserLogin(void* api, CHSSecuReqUserLoginField* req, int id) { return post(api, &LdpApi::login, req, id); }
int LdpReqOrderInsert(void* api, CHSSecuReqOrderInsertField* req, int id) { return post(api, &LdpApi::orderInsert, req, id); }
int LdpReqOrderAction(void* api, CHSSecuReqOrderActionField* req, int id) { return post(api, &LdpApi::orderAction, req, id); }
int LdpReqQryHold(void* api, CHSSecuReqQryHoldField* req, int id) { return post(api, &LdpApi::queryHold, req, id); }
int LdpReqQryFund(void* api, CHSSecuReqQryFundField* req, int id) { return post(api, &LdpApi::queryFund, req, id); }
int LdpReqQryOrder(void* api, CHSSecuReqQryOrderField* req, int id) { return post(api, &LdpApi::queryOrder, req, id); }
int LdpReqQryTrade(void* api, CHSSecuReqQryTradeField* req, int id) { return post(api, &LdpApi::queryTrade, req, id); }
int LdpReqQryStkcode(void* api, CHSSecuReqQryStkcodeField* req, int id) { return post(api, &LdpApi::queryStkcode, req, id); }
int LdpReqFundAlloc(void* api, CHSSecuReqFundAllocField* req, int id) { return post(api, &LdpApi::fundAlloc, req, id); }

}  // extern "C"
