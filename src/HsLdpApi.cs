/*
 * Wraps the native LDP trading library in a disposable object. The constructor creates a native
 * instance and keeps its handle. SetSpi stores the caller's handler in HsLdpApiCallbackWrapper and
 * registers that class's entry points. Initialize connects to the front, and each Request method
 * forwards the caller's struct by reference with a fresh request id. No reply comes back from a
 * Request method: the native side delivers replies later through the registered callbacks. The
 * calls must come in that order, and every public method except Dispose throws once the object is
 * disposed.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Alnonex.Api;

/// <summary>
/// Modern C# wrapper for Alnonex LDP trading API using P/Invoke
/// </summary>
public class HsLdpApi : IDisposable
{
    /// <summary>
    /// Same native library as the NSQ wrapper; the LDP exports carry an Ldp prefix so that their
    /// names do not clash with the NSQ ones.
    /// </summary>
    private const string DllName = "Alnonex";
    /// <summary>
    /// Set once by Dispose(bool). ThrowIfDisposed checks it at the top of every public method, and
    /// it also makes the release steps run at most once.
    /// </summary>
    private bool _disposed = false;

    #region P/Invoke Declarations

    /// <summary>
    /// Returns the native instance handle, and the constructor treats IntPtr.Zero as failure. Both
    /// paths are marshalled as UTF-8 strings.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr CreateLdpApi(
        [MarshalAs(UnmanagedType.LPUTF8Str)] string logPath,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string configPath);

    /// <summary>
    /// Frees the instance made by CreateLdpApi. It is called only from Dispose(bool), which then
    /// zeroes the handle and marks the object disposed.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void ReleaseLdpApi(IntPtr api);

    /// <summary>
    /// Returns 0 on success, and Initialize turns any other value into an exception that carries
    /// the code. The resume type and sequence number are passed through unchanged.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpInit(IntPtr api,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string frontAddress,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string accountId,
        HsLdpApiStructures.SubTertType resumeType,
        uint sequenceNo);

    /// <summary>
    /// Receives raw cdecl function pointers to the static UnmanagedCallersOnly methods of
    /// HsLdpApiCallbackWrapper, in the order that class declares them.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void LdpRegisterFunctionPointerCallbacks(
        IntPtr api,
        delegate* unmanaged[Cdecl]<void> onFrontConnected,
        delegate* unmanaged[Cdecl]<int, void> onFrontDisconnected,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspAuthenticate,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspUserLogin,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspFundAlloc,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspQryStkcode,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspOrderInsert,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspOrderAction,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspQryHold,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspQryFund,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspQryOrder,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onRspQryTrade,
        delegate* unmanaged[Cdecl]<IntPtr, void> onRtnOrder,
        delegate* unmanaged[Cdecl]<IntPtr, void> onRtnTrade);

    /// <summary>
    /// Each Req export takes the request struct by reference plus a request id. It returns a status
    /// code that the matching public method hands back untouched; the reply itself comes later
    /// through the callbacks.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqAuthenticate(IntPtr api, ref HsLdpApiStructures.CHSSecuReqAuthenticateField req, int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqUserLogin(IntPtr api, ref HsLdpApiStructures.CHSSecuReqUserLoginField req, int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqOrderInsert(IntPtr api, ref HsLdpApiStructures.CHSSecuReqOrderInsertField req, int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqOrderAction(IntPtr api, ref HsLdpApiStructures.CHSSecuReqOrderActionField req, int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqQryHold(IntPtr api, ref HsLdpApiStructures.CHSSecuReqQryHoldField req, int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqQryFund(IntPtr api, ref HsLdpApiStructures.CHSSecuReqQryFundField req, int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqQryOrder(IntPtr api, ref HsLdpApiStructures.CHSSecuReqQryOrderField req, int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqQryTrade(IntPtr api, ref HsLdpApiStructures.CHSSecuReqQryTradeField req, int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqQryStkcode(IntPtr api, ref HsLdpApiStructures.CHSSecuReqQryStkcodeField req, int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int LdpReqFundAlloc(IntPtr api, ref HsLdpApiStructures.CHSSecuReqFundAllocField req, int requestId);

    #endregion

    /// <summary>
    /// Native instance owned by this object. It is nonzero from a successful constructor until
    /// Dispose releases it and resets it to zero.
    /// </summary>
    private IntPtr _apiHandle = IntPtr.Zero;
    /// <summary>
    /// Starts at 1 and is incremented before use, so the first request goes out with id 2, the next
    /// with 3, and so on.
    /// </summary>
    private int _requestId = 1;

    public HsLdpApi(string logPath = "./log/", string configPath = "./config/sdk_config.ini")
    {
        _apiHandle = CreateLdpApi(logPath, configPath);
        // A zero handle means creation failed. Throwing here means no object exists whose methods
        // could pass a zero handle to the native calls.
        if (_apiHandle == IntPtr.Zero)
        {
            throw new InvalidOperationException("Failed to create LDP API instance");
        }
    }

    /// <summary>
    /// The handler is set before the callbacks are registered, as in HsNsqApi.SetSpi.
    /// </summary>
    public unsafe void SetSpi(IHsLdpSpi spi)
    {
        ThrowIfDisposed();
        HsLdpApiCallbackWrapper.SetSpiInstance(spi);
        // The pointers must follow the parameter order of LdpRegisterFunctionPointerCallbacks,
        // because the native side tells them apart only by position. The & operands are static
        // UnmanagedCallersOnly methods, so no delegate objects are created that would need to stay
        // reachable.
        LdpRegisterFunctionPointerCallbacks(_apiHandle,
            &HsLdpApiCallbackWrapper.OnLdpFrontConnectedCallback,
            &HsLdpApiCallbackWrapper.OnLdpFrontDisconnectedCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspAuthenticateCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspUserLoginCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspFundAllocCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspQryStkcodeCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspOrderInsertCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspOrderActionCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspQryHoldCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspQryFundCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspQryOrderCallback,
            &HsLdpApiCallbackWrapper.OnLdpRspQryTradeCallback,
            &HsLdpApiCallbackWrapper.OnLdpRtnOrderCallback,
            &HsLdpApiCallbackWrapper.OnLdpRtnTradeCallback);
    }

    /// <summary>
    /// Runs only when Dispose was not called, since Dispose suppresses finalization. It then
    /// releases the native instance through the same steps.
    /// </summary>
    ~HsLdpApi()
    {
        Dispose(false);
    }

    /// <summary>
    /// 初始化LDP API
    /// </summary>
    public void Initialize(string frontAddress, string accountId, HsLdpApiStructures.SubTertType resumeType, uint sequenceNo)
    {
        ThrowIfDisposed();
        // A nonzero result becomes an InvalidOperationException whose message ends with the code,
        // so a return of 5 reads "Failed to initialize LDP API: 5".
        var result = LdpInit(_apiHandle, frontAddress, accountId, resumeType, sequenceNo);
        if (result != 0)
        {
            throw new InvalidOperationException($"Failed to initialize LDP API: {result}");
        }
    }

    /// <summary>
    /// 客户端认证请求
    /// </summary>
    public int RequestAuthenticate(ref HsLdpApiStructures.CHSSecuReqAuthenticateField req)
    {
        ThrowIfDisposed();
        // Every request method has the same shape: check disposal, take a new id, pass the
        // caller's struct by reference, and return the native status as it is.
        return LdpReqAuthenticate(_apiHandle, ref req, GetNextRequestId());
    }

    /// <summary>
    /// 客户登录请求
    /// </summary>
    public int RequestUserLogin(ref HsLdpApiStructures.CHSSecuReqUserLoginField req)
    {
        ThrowIfDisposed();
        return LdpReqUserLogin(_apiHandle, ref req, GetNextRequestId());
    }

    /// <summary>
    /// 报单录入请求
    /// </summary>
    public int RequestOrderInsert(ref HsLdpApiStructures.CHSSecuReqOrderInsertField req)
    {
        ThrowIfDisposed();
        return LdpReqOrderInsert(_apiHandle, ref req, GetNextRequestId());
    }

    /// <summary>
    /// 报单操作请求（撤单）
    /// </summary>
    public int RequestOrderAction(ref HsLdpApiStructures.CHSSecuReqOrderActionField req)
    {
        ThrowIfDisposed();
        return LdpReqOrderAction(_apiHandle, ref req, GetNextRequestId());
    }

    /// <summary>
    /// 持仓查询请求
    /// </summary>
    public int RequestQueryHold(ref HsLdpApiStructures.CHSSecuReqQryHoldField req)
    {
        ThrowIfDisposed();
        return LdpReqQryHold(_apiHandle, ref req, GetNextRequestId());
    }

    /// <summary>
    /// 资金查询请求
    /// </summary>
    public int RequestQueryFund(ref HsLdpApiStructures.CHSSecuReqQryFundField req)
    {
        ThrowIfDisposed();
        return LdpReqQryFund(_apiHandle, ref req, GetNextRequestId());
    }

    /// <summary>
    /// 委托查询请求
    /// </summary>
    public int RequestQueryOrder(ref HsLdpApiStructures.CHSSecuReqQryOrderField req)
    {
        ThrowIfDisposed();
        return LdpReqQryOrder(_apiHandle, ref req, GetNextRequestId());
    }

    /// <summary>
    /// 成交查询请求
    /// </summary>
    public int RequestQueryTrade(ref HsLdpApiStructures.CHSSecuReqQryTradeField req)
    {
        ThrowIfDisposed();
        return LdpReqQryTrade(_apiHandle, ref req, GetNextRequestId());
    }

    /// <summary>
    /// 证券代码查询请求
    /// </summary>
    public int RequestQueryStkcode(ref HsLdpApiStructures.CHSSecuReqQryStkcodeField req)
    {
        ThrowIfDisposed();
        return LdpReqQryStkcode(_apiHandle, ref req, GetNextRequestId());
    }

    /// <summary>
    /// 资金划拨请求
    /// </summary>
    public int RequestFundAlloc(ref HsLdpApiStructures.CHSSecuReqFundAllocField req)
    {
        ThrowIfDisposed();
        return LdpReqFundAlloc(_apiHandle, ref req, GetNextRequestId());
    }

    private int GetNextRequestId()
    {
        // Interlocked gives each concurrent caller a distinct value. After int.MaxValue the
        // counter wraps to int.MinValue, because Increment does not check for overflow.
        return Interlocked.Increment(ref _requestId);
    }

    private void ThrowIfDisposed()
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(HsLdpApi));
        }
    }

    public void Dispose()
    {
        Dispose(true);
        // Suppressing finalization keeps the finalizer from running after the native instance is
        // already released.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// disposing is not consulted, so the same steps run from Dispose and from the finalizer. The
    /// only resources here are the native handle and the wrapper's handler.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            // The handler is cleared before the native instance is released.
            HsLdpApiCallbackWrapper.ClearSpiInstance();

            if (_apiHandle != IntPtr.Zero)
            {
                ReleaseLdpApi(_apiHandle);
                // Zeroing the field leaves no released pointer behind in it.
                _apiHandle = IntPtr.Zero;
            }

            _disposed = true;
        }
    }
}
