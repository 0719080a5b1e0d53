/*
 * A static bridge that takes cdecl callbacks from a native market-data library and passes them
 * into managed code. SetSpiInstance stores the handler and asks it once for one disruptor for
 * depth snapshots and an array of disruptors for tick-by-tick data. ClearApiInstance drops the
 * handler and shuts those disruptors down. The connection and login callbacks copy the native
 * structs and call the handler inside try/catch, so an exception is logged to the console instead
 * of unwinding into the native caller. The depth and tick callbacks skip the handler and write
 * straight into ring-buffer slots, with no null checks, so SetSpiInstance must run before native
 * data starts arriving.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Disruptor;
using Disruptor.Dsl;

namespace Alnonex.Api
{
    public static class HsNsqApiCallbackWrapper
    {
        /// <summary>
        /// Receives only the connection and login notifications. Market and tick data go through
        /// the disruptors below instead.
        /// </summary>
        private static IHsNsqSpi? _spiInstance = null;
        private static ValueDisruptor<HsNsqApiStructures.NsqSecuDepthMarketDataField> _marketDisruptor = null;
        /// <summary>
        /// Tick-by-tick ring buffers, chosen per event by channel number. The mask below means this
        /// array needs at least two entries.
        /// </summary>
        private static ValueDisruptor<HsNsqApiStructures.Lev2NGTSTickField>[] _ngtsDisruptors = null;
        /// <summary>
        /// ChannelNo &amp; 1 keeps only the lowest bit, so the index is 0 or 1. For example,
        /// channel 2011 goes to index 1 and 2012 to index 0. Every event from one channel lands in
        /// the same buffer, which keeps that channel's events in order.
        /// </summary>
        private const int NgtsIndexMask = 1;

        /// <summary>
        /// 设置API实例
        /// </summary>
        /// <param name="spi"></param>
        public static void SetSpiInstance(IHsNsqSpi spi)
        {
            _spiInstance = spi;

            // The handler hands over its disruptors here once, at registration. It is not called
            // again for each market event.
            _marketDisruptor = spi.OnRtnMarketData();
            _ngtsDisruptors = spi.OnRtnNGTSTick();
        }

        public static void ClearApiInstance()
        {
            _spiInstance = null;

            // Shuts down the consumers of each buffer. The fields still hold the shut-down
            // instances, so callbacks arriving after this still publish into them.
            _marketDisruptor?.Shutdown();
            if (_ngtsDisruptors != null && _ngtsDisruptors.Length > 0)
            {
                foreach (var item in _ngtsDisruptors)
                {
                    item.Shutdown();
                }
            }
        }

        #region 连接回调
        /// <summary>
        /// 连接成功回调
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        public static void OnConnectedCallback()
        {
            try
            {
                _spiInstance?.OnConnected();
            }
            catch (Exception ex)
            {
                Console.WriteLine($"OnConnectedCallback error: {ex.Message}");
            }
        }

        /// <summary>
        /// 连接断开回调
        /// </summary>
        /// <param name="result">失败原因</param>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        public static void OnDisconnectedCallback(int result)
        {
            try
            {
                _spiInstance?.OnDisconnected(result);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"OnDisconnectedCallback error: {ex.Message}");
            }
        }
        #endregion

        #region 登录回调
        /// <summary>
        /// 用户登录回调
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        public static void OnRspUserLoginCallback(IntPtr pRspUserLogin, IntPtr pRspInfo, int nRequestID, byte bIsLast)
        {
            try
            {
                // When a pointer is null, the handler receives a zeroed struct rather than no
                // value at all.
                HsNsqApiStructures.NsqRspUserLoginField rspUserLogin = default;
                HsNsqApiStructures.NsqRspInfoField rspInfo = default;

                if (pRspUserLogin != IntPtr.Zero)
                {
                    rspUserLogin = Marshal.PtrToStructure<HsNsqApiStructures.NsqRspUserLoginField>(pRspUserLogin);
                }
                if (pRspInfo != IntPtr.Zero)
                {
                    rspInfo = Marshal.PtrToStructure<HsNsqApiStructures.NsqRspInfoField>(pRspInfo);
                }

                // The native flag arrives as a byte, and any nonzero value counts as the last
                // response for this request.
                _spiInstance?.OnRspUserLogin(rspUserLogin, rspInfo, nRequestID, bIsLast != 0);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"OnRspUserLoginCallback error: {ex.Message}");
            }
        }

        #endregion

        #region 行情推送回调
        /// <summary>
        /// 盘中行情推送回调 
        /// </summary>
        /// <param name="pSecuDepthMarketData">指向股票市场数据字段的指针</param>
        /// <param name="bid1Volume">买1的申买量队列</param>
        /// <param name="bid1Count">买1的申买量队列中的数量</param>
        /// <param name="maxBid1Count">买一价位当日委托总笔数买方队列中，最大的叠加订单叠加成交的进攻笔数</param>
        /// <param name="ask1Volume">卖1的申卖量队列</param>
        /// <param name="ask1Count">卖1的申卖量队列中的数量</param>
        /// <param name="maxAsk1Count">卖一价位当日委托总笔数卖方队列中，最大的叠加订单叠加成交的进攻笔数</param>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        public static unsafe void OnRtnMarketDataCallback(HsNsqApiStructures.NsqSecuDepthMarketDataField* pSecuDepthMarketData, IntPtr bid1Volume, int bid1Count, int maxBid1Count, IntPtr ask1Volume, int ask1Count, int maxAsk1Count)
        {
            // Gives a reference straight into native memory without copying. The copy happens only
            // when it is assigned into the slot below.
            ref var marketData = ref Unsafe.AsRef<HsNsqApiStructures.NsqSecuDepthMarketDataField>(pSecuDepthMarketData);

            // Claims the next ring slot. Disposing the scope publishes the slot to consumers, so
            // the slot must be fully written inside the block.
            using (var scope = _marketDisruptor.PublishEvent())
            {
                scope.Event() = marketData;
            }
        }

        #endregion

        #region 沪深逐笔
        /// <summary>
        /// 当发生了成交导致挂单变化的时候生成的消息
        /// </summary>
        /// <param name="dataRef">股票逐笔成交字段的指针</param>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
        public static unsafe void OnRtnTransactionTradeCallback(HsNsqApiStructures.NsqSecuTransactionTradeDataField* dataRef)
        {
            // Picks the buffer from the channel's low bit, as described at NgtsIndexMask.
            var index = dataRef->ChannelNo & NgtsIndexMask;

            // With using var, the slot is published only when the method returns, after every
            // field below has been written.
            using var scope = _ngtsDisruptors[index].PublishEvent();
            ref var data = ref scope.Event();
            data.StockCode = dataRef->InstrumentID;
            data.MainSeq = dataRef->ChannelNo;
            data.SubSeq = dataRef->SeqNo;
            data.TickTime = dataRef->TransactTime;

            // The trade flag decides the tick kind: an execution becomes Trade, a cancel becomes
            // Delete, and any other value becomes Status.
            if (dataRef->TrdBSFlag == HsNsqApiStructures.HSTrdType.HS_TRD_Execute)
            {
                data.TickType = HsNsqApiStructures.LTickType.Trade;
            }
            else if (dataRef->TrdBSFlag == HsNsqApiStructures.HSTrdType.HS_TRD_Cancel)
            {
                data.TickType = HsNsqApiStructures.LTickType.Delete;
                // A cancel carries only the order number of the side being withdrawn. A nonzero
                // buy number therefore marks a buy, and otherwise the tick is marked as a sell.
                data.Side = dataRef->TrdBuyNo != 0 ? HsNsqApiStructures.HSDirection.HS_DC_Buy : HsNsqApiStructures.HSDirection.HS_DC_Sell;
            }
            else
            {
                data.TickType = HsNsqApiStructures.LTickType.Status;
            }

            data.BuyNo = dataRef->TrdBuyNo;
            data.SellNo = dataRef->TrdSellNo;
            // Rounds to two decimals with ties away from zero, so a price of 10.125 becomes 10.13.
            data.Price = Math.Round(dataRef->TrdPrice, 2, MidpointRounding.AwayFromZero);
            data.Volume = dataRef->TrdVolume;
            // Every trade tick is given the same price type, whatever the source message held.
            data.PriceType = HsNsqApiStructures.SZPriceType.HS_ORT_Market;
        }

        /// <summary>
        /// 当有委托单到达的时候生成的消息
        /// </summary>
        /// <param name="dataRef">股票逐笔委托字段的指针</param>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveOptimization)]
        public static unsafe void OnRtnTransactionEntrustCallback(HsNsqApiStructures.NsqSecuTransactionEntrustDataField* dataRef)
        {
            var index = dataRef->ChannelNo & NgtsIndexMask;

            // Uses the same per-channel buffer choice and end-of-method publish as the trade
            // callback.
            using var scope = _ngtsDisruptors[index].PublishEvent();
            ref var data = ref scope.Event();
            data.StockCode = dataRef->InstrumentID;
            data.MainSeq = dataRef->ChannelNo;
            data.SubSeq = dataRef->SeqNo;
            data.TickTime = dataRef->TransactTime;
            // Order prices are rounded the same way as trade prices, for example 10.125 to 10.13.
            data.Price = Math.Round(dataRef->OrdPrice, 2, MidpointRounding.AwayFromZero);
            data.Volume = dataRef->OrdVolume;
            data.Side = dataRef->OrdSide;
            // Only the Shanghai exchange code ('1') carries an explicit add, delete or status
            // order type, and both order numbers then take OrdNo.
            if (dataRef->ExchangeID[0] == HsLdpApiStructures.ExchangeId.SSE[0])
            {
                data.PriceType = HsNsqApiStructures.SZPriceType.HS_ORT_Market;
                switch (dataRef->OrdType)
                {
                    case HsNsqApiStructures.HSOrdType.HS_ORT_Add:
                        data.TickType = HsNsqApiStructures.LTickType.Add;
                        data.BuyNo = dataRef->OrdNo;
                        data.SellNo = dataRef->OrdNo;
                        break;
                    case HsNsqApiStructures.HSOrdType.HS_ORT_Delete:
                        data.TickType = HsNsqApiStructures.LTickType.Delete;
                        data.BuyNo = dataRef->OrdNo;
                        data.SellNo = dataRef->OrdNo;
                        break;
                    case HsNsqApiStructures.HSOrdType.HS_ORT_Status:
                        data.TickType = HsNsqApiStructures.LTickType.Status;
                        data.BuyNo = dataRef->OrdNo;
                        data.SellNo = dataRef->OrdNo;
                        break;
                    default:
                        // An unrecognised order type gets no tick kind, rather than the one left in
                        // the slot by its previous use.
                        data.TickType = default;
                        break;
                }
            }
            else
            {
                // For the other exchange, the raw order type is cast to the price type. Both order
                // numbers take the sequence number, and every entrust is treated as an Add.
                data.PriceType = (HsNsqApiStructures.SZPriceType)dataRef->OrdType;
                data.BuyNo = dataRef->SeqNo;
                data.SellNo = dataRef->SeqNo;
                data.TickType = HsNsqApiStructures.LTickType.Add;
            }
        }
        #endregion
    }
}
