/*
 * Receives market-data API callbacks for a console demo. On connect it sends a login request
 * through the stored HsNsqApi, and a login response with ErrorID 0 triggers subscriptions to depth
 * quotes, order-by-order data and trade-by-trade data for two SZSE codes. Market and tick data
 * flow through Disruptor rings built here: OnRtnMarketData and OnRtnNGTSTick create, wire and
 * start the rings and hand them back. The caller publishes into those rings, and the nested
 * handlers print each event on the ring's consumer thread. The expected call order is connect,
 * then login response, then subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Disruptor;
using Disruptor.Dsl;

namespace Alnonex.Api.Example
{
    /// <summary>
    /// 行情SPI实现 - 处理行情API回调
    /// </summary>
    public class HsNsqSpiImpl : IHsNsqSpi
    {
        /// <summary>
        /// Shared by OnConnected and SubscribeMarketData; the constructor rejects null, so both can
        /// call it without further checks.
        /// </summary>
        private readonly HsNsqApi _api;

        public HsNsqSpiImpl(HsNsqApi api)
        {
            _api = api ?? throw new ArgumentNullException(nameof(api));
        }

        #region IHsNsqSpi Implementation

        public void OnConnected()
        {
            Console.WriteLine($"✅ 已连接到行情服务器");

            // 登录行情服务器
            var loginField = new HsNsqApiStructures.NsqReqUserLoginField
            {
                AccountID = "<ACCOUNT_ID>",
                Password = "<PASSWORD>",
                UserApplicationInfo = "Demo",
                UserApplicationType = 90,
                MacAddress = "02:00:00:00:00:01",
                IPAddress = "203.0.113.10",
            };

            Console.WriteLine($"🔐 正在登录行情服务器...");

            // The login struct is passed by ref; the outcome arrives later through OnRspUserLogin,
            // and the returned code is only printed here.
            var iRet = _api.Login(ref loginField);

            Console.WriteLine($"行情登录请求发送，返回值: {iRet}");

        }

        public void OnDisconnected(int reason)
        {
            Console.WriteLine($"❌ 与行情服务器断开连接，原因: {reason}");
        }

        public void OnRspUserLogin(in HsNsqApiStructures.NsqRspUserLoginField pRspUserLogin, in HsNsqApiStructures.NsqRspInfoField pRspInfo, int nRequestID, bool bIsLast)
        {
            Console.WriteLine($"📈 NSQ行情登录响应: RequestID={nRequestID}");

            // ErrorID 0 counts as success; any other value prints ErrorMsg and sends no
            // subscription.
            if (pRspInfo.ErrorID == 0)
            {
                Console.WriteLine($"✅ NSQ行情登录成功!");
                Console.WriteLine($"   交易日: {pRspUserLogin.TradingDay}");
                Console.WriteLine($"   账号: {pRspUserLogin.AccountID}");

                // 登录成功后自动订阅行情
                SubscribeMarketData();
            }
            else
            {
                Console.WriteLine($"❗ NSQ行情登录失败: {pRspInfo.ErrorMsg}");
            }
        }

        private void SubscribeMarketData()
        {
            // Exceptions from the three requests are caught and printed so they do not escape the
            // login callback; an exception in an earlier request skips the later ones.
            try
            {
                var subscribeFields = new[]
                {
                    new HsNsqApiStructures.NsqReqSecuDepthMarketDataField { ExchangeID=HsLdpApiStructures.ExchangeId.SZSE,InstrumentID = "000001" },
                    new HsNsqApiStructures.NsqReqSecuDepthMarketDataField { ExchangeID= HsLdpApiStructures.ExchangeId.SZSE,InstrumentID = "000002" }
                };

                // 订阅证券深度行情数据
                var iRet = _api.SubscribeMarketDataRequest(subscribeFields);

                // 订阅逐笔委托数据  深交所的
                var iRet2 = _api.SubscribeTransactionEntrustRequest(subscribeFields);

                // 订阅逐笔成交数据  深交所的
                var iRet3 = _api.SubscribeTransactionTradeRequest(subscribeFields);
                // The same two-entry array is reused for all three requests, and each return code
                // is printed in request order without being checked.
                Console.WriteLine($"📊 行情订阅请求已发送，返回值: {iRet},{iRet2},{iRet3}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"❌ 订阅行情失败: {ex.Message}");
            }
        }


        public ValueDisruptor<HsNsqApiStructures.NsqSecuDepthMarketDataField> OnRtnMarketData()
        {
            // Each call builds a new ring with 1024 preallocated slots, since Disruptor needs a
            // power of two. It allows a single publishing thread and uses a blocking wait, so an
            // idle consumer waits on a lock rather than spinning.
            var disruptor = new ValueDisruptor<HsNsqApiStructures.NsqSecuDepthMarketDataField>(
       () => new HsNsqApiStructures.NsqSecuDepthMarketDataField(),
                             1024,    //定义ringbuffer大小
                             TaskScheduler.Default,
                             ProducerType.Single,    //用于申请争抢资源方式标识
                             new BlockingWaitStrategy());  //用于定义没数据时消费者等待方式

            // 注册事件处理器
            disruptor.HandleEventsWith(new MarketDataHandler());

            // 启动 Disruptor
            disruptor.Start();
            // The ring is returned already started, so the caller only publishes into it; calling
            // this method twice yields two independent rings.
            return disruptor;
        }

        /// <summary>
        /// Same pipeline for tick-by-tick data, one ring per partition: HsNsqApiCallbackWrapper
        /// picks ring ChannelNo &amp; 1, so two started rings are returned, each with its own
        /// handler.
        /// </summary>
        public ValueDisruptor<HsNsqApiStructures.Lev2NGTSTickField>[] OnRtnNGTSTick()
        {
            // Two separate calls give index 0 and index 1 distinct rings, each with its own
            // handler instance.
            return new[] { CreateNGTSTickDisruptor(), CreateNGTSTickDisruptor() };
        }

        private static ValueDisruptor<HsNsqApiStructures.Lev2NGTSTickField> CreateNGTSTickDisruptor()
        {
            var disruptor = new ValueDisruptor<HsNsqApiStructures.Lev2NGTSTickField>(
   () => new HsNsqApiStructures.Lev2NGTSTickField(),
                     1024,    //定义ringbuffer大小
                     TaskScheduler.Default,
                     ProducerType.Single,    //用于申请争抢资源方式标识
                     new BlockingWaitStrategy());  //用于定义没数据时消费者等待方式

            // 注册事件处理器
            disruptor.HandleEventsWith(new NGTSTickHandler());

            // 启动 Disruptor
            disruptor.Start();

            return disruptor;
        }


        private class MarketDataHandler : IValueEventHandler<HsNsqApiStructures.NsqSecuDepthMarketDataField>
        {
            /// <summary>
            /// unsafe is required to index the fixed-size price and volume buffers.
            /// </summary>
            public unsafe void OnEvent(ref HsNsqApiStructures.NsqSecuDepthMarketDataField input, long sequence, bool endOfBatch)
            {
                // 处理行情数据的示例代码
                Console.WriteLine($"📊 收到行情数据: 证券={input.InstrumentID}");
                Console.WriteLine($"    最新价={input.LastPrice:F2} 成交量={input.TradeVolume}");
                // Element zero of each fixed buffer is the best bid and ask level.
                Console.WriteLine($"    买一价={input.BidPrice[0]:F2} 量={input.BidVolume[0]}");
                Console.WriteLine($"    卖一价={input.AskPrice[0]:F2} 量={input.AskVolume[0]}");
                // sequence is the slot's position in the ring; endOfBatch is true for the last
                // event currently available to this consumer.
                Console.WriteLine($"    序列号={sequence} 批次结束={endOfBatch}");
            }
        }


        private class NGTSTickHandler : IValueEventHandler<HsNsqApiStructures.Lev2NGTSTickField>
        {
            public void OnEvent(ref HsNsqApiStructures.Lev2NGTSTickField data, long sequence, bool endOfBatch)
            {
                // Tick types other than Add, Delete and Trade match no case and print nothing.
                switch (data.TickType)
                {
                    case HsNsqApiStructures.LTickType.Add:
                        Console.WriteLine($"⚡ 收到逐笔委托数据: 证券={data.StockCode}");
                        Console.WriteLine($"    价格={data.Price:F2} 数量={data.Volume}");
                        break;
                    case HsNsqApiStructures.LTickType.Delete:
                        Console.WriteLine($"⚡ 收到逐笔撤单数据: 证券={data.StockCode}");
                        // Delete ticks print the buy and sell order numbers instead of price and
                        // volume.
                        Console.WriteLine($"    买方委托={data.BuyNo} 卖方委托={data.SellNo}");
                        break;
                    case HsNsqApiStructures.LTickType.Trade:
                        Console.WriteLine($"⚡ 收到逐笔成交数据: 证券={data.StockCode}");
                        Console.WriteLine($"    成交价格={data.Price:F2} 成交数量={data.Volume} 成交时间={data.TickTime}");
                        break;

                }



            }
        }





        #endregion
    }
}
