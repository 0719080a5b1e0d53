using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Alnonex.Api;

/// <summary>
/// LDP API托管类
/// </summary>
public static class HsLdpApiStructures
{
    #region enum

/// <summary>
/// 交易所类型
/// </summary>
public static class ExchangeId {
  /// <summary>
  /// 上证股票所有类型
  /// </summary>
  public const string SSE = "1";
  /// <summary>
  /// 深证股票所有类型
  /// </summary>
  public const string SZSE = "2";
  /// <summary>
  /// 北证股票所有类型
  /// </summary>
  public const string BJSE = "3";
  /// <summary>
  /// 上证港股通
  /// </summary>
  public const string SHHKSE = "G";
  /// <summary>
  /// 深证港股通
  /// </summary>
  public const string SZHKSE = "S";
}
/// <summary>
/// 委托订单枚举
/// </summary>
public enum OrderPartition
{
	/// <summary>
	/// These values are sent to and received from the counter as ints and must match its codes.
	/// Renumbering them breaks order lookups and cancellations.
	/// </summary>
	Secu = 1,
	SecuAfof = 2,
	SecuCbp = 3,
	SecuHk = 4,
	Crdt = 5,
	CrdtAfof = 6,
	CrdtCbp = 7,
	SecuBt = 8
}

/// <summary>
/// 买卖方向
/// </summary>
public enum OrderDirection
{
	/// <summary>
	/// The numbering has a gap between 13 and 37. The margin-trading directions keep the counter's
	/// own codes, so new members must not reuse those numbers.
	/// </summary>
	Buy = 1,
	Sell = 2,
	Apply = 3,
	MarthSecu = 4,
	BondConv = 5,
	BondCall = 6,
	PledgeIn = 7,
	PledgeOut = 8,
	Repos = 9,
	ReverseRepos = 10,
	EtfSubs = 11,
	EtfPur = 12,
	EtfRed = 13,
	MarginBuy = 37,
	ShortSell = 38,
	SellRepay = 39,
	BuyRepay = 40
}

/// <summary>
/// 价格类型
/// </summary>
public enum OrderCommand
{
	/// <summary>
	/// The gaps (4, 5, 9 to 12) are not assigned here. Any value not listed still marshals through,
	/// but it has no named member.
	/// </summary>
	Limit = 1,
	LimitFOK = 2,
	LimitFAK = 3,
	Market = 6,
	MarketFOK = 7,
	MarketFAK = 8,
	Market5FAK = 13,
	Market5ToLimit = 14,
	Market1ToLimit = 15,
	Market1FAK = 16,
	Market1FOK = 17,
	MarketSelfToLimit = 18,
	CounterPartyBest = 19
}

/// <summary>
/// 币种
/// </summary>
public enum CurrencyId : byte
{
	/// <summary>
	/// Stored as one byte holding an ASCII digit: 48 is '0', 49 is '1', 50 is '2'. That is why CNY
	/// is 48, not 0.
	/// </summary>
	CNY = 48,
	USD = 49,
	HKD = 50
}

/// <summary>
/// 转账方向
/// </summary>
public enum TransDirection : byte
{
	/// <summary>
	/// ASCII digit codes as well, '0' for in and '1' for out, carried in a single byte.
	/// </summary>
	In = 48,
	Out = 49
}

/// <summary>
/// 订单状态
/// </summary>
public enum OrderStatus : byte
{
	/// <summary>
	/// Values 48 to 57 are '0' to '9'. CancelFailed is 68, which is ASCII 'D'. The byte is the
	/// counter's character code, not an ordinal.
	/// </summary>
	NotReported = 48,
	ToBeReported = 49,
	Reported = 50,
	ReportedToBeCancel = 51,
	PartsTradedToBeCancel = 52,
	CanceledWithPartsTraded = 53,
	Canceled = 54,
	PartsTraded = 55,
	Traded = 56,
	Abandoned = 57,
	CancelFailed = 68
}

/// <summary>
/// 成交状态
/// </summary>
public enum TradeStatus : byte
{
	/// <summary>
	/// Characters '0', '2' and '4'. The odd codes are not assigned here.
	/// </summary>
	Traded = 48,
	Abandoned = 50,
	Confirmed = 52
}

/// <summary>
/// 委托流程状态
/// </summary>
public enum OrderAssStatus : byte
{
	/// <summary>
	/// '0' to '8' in order of the flow: insert, report, confirm, then the cancel stages.
	/// </summary>
	OrderInserted = 48,
	OrderReported = 49,
	OrderConfirmed = 50,
	OrderTraded = 51,
	OrderAbandoned = 52,
	CancelInserted = 53,
	CancelReported = 54,
	CancelConfirmed = 55,
	CancelFailed = 56
}

/// <summary>
/// 转账类型
/// </summary>
public enum TransferType : byte
{
	/// <summary>
	/// These start at '1', not '0'.
	/// </summary>
	BankToBroker = 49,
	BrokerToBank = 50
}

/// <summary>
/// 资金划拨订阅类型
/// </summary>
public enum SubTertType
{
	/// <summary>
	/// These are plain int codes starting from 0, not character codes like the byte enums above.
	/// </summary>
	RESTART = 0,
	RESUME = 1,
	QUICK = 2,
	DESIGNATED = 3,
	REFUSE = 4
}
    #endregion

    #region struct

/// <summary>
/// 响应信息
/// </summary>
public struct CHSSecuRspInfoField
{
	/// <summary>
	/// 错误代码
	/// </summary>
	public int ErrorID;

	/// <summary>
	/// 错误信息
	/// </summary>
	private unsafe fixed byte _errorMsg[256];
	/// <summary>
	/// The struct is a value type, so this getter pins the struct's own copy of the buffer. Reading
	/// the property on a copy decodes that copy, not the native original.
	/// </summary>
	public unsafe string ErrorMsg {
	  get {
		fixed (byte* p = _errorMsg) {
		  // The 256-byte buffer yields at most 255 bytes of message text before the terminator.
		  return StructHelper.GetFixedString(p);
		}
	  }
	}
}

/// <summary>
/// 证券代码查询请求
/// </summary>
public struct CHSSecuReqQryStkcodeField
{
	/// <summary>
	/// 交易所类型
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string ExchangeID;

	/// <summary>
	/// 证券代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
	public string StockCode;
}

/// <summary>
/// 证券代码查询响应
/// </summary>
public struct CHSSecuRspQryStkcodeField
{
	/// <summary>
	/// 交易所类型
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string ExchangeID;

	/// <summary>
	/// 证券代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
	public string StockCode;

	/// <summary>
	/// Kept as raw bytes, not ByValTStr, so the GBK name is decoded by StructHelper rather than by
	/// the marshaller's ANSI code page. This field does not set CharSet, so on a non-GBK system
	/// that code page would corrupt Chinese text.
	/// </summary>
	private unsafe fixed byte _stockName[33];
	public unsafe string StockName {
	  get {
		fixed (byte* p = _stockName) {
		  return StructHelper.GetFixedString(p);
		}
	  }
	}

	/// <summary>
	/// 买入单位
	/// </summary>
	public int BuyUnit;

	/// <summary>
	/// 价格步长
	/// </summary>
	public int PriceStep;

	/// <summary>
	/// 存放单位
	/// </summary>
	public int StoreUnit;

	/// <summary>
	/// 最大数量
	/// </summary>
	public double MaxVolume;

	/// <summary>
	/// 最小数量
	/// </summary>
	public double MinVolume;

	/// <summary>
	/// 证券类别
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string StockType;

	/// <summary>
	/// 面值
	/// </summary>
	public double ParValue;

	/// <summary>
	/// 证券子类别
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string SubStockType;

	/// <summary>
	/// 最大金额
	/// </summary>
	public double MaxBalance;

	/// <summary>
	/// 最小金额
	/// </summary>
	public double MinBalance;

	/// <summary>
	/// 证券代码状态
	/// </summary>
	public byte StockCodeStatus;

	/// <summary>
	/// 退市标志
	/// </summary>
	public byte DelistFlag;

	/// <summary>
	/// 涨停价
	/// </summary>
	public double UpPrice;

	/// <summary>
	/// 跌停价
	/// </summary>
	public double DownPrice;

	/// <summary>
	/// 卖出单位
	/// </summary>
	public int SellUnit;

	/// <summary>
	/// 昨收盘价
	/// </summary>
	public double ClosePrice;

	/// <summary>
	/// Same 33-byte GBK layout as _stockName. The short name is limited to 32 bytes of payload.
	/// </summary>
	private unsafe fixed byte _stockNameShort[33];
	public unsafe string StockNameShort {
	  get {
		fixed (byte* p = _stockNameShort) {
		  return StructHelper.GetFixedString(p);
		}
	  }
	}
}

/// <summary>
/// 用户认证信息
/// </summary>
public struct CHSSecuReqAuthenticateField
{
	/// <summary>
	/// 资金账号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
	public string AccountID;

	/// <summary>
	/// AppID
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string AppID;

	/// <summary>
	/// 授权码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
	public string AuthCode;
}

/// <summary>
/// 用户认证响应
/// </summary>
public struct CHSSecuRspAuthenticateField
{
	/// <summary>
	/// 资金账号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
	public string AccountID;

	/// <summary>
	/// AppID
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string AppID;

	/// <summary>
	/// 授权码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
	public string AuthCode;
}

/// <summary>
/// 下单请求
/// </summary>
public struct CHSSecuReqOrderInsertField
{
	/// <summary>
	/// 交易所类型
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string ExchangeID;

	/// <summary>
	/// 证券代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
	public string StockCode;

	/// <summary>
	/// 价格类型
	/// </summary>
	public OrderCommand OrderCommand;

	/// <summary>
	/// 买卖方向
	/// </summary>
	public OrderDirection Direction;

	/// <summary>
	/// 委托价格
	/// </summary>
	public double OrderPrice;

	/// <summary>
	/// 委托数量
	/// </summary>
	public double OrderVolume;

	/// <summary>
	/// 股东代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
	public string StockAccount;

	/// <summary>
	/// 报单引用
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrderRef;

	/// <summary>
	/// 账户属性组编号
	/// </summary>
	public byte CashGroupProp;

	/// <summary>
	/// 专项业务合同编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string CompactID;

	/// <summary>
	/// 委托批号
	/// </summary>
	public int BatchNo;

	/// <summary>
	/// 交易渠道
	/// </summary>
	public byte ChannelType;

	/// <summary>
	/// 合约的证券属性
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
	public string StockProperty;

	/// <summary>
	/// 客户订单编号
	/// </summary>
	public long ClientOrderID;

	/// <summary>
	/// 证券交易密码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
	public string SecuPassword;

	/// <summary>
	/// 用户应用类型
	/// </summary>
	public byte UserApplicationType;

	/// <summary>
	/// 客户端机器信息
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
	public string UserStationInfo;

	/// <summary>
	/// 外部报单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string ExtOrderRef;

	/// <summary>
	/// 调用人姓名
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 121)]
	public string RelationName;

	/// <summary>
	/// 调用人电话号码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string RelationTel;

	/// <summary>
	/// 交易席位号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
	public string PropSeatNo;

	/// <summary>
	/// 会话编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
	public string ConferId;

	/// <summary>
	/// 减免类型
	/// </summary>
	public byte ReductionType;

	/// <summary>
	/// 策略算法中心分配的策略编号，经纪商自定义经纪商用户系统中
	/// </summary>
	public int StrategyId;

	/// <summary>
	/// 认购金额
	/// </summary>
	public double SubscribeBalance;

	/// <summary>
	/// 委托数据索引编号
	/// </summary>
	public int DTgwIndex;
}

/// <summary>
/// 撤单请求
/// </summary>
public struct CHSSecuReqOrderActionField
{
	/// <summary>
	/// 委托子项区分编号
	/// </summary>
	public OrderPartition OrderPartition;

	/// <summary>
	/// 柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string BrokerOrderID;

	/// <summary>
	/// 会话编号
	/// </summary>
	public int SessionID;

	/// <summary>
	/// 报单引用
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrderRef;

	/// <summary>
	/// 客户订单编号
	/// </summary>
	public long ClientOrderID;

	/// <summary>
	/// 用户应用类型
	/// </summary>
	public byte UserApplicationType;

	/// <summary>
	/// 客户端机器信息
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
	public string UserStationInfo;

	/// <summary>
	/// 证券代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
	public string StockCode;
}

/// <summary>
/// 委托流水响应
/// </summary>
public struct CHSSecuRspOrderInsertField
{
	/// <summary>
	/// 委托子项区分编号
	/// </summary>
	public OrderPartition OrderPartition;

	/// <summary>
	/// 柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string BrokerOrderID;

	/// <summary>
	/// 会话编号
	/// </summary>
	public int SessionID;

	/// <summary>
	/// 报单引用
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrderRef;

	/// <summary>
	/// 委托批号
	/// </summary>
	public int BatchNo;

	/// <summary>
	/// 客户订单编号
	/// </summary>
	public long ClientOrderID;

	/// <summary>
	/// 系统号派生报单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
	public string OrderID;

	/// <summary>
	/// 外部报单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string ExtOrderRef;

	/// <summary>
	/// 系统扩展字段
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string SysExtendField;
}

/// <summary>
/// 撤单响应
/// </summary>
public struct CHSSecuRspOrderActionField
{
	/// <summary>
	/// 委托子项区分编号
	/// </summary>
	public OrderPartition OrderPartition;

	/// <summary>
	/// 柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string BrokerOrderID;

	/// <summary>
	/// 原委托子项区分编号
	/// </summary>
	public OrderPartition OrigOrderPartition;

	/// <summary>
	/// 原柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string OrigBrokerOrderID;

	/// <summary>
	/// 原会话编号
	/// </summary>
	public int OrigSessionID;

	/// <summary>
	/// 原报单引用
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrigOrderRef;

	/// <summary>
	/// 原客户订单编号
	/// </summary>
	public long OrigClientOrderID;

	/// <summary>
	/// 系统号派生报单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
	public string OrderID;

	/// <summary>
	/// 原委托批号
	/// </summary>
	public int OrigBatchNo;

	/// <summary>
	/// 原外部业务号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrigExtOrderRef;

	/// <summary>
	/// 系统扩展字段
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string SysExtendField;
}

/// <summary>
/// 资金查询请求
/// </summary>
public struct CHSSecuReqQryFundField
{
	/// <summary>
	/// 币种
	/// </summary>
	public CurrencyId CurrencyID;
}

/// <summary>
/// 持仓查询请求
/// </summary>
public struct CHSSecuReqQryHoldField
{
	/// <summary>
	/// 交易所类型
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string ExchangeID;

	/// <summary>
	/// 证券代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
	public string StockCode;
}

/// <summary>
/// 持仓响应
/// </summary>
public struct CHSSecuRspQryHoldField
{
	/// <summary>
	/// 资金账号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
	public string AccountID;

	/// <summary>
	/// 交易所类型
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string ExchangeID;

	/// <summary>
	/// 股东代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
	public string StockAccount;

	/// <summary>
	/// 证券代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
	public string StockCode;

	/// <summary>
	/// Field order and sizes must match the native layout exactly. Moving or resizing this buffer
	/// shifts every field after it.
	/// </summary>
	private unsafe fixed byte _stockName[33];
	public unsafe string StockName {
	  get {
		fixed (byte* p = _stockName) {
		  return StructHelper.GetFixedString(p);
		}
	  }
	}

	/// <summary>
	/// 证劵产品属性
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string StockType;

	/// <summary>
	/// 当前拥股数量
	/// </summary>
	public double CurrentVolume;

	/// <summary>
	/// 可用数量
	/// </summary>
	public double AvailableVolume;

	/// <summary>
	/// 当前拥股成本价
	/// </summary>
	public double AvBuyPrice;

	/// <summary>
	/// 当前拥股成本价
	/// </summary>
	public double AssetPrice;

	/// <summary>
	/// 累计已实现盈亏
	/// </summary>
	public double AchvProfit;

	/// <summary>
	/// 期初股份
	/// </summary>
	public double BeginVolume;

	/// <summary>
	/// 累计已成交数量（买入）
	/// </summary>
	public double RealBuyVolume;

	/// <summary>
	/// 累计已成交数量（卖出）
	/// </summary>
	public double RealSellVolume;

	/// <summary>
	/// 累计已报买入未成交数量
	/// </summary>
	public double UncomeBuyVolume;

	/// <summary>
	/// 累计已报卖出未成交数量
	/// </summary>
	public double UncomeSellVolume;

	/// <summary>
	/// 浮动盈亏
	/// </summary>
	public double FloatProfit;

	/// <summary>
	/// 股票市值=证券数量*最新价
	/// </summary>
	public double MarketValue;

	/// <summary>
	/// 证券最新市价（此数值仅做参考）
	/// </summary>
	public double LastPrice;

	/// <summary>
	/// 退市整理日期
	/// </summary>
	public int DelistDate;

	/// <summary>
	/// 特殊股数量
	/// </summary>
	public double CorrectVolume;

	/// <summary>
	/// Etf申赎可用数量
	/// </summary>
	public double ETFPurRedAvailableVolume;

	/// <summary>
	/// 冻结数量
	/// </summary>
	public double FrozenVolume;

	/// <summary>
	/// 总成本
	/// </summary>
	public double CostBalance;

	/// <summary>
	/// 融资融券合约数量
	/// </summary>
	public double FinCompactAmount;

	/// <summary>
	/// 融资在途买入数量
	/// </summary>
	public double FinUncomeAmount;

	/// <summary>
	/// 可用融资数量
	/// </summary>
	public double FinCurrentAmount;

	/// <summary>
	/// 融资市值
	/// </summary>
	public double FinMarketValue;

	/// <summary>
	/// 信用分仓可用证券数量
	/// </summary>
	public double CsfcSloAmount;

	/// <summary>
	/// 融券市值
	/// </summary>
	public double SloMarketValue;

	/// <summary>
	/// 累计已成交数量（买入）
	/// </summary>
	public double SumBuyAmount;

	/// <summary>
	/// 累计已成交金额（买入）
	/// </summary>
	public double SumBuyBalance;

	/// <summary>
	/// 累计已成交数量（卖出）
	/// </summary>
	public double SumSellAmount;

	/// <summary>
	/// 累计已成交金额（卖出）
	/// </summary>
	public double SumSellBalance;

	/// <summary>
	/// It sits between SumSellBalance and RealBuyBalance in the native record, so it must stay in
	/// this position.
	/// </summary>
	private unsafe fixed byte _stockNameShort[33];
	public unsafe string StockNameShort {
	  get {
		fixed (byte* p = _stockNameShort) {
		  return StructHelper.GetFixedString(p);
		}
	  }
	}

	/// <summary>
	/// 累计已实际成交金额（买入）
	/// </summary>
	public double RealBuyBalance;

	/// <summary>
	/// 累计已实际成交金额（卖出）
	/// </summary>
	public double RealSellBalance;
}

/// <summary>
/// 委托流水查询请求
/// </summary>
public struct CHSSecuReqQryOrderField
{
	/// <summary>
	/// 委托子项区分编号
	/// </summary>
	public OrderPartition OrderPartition;

	/// <summary>
	/// 柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string BrokerOrderID;

	/// <summary>
	/// 会话编号
	/// </summary>
	public int SessionID;

	/// <summary>
	/// 报单引用
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrderRef;

	/// <summary>
	/// 客户订单编号
	/// </summary>
	public long ClientOrderID;
}

/// <summary>
/// 委托信息
/// </summary>
public struct CHSSecuOrderField
{
	/// <summary>
	/// 本地系统交易日
	/// </summary>
	public int TradingDay;

	/// <summary>
	/// 资金账号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
	public string AccountID;

	/// <summary>
	/// 委托子项区分编号
	/// </summary>
	public OrderPartition OrderPartition;

	/// <summary>
	/// 柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string BrokerOrderID;

	/// <summary>
	/// 会话编号
	/// </summary>
	public int SessionID;

	/// <summary>
	/// 报单引用
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrderRef;

	/// <summary>
	/// 交易所类型
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string ExchangeID;

	/// <summary>
	/// 股东代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
	public string StockAccount;

	/// <summary>
	/// 证券代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
	public string StockCode;

	/// <summary>
	/// 买卖方向
	/// </summary>
	public OrderDirection Direction;

	/// <summary>
	/// 委托价格
	/// </summary>
	public double OrderPrice;

	/// <summary>
	/// 委托数量
	/// </summary>
	public double OrderVolume;

	/// <summary>
	/// 订单状态
	/// </summary>
	public OrderStatus OrderStatus;

	/// <summary>
	/// 价格类型
	/// </summary>
	public OrderCommand OrderCommand;

	/// <summary>
	/// 柜台申报时间
	/// </summary>
	public int ReportTime;

	/// <summary>
	/// 错误信息
	/// </summary>
	private unsafe fixed byte _errorMsg[256];
	/// <summary>
	/// Other structs carry ErrorMsg as a ByValTStr string; here it is a GBK-decoded fixed buffer.
	/// Both are 256 bytes, so the text capacity is the same.
	/// </summary>
	public unsafe string ErrorMsg {
	  get {
		fixed (byte* p = _errorMsg) {
		  return StructHelper.GetFixedString(p);
		}
	  }
	}

	/// <summary>
	/// 今成交数量
	/// </summary>
	public double TradeVolume;

	/// <summary>
	/// 委托批号
	/// </summary>
	public int BatchNo;

	/// <summary>
	/// 已撤数量
	/// </summary>
	public double WithdrawVolume;

	/// <summary>
	/// 柜台确认时间
	/// </summary>
	public int OrderTime;

	/// <summary>
	/// 源撤单柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string BrokerWithdrawOrderID;

	/// <summary>
	/// 计算出的要冻结的金额
	/// </summary>
	public double FrozenBalance;

	/// <summary>
	/// 计算出的要冻结的费用
	/// </summary>
	public double FrozenFare;

	/// <summary>
	/// 营业部编号
	/// </summary>
	public int BranchID;

	/// <summary>
	/// 委托流程状态
	/// </summary>
	public OrderAssStatus OrderAssStatus;

	/// <summary>
	/// 原委托状态
	/// </summary>
	public OrderStatus WithdrawOrderStatus;

	/// <summary>
	/// 委托发生时间
	/// </summary>
	public int OccurTime;

	/// <summary>
	/// 客户订单编号
	/// </summary>
	public long ClientOrderID;

	/// <summary>
	/// It sits after ClientOrderID and before TradePrice in this record. Keep it in this order so
	/// the later offsets stay correct.
	/// </summary>
	private unsafe fixed byte _stockName[33];
	public unsafe string StockName {
	  get {
		fixed (byte* p = _stockName) {
		  return StructHelper.GetFixedString(p);
		}
	  }
	}

	/// <summary>
	/// 成交均价
	/// </summary>
	public double TradePrice;

	/// <summary>
	/// 成交金额
	/// </summary>
	public double BusinessBalance;

	/// <summary>
	/// 证券类别
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string StockType;

	/// <summary>
	/// 系统号派生报单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
	public string OrderID;

	/// <summary>
	/// 账户属性组编号
	/// </summary>
	public byte CashgroupProp;

	/// <summary>
	/// 外部报单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string ExtOrderRef;

	/// <summary>
	/// 交易费用
	/// </summary>
	public double TotalBusinessFare;

	/// <summary>
	/// 序列号
	/// </summary>
	public int SequenceNumber;

	/// <summary>
	/// 用户应用类型
	/// </summary>
	public byte UserApplicationType;

	/// <summary>
	/// 减免费用类型
	/// </summary>
	public byte RenewFlag;

	/// <summary>
	/// 策略类型
	/// </summary>
	public int StrategyId;

	/// <summary>
	/// 今成交冻结金额
	/// </summary>
	public double TotalRealBuyBalance;

	/// <summary>
	/// 今成交解冻金额
	/// </summary>
	public double TotalRealSellBalance;

	/// <summary>
	/// 系统节点编号
	/// </summary>
	public int SystemNo;

	/// <summary>
	/// 最新错误代码
	/// </summary>
	public int ErrorNo;

	/// <summary>
	/// 认购金额
	/// </summary>
	public double SubscribeBalance;

	/// <summary>
	/// 委托数据索引编号
	/// </summary>
	public int DTgwIndex;

	/// <summary>
	/// 实际委托数据索引编号
	/// </summary>
	public int RealDTgwIndex;

	/// <summary>
	/// 系统扩展字段
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string SysExtendField;
}

/// <summary>
/// 成交查询请求
/// </summary>
public struct CHSSecuReqQryTradeField
{
	/// <summary>
	/// 委托子项区分编号
	/// </summary>
	public OrderPartition OrderPartition;

	/// <summary>
	/// 柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string BrokerOrderID;

	/// <summary>
	/// 会话编号
	/// </summary>
	public int SessionID;

	/// <summary>
	/// 报单引用
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrderRef;

	/// <summary>
	/// 客户订单编号
	/// </summary>
	public long ClientOrderID;
}

/// <summary>
/// 成交信息
/// </summary>
public struct CHSSecuTradeField
{
	/// <summary>
	/// 本地系统交易日
	/// </summary>
	public int TradingDay;

	/// <summary>
	/// 资金账号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
	public string AccountID;

	/// <summary>
	/// 委托子项区分编号
	/// </summary>
	public OrderPartition OrderPartition;

	/// <summary>
	/// 柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string BrokerOrderID;

	/// <summary>
	/// 会话编号
	/// </summary>
	public int SessionID;

	/// <summary>
	/// 报单引用
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrderRef;

	/// <summary>
	/// 交易所类型
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
	public string ExchangeID;

	/// <summary>
	/// 股东代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
	public string StockAccount;

	/// <summary>
	/// 证券代码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
	public string StockCode;

	/// <summary>
	/// 买卖方向
	/// </summary>
	public OrderDirection Direction;

	/// <summary>
	/// 价格类型
	/// </summary>
	public OrderCommand OrderCommand;

	/// <summary>
	/// 成交状态
	/// </summary>
	public TradeStatus TradeStatus;

	/// <summary>
	/// 交易所成交编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string TradeID;

	/// <summary>
	/// 成交数量
	/// </summary>
	public double TradeVolume;

	/// <summary>
	/// 成交价格
	/// </summary>
	public double TradePrice;

	/// <summary>
	/// 成交时间
	/// </summary>
	public int TradeTime;

	/// <summary>
	/// 错误信息
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
	public string ErrorMsg;

	/// <summary>
	/// 委托批号
	/// </summary>
	public int BatchNo;

	/// <summary>
	/// 源撤单柜台订单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string BrokerWithdrawOrderID;

	/// <summary>
	/// 成交金额
	/// </summary>
	public double BusinessBalance;

	/// <summary>
	/// 营业部编号
	/// </summary>
	public int BranchID;

	/// <summary>
	/// 订单状态
	/// </summary>
	public OrderStatus OrderStatus;

	/// <summary>
	/// 成交发生时间
	/// </summary>
	public int OccurTime;

	/// <summary>
	/// 客户订单编号
	/// </summary>
	public long ClientOrderID;

	/// <summary>
	/// Only the name is a fixed buffer in this struct; ErrorMsg above is marshalled as a string. A
	/// struct holding a string field is not blittable, so the whole struct goes through the
	/// marshaller.
	/// </summary>
	private unsafe fixed byte _stockName[33];
	public unsafe string StockName {
	  get {
		fixed (byte* p = _stockName) {
		  return StructHelper.GetFixedString(p);
		}
	  }
	}

	/// <summary>
	/// 委托价格
	/// </summary>
	public double OrderPrice;

	/// <summary>
	/// 系统号派生报单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
	public string OrderID;

	/// <summary>
	/// 外部报单编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string ExtOrderRef;

	/// <summary>
	/// 总成交费用
	/// </summary>
	public double TotalBusinessFare;

	/// <summary>
	/// 序列号
	/// </summary>
	public int SequenceNumber;

	/// <summary>
	/// 实际成交数量（买入）
	/// </summary>
	public double RealBuyAmount;

	/// <summary>
	/// 实际成交金额（买入）
	/// </summary>
	public double RealBuyBalance;

	/// <summary>
	/// 实际成交数量（卖出）
	/// </summary>
	public double RealSellAmount;

	/// <summary>
	/// 实际成交金额（卖出）
	/// </summary>
	public double RealSellBalance;

	/// <summary>
	/// 用户应用类型
	/// </summary>
	public byte UserApplicationType;

	/// <summary>
	/// 折扣类型
	/// </summary>
	public byte RenewFlag;

	/// <summary>
	/// 策略类型
	/// </summary>
	public int StrategyId;

	/// <summary>
	/// 系统节点编号
	/// </summary>
	public int SystemNo;

	/// <summary>
	/// 合计现金余额
	/// </summary>
	public double SumCashBalance;

	/// <summary>
	/// 合同编号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string CompactID;

	/// <summary>
	/// 系统扩展字段
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string SysExtendField;
}

/// <summary>
/// 登录请求
/// </summary>
public struct CHSSecuReqUserLoginField
{
	/// <summary>
	/// 资金账号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
	public string AccountID;

	/// <summary>
	/// 交易账号密码
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
	public string Password;

	/// <summary>
	/// 用户应用类型
	/// </summary>
	public byte UserApplicationType;

	/// <summary>
	/// 用户应用类型信息
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string UserApplicationInfo;

	/// <summary>
	/// 设备MAC地址
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string MacAddress;

	/// <summary>
	/// 客户端IP地址
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
	public string IPAddress;

	/// <summary>
	/// 客户端机器信息
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
	public string UserStationInfo;
}

/// <summary>
/// 登录响应
/// </summary>
public struct CHSSecuRspUserLoginField
{
	/// <summary>
	/// 营业部编号
	/// </summary>
	public int BranchID;

	/// <summary>
	/// 资金账号
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 19)]
	public string AccountID;

	/// <summary>
	/// 用户类型
	/// </summary>
	public byte AssetProp;

	/// <summary>
	/// 用户姓名
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string UserName;

	/// <summary>
	/// 上次保存会话交易日
	/// </summary>
	public int TradingDay;

	/// <summary>
	/// 报单引用
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
	public string OrderRef;

	/// <summary>
	/// 会话编号
	/// </summary>
	public int SessionID;

	/// <summary>
	/// 登录用户名
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
	public string UserID;

	/// <summary>
	/// 企业风险等级
	/// </summary>
	public int CorpRiskLevel;

	/// <summary>
	/// 用户全名
	/// </summary>
	[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
	public string UserNameLong;
}

/// <summary>
/// 资金划拨响应
/// </summary>
public struct CHSSecuRspFundAllocField
{
	/// <summary>
	/// 银商转账流水
	/// </summary>
	public int FundTransSerialID;
}

/// <summary>
/// 资金划拨请求
/// </summary>
public struct CHSSecuReqFundAllocField
{
	/// <summary>
	/// 转账方向
	/// </summary>
	public TransDirection TransDirection;

	/// <summary>
	/// 币种
	/// </summary>
	public CurrencyId CurrencyID;

	/// <summary>
	/// 发生金额
	/// </summary>
	public double OccurBalance;

	/// <summary>
	/// 接入端在CHS的节点ID
	/// </summary>
	public int SysnodeID;
}

/// <summary>
/// 资金查询响应
/// </summary>
public struct CHSSecuRspQryFundField
{
	/// <summary>
	/// 币种
	/// </summary>
	public CurrencyId CurrencyID;

	/// <summary>
	/// 当前金额
	/// </summary>
	public double CurrentBalance;

	/// <summary>
	/// 期初余额
	/// </summary>
	public double BeginBalance;

	/// <summary>
	/// 可用金额
	/// </summary>
	public double AvailableBalance;

	/// <summary>
	/// 可取金额
	/// </summary>
	public double FetchBalance;

	/// <summary>
	/// 股票市值
	/// </summary>
	public double MarketValue;

	/// <summary>
	/// 总资产
	/// </summary>
	public double TotalAsset;

	/// <summary>
	/// 修正后余额
	/// </summary>
	public double CorrectBalance;
}
    #endregion

    #region constant    
public static class StructHelper
{
    /// <summary>
    /// Code page 936 (GBK) is not built into .NET Core; Encoding.GetEncoding throws unless
    /// CodePagesEncodingProvider.Instance has been registered first. This initializer runs on the
    /// first use of StructHelper, so the registration must happen before any struct string property
    /// is read.
    /// </summary>
    private static readonly Encoding Gbk = Encoding.GetEncoding(936);

    /// <summary>
    /// Writes value into a fixed buffer of maxLength bytes, zero-filling the whole buffer first. At
    /// most maxLength - 1 bytes are copied, so the result is always zero-terminated. For example, a
    /// 10-byte value into a 7-byte field keeps 6 bytes plus the terminator. Empty input leaves an
    /// all-zero buffer. Truncation is by byte count, so it can split a two-byte GBK character; the
    /// last half byte then decodes as a replacement character. maxLength must be at least 1,
    /// because dest[actualLength] is written unconditionally.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe void SetFixedString(byte* dest, int maxLength, ReadOnlySpan<byte> value)
    {
        // 计算可复制长度，保留一个字节给终止符
        var actualLength = Math.Min(value.Length, maxLength - 1);

        // 固定源内存
        fixed (byte* srcPtr = &value.GetPinnableReference())
        {
            // 清空目标缓冲区
            Unsafe.InitBlock(dest, 0, (uint)maxLength);

            // 复制数据
            if (actualLength > 0)
            {
                // The third argument is the destination size in bytes. Because actualLength is at
                // most maxLength - 1, the copy never reaches the terminator slot.
                Buffer.MemoryCopy(srcPtr, dest, maxLength, actualLength);
            }

            // 写入终止符
            dest[actualLength] = 0;
        }
    }

    /// <summary>
    /// Encodes value as GBK and then stores it through the byte overload. The stack buffer is
    /// maxLength bytes long, so large sizes cost that much stack per call.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe void SetFixedString(byte* dest, int maxLength, string value)
    {
        // 先将string编码到临时buffer
        Span<byte> tempBuffer = stackalloc byte[maxLength];
        // Encodes only the whole characters that fit in maxLength bytes, so overlong input is cut
        // here instead of failing. The overload below then trims to maxLength - 1 bytes. A null
        // value gives an empty span and writes an empty field.
        Gbk.GetEncoder().Convert(value.AsSpan(), tempBuffer, true, out _, out var bytesWritten, out _);
        // Only the bytes actually produced are passed on, so stale stack contents past
        // bytesWritten are never copied.
        SetFixedString(dest, maxLength, tempBuffer[..bytesWritten]);
    }

    /// <summary>
    /// src must point at pinned memory that stays valid for the whole call. The callers pin their
    /// field with a fixed statement.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static unsafe string GetFixedString(byte* src)
    {
        // Reads up to the first zero byte, so a fixed buffer with no terminator runs past its end
        // into the next field. Every fixed field read here must keep at least one zero byte, which
        // SetFixedString guarantees for data it writes.
        var span = MemoryMarshal.CreateReadOnlySpanFromNullTerminated(src);
        // The byte count and the character count differ: a GBK Chinese character takes two bytes.
        // A 33-byte name buffer holds at most 32 payload bytes, that is 16 Chinese characters or
        // 32 ASCII ones.
        return Gbk.GetString(span);
    }
}
    #endregion

}
