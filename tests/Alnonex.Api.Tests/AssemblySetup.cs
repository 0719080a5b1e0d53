using System.Runtime.CompilerServices;
using System.Text;
using Xunit;

// The native callbacks go through static wrappers, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alnonex.Api.Tests;

internal static class AssemblySetup
{
    /// <summary>
    /// GBK (code page 936) needs the code-pages provider, registered as HsApiExample.Main does.
    /// </summary>
    [ModuleInitializer]
    internal static void RegisterCodePages() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
}
