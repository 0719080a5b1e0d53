namespace Alnonex.Api;

public partial class HsNsqApi
{
    /// <summary>
    /// Hands the six static UnmanagedCallersOnly methods of HsNsqApiCallbackWrapper to the native
    /// side as cdecl function pointers.
    /// </summary>
    private unsafe void RegisterCallbacks()
    {
        RegisterFunctionPointerCallbacks(_apiHandle,
            &HsNsqApiCallbackWrapper.OnConnectedCallback,
            &HsNsqApiCallbackWrapper.OnDisconnectedCallback,
            &HsNsqApiCallbackWrapper.OnRspUserLoginCallback,
            &HsNsqApiCallbackWrapper.OnRtnMarketDataCallback,
            &HsNsqApiCallbackWrapper.OnRtnTransactionEntrustCallback,
            &HsNsqApiCallbackWrapper.OnRtnTransactionTradeCallback);
    }
}
