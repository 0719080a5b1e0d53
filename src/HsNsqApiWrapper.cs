/*
 * Owns one native market-data API handle, created in the constructor and released in Dispose or
 * the finalizer. Requests go straight to the native library through P/Invoke, and each receives a
 * fresh request number from a shared counter. Callers must call SetSpi before the native side is
 * expected to report events, then Initialize, then Login and the subscription calls. SetSpi hands
 * the handler to HsNsqApiCallbackWrapper and then registers the callbacks. Every public call
 * except GetNsqApiVersion throws ObjectDisposedException once the object has been disposed.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Alnonex.Api;

/// <summary>
/// Modern C# wrapper for Alnonex NSQ API using P/Invoke
/// </summary>
public partial class HsNsqApi : IHsNsqApi, IDisposable
{
    /// <summary>
    /// The library name has no extension, so the runtime's normal native-library probing picks the
    /// platform-specific file name.
    /// </summary>
    private const string DllName = "Alnonex";
    private bool _disposed = false;

    #region P/Invoke Declarations

    /// <summary>
    /// The returned char pointer is the library's own text: it is decoded as UTF-8 and never freed.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr GetApiVersion();

    /// <summary>
    /// Returns a zero pointer on failure; the constructor checks for this and throws.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr CreateNsqApiExt(
        [MarshalAs(UnmanagedType.LPUTF8Str)] string logPath,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string configPath);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern void ReleaseNsqApi(IntPtr api);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int Init(IntPtr api, [MarshalAs(UnmanagedType.LPUTF8Str)] string licenseFile);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ReqUserLogin(IntPtr api, 
        ref HsNsqApiStructures.NsqReqUserLoginField req, 
        int requestId);

    /// <summary>
    /// The struct array is marshaled as a pointer to its elements, and count tells the native side
    /// how many to read.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ReqSecuDepthMarketDataSubscribe(IntPtr api, 
        HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] req, 
        int count, 
        int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ReqSecuDepthMarketDataCancel(IntPtr api, 
        HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] req, 
        int count, 
        int requestId);

    /// <summary>
    /// The same native entry point serves both tick-by-tick feeds, and transType selects entrust or
    /// trade data.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ReqSecuTransactionSubscribe(IntPtr api, 
        HsNsqApiStructures.HSTransType transType,
        HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] req, 
        int count, 
        int requestId);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ReqSecuTransactionCancel(IntPtr api, 
        HsNsqApiStructures.HSTransType transType,
        HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] req, 
        int count, 
        int requestId);

    /// <summary>
    /// Typed unmanaged function pointers let the static UnmanagedCallersOnly methods be passed with
    /// no delegate objects to keep alive.
    /// </summary>
    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern unsafe void RegisterFunctionPointerCallbacks(
        IntPtr api,
        delegate* unmanaged[Cdecl]<void> onConnected,
        delegate* unmanaged[Cdecl]<int, void> onDisconnected,
        delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, byte, void> onLogin,
        delegate* unmanaged[Cdecl]<HsNsqApiStructures.NsqSecuDepthMarketDataField*, IntPtr, int, int, IntPtr, int, int, void> onMarketData,
        delegate* unmanaged[Cdecl]<HsNsqApiStructures.NsqSecuTransactionEntrustDataField*, void> onTransactionEntrust,
        delegate* unmanaged[Cdecl]<HsNsqApiStructures.NsqSecuTransactionTradeDataField*, void> onTransactionTrade);

    [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
    private static extern int Join(IntPtr api);

    #endregion

    /// <summary>
    /// Zero marks that no native handle is held. The constructor never leaves this field at zero,
    /// and Dispose resets it after release.
    /// </summary>
    private IntPtr _apiHandle = IntPtr.Zero;
    /// <summary>
    /// Incremented before use, so the first request number issued is 2.
    /// </summary>
    private int _requestId = 1;

    public HsNsqApi(string logPath = "./log/", string configPath = "./config/sdk_config.ini")
    {
        // Both paths are passed as given; relative defaults such as "./log/" resolve against the
        // process working directory.
        _apiHandle = CreateNsqApiExt(logPath, configPath);
        if (_apiHandle == IntPtr.Zero)
        {
            throw new InvalidOperationException("Failed to create NSQ API instance");
        }
    }

    public void SetSpi(IHsNsqSpi spi)
    {
        ThrowIfDisposed();
        // The handler is installed before registration so that callbacks fired during or soon
        // after registration can reach it.
        HsNsqApiCallbackWrapper.SetSpiInstance(spi);
        RegisterCallbacks();
    }

    ~HsNsqApi()
    {
        // The finalizer also releases the native handle if Dispose was never called.
        Dispose(false);
    }

    /// <summary>
    /// 获取NSQ API版本
    /// </summary>
    public string GetNsqApiVersion()
    {
        return Marshal.PtrToStringUTF8(GetApiVersion())!;
    }

    /// <summary>
    /// 初始化NSQ API
    /// </summary>
    public void Initialize(string? licenseFile = null)
    {
        ThrowIfDisposed();
        // A null licenseFile is marshaled as a null pointer. Any non-zero result is treated as
        // failure and reported in the exception message.
        var result = Init(_apiHandle, licenseFile);
        if (result != 0)
        {
            throw new InvalidOperationException($"Failed to initialize NSQ API: {result}");
        }
    }

    /// <summary>
    /// 请求用户登录
    /// </summary>
    public int Login(ref HsNsqApiStructures.NsqReqUserLoginField loginField)
    {
        ThrowIfDisposed();
        // The login struct is passed by ref, so native code reads the caller's struct directly.
        // The native return code is passed back unchanged.
        return ReqUserLogin(_apiHandle, ref loginField, GetNextRequestId());
    }

    /// <summary>
    /// 请求订阅行情数据
    /// </summary>
    public int SubscribeMarketDataRequest(HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] symbols)
    {
        ThrowIfDisposed();
        // symbols.Length is read before the call, so a null array throws NullReferenceException,
        // while an empty array sends a count of zero.
        return ReqSecuDepthMarketDataSubscribe(_apiHandle, symbols, symbols.Length, GetNextRequestId());
    }

    /// <summary>
    /// 请求取消订阅行情数据
    /// </summary>
    public int UnSubscribeMarketDataRequest(HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] symbols)
    {
        ThrowIfDisposed();
        return ReqSecuDepthMarketDataCancel(_apiHandle, symbols, symbols.Length, GetNextRequestId());
    }

    /// <summary>
    /// 请求订阅逐笔行情-委托
    /// </summary>
    public int SubscribeTransactionEntrustRequest(HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] symbols)
    {
        ThrowIfDisposed();
        // Only the HSTransType value differs between this method and the trade subscription below.
        return ReqSecuTransactionSubscribe(_apiHandle, 
            HsNsqApiStructures.HSTransType.HS_TRANS_Entrust, 
            symbols, symbols.Length, GetNextRequestId());
    }

    /// <summary>
    /// 请求订阅逐笔行情-成交
    /// </summary>
    public int SubscribeTransactionTradeRequest(HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] symbols)
    {
        ThrowIfDisposed();
        return ReqSecuTransactionSubscribe(_apiHandle, 
            HsNsqApiStructures.HSTransType.HS_TRANS_Trade, 
            symbols, symbols.Length, GetNextRequestId());
    }

    /// <summary>
    /// 请求取消订阅逐笔行情-委托
    /// </summary>
    public int UnSubscribeTransactionEntrustRequest(HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] symbols)
    {
        ThrowIfDisposed();
        return ReqSecuTransactionCancel(_apiHandle, 
            HsNsqApiStructures.HSTransType.HS_TRANS_Entrust, 
            symbols, symbols.Length, GetNextRequestId());
    }

    /// <summary>
    /// 请求取消订阅逐笔行情-成交
    /// </summary>
    public int UnSubscribeTransactionTradeRequest(HsNsqApiStructures.NsqReqSecuDepthMarketDataField[] symbols)
    {
        ThrowIfDisposed();
        return ReqSecuTransactionCancel(_apiHandle, 
            HsNsqApiStructures.HSTransType.HS_TRANS_Trade, 
            symbols, symbols.Length, GetNextRequestId());
    }

    /// <summary>
    /// API线程挂起
    /// </summary>
    public int JoinApi()
    {
        ThrowIfDisposed();
        // Returns the native result as is; nothing is checked here.
        return Join(_apiHandle);
    }

    private int GetNextRequestId()
    {
        // Thread-safe: two threads calling at once get distinct numbers, for example 2 and 3.
        // After int.MaxValue the counter wraps to int.MinValue.
        return Interlocked.Increment(ref _requestId);
    }

    private void ThrowIfDisposed()
    {
        if (_disposed)
        {
            throw new ObjectDisposedException(nameof(HsNsqApi));
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            // Runs before the handle is released and whether disposing is true or false.
            HsNsqApiCallbackWrapper.ClearApiInstance();
            
            if (_apiHandle != IntPtr.Zero)
            {
                // The handle is zeroed after release, and _disposed is set, so a second Dispose
                // does nothing rather than releasing the handle twice.
                ReleaseNsqApi(_apiHandle);
                _apiHandle = IntPtr.Zero;
            }
            
            _disposed = true;
        }
    }
}
