/*
 * Runs dlgMain's download handler over a memory access opened on address 1.1.5 and checks the
 * bytes written into MemoryAccessClass.DeviceMemory. Records land 0x10 bytes apart from 0x0100,
 * and the record count sits at 0x00FF. The record count is clamped at Globals.MAX_PROPERTY. The
 * tests also check the status text for success, abort, XML failures and write failure. Boxes are
 * answered through Ui.WhileOpen, and every box's title and text are collected for checking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EIBA.Interop.Falcon;
using TORDEVIA;
using Xunit;

public class DownloadTests
{
    static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datapoints.xml");

    /// <summary>Opens the connection, presses "Download data" on the file and answers the boxes; returns the status.</summary>
    static string Download(string file, string answer, List<string> boxes, ConnectionMode mode = ConnectionMode.ProgrammingMode)
    {
        Environment.SetEnvironmentVariable("FALCON_CONNECTION", "USB");
        // Open2 fails without a target address, so the address must be set before MemAccessOpen.
        ConnectionPtrs.Instance().oConnectionIA = "1.1.5";
        Assert.True(new ConnectionSetup().MemAccessOpen());
        // The mode is overwritten after a successful open, so passing Closed makes every later
        // Write throw.
        ConnectionPtrs.Instance().ptrConnection3.Mode = mode;
        // DeviceMemory is static, so without clearing it bytes from an earlier download could
        // satisfy the checks.
        Array.Clear(MemoryAccessClass.DeviceMemory, 0, MemoryAccessClass.DeviceMemory.Length);
        using (dlgMain dlg = new dlgMain())
        {
            // The file is set through the private field instead of the browse dialog.
            typeof(dlgMain).GetField("sFullPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dlg, file);
            Ui.WhileOpen(() => Ui.Member(dlg, "btnDownload_Click", dlg, EventArgs.Empty), box =>
            {
                boxes.Add(box.Text + ": " + Ui.Member(box, "msgbox_text"));
                // Only the confirmation box gets the given answer, and every other box is
                // dismissed with OK.
                Ui.Press(box, box.Text == "Confirmation request" ? answer : "OK");
            });
            return ((Label)Ui.Member(dlg, "labelStatus")).Text;
        }
    }

    static byte[] Memory(int address, int length)
    {
        byte[] bytes = new byte[length];
        Array.Copy(MemoryAccessClass.DeviceMemory, address, bytes, 0, length);
        return bytes;
    }

    [Fact]
    public void WritesEachRecordAndTheCount()
    {
        List<string> boxes = new List<string>();
        Assert.Equal("Last download success.", Download(Sample, "Yes", boxes));
        Assert.Equal(new[] { "Confirmation request: Are you sure you want to download data ?" }, boxes);
        // Each record is 10 bytes with a 0x10 stride: the first starts at 0x0100 and the second at
        // 0x0110.
        Assert.Equal(new byte[] { 0x09, 0x01, 0x00, 0x01, 0x2C, 0x00, 0x00, 0x0A, 0x2B, 0xC8 }, Memory(0x0100, 10));
        Assert.Equal(new byte[] { 0x01, 0x01, 0x01, 0x00, 0x0C, 0x02, 0x02, 0x01, 0xFA, 0x07 }, Memory(0x0110, 10));
        // The sample yields two records, and their count is stored just below the first record.
        Assert.Equal(2, MemoryAccessClass.DeviceMemory[0x00FF]);
    }

    [Fact]
    public void ClampsToMaxPropertyRecords()
    {
        string text = File.ReadAllText(Sample);
        // The first Property element is cut up to the next one and inserted MAX_PROPERTY more
        // times. The file then holds MAX_PROPERTY + 2 records.
        int start = text.IndexOf("<Property>"), end = text.IndexOf("<Property>", start + 1);
        string record = text.Substring(start, end - start);
        string file = Path.Combine(Path.GetTempPath(), "clamp.xml");
        File.WriteAllText(file, text.Insert(start, string.Concat(System.Linq.Enumerable.Repeat(record, Globals.MAX_PROPERTY))));

        Assert.Equal("Last download success. XML data out of range.", Download(file, "Yes", new List<string>()));
        Assert.Equal(Globals.MAX_PROPERTY, MemoryAccessClass.DeviceMemory[0x00FF]);
        // The last slot written, MAX_PROPERTY - 1, still holds a copy of the first record. The
        // slot after it stays zero, so the extra records are dropped and not written past the
        // limit.
        Assert.Equal(Memory(0x0100, 10), Memory(0x0100 + 0x10 * (Globals.MAX_PROPERTY - 1), 10));
        Assert.Equal(new byte[10], Memory(0x0100 + 0x10 * Globals.MAX_PROPERTY, 10));
    }

    [Fact]
    public void ReportsAbortMissingTagAndWriteFailure()
    {
        List<string> boxes = new List<string>();
        Assert.Equal("Procedure aborted.", Download(Sample, "No", boxes));

        string file = Path.Combine(Path.GetTempPath(), "missing.xml");
        File.WriteAllText(file, File.ReadAllText(Sample).Replace("<Knx_Datapoint_GroupAddress>3</Knx_Datapoint_GroupAddress>", ""));
        boxes.Clear();
        Assert.Equal("Last XML parsing failure.", Download(file, "Yes", boxes));
        // Index 1 follows the confirmation box, so the missing-tag error is the second box shown.
        Assert.Equal("Data extraction error: Error : Knx_Datapoint_GroupAddress tag not found.", boxes[1]);
        // the readers are closed on a missing tag and on malformed XML, so the file can be written again at once
        File.WriteAllText(file, "<Property_Identifiers>");
        // An unclosed root element is malformed XML, and it gives the same status as the missing
        // tag.
        Assert.Equal("Last XML parsing failure.", Download(file, "Yes", boxes));
        File.WriteAllText(file, "");

        // With the connection Closed, Write throws, so the count byte stays at the zero left by
        // the clear.
        Assert.Equal("Last download failure.", Download(Sample, "Yes", boxes, ConnectionMode.Closed));
        Assert.Equal(0, MemoryAccessClass.DeviceMemory[0x00FF]);
    }
}
