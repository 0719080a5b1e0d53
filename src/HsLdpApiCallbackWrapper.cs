/*
 * Forwards native market and trading callbacks to one process-wide managed handler, which is held
 * in a static field. Code outside these methods calls SetSpiInstance to install the handler and
 * ClearSpiInstance to remove it. The unmanaged entry points below are meant to be invoked from
 * native code through function pointers. Each one copies any incoming native structures into
 * managed values, turns a zero pointer into a default struct, converts the byte flag to a bool and
 * calls the matching handler method. Every exception is caught and printed, so none escapes back
 * into native code.
 */
using System;
using System.Runtime.InteropServices;

namespace Alnonex.Api;

/// <summary>
/// Callback wrapper for HsLdp API
/// </summary>
public static class HsLdpApiCallbackWrapper
{
    /// <summary>
    /// Static, so every callback in the process reaches the same handler whatever object registered
    /// it. While it is null, each callback still decodes its arguments but then drops them through
    /// the null-conditional call.
    /// </summary>
    private static IHsLdpSpi? _spiInstance;

    /// <summary>
    /// Replaces any handler set earlier rather than adding to it, so only the most recently set one
    /// receives callbacks.
    /// </summary>
    public static void SetSpiInstance(IHsLdpSpi spi)
    {
        _spiInstance = spi;
    }

    /// <summary>
    /// After this, callbacks still arrive and are decoded but are discarded, because the
    /// null-conditional calls skip a null handler.
    /// </summary>
    public static void ClearSpiInstance()
    {
        _spiInstance = null;
    }

    #region Function Pointer Callback Implementations

    /// <summary>
    /// UnmanagedCallersOnly with Cdecl lets native code call this method through a plain function
    /// pointer, and managed code cannot call it directly. The method must keep blittable
    /// parameters, and exceptions must not leave it, which is why every body is wrapped in
    /// try/catch.
    /// </summary>
    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpFrontConnectedCallback()
    {
        // An exception thrown by the handler and allowed to propagate out of an
        // UnmanagedCallersOnly method would terminate the process, so it is caught here instead.
        try
        {
            _spiInstance?.OnFrontConnected();
        }
        catch (Exception ex)
        {
            // Only the message is printed; the stack trace is dropped and native code sees no sign
            // of the failure.
            Console.WriteLine($"OnLdpFrontConnected error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpFrontDisconnectedCallback(int nReason)
    {
        try
        {
            // The native reason code is passed through unchanged, with no mapping.
            _spiInstance?.OnFrontDisconnected(nReason);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpFrontDisconnected error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspAuthenticateCallback(IntPtr pRspAuth, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            // PtrToStructure copies the native memory into a managed struct, so the handler works
            // on a copy and cannot change the native data. A zero pointer yields an all-default
            // struct, which the handler cannot tell apart from a genuinely zeroed response.
            var rspAuth = pRspAuth == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspAuthenticateField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspAuthenticateField>(pRspAuth);
            // Response info gets the same zero-pointer treatment, so a missing info block reads as
            // a default struct.
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            // Any non-zero byte counts as the last item: 0 gives false, while 1 and 255 both give
            // true. The locals are passed by ref, so the handler may change them, but those
            // changes stay inside this method.
            _spiInstance?.OnRspAuthenticate(ref rspAuth, ref rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspAuthenticate error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspUserLoginCallback(IntPtr pRspUserLogin, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            var rspUserLogin = pRspUserLogin == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspUserLoginField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspUserLoginField>(pRspUserLogin);
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            // Unlike the sibling callbacks, login passes both structs with the in modifier, so the
            // handler receives read-only references to the local copies.
            _spiInstance?.OnRspUserLogin(in rspUserLogin, in rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspUserLogin error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspFundAllocCallback(IntPtr pRspFundAlloc, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            // Uses the same decode-then-forward pattern as authentication, applied to the
            // fund-allocation response type.
            var rspFundAlloc = pRspFundAlloc == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspFundAllocField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspFundAllocField>(pRspFundAlloc);
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            _spiInstance?.OnRspFundAlloc(ref rspFundAlloc, ref rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspFundAlloc error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspQryStkcodeCallback(IntPtr pRspQryStkcode, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            // A query response may arrive as several calls that share one requestId, with the
            // final one flagged through bIsLast, and each call carries one decoded record.
            var rspQryStkcode = pRspQryStkcode == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspQryStkcodeField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspQryStkcodeField>(pRspQryStkcode);
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            _spiInstance?.OnRspQryStkcode(ref rspQryStkcode, ref rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspQryStkcode error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspOrderInsertCallback(IntPtr pRspOrderInsert, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            // A null order-insert pointer still reaches the handler as a default struct, so
            // error-only responses are delivered together with their decoded info block.
            var rspOrderInsert = pRspOrderInsert == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspOrderInsertField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspOrderInsertField>(pRspOrderInsert);
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            _spiInstance?.OnRspOrderInsert(ref rspOrderInsert, ref rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspOrderInsert error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspOrderActionCallback(IntPtr pRspOrderAction, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            // Decodes the order-action response struct the same way as the order-insert response
            // above.
            var rspOrderAction = pRspOrderAction == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspOrderActionField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspOrderActionField>(pRspOrderAction);
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            _spiInstance?.OnRspOrderAction(ref rspOrderAction, ref rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspOrderAction error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspQryHoldCallback(IntPtr pRspQryHold, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            // Decodes the holding query record; a zero pointer becomes a default record, as in the
            // other query callbacks.
            var rspQryHold = pRspQryHold == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspQryHoldField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspQryHoldField>(pRspQryHold);
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            _spiInstance?.OnRspQryHold(ref rspQryHold, ref rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspQryHold error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspQryFundCallback(IntPtr pRspQryFund, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            // Decodes the fund query record in the same way.
            var rspQryFund = pRspQryFund == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspQryFundField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspQryFundField>(pRspQryFund);
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            _spiInstance?.OnRspQryFund(ref rspQryFund, ref rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspQryFund error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspQryOrderCallback(IntPtr pRspQryOrder, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            // The order query decodes into CHSSecuOrderField, the same type that
            // OnLdpRtnOrderCallback uses, so queried and pushed orders share one layout.
            var rspQryOrder = pRspQryOrder == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuOrderField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuOrderField>(pRspQryOrder);
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            _spiInstance?.OnRspQryOrder(ref rspQryOrder, ref rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspQryOrder error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRspQryTradeCallback(IntPtr pRspQryTrade, IntPtr pRspInfo, int requestId, byte bIsLast)
    {
        try
        {
            // The trade query likewise shares CHSSecuTradeField with the pushed trade callback
            // below.
            var rspQryTrade = pRspQryTrade == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuTradeField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuTradeField>(pRspQryTrade);
            var rspInfo = pRspInfo == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuRspInfoField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuRspInfoField>(pRspInfo);

            _spiInstance?.OnRspQryTrade(ref rspQryTrade, ref rspInfo, requestId, bIsLast != 0);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRspQryTrade error: {ex.Message}");
        }
    }

    /// <summary>
    /// Push notifications carry a single struct pointer and no response info, request ID or last
    /// flag, so only the record is decoded and forwarded.
    /// </summary>
    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRtnOrderCallback(IntPtr pRtnOrder)
    {
        try
        {
            var rtnOrder = pRtnOrder == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuOrderField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuOrderField>(pRtnOrder);

            _spiInstance?.OnRtnOrder(ref rtnOrder);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRtnOrder error: {ex.Message}");
        }
    }

    [UnmanagedCallersOnly(CallConvs = new System.Type[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
    public static void OnLdpRtnTradeCallback(IntPtr pRtnTrade)
    {
        try
        {
            // As with the order push, a zero pointer reaches the handler as a default trade
            // struct.
            var rtnTrade = pRtnTrade == IntPtr.Zero ? default(HsLdpApiStructures.CHSSecuTradeField) :
                Marshal.PtrToStructure<HsLdpApiStructures.CHSSecuTradeField>(pRtnTrade);

            _spiInstance?.OnRtnTrade(ref rtnTrade);
        }
        catch (Exception ex)
        {
            Console.WriteLine($"OnLdpRtnTrade error: {ex.Message}");
        }
    }

    #endregion
}
