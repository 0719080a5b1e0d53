/*
 * Defines the contract between a market-data client and its user: IHsNsqApi carries the
 * connection, login and subscription commands, and IHsNsqSpi receives the results. Connection and
 * login results arrive as ordinary callbacks. Market snapshots and NGTS ticks are not pushed call
 * by call; instead the API obtains ValueDisruptor ring buffers from the spi.
 */
using Disruptor;
using Disruptor.Dsl;

using static Alnonex.Api.HsNsqApiStructures;

namespace Alnonex.Api;

/// <summary>
/// The spi owns and supplies the ring buffers through which quote and tick data are published.
/// </summary>
public interface IHsNsqSpi
{
    void OnConnected();

    void OnDisconnected(int nReason);

    /// <summary>
    /// The response structs are passed with in, so they arrive by read-only reference and handlers
    /// cannot modify them.
    /// </summary>
    void OnRspUserLogin(in NsqRspUserLoginField pRspUserLogin, in NsqRspInfoField pRspInfo, int nRequestID, bool bIsLast);

    /// <summary>
    /// 期权/ETF/深股&amp;基金/沪股&amp;国债(不含可转债)/可转债
    /// </summary>
    ValueDisruptor<NsqSecuDepthMarketDataField> OnRtnMarketData();

    /// <summary>
    /// Unlike snapshots, which share one disruptor, ticks are spread over an array of disruptors.
    /// </summary>
    ValueDisruptor<Lev2NGTSTickField>[] OnRtnNGTSTick();
}

/// <summary>
/// Subscription requests take params arrays and return an int status code.
/// </summary>
public interface IHsNsqApi : IDisposable
{
    /// <summary>
        /// 获取API版本号
        /// </summary>
        string GetNsqApiVersion();
        
        /// <summary>
        /// 设置回调spi对象
        /// </summary>
        void SetSpi(IHsNsqSpi spi);

        /// <summary>
        /// 初始化API对象
        /// </summary>
        void Initialize(string? licenseFile = null);

        /// <summary>
        /// 登录命令
        /// </summary>
        int Login(ref NsqReqUserLoginField loginField);

        /// <summary>
        /// 订阅行情
        /// </summary>
        int SubscribeMarketDataRequest(params NsqReqSecuDepthMarketDataField[]? symbols);

        /// <summary>
        /// 退订行情
        /// </summary>
        int UnSubscribeMarketDataRequest(params NsqReqSecuDepthMarketDataField[]? symbols);

        /// <summary>
        /// 订阅逐笔委托
        /// </summary>
        int SubscribeTransactionEntrustRequest(params NsqReqSecuDepthMarketDataField[]? symbols);

        /// <summary>
        /// 订阅逐笔成交
        /// </summary>
        int SubscribeTransactionTradeRequest(params NsqReqSecuDepthMarketDataField[]? symbols);

        /// <summary>
        /// 退订逐笔委托
        /// </summary>
        int UnSubscribeTransactionEntrustRequest(params NsqReqSecuDepthMarketDataField[]? symbols);

        /// <summary>
        /// 退订逐笔成交
        /// </summary>
        int UnSubscribeTransactionTradeRequest(params NsqReqSecuDepthMarketDataField[]? symbols);

        /// <summary>
        /// 等待接口线程结束运行
        /// </summary>
        /// <returns>线程退出代码</returns>
        int JoinApi();
}
