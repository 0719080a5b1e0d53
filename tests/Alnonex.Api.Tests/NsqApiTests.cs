/*
 * Runs market-data sessions against the native library, which replays the lines of a file each
 * test writes. Run builds an API, and the Spi logs in from OnConnected and subscribes from a
 * successful login reply. Run then waits on JoinApi until the replay ends. The Spi hands the
 * library one snapshot ring and two tick rings, and their handlers copy every event into
 * concurrent queues. Tests inspect those queues only after Run returns.
 */
using System.Collections.Concurrent;
using Disruptor;
using Disruptor.Dsl;
using Xunit;
using static Alnonex.Api.HsNsqApiStructures;

namespace Alnonex.Api.Tests;

/// <summary>
/// Market-data jobs through HsNsqApi and the native stand-in, joined as HsApiExample joins them:
/// login from OnConnected, subscriptions from OnRspUserLogin, JoinApi until the feed ends.
/// </summary>
public class NsqApiTests : IDisposable
{
    /// <summary>
    /// Per-test folder for the replay file, the config and the logs.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("nsq").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private sealed class Spi : IHsNsqSpi, IValueEventHandler<NsqSecuDepthMarketDataField>
    {
        /// <summary>
        /// Assigned by Run before SetSpi, because OnConnected needs it to log in.
        /// </summary>
        public HsNsqApi Api = null!;
        public string Account = "demo";
        /// <summary>
        /// Called with the API once login succeeds, so each test chooses its subscriptions here.
        /// </summary>
        public Action<HsNsqApi> Subscribe = _ => { };
        public readonly ConcurrentQueue<string> Events = new();
        public readonly ConcurrentQueue<NsqSecuDepthMarketDataField> Snapshots = new();
        /// <summary>
        /// Ring holds the index of the ring that delivered the tick.
        /// </summary>
        public readonly ConcurrentQueue<(int Ring, Lev2NGTSTickField Tick)> Ticks = new();

        public void OnConnected()
        {
            Events.Enqueue("connected");
            // An empty Account makes this login fail with 1001, as one test expects.
            var login = new NsqReqUserLoginField { AccountID = Account, Password = "", UserApplicationType = 90 };
            Api.Login(ref login);
        }

        public void OnDisconnected(int nReason) => Events.Enqueue($"disconnected {nReason}");

        public void OnRspUserLogin(in NsqRspUserLoginField pRspUserLogin, in NsqRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            Events.Enqueue($"login {pRspInfo.ErrorID} {pRspUserLogin.AccountID} {pRspUserLogin.TradingDay} {bIsLast}");
            // Subscribing only on success means a refused login leaves every ring empty.
            if (pRspInfo.ErrorID == 0) Subscribe(Api);
        }

        public void OnEvent(ref NsqSecuDepthMarketDataField data, long sequence, bool endOfBatch) => Snapshots.Enqueue(data);

        public ValueDisruptor<NsqSecuDepthMarketDataField> OnRtnMarketData()
        {
            // Ring size 64 is a power of two, as the Disruptor requires. The ring is started
            // before it is returned.
            var ring = new ValueDisruptor<NsqSecuDepthMarketDataField>(() => default, 64);
            ring.HandleEventsWith(this);
            ring.Start();
            return ring;
        }

        /// <summary>
        /// Two tick rings with indices 0 and 1. The tests expect channel 7 entrusts in ring 1 and
        /// channels 8 and 2012 in ring 0.
        /// </summary>
        public ValueDisruptor<Lev2NGTSTickField>[] OnRtnNGTSTick() => new[] { TickRing(0), TickRing(1) };

        private ValueDisruptor<Lev2NGTSTickField> TickRing(int index)
        {
            var ring = new ValueDisruptor<Lev2NGTSTickField>(() => default, 64);
            ring.HandleEventsWith(new TickHandler(Ticks, index));
            ring.Start();
            return ring;
        }

        private sealed class TickHandler(ConcurrentQueue<(int, Lev2NGTSTickField)> ticks, int ring) : IValueEventHandler<Lev2NGTSTickField>
        {
            public void OnEvent(ref Lev2NGTSTickField data, long sequence, bool endOfBatch) => ticks.Enqueue((ring, data));
        }
    }

    /// <summary>
    /// Every subscription entry gets ExchangeID "2", whatever the code.
    /// </summary>
    private static NsqReqSecuDepthMarketDataField[] Symbols(params string[] codes) =>
        codes.Select(c => new NsqReqSecuDepthMarketDataField { ExchangeID = "2", InstrumentID = c }).ToArray();

    private string Config(string replay)
    {
        File.WriteAllText(Path.Combine(_dir, "replay.txt"), replay);
        var config = Path.Combine(_dir, "sdk_config.ini");
        File.WriteAllText(config, "[nsq]\nreplay_file = replay.txt\n");
        return config;
    }

    /// <summary>
    /// Runs one session to the end of the feed; Dispose shuts the rings once they are drained.
    /// </summary>
    private Spi Run(string replay, Action<HsNsqApi> subscribe, string account = "demo")
    {
        var spi = new Spi { Account = account, Subscribe = subscribe };
        using (var api = new HsNsqApi(Path.Combine(_dir, "log"), Config(replay)))
        {
            spi.Api = api;
            api.SetSpi(spi);
            api.Initialize();
            // JoinApi runs on a pool task so the ten-second wait can fail the test instead of
            // hanging it.
            Assert.True(Task.Run(api.JoinApi).Wait(TimeSpan.FromSeconds(10)), "JoinApi did not return");
        }
        return spi;
    }

    [Fact]
    public void VersionComesFromTheNativeLibrary()
    {
        using var api = new HsNsqApi(Path.Combine(_dir, "log"), Config(""));
        Assert.StartsWith("Alnonex NSQ", api.GetNsqApiVersion());
    }

    [Fact]
    public void ALicenceFileOrAnUnreadableConfigIsRefused()
    {
        // A config path that does not exist makes the constructor throw. The licence path passed
        // to Initialize makes it throw with a "Failed to initialize" message.
        Assert.Throws<InvalidOperationException>(() => new HsNsqApi(_dir, Path.Combine(_dir, "missing.ini")));
        using var api = new HsNsqApi(Path.Combine(_dir, "log"), Config(""));
        var error = Assert.Throws<InvalidOperationException>(() => api.Initialize(Path.Combine(_dir, "licence.dat")));
        Assert.Contains("Failed to initialize", error.Message);
    }

    [Fact]
    public void LoginRepliesWithAccountAndTradingDayThenTheFeedEndsAndJoinReturns()
    {
        var spi = Run("S 2 000001 93000000 10.5 100 10.49 1 10.51 2\n", api => api.SubscribeMarketDataRequest(Symbols("000001")));
        var today = DateTime.Now.ToString("yyyyMMdd");
        // Events arrive in order: connect, one login reply flagged last with today's trading day,
        // then a disconnect with reason 0 when the one-line replay ends.
        Assert.Equal(new[] { "connected", $"login 0 demo {today} True", "disconnected 0" }, spi.Events);
        Assert.Single(spi.Snapshots);
    }

    [Fact]
    public void ARefusedLoginReportsItsErrorAndClosesTheFeed()
    {
        // The empty account is refused with 1001, and the disconnect carries the same code. No
        // subscription is made, so the snapshot is never delivered.
        var spi = Run("S 2 000001 93000000 10.5 100\n", api => api.SubscribeMarketDataRequest(Symbols("000001")), account: "");
        var events = spi.Events.ToArray();
        Assert.Equal(3, events.Length);
        Assert.StartsWith("login 1001", events[1]);
        Assert.Equal("disconnected 1001", events[2]);
        Assert.Empty(spi.Snapshots);
    }

    [Fact]
    public void SnapshotsReachTheRingOnlyForSubscribedInstruments()
    {
        // 000002 is unsubscribed right after subscribing and 300750 is never subscribed, so only
        // 000001 arrives. Its price and volume pairs become bid 1 (10.51, 3000), ask 1 (10.53,
        // 2500), bid 2 (10.50, 8000) and ask 2 (10.54, 6000).
        var spi = Run(
            "S 2 000001 93000000 10.52 120000 10.51 3000 10.53 2500 10.50 8000 10.54 6000\n" +
            "S 2 000002 93000000 6.50 80000 6.49 12000 6.51 9000\n" +
            "S 2 300750 93000000 180.2 5000\n",
            api =>
            {
                api.SubscribeMarketDataRequest(Symbols("000001", "000002"));
                api.UnSubscribeMarketDataRequest(Symbols("000002"));
            });
        var snapshot = Assert.Single(spi.Snapshots);
        Assert.Equal("000001", snapshot.InstrumentID.ToString());
        Assert.Equal(10.52, snapshot.LastPrice);
        Assert.Equal(120000, snapshot.TradeVolume);
        Assert.Equal(93000000, snapshot.UpdateTime);
        Assert.Equal(10.51, snapshot.BidPrice1);
        Assert.Equal(2500, snapshot.AskVolume1);
        // BidVolume and AskPrice are fixed buffers, which can only be indexed in an unsafe
        // context. Index 0 is level 1.
        unsafe
        {
            Assert.Equal(3000, snapshot.BidVolume[0]);
            Assert.Equal(10.54, snapshot.AskPrice[1]);
        }
    }

    [Fact]
    public void EntrustsAreConvertedByTheExchangeBranchIntoTheRingOfTheirChannel()
    {
        var spi = Run(
            "E 1 600000 7 11 93000100 10.125 300 1 A 8801\n" +
            "E 1 600000 8 12 93000200 10.1 300 2 D 8802\n" +
            "E 1 600000 7 13 93000300 0 0 1 S 0\n" +
            "E 2 000001 2012 14 93000400 9.5 100 2 2 0\n" +
            "E 2 000002 2011 15 93000500 9.5 100 2 2 0\n",
            api =>
            {
                api.SubscribeTransactionEntrustRequest(Symbols("600000", "000001"));
                api.UnSubscribeTransactionEntrustRequest(Symbols("000002"));
            });
        // The two rings run on separate threads, so ticks are put back in replay order by SubSeq
        // before checking.
        var ticks = spi.Ticks.OrderBy(t => t.Tick.SubSeq).ToArray();
        // Five rows minus the unsubscribed 000002 leave four ticks.
        Assert.Equal(4, ticks.Length);

        var (ring, add) = ticks[0];
        Assert.Equal(1, ring);
        Assert.Equal(("600000", 7, 93000100), (add.StockCode.ToString(), add.MainSeq, add.TickTime));
        Assert.Equal((LTickType.Add, 8801L, 8801L), (add.TickType, add.BuyNo, add.SellNo));
        // 10.125 comes back as 10.13, and the row's last field, 8801, fills both BuyNo and SellNo.
        Assert.Equal((10.13, 300L, HSDirection.HS_DC_Buy, SZPriceType.HS_ORT_Market), (add.Price, add.Volume, add.Side, add.PriceType));

        Assert.Equal((0, LTickType.Delete, 8802L, HSDirection.HS_DC_Sell), (ticks[1].Ring, ticks[1].Tick.TickType, ticks[1].Tick.BuyNo, ticks[1].Tick.Side));
        Assert.Equal(LTickType.Status, ticks[2].Tick.TickType);

        var (otherRing, other) = ticks[3];
        Assert.Equal(0, otherRing);
        // For this exchange-2 row, BuyNo and SellNo both take its sequence 14, and the price type
        // is Limit.
        Assert.Equal((LTickType.Add, SZPriceType.HS_ORT_Limit, 14L, 14L), (other.TickType, other.PriceType, other.BuyNo, other.SellNo));
    }

    [Fact]
    public void TradesAreConvertedIntoTradeCancelAndStatusTicks()
    {
        var spi = Run(
            "T 2 000001 2011 21 93000100 10.125 500 1 2 F\n" +
            "T 2 000001 2012 22 93000200 10.1 100 7 0 4\n" +
            "T 2 000001 2012 23 93000300 10.1 100 0 8 4\n" +
            "T 2 000001 2011 24 93000400 0 0 0 0 N\n" +
            "E 2 000001 2011 25 93000500 9.5 100 2 2 0\n",
            api => api.SubscribeTransactionTradeRequest(Symbols("000001")));
        var ticks = spi.Ticks.OrderBy(t => t.Tick.SubSeq).Select(t => t.Tick).ToArray();
        // The last row is an entrust, which is dropped because only trades were subscribed,
        // leaving four ticks.
        Assert.Equal(4, ticks.Length);
        Assert.Equal((LTickType.Trade, 10.13, 500L, 1L, 2L), (ticks[0].TickType, ticks[0].Price, ticks[0].Volume, ticks[0].BuyNo, ticks[0].SellNo));
        // Of the two type-4 rows, the one with the buy number set becomes a buy-side Delete, and
        // the one with the sell number set becomes a sell-side Delete.
        Assert.Equal((LTickType.Delete, HSDirection.HS_DC_Buy), (ticks[1].TickType, ticks[1].Side));
        Assert.Equal((LTickType.Delete, HSDirection.HS_DC_Sell), (ticks[2].TickType, ticks[2].Side));
        Assert.Equal(LTickType.Status, ticks[3].TickType);
    }
}
