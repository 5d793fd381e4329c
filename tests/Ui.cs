using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

/// <summary>Drives the dialogs: a timer hands each form that shows up to a handler while a modal step runs.</summary>
static class Ui
{
    /// <summary>Returns false when the forms were still open after 20 s and had to be closed.</summary>
    internal static bool WhileOpen(Action modal, Action<Form> onForm)
    {
        HashSet<Form> seen = new HashSet<Form>();
        int ticks = 0;
        using (Timer timer = new Timer { Interval = 200 })
        {
            timer.Tick += (s, e) =>
            {
                bool late = ++ticks > 100;
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    if (late)
                        form.Close();
                    else if (form.Visible && seen.Add(form))
                        onForm(form);
            };
            timer.Start();
            modal();
        }
        return ticks <= 100;
    }

    internal static IEnumerable<Control> All(Control parent)
    {
        foreach (Control c in parent.Controls)
        {
            yield return c;
            foreach (Control d in All(c))
                yield return d;
        }
    }

    internal static void Press(Form form, string text)
    {
        All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
    }

    internal static object Member(object o, string name, params object[] args)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        FieldInfo field = o.GetType().GetField(name, flags);
        if (field != null)
            return field.GetValue(o);
        return o.GetType().GetMethod(name, flags).Invoke(o, args);
    }
}
