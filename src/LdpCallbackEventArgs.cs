using static Alnonex.Api.HsLdpApiStructures;

namespace Alnonex.Api
{
    /// <summary>
    /// 错误通知事件参数
    /// </summary>
    public class LdpErrorEventArgs : EventArgs
    {
        /// <summary>
        /// The response info, request ID and last-packet flag are copied in once and are read-only
        /// afterwards.
        /// </summary>
        public CHSSecuRspInfoField RspInfo { get; }
        public int RequestID { get; }
        public bool IsLast { get; }

        /// <summary>
        /// 初始化 <see cref="LdpErrorEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="rspInfo">底层API返回的信息</param>
        /// <param name="requestID">用于区分会话的请求ID</param>
        /// <param name="isLast">用于区分是否为本次会话的最后一个回包结果</param>
        public LdpErrorEventArgs(CHSSecuRspInfoField rspInfo, int requestID, bool isLast)
        {
            // Struct arguments are stored as value copies, so later changes to the caller's
            // variables do not affect this instance.
            RspInfo = rspInfo;
            RequestID = requestID;
            IsLast = isLast;
        }
    }

    /// <summary>
    /// 客户端认证响应事件参数
    /// </summary>
    public class LdpAuthenticateEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的认证信息
        /// </summary>
        public CHSSecuRspAuthenticateField RspAuthenticate { get; }

        /// <summary>
        /// 底层API返回信息
        /// </summary>
        public CHSSecuRspInfoField RspInfo { get; }

        /// <summary>
        /// 用于区分会话的请求ID
        /// </summary>
        public int RequestID { get; }

        /// <summary>
        /// 用于区分是否为本次会话的最后一个回包结果
        /// </summary>
        public bool IsLast { get; }

        /// <summary>
        /// 初始化 <see cref="LdpAuthenticateEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="rspAuthenticate">底层API返回的认证信息</param>
        /// <param name="rspInfo">底层API返回的信息</param>
        /// <param name="requestID">用于区分会话的请求ID</param>
        /// <param name="isLast">用于区分是否为本次会话的最后一个回包结果</param>
        public LdpAuthenticateEventArgs(CHSSecuRspAuthenticateField rspAuthenticate, CHSSecuRspInfoField rspInfo, int requestID, bool isLast)
        {
            // All arguments are stored by value. The event holds a snapshot of the response that
            // does not depend on native memory once the callback has returned.
            RspAuthenticate = rspAuthenticate;
            RspInfo = rspInfo;
            RequestID = requestID;
            IsLast = isLast;
        }
    }

    /// <summary>
    /// 登录响应事件参数
    /// </summary>
    public class LdpUserLoginEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的登录信息
        /// </summary>
        public CHSSecuRspUserLoginField RspUserLogin { get; }

        /// <summary>
        /// 底层API返回信息
        /// </summary>
        public CHSSecuRspInfoField RspInfo { get; }

        /// <summary>
        /// 用于区分会话的请求ID
        /// </summary>
        public int RequestID { get; }

        /// <summary>
        /// 用于区分是否为本次会话的最后一个回包结果
        /// </summary>
        public bool IsLast { get; }

        /// <summary>
        /// 初始化 <see cref="LdpUserLoginEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="rspUserLogin">底层API返回的登录信息</param>
        /// <param name="rspInfo">底层API返回信息</param>
        /// <param name="requestID">用于区分会话的请求ID</param>
        /// <param name="isLast">用于区分是否为本次会话的最后一个回包结果</param>
        public LdpUserLoginEventArgs(CHSSecuRspUserLoginField rspUserLogin, CHSSecuRspInfoField rspInfo, int requestID, bool isLast)
        {
            // The login result, response info, request ID and last flag are kept together. A
            // handler can then match replies to the request and know when the sequence has
            // finished.
            RspUserLogin = rspUserLogin;
            RspInfo = rspInfo;
            RequestID = requestID;
            IsLast = isLast;
        }
    }

    /// <summary>
    /// 资金调拨响应事件参数
    /// </summary>
    public class LdpFundAllocEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的资金调拨信息
        /// </summary>
        public CHSSecuRspFundAllocField RspFundAlloc { get; }

        /// <summary>
        /// 底层API返回信息
        /// </summary>
        public CHSSecuRspInfoField RspInfo { get; }

        /// <summary>
        /// 用于区分会话的请求ID
        /// </summary>
        public int RequestID { get; }

        /// <summary>
        /// 用于区分是否为本次会话的最后一个回包结果
        /// </summary>
        public bool IsLast { get; }

        /// <summary>
        /// 初始化 <see cref="LdpFundAllocEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="rspFundAlloc">底层API返回的资金调拨信息</param>
        /// <param name="rspInfo">底层API返回信息</param>
        /// <param name="requestID">用于区分会话的请求ID</param>
        /// <param name="isLast">用于区分是否为本次会话的最后一个回包结果</param>
        public LdpFundAllocEventArgs(CHSSecuRspFundAllocField rspFundAlloc, CHSSecuRspInfoField rspInfo, int requestID, bool isLast)
        {
            // This is stored as a value copy, like the other responses. RequestID and IsLast let a
            // multi-packet reply be collected until the last packet arrives.
            RspFundAlloc = rspFundAlloc;
            RspInfo = rspInfo;
            RequestID = requestID;
            IsLast = isLast;
        }
    }

    /// <summary>
    /// 证券代码查询响应事件参数
    /// </summary>
    public class LdpQryStkcodeEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的证券代码
        /// </summary>
        public CHSSecuRspQryStkcodeField RspQryStkcode { get; }

        /// <summary>
        /// 初始化 <see cref="LdpQryStkcodeEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="rspQryStkcode">底层API返回的查询信息</param>
        public LdpQryStkcodeEventArgs(in CHSSecuRspQryStkcodeField rspQryStkcode)
        {
            // The argument is passed with in to avoid a copy at the call site, but assigning it to
            // the property still makes one copy. The event owns that copy.
            RspQryStkcode = rspQryStkcode;
        }
    }

    /// <summary>
    /// 委托录入响应事件参数
    /// </summary>
    public class LdpOrderInsertEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的委托录入信息
        /// </summary>
        public CHSSecuRspOrderInsertField RspOrderInsert { get; }

        /// <summary>
        /// 底层API返回信息
        /// </summary>
        public CHSSecuRspInfoField RspInfo { get; }

        /// <summary>
        /// 用于区分会话的请求ID
        /// </summary>
        public int RequestID { get; }

        /// <summary>
        /// 用于区分是否为本次会话的最后一个回包结果
        /// </summary>
        public bool IsLast { get; }

        /// <summary>
        /// 初始化 <see cref="LdpOrderInsertEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="rspOrderInsert">底层API返回的委托录入信息</param>
        /// <param name="rspInfo">底层API返回信息</param>
        /// <param name="requestID">用于区分会话的请求ID</param>
        /// <param name="isLast">用于区分是否为本次会话的最后一个回包结果</param>
        public LdpOrderInsertEventArgs(CHSSecuRspOrderInsertField rspOrderInsert, CHSSecuRspInfoField rspInfo, int requestID, bool isLast)
        {
            // Each value is assigned once. The properties have getters only, so the event cannot
            // be changed after it is built.
            RspOrderInsert = rspOrderInsert;
            RspInfo = rspInfo;
            RequestID = requestID;
            IsLast = isLast;
        }
    }

    /// <summary>
    /// 委托操作响应事件参数
    /// </summary>
    public class LdpOrderActionEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的委托操作信息
        /// </summary>
        public CHSSecuRspOrderActionField RspOrderAction { get; }

        /// <summary>
        /// 底层API返回信息
        /// </summary>
        public CHSSecuRspInfoField RspInfo { get; }

        /// <summary>
        /// 用于区分会话的请求ID
        /// </summary>
        public int RequestID { get; }

        /// <summary>
        /// 用于区分是否为本次会话的最后一个回包结果
        /// </summary>
        public bool IsLast { get; }

        /// <summary>
        /// 初始化 <see cref="LdpOrderActionEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="rspOrderAction">底层API返回的委托操作信息</param>
        /// <param name="rspInfo">底层API返回信息</param>
        /// <param name="requestID">用于区分会话的请求ID</param>
        /// <param name="isLast">用于区分是否为本次会话的最后一个回包结果</param>
        public LdpOrderActionEventArgs(CHSSecuRspOrderActionField rspOrderAction, CHSSecuRspInfoField rspInfo, int requestID, bool isLast)
        {
            // The response info sits next to the action result, so a handler can check the error
            // fields before relying on the action data.
            RspOrderAction = rspOrderAction;
            RspInfo = rspInfo;
            RequestID = requestID;
            IsLast = isLast;
        }
    }

    /// <summary>
    /// 委托事件参数
    /// </summary>
    public class LdpOrderEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的委托信息
        /// </summary>
        public CHSSecuOrderField Order { get; }

        /// <summary>
        /// 初始化 <see cref="LdpOrderEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="order">底层API返回的委托信息</param>
        public LdpOrderEventArgs(CHSSecuOrderField order)
        {
            // This pushed order notice has no request ID or last flag. It is not a reply to a
            // specific request.
            Order = order;
        }
    }

    /// <summary>
    /// 成交事件参数
    /// </summary>
    public class LdpTradeEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的成交信息
        /// </summary>
        public CHSSecuTradeField Trade { get; }

        /// <summary>
        /// 初始化 <see cref="LdpTradeEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="trade">底层API返回的成交信息</param>
        public LdpTradeEventArgs(CHSSecuTradeField trade)
        {
            // This pushed trade notice carries only the trade struct. Unlike the query responses,
            // there is no request ID or last-packet flag.
            Trade = trade;
        }
    }

    /// <summary>
    /// 持仓查询响应事件参数
    /// </summary>
    public class LdpHoldEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的持仓信息
        /// </summary>
        public CHSSecuRspQryHoldField RspQryHold { get; }

        /// <summary>
        /// 底层API返回信息
        /// </summary>
        public CHSSecuRspInfoField RspInfo { get; }

        /// <summary>
        /// 用于区分会话的请求ID
        /// </summary>
        public int RequestID { get; }

        /// <summary>
        /// 用于区分是否为本次会话的最后一个回包结果
        /// </summary>
        public bool IsLast { get; }

        /// <summary>
        /// 初始化 <see cref="LdpHoldEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="rspQryHold">底层API返回的持仓信息</param>
        /// <param name="rspInfo">底层API返回信息</param>
        /// <param name="requestID">用于区分会话的请求ID</param>
        /// <param name="isLast">用于区分是否为本次会话的最后一个回包结果</param>
        public LdpHoldEventArgs(CHSSecuRspQryHoldField rspQryHold, CHSSecuRspInfoField rspInfo, int requestID, bool isLast)
        {
            // A position query can return several packets under one request ID. IsLast marks the
            // final one, so a handler should gather results until that flag is true.
            RspQryHold = rspQryHold;
            RspInfo = rspInfo;
            RequestID = requestID;
            IsLast = isLast;
        }
    }

    /// <summary>
    /// 资金查询响应事件参数
    /// </summary>
    public class LdpFundEventArgs : EventArgs
    {
        /// <summary>
        /// 底层API返回的资金信息
        /// </summary>
        public CHSSecuRspQryFundField RspQryFund { get; }

        /// <summary>
        /// 底层API返回信息
        /// </summary>
        public CHSSecuRspInfoField RspInfo { get; }

        /// <summary>
        /// 用于区分会话的请求ID
        /// </summary>
        public int RequestID { get; }

        /// <summary>
        /// 用于区分是否为本次会话的最后一个回包结果
        /// </summary>
        public bool IsLast { get; }

        /// <summary>
        /// 初始化 <see cref="LdpFundEventArgs"/> 类的新实例。
        /// </summary>
        /// <param name="rspQryFund">底层API返回的资金信息</param>
        /// <param name="rspInfo">底层API返回信息</param>
        /// <param name="requestID">用于区分会话的请求ID</param>
        /// <param name="isLast">用于区分是否为本次会话的最后一个回包结果</param>
        public LdpFundEventArgs(CHSSecuRspQryFundField rspQryFund, CHSSecuRspInfoField rspInfo, int requestID, bool isLast)
        {
            // Fund query replies follow the same pattern: collect packets by RequestID and treat
            // IsLast as the end of that request.
            RspQryFund = rspQryFund;
            RspInfo = rspInfo;
            RequestID = requestID;
            IsLast = isLast;
        }
    }
}
