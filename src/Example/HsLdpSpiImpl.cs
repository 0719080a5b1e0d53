/*
 * Receives the trading API's callbacks and turns them into console output and shared state. The
 * connect, disconnect, authenticate and login handlers write the static flags and session id in
 * HsApiExample that its test methods poll; every other handler only prints. Response handlers
 * branch on rspInfo.ErrorID and treat 0 as success. Multi-row query answers arrive as repeated
 * calls whose bIsLast marks the final row. Report handlers such as OnRtnOrder take no request id
 * and are not matched to any request.
 */
using System;

namespace Alnonex.Api.Example
{
    /// <summary>
    /// LDP消息回调接口实现类
    /// </summary>
    public class HsLdpSpiImpl : IHsLdpSpi, IDisposable
    {
        /// <summary>
        /// The API this callback object was built for; null is rejected in the constructor with
        /// ArgumentNullException.
        /// </summary>
        private readonly HsLdpApi _api;
        /// <summary>
        /// Written only by Dispose(true) and read only by the guard in Dispose(bool).
        /// </summary>
        private bool _disposed;

        public HsLdpSpiImpl(HsLdpApi api)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
        }

        public void OnFrontConnected()
        {
            Console.WriteLine($"✅ 已连接到交易前置服务器");
            // This is the flag TestConnection polls for up to 30 seconds. Nothing else marks the
            // connection as up.
            HsApiExample._connected = true;
        }

        public void OnFrontDisconnected(int nReason)
        {
            Console.WriteLine($"❌ 与交易前置服务器断开连接，原因: {nReason}");
            // Clears all three flags together, so any later step that checks connection,
            // authentication or login refuses to run. _sessionId and _orderRef keep their old
            // values.
            HsApiExample._connected = false;
            HsApiExample._authenticated = false;
            HsApiExample._loggedIn = false;
        }

        public void OnRspAuthenticate(ref HsLdpApiStructures.CHSSecuRspAuthenticateField rspAuthenticate, ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo, int nRequestID, bool bIsLast)
        {
            Console.WriteLine($"🔐 交易认证响应: RequestID={nRequestID}, AppID={rspAuthenticate.AppID}, AuthCode={rspAuthenticate.AuthCode}");
            // Only ErrorID 0 sets the flag. On failure _authenticated stays false, and
            // TestAuthenticate keeps polling until its 10-second limit. bIsLast is not consulted.
            if (rspInfo.ErrorID == 0)
            {
                Console.WriteLine("✅ 交易认证成功!");
                HsApiExample._authenticated = true;
            }
            else
            {
                Console.WriteLine($"❗ 交易认证失败: {rspInfo.ErrorMsg}");
            }
        }

        /// <summary>
        /// Takes in parameters, which matches the interface member that the explicit implementation
        /// at the end of this class forwards to.
        /// </summary>
        public void OnRspUserLogin(in HsLdpApiStructures.CHSSecuRspUserLoginField rspUserLogin, 
                                   in HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                   int nRequestID, bool bIsLast)
        {
            Console.WriteLine($"🔐 交易登录响应: RequestID={nRequestID}");
            if (rspInfo.ErrorID == 0)
            {
                Console.WriteLine("✅ 交易登录成功!");
                Console.WriteLine($"   交易日: {rspUserLogin.TradingDay}");
                Console.WriteLine($"   会话ID: {rspUserLogin.SessionID}");
                
                // 保存SessionID供后续请求使用
                HsApiExample._sessionId = rspUserLogin.SessionID;
                // Set after the session id. The volatile write publishes that earlier store, so
                // TestOrderAction, which runs only after this flag has been seen, reads the new
                // id.
                HsApiExample._loggedIn = true;
                Console.WriteLine($"💡 可以开始查询资金、持仓或进行交易...");
            }
            else
            {
                Console.WriteLine($"❗ 交易登录失败: {rspInfo.ErrorMsg}");
            }
        }

        public void OnRspOrderInsert(ref HsLdpApiStructures.CHSSecuRspOrderInsertField rspOrderInsert, 
                                      ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                      int nRequestID, bool bIsLast)
        {
            // Only prints; TestOrderInsert neither waits for nor inspects this result.
            if (rspInfo.ErrorID == 0)
            {
                Console.WriteLine("✅ 报单录入成功:");
                Console.WriteLine($"   订单引用: {rspOrderInsert.OrderRef}");
            }
            else
            {
                Console.WriteLine($"❗ 报单录入失败: {rspInfo.ErrorMsg}");
            }
        }

        public void OnRspOrderAction(ref HsLdpApiStructures.CHSSecuRspOrderActionField rspOrderAction, 
                                      ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                      int nRequestID, bool bIsLast)
        {
            // TestOrderAction's return value does not depend on this branch; success and failure
            // show only in the log.
            if (rspInfo.ErrorID == 0)
            {
                Console.WriteLine($"✅ 撤单响应: 订单引用={rspOrderAction.OrigOrderRef}");
            }
            else
            {
                Console.WriteLine($"❗ 撤单失败: {rspInfo.ErrorMsg}");
            }
        }

        public void OnRspQryFund(ref HsLdpApiStructures.CHSSecuRspQryFundField rspQryFund, 
                                  ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                  int nRequestID, bool bIsLast)
        {
            // Money fields print with two decimals. bIsLast is shown so each row of a multi-row
            // answer can be told apart.
            if (rspInfo.ErrorID == 0)
            {
                Console.WriteLine($"💰 资金查询成功 (RequestID={nRequestID}):");
                Console.WriteLine($"   总资产: {rspQryFund.TotalAsset:F2}");
                Console.WriteLine($"   可用资金: {rspQryFund.AvailableBalance:F2}");
                Console.WriteLine($"   当前余额: {rspQryFund.CurrentBalance:F2}");
                Console.WriteLine($"   证券市值: {rspQryFund.MarketValue:F2}");
                Console.WriteLine($"   可取金额: {rspQryFund.FetchBalance:F2}");
                Console.WriteLine($"   币种: {rspQryFund.CurrencyID}");
                Console.WriteLine($"   是否最后一条: {bIsLast}");
            }
            else
            {
                Console.WriteLine($"❗ 资金查询失败: ErrorID={rspInfo.ErrorID}, ErrorMsg={rspInfo.ErrorMsg}");
            }
        }

        public void OnRspQryHold(ref HsLdpApiStructures.CHSSecuRspQryHoldField rspQryHold, 
                                  ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                  int nRequestID, bool bIsLast)
        {
            // One call carries one holding row. The average buy price prints with four decimals
            // and market value with two.
            if (rspInfo.ErrorID == 0)
            {
                Console.WriteLine($"📊 持仓查询成功 (RequestID={nRequestID}):");
                Console.WriteLine($"   证券代码: {rspQryHold.StockCode}");
                Console.WriteLine($"   证券名称: {rspQryHold.StockName}");
                Console.WriteLine($"   交易所: {rspQryHold.ExchangeID}");
                Console.WriteLine($"   持仓数量: {rspQryHold.CurrentVolume}");
                Console.WriteLine($"   可用数量: {rspQryHold.AvailableVolume}");
                Console.WriteLine($"   成本价: {rspQryHold.AvBuyPrice:F4}");
                Console.WriteLine($"   市值: {rspQryHold.MarketValue:F2}");
                Console.WriteLine($"   是否最后一条: {bIsLast}");
                // The separator goes between rows only, so none follows the final row. The order
                // and trade query handlers below use the same rule.
                if (!bIsLast)
                {
                    Console.WriteLine($"   ----------");
                }
            }
            else
            {
                Console.WriteLine($"❗ 持仓查询失败: ErrorID={rspInfo.ErrorID}, ErrorMsg={rspInfo.ErrorMsg}");
            }
        }

        public void OnRspFundAlloc(ref HsLdpApiStructures.CHSSecuRspFundAllocField rspFundAlloc, 
                                    ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                    int nRequestID, bool bIsLast)
        {
            // This header prints before the ErrorID check, so it appears for both outcomes. The
            // code, order and trade query handlers follow the same layout.
            Console.WriteLine($"💰 资金分配响应 (RequestID={nRequestID}):");
            if (rspInfo.ErrorID == 0)
            {
                Console.WriteLine("✅ 资金分配成功:");
                Console.WriteLine($"   资金调拨流水: {rspFundAlloc.FundTransSerialID}");
                Console.WriteLine($"   是否最后一条: {bIsLast}");
            }
            else
            {
                Console.WriteLine($"❗ 资金分配失败: ErrorID={rspInfo.ErrorID}, ErrorMsg={rspInfo.ErrorMsg}");
            }
        }

        public void OnRspQryStkcode(ref HsLdpApiStructures.CHSSecuRspQryStkcodeField rspQryStkcode, 
                                     ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                     int nRequestID, bool bIsLast)
        {
            Console.WriteLine($"� 证券代码查询响应 (RequestID={nRequestID}):");
            if (rspInfo.ErrorID == 0)
            {
                Console.WriteLine("✅ 证券代码查询成功:");
                Console.WriteLine($"   交易所: {rspQryStkcode.ExchangeID}");
                Console.WriteLine($"   证券代码: {rspQryStkcode.StockCode}");
                Console.WriteLine($"   证券名称: {rspQryStkcode.StockName}");
                // Buy unit and price step print as received, without formatting.
                Console.WriteLine($"   买入单位: {rspQryStkcode.BuyUnit}");
                Console.WriteLine($"   最小价差: {rspQryStkcode.PriceStep}");
                Console.WriteLine($"   是否最后一条: {bIsLast}");
            }
            else
            {
                Console.WriteLine($"❗ 证券代码查询失败: ErrorID={rspInfo.ErrorID}, ErrorMsg={rspInfo.ErrorMsg}");
            }
        }

        public void OnRspQryOrder(ref HsLdpApiStructures.CHSSecuOrderField rspQryOrder, 
                                   ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                   int nRequestID, bool bIsLast)
        {
            Console.WriteLine($"📋 委托查询响应 (RequestID={nRequestID}):");
            if (rspInfo.ErrorID == 0)
            {
                // Maps the status enum's character code to text through
                // HsApiExample.GetOrderStatusText. An unknown code still prints, with its raw
                // character.
                string statusText = HsApiExample.GetOrderStatusText(rspQryOrder.OrderStatus);
                Console.WriteLine("✅ 委托查询成功:");
                Console.WriteLine($"   证券代码: {rspQryOrder.StockCode}");
                Console.WriteLine($"   证券名称: {rspQryOrder.StockName}");
                Console.WriteLine($"   委托引用: {rspQryOrder.OrderRef}");
                Console.WriteLine($"   委托方向: {rspQryOrder.Direction}");
                Console.WriteLine($"   委托价格: {rspQryOrder.OrderPrice:F2}");
                Console.WriteLine($"   委托数量: {rspQryOrder.OrderVolume}");
                Console.WriteLine($"   成交数量: {rspQryOrder.TradeVolume}");
                // Prints both the enum as interpolation formats it and the mapped text, so a value
                // missing from the map stays visible.
                Console.WriteLine($"   委托状态: {rspQryOrder.OrderStatus} ({statusText})");
                Console.WriteLine($"   委托时间: {rspQryOrder.OrderTime}");
                Console.WriteLine($"   是否最后一条: {bIsLast}");
                if (!bIsLast)
                {
                    Console.WriteLine($"   ----------");
                }
            }
            else
            {
                Console.WriteLine($"❗ 委托查询失败: ErrorID={rspInfo.ErrorID}, ErrorMsg={rspInfo.ErrorMsg}");
            }
        }

        public void OnRspQryTrade(ref HsLdpApiStructures.CHSSecuTradeField rspQryTrade, 
                                   ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                   int nRequestID, bool bIsLast)
        {
            Console.WriteLine($"💹 成交查询响应 (RequestID={nRequestID}):");
            if (rspInfo.ErrorID == 0)
            {
                Console.WriteLine("✅ 成交查询成功:");
                Console.WriteLine($"   证券代码: {rspQryTrade.StockCode}");
                Console.WriteLine($"   证券名称: {rspQryTrade.StockName}");
                Console.WriteLine($"   委托引用: {rspQryTrade.OrderRef}");
                // Price prints with two decimals, and volume and trade id print as received.
                Console.WriteLine($"   成交价格: {rspQryTrade.TradePrice:F2}");
                Console.WriteLine($"   成交数量: {rspQryTrade.TradeVolume}");
                Console.WriteLine($"   成交编号: {rspQryTrade.TradeID}");
                Console.WriteLine($"   成交时间: {rspQryTrade.TradeTime}");
                Console.WriteLine($"   交易方向: {rspQryTrade.Direction}");
                Console.WriteLine($"   是否最后一条: {bIsLast}");
                if (!bIsLast)
                {
                    Console.WriteLine($"   ----------");
                }
            }
            else
            {
                Console.WriteLine($"❗ 成交查询失败: ErrorID={rspInfo.ErrorID}, ErrorMsg={rspInfo.ErrorMsg}");
            }
        }

        public void OnRtnOrder(ref HsLdpApiStructures.CHSSecuOrderField rtnOrder)
        {
            // Uses the same status mapping as the order query, so pushed reports and query rows
            // show identical texts.
            string statusText = HsApiExample.GetOrderStatusText(rtnOrder.OrderStatus);
            Console.WriteLine($"📝 收到报单回报:");
            Console.WriteLine($"   证券代码: {rtnOrder.StockCode}");
            // Partition, status and traded volume come first; reference, price and volume follow
            // for matching against the order sent.
            Console.WriteLine($"   报单分区: {rtnOrder.OrderPartition}");
            Console.WriteLine($"   报单状态: {rtnOrder.OrderStatus} ({statusText})");
            Console.WriteLine($"   成交数量: {rtnOrder.TradeVolume}");
            Console.WriteLine($"   委托引用: {rtnOrder.OrderRef}");
            Console.WriteLine($"   委托价格: {rtnOrder.OrderPrice:F2}");
            Console.WriteLine($"   委托数量: {rtnOrder.OrderVolume}");
        }

        public void OnRtnTrade(ref HsLdpApiStructures.CHSSecuTradeField rtnTrade)
        {
            // A trade report also carries the exchange, which the trade query output above does
            // not print.
            Console.WriteLine($"💰 收到成交回报:");
            Console.WriteLine($"   证券代码: {rtnTrade.StockCode}");
            Console.WriteLine($"   证券名称: {rtnTrade.StockName}");
            Console.WriteLine($"   委托引用: {rtnTrade.OrderRef}");
            Console.WriteLine($"   成交价格: {rtnTrade.TradePrice:F2}");
            Console.WriteLine($"   成交数量: {rtnTrade.TradeVolume}");
            Console.WriteLine($"   成交编号: {rtnTrade.TradeID}");
            Console.WriteLine($"   成交时间: {rtnTrade.TradeTime}");
            Console.WriteLine($"   交易方向: {rtnTrade.Direction}");
            Console.WriteLine($"   交易所: {rtnTrade.ExchangeID}");
        }

        public void OnErrRtnOrderInsert(ref HsLdpApiStructures.CHSSecuReqOrderInsertField reqOrderInsert, 
                                         ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo)
        {
            // Receives the original insert request back along with the error, so the reference
            // printed is the one GenerateTimestampOrderRef produced.
            Console.WriteLine("❗ 报单录入错误:");
            Console.WriteLine($"   证券代码: {reqOrderInsert.StockCode}");
            Console.WriteLine($"   委托引用: {reqOrderInsert.OrderRef}");
            Console.WriteLine($"   错误ID: {rspInfo.ErrorID}");
            Console.WriteLine($"   错误信息: {rspInfo.ErrorMsg}");
        }

        public void OnErrRtnOrderAction(ref HsLdpApiStructures.CHSSecuReqOrderActionField reqOrderAction, 
                                         ref HsLdpApiStructures.CHSSecuRspInfoField rspInfo)
        {
            // Receives the original cancel request back; only its reference and the error are
            // printed.
            Console.WriteLine("❗ 报单撤单错误:");
            Console.WriteLine($"   委托引用: {reqOrderAction.OrderRef}");
            Console.WriteLine($"   错误ID: {rspInfo.ErrorID}");
            Console.WriteLine($"   错误信息: {rspInfo.ErrorMsg}");
        }

        public void Dispose()
        {
            // Releases nothing itself: Dispose(true) only marks the instance. HsApiExample
            // disposes this object before the API it was registered with.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call, or a call with disposing false, changes nothing.
            if (!_disposed && disposing)
            {
                _disposed = true;
            }
        }

        // IHsLdpSpi 接口实现
        void IHsLdpSpi.OnRspUserLogin(in HsLdpApiStructures.CHSSecuRspUserLoginField rspUserLogin, 
                                      in HsLdpApiStructures.CHSSecuRspInfoField rspInfo, 
                                      int nRequestID, bool bIsLast)
        {
            // Calls made through IHsLdpSpi arrive at this explicit implementation and are
            // forwarded with in, so both routes run the public handler above.
            OnRspUserLogin(in rspUserLogin, in rspInfo, nRequestID, bIsLast);
        }
    }
}
