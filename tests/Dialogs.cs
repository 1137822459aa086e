using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Answers the dialogs that an action opens on this thread as a user would: a file dialog with the
/// given file (cancelled when there is none), a message box with the given button.
/// </summary>
static class Dialogs
{
    /// <summary>
    /// The texts of the message boxes that the action showed, and "file dialog" for a file dialog
    /// that it should not have opened.
    /// </summary>
    public static List<string> Answer(Action action, string file = null, DialogResult button = DialogResult.OK)
    {
        List<string> shown = new List<string>();
        using (Timer timer = new Timer { Interval = 100 })
        {
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        shown.Add((string)Field(form, "msgbox_text"));
                        form.DialogResult = button;
                    }
                    else if (form.GetType().Name == "DialogForm" && file == null)
                    {
                        shown.Add("file dialog");
                        form.DialogResult = DialogResult.Cancel;
                    }
                    else if (form.GetType().Name == "DialogForm")
                    {
                        object dialog = Field(form, "owner");
                        ((ComboBox)Field(dialog, "fileNameComboBox")).Text = file;
                        ((Button)Field(dialog, "openSaveButton")).PerformClick();
                    }
                }
            };
            timer.Start();
            action();
        }
        return shown;
    }

    public static object Field(object target, string name)
    {
        Type type = target.GetType();
        while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
            type = type.BaseType;
        return type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>
    /// Runs a program of the machine, which must succeed, and gives what it printed.
    /// </summary>
    public static string Run(string program, string arguments)
    {
        ProcessStartInfo start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process process = Process.Start(start))
        {
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }
}
