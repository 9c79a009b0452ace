/*
 * Checks that CsonSerializer writes values into a stream passed by ref and reads them back with
 * the same type and value, one after another in write order when several share a stream, and that
 * CogPortalCall serializes and deserializes its fields through it.
 */
using System;
using System.IO;
using SharedCode;
using Xunit;

namespace Program.Tests.SharedCode;

public class CsonSerializerTests
{
    /// <summary>
    /// One value each of bool, byte, int, long, decimal, double, local DateTime, Guid, non-ASCII
    /// string and byte array; xUnit runs the theory once for each.
    /// </summary>
    public static TheoryData<object> Values => new()
    {
        true, (byte)200, -123456, 9_000_000_000L, 12345.6789m, 3.25d,
        new DateTime(2024, 2, 29, 13, 45, 7, DateTimeKind.Local), Guid.Parse("7c9e6679-7425-40de-944b-e07fc1f90ae7"),
        "Ünïcode text", new byte[] { 0, 1, 254, 255 }
    };

    [Theory]
    [MemberData(nameof(Values))]
    public void RoundTrip_KeepsValueAndType(object value)
    {
        var ms = new MemoryStream();
        var ser = new CsonSerializer();
        ser.WriteObject(value, ref ms);
        // Writing leaves the position at the end, so it is rewound before reading.
        ms.Position = 0;
        var back = ser.ReadObject(ref ms);
        // IsType wants the exact type, so a byte read back as an int would fail.
        Assert.IsType(value.GetType(), back);
        Assert.Equal(value, back);
    }

    [Fact]
    public void RoundTrip_NullObjectArrayStreamAndEnum()
    {
        var inner = new MemoryStream(new byte[] { 9, 8, 7 });
        var ms = new MemoryStream();
        var ser = new CsonSerializer();
        ser.WriteObject(null, ref ms);
        // Nested arrays, with a null element, must come back with the same shape.
        ser.WriteObject(new object[] { 1, null, "x", new object[] { 2L } }, ref ms);
        ser.WriteObject(inner, ref ms);
        ser.WriteObject(FunctionCallsEnum.ReadDataAsync, ref ms);
        ms.Position = 0;

        Assert.Null(ser.ReadObject(ref ms));
        var arr = Assert.IsType<object[]>(ser.ReadObject(ref ms));
        Assert.Equal(new object[] { 1, null, "x", new object[] { 2L } }, arr);
        // The stream comes back as a MemoryStream holding the same bytes.
        Assert.Equal(new byte[] { 9, 8, 7 }, Assert.IsType<MemoryStream>(ser.ReadObject(ref ms)).ToArray());
        // enums travel as their underlying value: CogPortalCall reads FCall back with a (byte) cast
        Assert.Equal((byte)FunctionCallsEnum.ReadDataAsync, (byte)ser.ReadObject(ref ms));
    }

    [Fact]
    public void CogPortalCall_RoundTrip()
    {
        // Parameters holds the enum as an int, so it compares equal after the round trip.
        var call = new CogPortalCall
        {
            FCall = FunctionCallsEnum.TransactionMaint, Token = "TOKEN", AdminFlag = true, TransactionId = 4,
            SqlCommandString = "SELECT 1", Parameters = new object[] { (int)TransactionActionEnum.Commit }
        };
        var ms = new MemoryStream();
        var ser = new CsonSerializer();
        call.Serialize(ser, ref ms);
        ms.Position = 0;
        // A new instance, so every asserted field has to come from the stream.
        var back = new CogPortalCall();
        back.DeSerialize(ser, ref ms);
        Assert.Equal(FunctionCallsEnum.TransactionMaint, back.FCall);
        Assert.Equal("TOKEN", back.Token);
        Assert.True(back.AdminFlag);
        Assert.Equal(4, back.TransactionId);
        Assert.Equal("SELECT 1", back.SqlCommandString);
        Assert.Equal(new object[] { (int)TransactionActionEnum.Commit }, back.Parameters);
    }
}
