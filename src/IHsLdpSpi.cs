using static Alnonex.Api.HsLdpApiStructures;

namespace Alnonex.Api;

// NOTE : 请不要将发送请求的接口函数放入回调接口, 会造成未定义行为

public interface IHsLdpSpi
{
    /// <summary>
    /// 当客户端与交易后台建立起通信连接时（还未登录前），该方法被调用。
    /// </summary>
    void OnFrontConnected();

    /// <summary>
    /// 当客户端与交易后台通信连接断开时，该方法被调用。当发生这个情况后，API会自动重新连接，客户端可不做处理。
    /// </summary>
    /// <param name="nReason">
    /// 错误原因
    /// <list type="bullet">
    /// <item>0x1001 网络读失败</item>
    /// <item>0x1002 网络写失败</item>
    /// </list>
    /// </param>
    void OnFrontDisconnected(int nReason);

    /// <summary>
    /// 当客户端证书认证响应时，该方法被调用
    /// </summary>
    void OnRspAuthenticate(ref CHSSecuRspAuthenticateField rspAuthenticate, ref CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);


    /// <summary>
    /// 当客户端发出用户登录请求之后，该方法会被调用，通知客户端登录是否成功。
    /// </summary>
    void OnRspUserLogin(in CHSSecuRspUserLoginField rspUserLogin, in CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);

    /// <summary>
    /// 请求查询保证金调拨指令的响应
    /// </summary>
    void OnRspFundAlloc(ref CHSSecuRspFundAllocField rspFundAlloc, ref CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);

    /// <summary>
    /// 请求查询证券账户代码的响应
    /// </summary>
    void OnRspQryStkcode(ref CHSSecuRspQryStkcodeField rspQryStkcode, ref CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);

    /// <summary>
    /// 报单录入请求的响应
    /// </summary>
    void OnRspOrderInsert(ref CHSSecuRspOrderInsertField rspOrderInsert, ref CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);

    /// <summary>
    /// 报单操作请求响应
    /// </summary>
    void OnRspOrderAction(ref CHSSecuRspOrderActionField rspOrderAction, ref CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);

    /// <summary>
    /// 请求查询持仓的响应
    /// </summary>
    void OnRspQryHold(ref CHSSecuRspQryHoldField rspQryHold, ref CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);

    /// <summary>
    /// 请求查询客户资金的响应
    /// </summary>
    void OnRspQryFund(ref CHSSecuRspQryFundField rspQryFund, ref CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);

    /// <summary>
    /// 请求查询报单响应
    /// </summary>
    void OnRspQryOrder(ref CHSSecuOrderField rspQryOrder, ref CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);

    /// <summary>
    /// 请求查询成交响应
    /// </summary>
    void OnRspQryTrade(ref CHSSecuTradeField rspQryTrade, ref CHSSecuRspInfoField rspInfo, Int32 nRequestID, bool bIsLast);

    /// <summary>
    /// 报单通知
    /// </summary>
    void OnRtnOrder(ref CHSSecuOrderField rtnOrder);

    /// <summary>
    /// 成交通知
    /// </summary>
    void OnRtnTrade(ref CHSSecuTradeField rtnTrade);
}
