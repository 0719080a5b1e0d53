/*
 * Bundles one query reply for a max entrade number with its response info, request ID and
 * last-reply flag, so subscribers can get them as event data.
 */
using System;

namespace Alnonex.Api
{
    public class LdpQryMaxEntradeNumEventArgs : EventArgs
    {
        public HsLdpApiStructures.CHSSecuRspQryMaxEntradeNumField RspQryMaxEntradeNum { get; }
        public HsLdpApiStructures.CHSSecuRspInfoField RspInfo { get; }
        public int RequestID { get; }
        public bool IsLast { get; }

        public LdpQryMaxEntradeNumEventArgs(
            HsLdpApiStructures.CHSSecuRspQryMaxEntradeNumField rspQryMaxEntradeNum,
            HsLdpApiStructures.CHSSecuRspInfoField rspInfo,
            int requestID,
            bool isLast)
        {
            // The properties have no setters, so these assignments are the only place they change.
            RspQryMaxEntradeNum = rspQryMaxEntradeNum;
            RspInfo = rspInfo;
            RequestID = requestID;
            IsLast = isLast;
        }
    }
}
