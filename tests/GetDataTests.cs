/*
 * Feeds per-line text fields to GetData's field coders and reads back what they store in the
 * static dlgMain.byteArray. That array is indexed first by byte position and then by line. The
 * worked inputs cover valid values, empty or unrecognised text, and out-of-range numbers.
 */
using System.Linq;
using TORDEVIA;
using Xunit;

public class GetDataTests
{
    readonly GetData gd = new GetData();

    public GetDataTests()
    {
        using (new dlgMain()) { }
    }

    /// <summary>
    /// Gathers one line's bytes across all BUFFER_LENGTH positions.
    /// </summary>
    static byte[] Column(int line)
    {
        byte[] bytes = new byte[Globals.BUFFER_LENGTH];
        for (int i = 0; i < bytes.Length; i++)
            bytes[i] = dlgMain.byteArray[i][line];
        return bytes;
    }

    [Fact]
    public void CodesDataPointAndPcoFields()
    {
        string[][] lines = { new[] { "9.001", "IN/OUT", "300", "COIL", "-", "10" }, new[] { "", "UP", "", "WORD", "%", "" } };
        for (int line = 0; line < lines.Length; line++)
        {
            gd.GetDataPointTypeCode(lines[line][0], line);
            gd.GetDataPointDirection(lines[line][1], line);
            gd.GetPCOVariableIndex(lines[line][2], line);
            gd.GetPCOVariableType(lines[line][3], line);
            gd.GetPCOConversionRule(lines[line][4], line);
            gd.GetPCOConversionScale(lines[line][5], line);
        }
        Assert.Equal(new byte[] { 9, 1, 2, 0x01, 0x2C, 2, 3, 10, 0, 0 }, Column(0));
        Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0, 0 }, Column(1));
    }

    [Fact]
    public void CodesKnxAddressAndFlagsErrors()
    {
        string[][] lines = { new[] { "5", "3", "200" }, new[] { "16", "2", "7" }, new[] { "", "", "" }, new[] { "3", "9", "256" } };
        for (int line = 0; line < lines.Length; line++)
        {
            gd.GetKnxDataPointLineAddress(lines[line][0], line);
            gd.GetKnxDatapointGroupAddress(lines[line][1], line);
            gd.GetKnxDatapointZFieldAddress(lines[line][2], line);
        }
        // Byte 8 packs the line and group as line × 8 + group, so "5" and "3" give 0x2B. Out of
        // range, the top bit is set and the field is held at its maximum: "16","2" gives 0xFA and
        // "3","9" gives 0x9F. Empty input gives 0xFF.
        Assert.Equal(new byte[] { 0x2B, 0xFA, 0xFF, 0x9F }, dlgMain.byteArray[8].Take(4));
        // Byte 9 holds the Z value as given, while an empty value or 256 gives 0xFF.
        Assert.Equal(new byte[] { 200, 7, 0xFF, 0xFF }, dlgMain.byteArray[9].Take(4));
    }
}
