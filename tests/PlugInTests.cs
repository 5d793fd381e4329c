/*
 * Checks the adapter's guards and the browse step of dlgMain. SetObjects refuses a count other
 * than one and an object that is not a device. ShowModal throws when no successful SetObjects came
 * first. Browsing drives the file dialog through Ui.WhileOpen and checks the path, file name and
 * download button it leaves on the dialog. The assembly attribute turns off parallel runs because
 * tests share static state, such as DeviceMemory, ConnectionPtrs and FALCON_CONNECTION.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EIBA.Interop.EtecDOM;
using TORDEVIA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlugInTests
{
    [Fact]
    public void RefusesWrongObjectsAndShowModalBeforeSetObjects()
    {
        UiPlugInAdapter adapter = new UiPlugInAdapter();
        object device = new Device("1.1.5");
        object other = "no device";
        Assert.Throws<ArgumentException>(() => adapter.SetObjects(2, ref device));
        Assert.Throws<ArgumentException>(() => adapter.SetObjects(1, ref other));
        _RemotableHandle handle = new _RemotableHandle();
        // Both SetObjects calls were refused, so the adapter holds no device and ShowModal must
        // throw.
        Assert.Throws<InvalidOperationException>(() => adapter.ShowModal(ref handle));
    }
}

public class BrowseTests
{
    [Fact]
    public void ChoosingTheFileFillsPathNameAndEnablesDownload()
    {
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datapoints.xml");
        using (dlgMain dlg = new dlgMain())
        {
            string title = null;
            bool filtered = false;
            Ui.WhileOpen(() => Ui.Member(dlg, "btnBrowse_Click", dlg, EventArgs.Empty), box =>
            {
                title = box.Text;
                // The filter shows up as a combo box text. The editable combo box is the file name
                // field, so typing the full path there and pressing Open picks the file.
                filtered = Ui.All(box).OfType<ComboBox>().Any(c => c.Text == "XML File");
                Ui.All(box).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                Ui.Press(box, "Open");
            });
            Assert.Equal("Choose XML file", title);
            Assert.True(filtered);
            // The path box gets the directory with a trailing '/' trimmed, and the label gets only
            // the file name.
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'), ((TextBox)Ui.Member(dlg, "txtPath")).Text);
            Assert.Equal("datapoints.xml", ((Label)Ui.Member(dlg, "lblFileName")).Text);
            // Choosing a file is expected to enable the download button.
            Assert.True(((Button)Ui.Member(dlg, "btnDownload")).Enabled);
        }
    }
}
