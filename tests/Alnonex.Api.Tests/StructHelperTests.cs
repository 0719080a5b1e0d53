/*
 * Checks the native struct helpers on fixed values: a stock code packed as two decimal digits per
 * byte and printed back, fixed-length GBK string fields that clear old content and truncate, and
 * order status text built from the status character.
 */
using System.Text;
using Alnonex.Api.Example;
using Xunit;

namespace Alnonex.Api.Tests;

public class StructHelperTests
{
    [Fact]
    public unsafe void StockCodeIsPackedTwoDigitsPerByteAndPrintedBack()
    {
        // Only the six digits become code, so 600519 packs into 0x60, 0x05, 0x19.
        var id = Encoding.ASCII.GetBytes("600519SH\0");
        fixed (byte* p = id)
        {
            var code = HsNsqApiStructures.StructHelper.GetStockCode(p);
            Assert.Equal(new byte[] { 0x60, 0x05, 0x19 }, code.AsSpan().ToArray());
            Assert.Equal("600519", code.ToString());
        }
    }

    [Fact]
    public unsafe void FixedStringKeepsGbkTextAndTruncatesToTheField()
    {
        var field = stackalloc byte[33];
        HsLdpApiStructures.StructHelper.SetFixedString(field, 33, "万科A");
        // In GBK each Chinese character takes two bytes and A one, so the terminator lands at
        // index 5.
        Assert.Equal(5, new ReadOnlySpan<byte>(field, 33).IndexOf((byte)0));
        Assert.Equal("万科A", HsLdpApiStructures.StructHelper.GetFixedString(field));

        // A longer earlier value is cleared; at most maxLength - 1 bytes stay, then the terminator.
        var code = stackalloc byte[7];
        HsLdpApiStructures.StructHelper.SetFixedString(code, 7, "0000022");
        // Seven characters in a 7-byte field keep six, leaving room for the terminator.
        Assert.Equal("000002", HsLdpApiStructures.StructHelper.GetFixedString(code));
        HsLdpApiStructures.StructHelper.SetFixedString(code, 7, "12"u8);
        Assert.Equal("12", HsLdpApiStructures.StructHelper.GetFixedString(code));
        // Index 3 held '0' from the earlier value, so this shows the field was cleared.
        Assert.Equal(0, code[3]);

        // GBK text longer than the field is cut to maxLength - 1 bytes, in both helpers.
        HsLdpApiStructures.StructHelper.SetFixedString(code, 7, "一二三四");
        // Six bytes hold three two-byte characters, so the fourth is dropped.
        Assert.Equal("一二三", HsLdpApiStructures.StructHelper.GetFixedString(code));
        HsNsqApiStructures.StructHelper.SetFixedString(code, 7, "一二三四");
        Assert.Equal("一二三", HsNsqApiStructures.StructHelper.GetFixedString(code));
    }

    [Fact]
    public void OrderStatusTextComesFromTheStatusCharacter()
    {
        Assert.Equal("已撤", HsApiExample.GetOrderStatusText(HsLdpApiStructures.OrderStatus.Canceled));
        Assert.Equal("撤废", HsApiExample.GetOrderStatusText(HsLdpApiStructures.OrderStatus.CancelFailed));
        // A status character with no known text comes back in parentheses.
        Assert.Equal("未知状态(X)", HsApiExample.GetOrderStatusText((HsLdpApiStructures.OrderStatus)'X'));
    }
}
