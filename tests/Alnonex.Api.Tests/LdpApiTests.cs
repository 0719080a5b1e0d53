/*
 * Drives trading scenarios end to end against the native library, which reads its account, prices
 * and holdings from a file each test writes. The constructor builds a fresh API per test,
 * registers the Spi, initializes, and waits for the connection. Each callback pushes an Event into
 * a blocking queue. The helpers take events one at a time in arrival order, checking their names
 * and error fields. Events are compared strictly in order, so a test must consume every reply,
 * order report and trade report it provokes before asserting on the next.
 */
using System.Collections.Concurrent;
using Xunit;
using static Alnonex.Api.HsLdpApiStructures;

namespace Alnonex.Api.Tests;

/// <summary>
/// Trading jobs through HsLdpApi and the native stand-in's counter, joined as HsApiExample joins
/// them: SetSpi, Initialize, then requests whose replies arrive on the API thread.
/// </summary>
public class LdpApiTests : IDisposable
{
    /// <summary>
    /// Must match the account on the A row of account.txt and the account passed to Initialize.
    /// </summary>
    private const string Account = "12345678";
    /// <summary>
    /// Fresh temporary folder per test, holding the account file, the config and the log folder;
    /// Dispose deletes it.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("ldp").FullName;
    private readonly Spi _spi = new();
    private readonly HsLdpApi _api;

    /// <summary>
    /// One callback as the tests see it. Data holds a boxed copy of the response struct, and the
    /// error fields come from the reply's info struct. IsLast defaults to true for pushes such as
    /// connect, order and trade, which carry no such flag.
    /// </summary>
    private sealed record Event(string Name, object? Data = null, int ErrorID = 0, string ErrorMsg = "", bool IsLast = true);

    private sealed class Spi : IHsLdpSpi
    {
        /// <summary>
        /// BlockingCollection lets the test thread wait for callbacks that arrive on the API's own
        /// thread.
        /// </summary>
        public readonly BlockingCollection<Event> Events = new();

        /// <summary>
        /// Boxing rsp into object copies the struct, so the event keeps its values after the
        /// callback returns.
        /// </summary>
        private void Add(string name, object data, CHSSecuRspInfoField info, bool isLast) =>
            Events.Add(new Event(name, data, info.ErrorID, info.ErrorMsg, isLast));

        public void OnFrontConnected() => Events.Add(new Event("connected"));
        public void OnFrontDisconnected(int nReason) => Events.Add(new Event("disconnected", nReason));
        public void OnRspAuthenticate(ref CHSSecuRspAuthenticateField rsp, ref CHSSecuRspInfoField info, int id, bool last) => Add("auth", rsp, info, last);
        public void OnRspUserLogin(in CHSSecuRspUserLoginField rsp, in CHSSecuRspInfoField info, int id, bool last) => Add("login", rsp, info, last);
        public void OnRspFundAlloc(ref CHSSecuRspFundAllocField rsp, ref CHSSecuRspInfoField info, int id, bool last) => Add("alloc", rsp, info, last);
        public void OnRspQryStkcode(ref CHSSecuRspQryStkcodeField rsp, ref CHSSecuRspInfoField info, int id, bool last) => Add("stkcode", rsp, info, last);
        public void OnRspOrderInsert(ref CHSSecuRspOrderInsertField rsp, ref CHSSecuRspInfoField info, int id, bool last) => Add("insert", rsp, info, last);
        public void OnRspOrderAction(ref CHSSecuRspOrderActionField rsp, ref CHSSecuRspInfoField info, int id, bool last) => Add("action", rsp, info, last);
        public void OnRspQryHold(ref CHSSecuRspQryHoldField rsp, ref CHSSecuRspInfoField info, int id, bool last) => Add("hold", rsp, info, last);
        public void OnRspQryFund(ref CHSSecuRspQryFundField rsp, ref CHSSecuRspInfoField info, int id, bool last) => Add("fund", rsp, info, last);
        public void OnRspQryOrder(ref CHSSecuOrderField rsp, ref CHSSecuRspInfoField info, int id, bool last) => Add("qryorder", rsp, info, last);
        public void OnRspQryTrade(ref CHSSecuTradeField rsp, ref CHSSecuRspInfoField info, int id, bool last) => Add("qrytrade", rsp, info, last);
        public void OnRtnOrder(ref CHSSecuOrderField order) => Events.Add(new Event("order", order));
        public void OnRtnTrade(ref CHSSecuTradeField trade) => Events.Add(new Event("trade", trade));
    }

    public LdpApiTests()
    {
        // The tests read these rows back as follows. The A row gives the password, app id, auth
        // code and a cash balance of 100000. Each P row gives a name, a buy unit of 100, and in
        // its last three places the up price, the down price and the reference price used for
        // fills and market value. Each H row gives a held volume and an average buy price. 600000
        // is held but has no P row.
        File.WriteAllText(Path.Combine(_dir, "account.txt"),
            $"A {Account} secret app-1 code-1 100000\n" +
            "P 2 000001 平安银行 100 1 11.57 9.47 10.52\n" +
            "P 2 000002 万科A 100 1 7.15 5.85 6.50\n" +
            "H 2 000001 5000 10.20\n" +
            "H 1 600000 2000 9.80\n");
        var config = Path.Combine(_dir, "sdk_config.ini");
        // The account file is named by a bare file name and sits beside the config in _dir.
        File.WriteAllText(config, "[ldp]\naccount_file = account.txt\n");
        _api = new HsLdpApi(Path.Combine(_dir, "log"), config);
        _api.SetSpi(_spi);
        // Waiting for the connected event here means every test starts with a connected session
        // and no event left unread.
        _api.Initialize("fens://127.0.0.1:1", Account, SubTertType.QUICK, 0u);
        Next("connected");
    }

    public void Dispose()
    {
        _api.Dispose();
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Blocks for up to five seconds and fails if no event arrives or the next one is a different
    /// callback, which makes ordering part of every assertion.
    /// </summary>
    private Event Next(string name)
    {
        Assert.True(_spi.Events.TryTake(out var e, TimeSpan.FromSeconds(5)), $"no {name} event");
        Assert.Equal(name, e.Name);
        return e;
    }

    /// <summary>
    /// Accepts only a success reply, with ErrorID 0, an empty message and the expected last flag,
    /// then casts the boxed data. A wrong T throws InvalidCastException.
    /// </summary>
    private T Ok<T>(string name, bool isLast = true)
    {
        var e = Next(name);
        Assert.Equal((0, ""), (e.ErrorID, e.ErrorMsg));
        Assert.Equal(isLast, e.IsLast);
        return (T)e.Data!;
    }

    /// <summary>
    /// A refusal pins only the code; any nonempty message is accepted.
    /// </summary>
    private void Refused(string name, int errorId)
    {
        var e = Next(name);
        Assert.Equal(errorId, e.ErrorID);
        Assert.NotEmpty(e.ErrorMsg);
    }

    /// <summary>
    /// The default app id matches the A row, so only a changed one is refused.
    /// </summary>
    private void Authenticate(string appId = "app-1")
    {
        var auth = new CHSSecuReqAuthenticateField { AccountID = Account, AppID = appId, AuthCode = "code-1" };
        Assert.Equal(0, _api.RequestAuthenticate(ref auth));
    }

    private void Login(string account = Account, string password = "secret")
    {
        var login = new CHSSecuReqUserLoginField { AccountID = account, Password = password, UserApplicationType = 90 };
        // The call returns 0 even when the login will be refused, because a refusal arrives later
        // as an error reply.
        Assert.Equal(0, _api.RequestUserLogin(ref login));
    }

    /// <summary>
    /// Leaves the session authenticated and logged in, with both replies consumed.
    /// </summary>
    private CHSSecuRspUserLoginField LoggedIn()
    {
        Authenticate();
        Ok<CHSSecuRspAuthenticateField>("auth");
        Login();
        return Ok<CHSSecuRspUserLoginField>("login");
    }

    private void Insert(string code, OrderDirection direction, double price, double volume, string orderRef = "r1",
        OrderCommand command = OrderCommand.Limit)
    {
        var order = new CHSSecuReqOrderInsertField
        {
            ExchangeID = "2", StockCode = code, Direction = direction, OrderCommand = command,
            OrderPrice = price, OrderVolume = volume, OrderRef = orderRef, UserApplicationType = 90
        };
        Assert.Equal(0, _api.RequestOrderInsert(ref order));
    }

    private CHSSecuRspQryFundField Fund()
    {
        var fund = new CHSSecuReqQryFundField { CurrencyID = CurrencyId.CNY };
        _api.RequestQueryFund(ref fund);
        return Ok<CHSSecuRspQryFundField>("fund");
    }

    /// <summary>
    /// Reads hold replies until one is flagged last. An empty code asks for every holding.
    /// </summary>
    private CHSSecuRspQryHoldField[] Holds(string code = "")
    {
        var hold = new CHSSecuReqQryHoldField { ExchangeID = "", StockCode = code };
        _api.RequestQueryHold(ref hold);
        var rows = new List<CHSSecuRspQryHoldField>();
        Event e;
        do
        {
            e = Next("hold");
            rows.Add((CHSSecuRspQryHoldField)e.Data!);
        } while (!e.IsLast);
        return rows.ToArray();
    }

    [Fact]
    public void ConnectAuthenticateAndLoginGiveTheSessionAndTradingDay()
    {
        Authenticate();
        var auth = Ok<CHSSecuRspAuthenticateField>("auth");
        Assert.Equal((Account, "app-1", "code-1"), (auth.AccountID, auth.AppID, auth.AuthCode));
        Login();
        var login = Ok<CHSSecuRspUserLoginField>("login");
        Assert.Equal(Account, login.AccountID);
        Assert.True(login.SessionID > 0);
        // The trading day is compared with the local date written as a yyyyMMdd integer.
        Assert.Equal(int.Parse(DateTime.Now.ToString("yyyyMMdd")), login.TradingDay);
    }

    [Fact]
    public void AuthenticationAndLoginAreRefusedOnWrongCredentials()
    {
        // Login before authentication is refused with 2002, and it stays refused after a failed
        // authentication (2001). Once authentication succeeds, a wrong password and a wrong
        // account each reach the login check and give 2003. A query made without a login gives
        // 2004.
        Login();
        Refused("login", 2002);
        Authenticate(appId: "other");
        Refused("auth", 2001);
        Login();
        Refused("login", 2002);
        Authenticate();
        Ok<CHSSecuRspAuthenticateField>("auth");
        Login(password: "wrong");
        Refused("login", 2003);
        Login(account: "87654321");
        Refused("login", 2003);
        var hold = new CHSSecuReqQryHoldField();
        _api.RequestQueryHold(ref hold);
        Refused("hold", 2004);
    }

    [Fact]
    public void AnOrderBelowTheReferenceRestsWithCashFrozenAndOneAtItFillsAtTheReference()
    {
        var session = LoggedIn().SessionID;
        // 6.47 is below the 6.50 reference, so the order rests as Reported. It freezes 2000 × 6.47
        // = 12940 of available cash while the balance stays at 100000.
        Insert("000002", OrderDirection.Buy, 6.47, 2000);
        var rsp = Ok<CHSSecuRspOrderInsertField>("insert");
        Assert.Equal(("r1", session, OrderPartition.Secu), (rsp.OrderRef, rsp.SessionID, rsp.OrderPartition));
        Assert.NotEmpty(rsp.BrokerOrderID);
        var resting = (CHSSecuOrderField)Next("order").Data!;
        Assert.Equal((OrderStatus.Reported, "万科A", 0.0), (resting.OrderStatus, resting.StockName, resting.TradeVolume));
        var frozen = Fund();
        Assert.Equal((100000.0, 100000 - 12940.0), (frozen.CurrentBalance, frozen.AvailableBalance));

        // 6.60 is above the reference, so this order is reported and then filled at 6.50, not
        // 6.60. That gives one report per status, then a trade of 100 × 6.50 = 650.
        Insert("000002", OrderDirection.Buy, 6.60, 100, "r2");
        Ok<CHSSecuRspOrderInsertField>("insert");
        Assert.Equal(OrderStatus.Reported, ((CHSSecuOrderField)Next("order").Data!).OrderStatus);
        var filled = (CHSSecuOrderField)Next("order").Data!;
        Assert.Equal((OrderStatus.Traded, 100.0, 6.50), (filled.OrderStatus, filled.TradeVolume, filled.TradePrice));
        var trade = (CHSSecuTradeField)Next("trade").Data!;
        Assert.Equal(("r2", "000002", 100.0, 6.50, 650.0), (trade.OrderRef, trade.StockCode, trade.TradeVolume, trade.TradePrice, trade.BusinessBalance));

        // After the fill the balance is 100000 − 650 = 99350. Available cash also loses the
        // still-frozen 12940, giving 86410. Market value is 5000 × 10.52 + 100 × 6.50 = 52600 +
        // 650 = 53250; the 600000 holding has no price row and adds nothing.
        var fund = Fund();
        Assert.Equal(100000 - 650.0, fund.CurrentBalance, 6);
        Assert.Equal(100000 - 650 - 12940.0, fund.AvailableBalance, 6);
        Assert.Equal(5000 * 10.52 + 100 * 6.50, fund.MarketValue, 6);
        Assert.Equal(fund.CurrentBalance + fund.MarketValue, fund.TotalAsset, 6);
        Assert.Equal(100.0, Holds("000002").Single().CurrentVolume);
    }

    [Fact]
    public void OrdersAreRefusedForUnknownSecurityBadVolumeOrPriceAndTooLittleCashOrHolding()
    {
        // Each refusal tests one rule. 999999 has no P row (3001). Volume 0 gives 3003, and price
        // 0 gives 3004. 20000 × 6.47 = 129400 exceeds the 100000 cash (3005). There is no 000002
        // holding to sell (3006), and 5100 exceeds the 5000 held of 000001 (3006). None of these
        // orders freezes cash.
        LoggedIn();
        Insert("999999", OrderDirection.Buy, 1, 100);
        Refused("insert", 3001);
        Insert("000002", OrderDirection.Buy, 6.47, 0);
        Refused("insert", 3003);
        Insert("000002", OrderDirection.Buy, 0, 100);
        Refused("insert", 3004);
        Insert("000002", OrderDirection.Buy, 6.47, 20000);
        Refused("insert", 3005);
        Insert("000002", OrderDirection.Sell, 6.60, 100);
        Refused("insert", 3006);
        Insert("000001", OrderDirection.Sell, 11, 5100);
        Refused("insert", 3006);
        Assert.Equal(100000.0, Fund().AvailableBalance);
    }

    [Fact]
    public void ACancelUnfreezesTheOpenOrderAndAFinishedOrUnknownOneIsRefused()
    {
        var session = LoggedIn().SessionID;
        // Selling 1000 of the 5000 held freezes those shares and leaves 4000 available. The price
        // 11 lies between the down price 9.47 and the up price 11.57.
        Insert("000001", OrderDirection.Sell, 11, 1000);
        Ok<CHSSecuRspOrderInsertField>("insert");
        Next("order");
        Assert.Equal(4000.0, Holds("000001").Single().AvailableVolume);

        // The cancel names the order by OrderRef and the login session. The reply echoes them as
        // Orig fields, and the Canceled report shows all 1000 withdrawn, which restores 5000
        // available.
        var cancel = new CHSSecuReqOrderActionField { OrderRef = "r1", SessionID = session, StockCode = "000001" };
        _api.RequestOrderAction(ref cancel);
        var rsp = Ok<CHSSecuRspOrderActionField>("action");
        Assert.Equal(("r1", session, OrderPartition.Secu), (rsp.OrigOrderRef, rsp.OrigSessionID, rsp.OrigOrderPartition));
        var cancelled = (CHSSecuOrderField)Next("order").Data!;
        Assert.Equal((OrderStatus.Canceled, 1000.0), (cancelled.OrderStatus, cancelled.WithdrawVolume));
        Assert.Equal(5000.0, Holds("000001").Single().AvailableVolume);

        // Cancelling the now finished order gives 4002, and a ref that never existed gives 4001.
        _api.RequestOrderAction(ref cancel);
        Refused("action", 4002);
        cancel.OrderRef = "unknown";
        _api.RequestOrderAction(ref cancel);
        Refused("action", 4001);
    }

    [Fact]
    public void HoldingsComeOneReplyEachWithTheLastFlagged()
    {
        LoggedIn();
        var holds = Holds();
        // Rows come back in the H rows' order. 10.52 is the P row's reference price.
        Assert.Equal(new[] { "000001", "600000" }, holds.Select(h => h.StockCode));
        Assert.Equal(("平安银行", 5000.0, 10.20, 5000 * 10.52), (holds[0].StockName, holds[0].CurrentVolume, holds[0].AvBuyPrice, holds[0].MarketValue));
        // A code with no holding still yields exactly one reply, flagged last, with an empty
        // StockCode.
        Assert.Empty(Holds("000002").Single().StockCode);
    }

    [Fact]
    public void OrderAndTradeQueriesReplyOncePerRecord()
    {
        LoggedIn();
        Insert("000002", OrderDirection.Buy, 6.47, 100);
        Ok<CHSSecuRspOrderInsertField>("insert");
        Next("order");
        // The market order at price 0 fills at once at the 6.50 reference. It therefore yields two
        // order reports and one trade report, all consumed before the queries.
        Insert("000002", OrderDirection.Buy, 0, 200, "r2", OrderCommand.Market);
        Ok<CHSSecuRspOrderInsertField>("insert");
        Next("order");
        Next("order");
        Next("trade");

        var orders = new CHSSecuReqQryOrderField();
        _api.RequestQueryOrder(ref orders);
        // The order query replies once per order in insertion order, with only the last reply
        // flagged.
        Assert.Equal("r1", Ok<CHSSecuOrderField>("qryorder", isLast: false).OrderRef);
        var market = Ok<CHSSecuOrderField>("qryorder");
        Assert.Equal(("r2", OrderStatus.Traded, 6.50), (market.OrderRef, market.OrderStatus, market.TradePrice));

        // Filtering by OrderRef leaves the single r2 trade, 200 × 6.50.
        var trades = new CHSSecuReqQryTradeField { OrderRef = "r2" };
        _api.RequestQueryTrade(ref trades);
        var trade = Ok<CHSSecuTradeField>("qrytrade");
        Assert.Equal(("r2", 200.0, 6.50), (trade.OrderRef, trade.TradeVolume, trade.TradePrice));
    }

    [Fact]
    public void TheSecurityQueryGivesItsRowWithTheGbkName()
    {
        LoggedIn();
        var query = new CHSSecuReqQryStkcodeField { ExchangeID = "2", StockCode = "000002" };
        _api.RequestQueryStkcode(ref query);
        var row = Ok<CHSSecuRspQryStkcodeField>("stkcode");
        Assert.Equal(("000002", "万科A", 100, 7.15, 5.85), (row.StockCode, row.StockName, row.BuyUnit, row.UpPrice, row.DownPrice));
        // An unknown code is refused with the same 3001 that an order for it gets.
        query.StockCode = "999999";
        _api.RequestQueryStkcode(ref query);
        Refused("stkcode", 3001);
    }

    [Fact]
    public void FundTransfersMoveCashWithARisingSerialAndTooMuchOutIsRefused()
    {
        LoggedIn();
        // Each transfer, in or out, takes the next serial starting from 1. The balance becomes
        // 100000 + 1000 − 500 = 100500, so taking out 100501 exceeds it by 1 and gives 5003.
        var alloc = new CHSSecuReqFundAllocField { TransDirection = TransDirection.In, CurrencyID = CurrencyId.CNY, OccurBalance = 1000 };
        _api.RequestFundAlloc(ref alloc);
        Assert.Equal(1, Ok<CHSSecuRspFundAllocField>("alloc").FundTransSerialID);
        alloc.TransDirection = TransDirection.Out;
        alloc.OccurBalance = 500;
        _api.RequestFundAlloc(ref alloc);
        Assert.Equal(2, Ok<CHSSecuRspFundAllocField>("alloc").FundTransSerialID);
        Assert.Equal(100500.0, Fund().CurrentBalance);
        alloc.OccurBalance = 100501;
        _api.RequestFundAlloc(ref alloc);
        Refused("alloc", 5003);
    }
}
