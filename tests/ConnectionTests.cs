/*
 * Drives the plug-in adapter through SetObjects and ShowModal on a Device and checks the bus
 * connection it leaves behind. The connection is expected to open in programming mode on the
 * device's address and to be released on close. An unset FALCON_CONNECTION should produce a bus
 * error box. The adapter's unhandled-exception handler should show one box and then unsubscribe.
 * Each modal step runs under Ui.WhileOpen, whose timer hands each newly visible form to the test's
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using EIBA.Interop.EtecDOM;
using EIBA.Interop.Falcon;
using TORDEVIA;
using Xunit;

public class ConnectionTests
{
    /// <summary>
    /// Returns the titles of the forms seen during ShowModal, in the order they appeared. The
    /// assertion fails if forms were still open after the 20 s limit and had to be force-closed.
    /// </summary>
    static List<string> ShowModal(Device device, Action<System.Windows.Forms.Form> onForm)
    {
        object o = device;
        UiPlugInAdapter adapter = new UiPlugInAdapter();
        adapter.SetObjects(1, ref o);
        _RemotableHandle handle = new _RemotableHandle();
        List<string> forms = new List<string>();
        Assert.True(Ui.WhileOpen(() => adapter.ShowModal(ref handle), form =>
        {
            forms.Add(form.Text);
            onForm(form);
        }));
        return forms;
    }

    [Fact]
    public void OpensTheDeviceInProgrammingModeAndClosingReleasesIt()
    {
        // ConnectionManagerClass reads this variable as the connection parameters, and
        // GetDefaultConnection returns null only when the value is empty.
        Environment.SetEnvironmentVariable("FALCON_CONNECTION", "USB");
        Device device = new Device("1.1.5");
        device.WriteExtData("AName", Encoding.UTF8.GetBytes("gateway"));
        IConnectionCustom3 opened = null;
        ConnectionMode mode = ConnectionMode.Closed;
        ShowModal(device, dlg =>
        {
            // The connection is captured while the dialog is still open, because after closing
            // ptrMemoryAccess is expected to be null.
            opened = (IConnectionCustom3)ConnectionPtrs.Instance().ptrMemoryAccess.Connection;
            mode = opened.Mode;
            dlg.Close();
        });
        Assert.Equal(ConnectionMode.ProgrammingMode, mode);
        Assert.Equal("1.1.5", opened.TargetAddress);
        // The name written before the dialog opened is expected to have become an empty byte array
        // by the time ShowModal returns.
        Assert.Empty((byte[])device.ReadExtData("AName"));
        Assert.Null(ConnectionPtrs.Instance().ptrMemoryAccess);
        Assert.Equal(ConnectionMode.Closed, opened.Mode);
    }

    [Fact]
    public void WithNoConnectionReportsTheBusErrorAndCloses()
    {
        // Removing the variable makes the parameters empty, so GetDefaultConnection returns null.
        Environment.SetEnvironmentVariable("FALCON_CONNECTION", null);
        List<string> forms = ShowModal(new Device("1.1.5"), box =>
        {
            // Only message boxes are answered, and dlgMain is left alone. It has to close by
            // itself, or WhileOpen returns false and the assertion fails.
            if (!(box is dlgMain))
                Ui.Press(box, "OK");
        });
        Assert.Contains("Bus communication error", forms);
        Assert.Null(ConnectionPtrs.Instance().ptrMemoryAccess);
    }

    [Fact]
    public void UnhandledExceptionIsShownOnceThenUnsubscribed()
    {
        UiPlugInAdapter adapter = new UiPlugInAdapter();
        // Reads the non-public backing field of AppDomain.UnhandledException to find a handler
        // whose target is this adapter. The adapter is only constructed here, so construction
        // alone must subscribe it.
        FieldInfo field = typeof(AppDomain).GetField("UnhandledException", BindingFlags.Instance | BindingFlags.NonPublic);
        Func<Delegate> handler = () => Array.Find(((Delegate)field.GetValue(AppDomain.CurrentDomain))?.GetInvocationList() ?? new Delegate[0], d => d.Target == adapter);
        Delegate subscribed = handler();
        Assert.NotNull(subscribed);
        Exception error = new InvalidOperationException("bus gone");
        string text = null;
        // The handler is invoked directly instead of by throwing, so the box it shows can be read
        // and answered inside the test.
        Ui.WhileOpen(() => subscribed.DynamicInvoke(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(error, false)), box =>
        {
            text = (string)Ui.Member(box, "msgbox_text");
            Ui.Press(box, "OK");
        });
        Assert.Equal(error.ToString(), text);
        // After a single call, the adapter's handler must be gone from the invocation list.
        Assert.Null(handler());
    }
}
