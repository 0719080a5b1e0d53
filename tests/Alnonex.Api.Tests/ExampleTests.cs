using System.Runtime.CompilerServices;
using Alnonex.Api.Example;
using Xunit;

namespace Alnonex.Api.Tests;

public class ExampleTests
{
    private static string ShippedConfig([CallerFilePath] string path = "") =>
        Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path)!, "../../src/Example/config"));

    /// <summary>
    /// The whole run of the example with its shipped config, in a folder of its own. With no
    /// console to read a key from, its final ReadKey throws once everything else has run.
    /// </summary>
    [Fact]
    public async Task TheExampleRunsTheMarketDataAndTradingFlowToTheEnd()
    {
        var dir = Directory.CreateTempSubdirectory("example").FullName;
        var config = Directory.CreateDirectory(Path.Combine(dir, "config")).FullName;
        foreach (var file in Directory.GetFiles(ShippedConfig()))
            File.Copy(file, Path.Combine(config, Path.GetFileName(file)));
        var (cwd, stdout) = (Environment.CurrentDirectory, Console.Out);
        var output = new StringWriter();
        try
        {
            Environment.CurrentDirectory = dir;
            Console.SetOut(output);
            await Assert.ThrowsAsync<InvalidOperationException>(() => HsApiExample.Main([]));
        }
        finally
        {
            Console.SetOut(stdout);
            Environment.CurrentDirectory = cwd;
            Directory.Delete(dir, true);
        }

        var text = output.ToString();
        // Quotes and ticks are printed by the rings' own threads, so only their presence is checked.
        Assert.Contains("收到行情数据: 证券=000002", text);
        Assert.Contains("收到逐笔委托数据", text);
        Assert.Contains("收到逐笔成交数据", text);
        var at = 0;
        foreach (var line in new[]
        {
            "NSQ行情登录成功", "NSQ行情API测试完成", "交易认证成功", "交易登录成功", "报单状态: Reported (已报)",
            "撤单响应", "报单状态: Canceled (已撤)", "证券名称: 平安银行", "市值: 52600.00", "资金查询成功",
            "测试完成：主要流程测试通过", "资源清理完成", "按任意键退出"
        })
        {
            at = text.IndexOf(line, at, StringComparison.Ordinal);
            Assert.True(at >= 0, $"missing or out of order: {line}\n{text}");
        }
    }
}
