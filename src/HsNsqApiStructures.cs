using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Alnonex.Api;

public static class HsNsqApiStructures
{

    #region Base

    /// <summary>
    /// 华速结构体字段帮助类
    /// <list type="bullet">
    ///     <item>字符串字段 （uint文本型）ASCII返回</item>
    ///     <item>股票代码 char[3] （文本型）ASCII返回</item>
    ///     <item>GBK文本</item>
    /// </list>
    /// </summary>
    public static class StructHelper
    {
        private static readonly Encoding Gbk = Encoding.GetEncoding(936);

        /// <summary>
        /// 设置字符串
        /// </summary>
        /// <param name="dest">结构体字节串地址起点, 形如&amp;_array[0]</param>
        /// <param name="maxLength">缓冲区限制长度, 通常为C数组长度</param>
        /// <param name="value">字符串</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static unsafe void SetFixedString(byte* dest, int maxLength, ReadOnlySpan<byte> value)
        {
            // Keeps at least one byte for the terminating zero, so a value of maxLength bytes or
            // more is cut to maxLength - 1 bytes. For example, maxLength 5 with an 8-byte value
            // copies 4 bytes. A maxLength of zero or less is not allowed: dest[length] would then
            // write outside the field.
            var length = Math.Min(value.Length, maxLength - 1);
            // Pinning an empty span gives a null pointer. That does no harm here, because the copy
            // below is skipped when length is 0.
            fixed (byte* source = &value.GetPinnableReference())
            {
                // Clears the whole field first, so no bytes from an earlier, longer value are left
                // after the terminator.
                Unsafe.InitBlock(dest, 0, (uint)maxLength);
                if (length > 0)
                {
                    // The destination size passed is maxLength, which is always larger than
                    // length. MemoryCopy therefore never throws for being too small here.
                    Buffer.MemoryCopy(source, dest, maxLength, length);
                }

                // The zeroing above already did this. The explicit terminator keeps the rule
                // visible at the point where the string ends.
                dest[length] = 0;
            }
        }

        /// <summary>
        /// GBK-encodes the string and then applies the same truncate-and-terminate rule as the byte
        /// overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static unsafe void SetFixedString(byte* dest, int maxLength, string value)
        {
            // The scratch buffer is exactly maxLength bytes. If the GBK form of value is longer,
            // the encoder stops at the last whole character that fits, so the text is cut rather
            // than refused. A null value gives an empty span and writes an empty field.
            Span<byte> bytes = stackalloc byte[maxLength];
            // A single Chinese character is two bytes in code page 936, so the byte count can be
            // up to twice the character count.
            Gbk.GetEncoder().Convert(value.AsSpan(), bytes, true, out _, out var len, out _);
            // Slicing to len and passing it on trims once more to maxLength - 1, which leaves room
            // for the terminator.
            SetFixedString(dest, maxLength, bytes[..len]);
        }

        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="src">结构体字节串地址起点, 形如&amp;_array[0]</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static unsafe string GetFixedString(byte* src)
        {
            // Reads up to the first zero byte. A field with no zero inside its fixed size would be
            // read past its end, so the writer must always terminate.
            var bytes = MemoryMarshal.CreateReadOnlySpanFromNullTerminated(src);
            return Gbk.GetString(bytes);
        }

        /// <summary>
        /// 获取股票代码
        /// </summary>
        /// <param name="id">结构体字节串地址起点, 形如&amp;_array[0]</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static unsafe StockCodeBuffer GetStockCode(byte* id)
        {
            var buffer = new StockCodeBuffer();
            // Packs two ASCII digits into one byte, one per nibble, as in BCD. Subtracting 48
            // turns '0'..'9' into 0..9. For example, "600519" becomes 0x60 0x05 0x19.
            buffer[0] = (byte)(((id[0] - 48) << 4) | (id[1] - 48));
            // Only the first six bytes of the id are read. Anything after them, including a
            // suffix, is ignored.
            buffer[1] = (byte)(((id[2] - 48) << 4) | (id[3] - 48));
            // A non-digit character gives a nibble outside 0..9, or borrows into the high nibble,
            // so the code can no longer be recovered exactly. The caller must pass six ASCII
            // digits.
            buffer[2] = (byte)(((id[4] - 48) << 4) | (id[5] - 48));
            return buffer;
        }
    }

    /// <summary>
    /// 证券6位代码
    /// </summary>
    [InlineArray(3)]
    public struct StockCodeBuffer
    {
        /// <summary>
        /// Three bytes hold the six-digit code, two digits per byte. StockCodeBuffer ToString
        /// reverses GetStockCode.
        /// </summary>
        private byte _element0;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public Span<byte> AsSpan() => MemoryMarshal.CreateSpan(ref _element0, 3);

        public override string ToString()
        {
            var self = (ReadOnlySpan<byte>)AsSpan();
            Span<char> chars = stackalloc char[6];
            for (var i = 0; i < 3; ++i)
            {
                var value = self[i];
                // The high nibble is the first digit of each pair. A nibble above 9 would print as
                // a character after '9', such as ':'.
                chars[i * 2] = (char)('0' + ((value >> 4) & 0xF));
                chars[i * 2 + 1] = (char)('0' + (value & 0xF));
            }
            return new string(chars);
        }
    }

    #endregion

    #region HSSecuStructure.h

    #region Enums

    /// <summary>
    /// 买卖方向
    /// </summary>
    public enum HSDirection : byte
    {
        /// <summary>
        /// 买bit
        /// </summary>
        HS_DC_Buy = 49,

        /// <summary>
        /// 卖bit
        /// </summary>
        HS_DC_Sell = 50,

        /// <summary>
        /// 融资bit
        /// </summary>
        HS_DC_Loan = 70,

        /// <summary>
        /// 融券bit
        /// </summary>
        HS_DC_Borrow = 71
    };

    /// <summary>
    /// 成交标记
    /// </summary>
    public enum HSTransFlag
    {
        /// <summary>
        /// (00)未确定
        /// </summary>
        HS_TRF_UnKnown = 0,

        /// <summary>
        /// (01)分立
        /// </summary>
        HS_TRF_Alone = 1,

        /// <summary>
        /// (02)合并
        /// </summary>
        HS_TRF_Unified = 2
    };

    /// <summary>
    /// 委托方式
    /// </summary>
    public enum HSOrdType : byte
    {
        /// <summary>
        /// 市价委托
        /// </summary>
        HS_ORT_Market = 49, //'1'

        /// <summary>
        /// 限价委托
        /// </summary>
        HS_ORT_Limit = 50, //'2'

        /// <summary>
        /// 本方最优
        /// </summary>
        HS_ORT_MarketSelf = 85, //'U'

        /// <summary>
        /// （逐笔合并）增加委托
        /// </summary>
        HS_ORT_Add = 65, //'A'

        /// <summary>
        /// （逐笔合并）删除委托
        /// </summary>
        HS_ORT_Delete = 68, //'D'

        /// <summary>
        /// （逐笔合并）状态变更
        /// </summary>
        HS_ORT_Status = 83 //'S'
    };

    /// <summary>
    /// Level2行情标志
    /// </summary>
    public enum HSTransType : byte
    {
        /// <summary>
        /// (00)未定义
        /// </summary>
        HS_TRANS_All = 48,

        /// <summary>
        /// (01)逐笔成交数据
        /// </summary>
        HS_TRANS_Trade = 49,

        /// <summary>
        /// (02)逐笔委托数据
        /// </summary>
        HS_TRANS_Entrust = 50
    };

    /// <summary>
    /// 消息类型(原始数据交易所返回的逐笔合并类型）
    /// </summary>
    public enum LTickType : byte
    {
        /// <summary>
        /// 增加委托
        /// </summary>
        Add = 65, //'A'

        /// <summary>
        /// 删除委托
        /// </summary>
        Delete = 68, //'D'

        /// <summary>
        /// 状态变更
        /// </summary>
        Status = 83, //'S'

        /// <summary>
        /// 成交
        /// </summary>
        Trade = 84 //'T'
    };

    /// <summary>
    /// 成交类型
    /// </summary>
    public enum HSTrdType : byte
    {
        /// <summary>
        /// 深交所内部成交
        /// </summary>
        HS_TRD_Inside = 83, //'S'

        /// <summary>
        /// 深交所外部撮合
        /// </summary>
        HS_TRD_Outside = 66, //'B'

        /// <summary>
        /// 未确定来源
        /// </summary>
        HS_TRD_UnKnown = 78, //'N'

        /// <summary>
        /// 交易所自动化撤单的回报
        /// </summary>
        HS_TRD_Cancel = 52, //'4'

        /// <summary>
        /// 交易所对于市价盘转限价时的委托执行
        /// </summary>
        HS_TRD_Execute = 70 //'F'
    };

    /// <summary>
    /// 实时状态
    /// </summary>
    public enum HSTickStatusFlag : byte
    {
        /// <summary>
        /// 增加品种
        /// </summary>
        HS_TSF_ADD = 49, //'1'

        /// <summary>
        /// 启动
        /// </summary>
        HS_TSF_START = 50, //'2'

        /// <summary>
        /// 开市集合竞价
        /// </summary>
        HS_TSF_OCALL = 51, //'3'

        /// <summary>
        /// 连续交易
        /// </summary>
        HS_TSF_TRADE = 52, //'4'

        /// <summary>
        /// 停牌
        /// </summary>
        HS_TSF_SUSP = 53, //'5'

        /// <summary>
        /// 收盘集合竞价
        /// </summary>
        HS_TSF_CCALL = 54, //'6'

        /// <summary>
        /// 已闭市
        /// </summary>
        HS_TSF_CLOSE = 55, //'7'

        /// <summary>
        /// 市场交易结束
        /// </summary>
        HS_TSF_ENDTR = 56 //'8'
    };

    /// <summary>
    /// 深交所委托价格类型
    /// </summary>
    public enum SZPriceType : byte
    {
        /// <summary>
        /// 市价委托
        /// </summary>
        HS_ORT_Market = 49, //'1'

        /// <summary>
        /// 限价委托
        /// </summary>
        HS_ORT_Limit = 50, //'2'

        /// <summary>
        /// 本方最优
        /// </summary>
        HS_ORT_MarketSelf = 85 //'U'
    };


    #endregion

    #region Structs


    /// <summary>
    /// Level2快照行情
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public unsafe struct NsqSecuDepthMarketDataField
    {
        /// <summary>
        /// 交易所代码
        /// </summary>
        public fixed byte ExchangeID[5];

        /// <summary>
        /// 证券代码
        /// </summary>
        private fixed byte _instrumentID[81];

        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice;

        /// <summary>
        /// 昨收盘价
        /// </summary>
        public double PreClosePrice;

        /// <summary>
        /// 今开盘价
        /// </summary>
        public double OpenPrice;

        /// <summary>
        /// 最高价
        /// </summary>
        public double HighPrice;

        /// <summary>
        /// 最低价
        /// </summary>
        public double LowPrice;

        /// <summary>
        /// 收盘价，若该日未收盘，则此数据为0
        /// </summary>
        public double ClosePrice;

        /// <summary>
        /// 涨停板价
        /// </summary>
        public double UpperLimitPrice;

        /// <summary>
        /// 跌停板价
        /// </summary>
        public double LowerLimitPrice;

        /// <summary>
        /// 交易日期, 格式YYYYMMDD, 例如2010年7月10日表示为20100710
        /// </summary>
        public int TradeDate;

        /// <summary>
        /// 时间(HHMMSSmmm)
        /// </summary>
        public int UpdateTime;

        /// <summary>
        /// 数量
        /// </summary>
        public long TradeVolume;

        /// <summary>
        /// 成交金额
        /// </summary>
        public double TradeBalance;

        /// <summary>
        /// 成交均价(期货行情时有效)
        /// </summary>
        public double AveragePrice;

        /// <summary>
        /// 申买价
        /// </summary>
        public fixed double BidPrice[10];

        /// <summary>
        /// 申卖价
        /// </summary>
        public fixed double AskPrice[10];

        /// <summary>
        /// 申买量
        /// </summary>
        public fixed long BidVolume[10];

        /// <summary>
        /// 申卖量
        /// </summary>
        public fixed long AskVolume[10];

        /// <summary>
        /// 成交总笔数, 仅新债、转债和国债现券行情有效.
        /// </summary>
        public long TradesNum;

        /// <summary>
        /// 证券交易状态
        /// </summary>
        public byte InstrumentTradeStatus;

        /// <summary>
        /// 委托买入总量
        /// </summary>
        public long TotalBidVolume;

        /// <summary>
        /// 委托卖出总量
        /// </summary>
        public long TotalAskVolume;

        /// <summary>
        /// 加权平均委买价格(不含最优一档)
        /// </summary>
        public double MaBidPrice;

        /// <summary>
        /// 加权平均委卖价格(不含最优一档)
        /// </summary>
        public double MaAskPrice;

        /// <summary>
        /// 债券加权平均委买价格
        /// </summary>
        public double MaBondBidPrice;

        /// <summary>
        /// 债券加权平均委卖价格
        /// </summary>
        public double MaBondAskPrice;

        /// <summary>
        /// 净价行情收益率
        /// </summary>
        public double YieldToMaturity;

        /// <summary>
        /// ETF的IOPV, 基金实时参考净值
        /// </summary>
        public double IOPV;

        /// <summary>
        /// ETF的的申购笔数, 仅ETF行情有效
        /// </summary>
        public int EtfBuycount;

        /// <summary>
        /// ETF的的赎回笔数, 仅ETF行情有效
        /// </summary>
        public int EtfSellCount;

        /// <summary>
        /// ETF的申购数量, 仅ETF行情有效
        /// </summary>
        public long EtfBuyVolume;

        /// <summary>
        /// ETF的的申购金额, 仅ETF行情有效
        /// </summary>
        public double EtfBuyBalance;

        /// <summary>
        /// ETF的赎回数量, 仅ETF行情有效
        /// </summary>
        public long EtfSellVolume;

        /// <summary>
        /// ETF的的赎回金额, 仅ETF行情有效
        /// </summary>
        public double EtfSellBalance;

        /// <summary>
        /// 权证执行总数量, 仅上交所权证行情有效
        /// </summary>
        public long TotalWarrantExecVolume;

        /// <summary>
        /// 权证执行的最低价
        /// </summary>
        public double WarrantLowerPrice;

        /// <summary>
        /// 权证执行的最高价
        /// </summary>
        public double WarrantUpperPrice;

        /// <summary>
        /// 买入撤单笔数
        /// </summary>
        public int CancelBuyNum;

        /// <summary>
        /// 卖出撤单笔数
        /// </summary>
        public int CancelSellNum;

        /// <summary>
        /// 买入撤单数量
        /// </summary>
        public long CancelBuyVolume;

        /// <summary>
        /// 卖出撤单数量
        /// </summary>
        public long CancelSellVolume;

        /// <summary>
        /// 买入撤单金额
        /// </summary>
        public double CancelBuyValue;

        /// <summary>
        /// 卖出撤单金额
        /// </summary>
        public double CancelSellValue;

        /// <summary>
        /// 买入总笔数
        /// </summary>
        public int TotalBuyNum;

        /// <summary>
        /// 卖出总笔数
        /// </summary>
        public int TotalSellNum;

        /// <summary>
        /// 买入委托成交最大等待时间
        /// </summary>
        public int DurationAfterBuy;

        /// <summary>
        /// 卖出委托成交最大等待时间
        /// </summary>
        public int DurationAfterSell;

        /// <summary>
        /// 买方委托价位数
        /// </summary>
        public int BidOrdersNum;

        /// <summary>
        /// 卖方委托价位数
        /// </summary>
        public int AskOrdersNum;

        /// <summary>
        /// ETF基准单位大小对应的前一个交易日净值
        /// </summary>
        public double PreIOPV;

        /// <summary>
        /// 通道号
        /// </summary>
        public int ChannelNo;

        /// <summary>
        /// 上一交易日中债登估值(实时有效)
        /// </summary>
        public double BondLastAuctionPrice;

        /// <summary>
        /// 当日债券成交数量, 通过深交所 OrdVol字段换算而来
        /// </summary>
        public long BondAuctionVolume;

        /// <summary>
        /// 当日债券成交金额, 通过深交所 TrdMoney字段换算而来
        /// </summary>
        public double BondAuctionBalance;

        /// <summary>
        /// 成交类型
        /// </summary>
        public sbyte BondLastTradeType;

        /// <summary>
        /// 债券实时阶段及标识，最后是换行符，需剔除
        /// </summary>
        public fixed byte BondTradeStatus[5];

        /// <summary>
        /// 保留字段
        /// </summary>
        public fixed byte R1[16];

        /// <summary>
        /// Returns the packed six-digit code, not the full text of the 81-byte field. Text after
        /// the sixth character is lost, and so is the exchange.
        /// </summary>
        public readonly StockCodeBuffer InstrumentID
        {
            get
            {
                // Pinning a fixed buffer inside a struct gives its in-place address. The getter is
                // readonly, so no copy of the struct is made.
                fixed (byte* ptr = _instrumentID)
                {
                    return StructHelper.GetStockCode(ptr);
                }
            }
        }

        /// <summary>
        /// Index 0 is the best level of the ten-level book.
        /// </summary>
        public double BidPrice1 => BidPrice[0];

        public double AskPrice1 => AskPrice[0];

        /// <summary>
        /// Only the best ask volume is exposed, as a double converted from the long field.
        /// </summary>
        public double AskVolume1 => AskVolume[0];
    }


    /// <summary>
    /// Level2逐笔委托
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public unsafe struct NsqSecuTransactionEntrustDataField
    {
        /// <summary>
        /// 交易所代码
        /// </summary>
        public fixed byte ExchangeID[5];

        /// <summary>
        /// 证券代码
        /// </summary>
        public fixed byte _instrumentID[81];

        /// <summary>
        /// 成交标志
        /// </summary>
        public HSTransFlag TransFlag;

        /// <summary>
        /// 成交记录号(在交易日内, 每个证券收到的第几笔行情)
        /// </summary>
        public long SeqNo;

        /// <summary>
        /// 通道号
        /// </summary>
        public int ChannelNo;

        /// <summary>
        /// 交易日期
        /// </summary>
        public int TradeDate;

        /// <summary>
        /// 交易所成交时间(时分秒毫秒)
        /// </summary>
        public int TransactTime;

        /// <summary>
        /// 申报价格
        /// </summary>
        public double OrdPrice;

        /// <summary>
        /// 委托数量
        /// </summary>
        public long OrdVolume;

        /// <summary>
        /// 买卖方向
        /// </summary>
        public HSDirection OrdSide;

        /// <summary>
        /// 委托方式, OrdType为HS_ORT_Market(市价委托)与HS_ORT_Limit(限价委托)，用于上证L2； OrdType为HS_ORT_MarketSelf(本方最优)，用于深圳L2； OrdType为HS_ORT_Add(虚拟委托)与HS_ORT_Delete(虚拟委托)，用于香港L2逐笔合并/深圳逐笔合并
        /// </summary>
        public HSOrdType OrdType;

        /// <summary>
        /// 产品状态标志
        /// </summary>
        public HSTickStatusFlag TickStatus;

        /// <summary>
        /// 委托编号
        /// </summary>
        public long OrdNo;

        /// <summary>
        /// 交易所委托序号(每个频道独立)
        /// </summary>
        public long BizIndex;

        /// <summary>
        /// 累计成交数量
        /// </summary>
        public long TrdVolume;


        /// <summary>
        /// Same six-digit BCD packing as the snapshot. Only the first six characters of the
        /// instrument field are kept.
        /// </summary>
        public readonly StockCodeBuffer InstrumentID
        {
            get
            {
                fixed (byte* ptr = _instrumentID)
                {
                    return StructHelper.GetStockCode(ptr);
                }
            }
        }
    }


    /// <summary>
    /// 成交回报
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public unsafe struct NsqSecuTransactionTradeDataField
    {

        /// <summary>
        /// 交易所代码
        /// </summary>
        public fixed byte ExchangeID[5];

        /// <summary>
        /// 证券代码
        /// </summary>
        public fixed byte _instrumentID[81];

        /// <summary>
        /// 成交标志
        /// </summary>
        public HSTransFlag TransFlag;

        /// <summary>
        /// 成交记录号(在交易日内, 每个证券收到的第几笔行情)
        /// </summary>
        public long SeqNo;

        /// <summary>
        /// 通道号
        /// </summary>
        public int ChannelNo;

        /// <summary>
        /// 交易日期
        /// </summary>
        public int TradeDate;

        /// <summary>
        /// 交易所成交时间(时分秒毫秒)
        /// </summary>
        public int TransactTime;

        /// <summary>
        /// 成交价格
        /// </summary>
        public double TrdPrice;

        /// <summary>
        /// 成交数量
        /// </summary>
        public long TrdVolume;

        /// <summary>
        /// 成交金额
        /// </summary>
        public double TrdMoney;

        /// <summary>
        /// 对应申买的交易所委托好, 用于合并(与LTS系统的OrdNo含义不同! 注意! )
        /// </summary>
        public long TrdBuyNo;

        /// <summary>
        /// 对应申卖的交易所委托号
        /// </summary>
        public long TrdSellNo;

        /// <summary>
        /// 成交类型
        /// </summary>
        public HSTrdType TrdBSFlag;

        /// <summary>
        /// 交易所成交序号(每个频道独立)
        /// </summary>
        public long BizIndex;

        /// <summary>
        /// Same six-digit BCD packing as the other records. Two instruments that share their first
        /// six characters map to the same code.
        /// </summary>
        public readonly StockCodeBuffer InstrumentID
        {
            get
            {
                fixed (byte* ptr = _instrumentID)
                {
                    return StructHelper.GetStockCode(ptr);
                }
            }
        }
    }


    /// <summary>
    /// 深交所+上交所+北交所Level2_NGTS逐笔数据（现阶段有增加合并订单）
    /// </summary>
    public struct Lev2NGTSTickField
    {
        /// <summary>
        /// 合约代码
        /// </summary>
        public StockCodeBuffer StockCode;

        /// <summary>
        /// 主序号
        /// </summary>
        public int MainSeq;

        /// <summary>
        /// 次级序号
        /// </summary>
        public long SubSeq;

        /// <summary>
        /// 时间
        /// </summary>
        public int TickTime;

        /// <summary>
        /// 消息类型
        /// </summary>
        public LTickType TickType;

        /// <summary>
        /// 买入订单编号
        /// </summary>
        public long BuyNo;

        /// <summary>
        /// 卖出订单编号
        /// </summary>
        public long SellNo;

        /// <summary>
        /// 成交价格
        /// </summary>
        public double Price;

        /// <summary>
        /// 成交数量
        /// </summary>
        public long Volume;

        /// <summary>
        /// 成交金额
        /// </summary>
        public double TradeMoney;

        /// <summary>
        /// 成交方向
        /// </summary>
        public HSDirection Side;

        /// <summary>
        /// 深交所委托价格类型
        /// </summary>
        public SZPriceType PriceType;

    }

    /// <summary>
    /// 行情信息请求数据结构 
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct NsqReqSecuDepthMarketDataField
    {
        /// <summary>
        /// 交易所代码
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string ExchangeID;

        /// <summary>
        /// 证券代码
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)]
        public string InstrumentID;
    };


    /// <summary>
    /// 行情连接用户登陆包 
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct NsqReqUserLoginField
    {
        /// <summary>
        /// 账户id(字符类型)，由数字组成的字符串
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
        public string AccountID;

        /// <summary>
        /// 账户密码, 采用tea (暂时没有使用)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Password;

        /// <summary>
        /// 连接包类型,0:Action, 1:Quote 2:Order
        /// </summary>
        public byte UserApplicationType;

        /// <summary>
        /// 应用信息
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string UserApplicationInfo;

        /// <summary>
        /// Mac地址
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string MacAddress;

        /// <summary>
        /// IP地址
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string IPAddress;
    };


    /// <summary>
    /// 链接包错误信息
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct NsqRspInfoField
    {
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorID;

        /// <summary>
        /// 错误消息
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ErrorMsg;
    };

    /// <summary>
    /// 登陆返回包
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct NsqRspUserLoginField
    {
        /// <summary>
        /// 网站接入服务器id
        /// </summary>
        public int BranchID;

        /// <summary>
        /// 账户id(string), 由数字组成的字符串
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
        public string AccountID;

        /// <summary>
        /// 用户姓名 (暂时没有使用)
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string UserName;

        /// <summary>
        /// 交易日, 现货行情暂时没有使用
        /// </summary>
        public int TradingDay;

        /// <summary>
        /// 上一交易日, 现货行情暂时没有使用
        /// </summary>
        public int PreTradingDay;

        /// <summary>
        /// 是否已经确认过结算单
        /// </summary>
        public byte BillConfirmFlag;

        /// <summary>
        /// 会话编号, Action包认证成功后返回
        /// </summary>
        public int SessionID;

        /// <summary>
        /// 连接包类型,0:Action, 1:Quote 2:Order
        /// </summary>
        public byte UserApplicationType;

        /// <summary>
        /// 应用信息
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string UserApplicationInfo;

        /// <summary>
        /// 风控等级
        /// </summary>
        public byte RiskLevel;

        /// <summary>
        /// 上次登陆Mac地址
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string LastMacAddress;

        /// <summary>
        /// 上次登陆IP地址
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string LastIPAddress;

        /// <summary>
        /// 上次登陆时间
        /// </summary>
        public int LastLoginTime;

        /// <summary>
        /// 郑商所时间
        /// </summary>
        public int CZCETime;

        /// <summary>
        /// 大商所时间
        /// </summary>
        public int DCETime;

        /// <summary>
        /// 上期所时间
        /// </summary>
        public int SHFETime;

        /// <summary>
        /// 中金所时间
        /// </summary>
        public int CFFEXTime;

        /// <summary>
        /// 能源所时间
        /// </summary>
        public int INETime;
    };

    #endregion

    #endregion
}
