using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// WinForms under Mono wants one form at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VFD_Setup.Tests
{
    /// <summary>
    /// Reaches Form1's controls and handlers as the designer and the program wire them.
    /// </summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Find<T>(Form1 f, string name) where T : class
        {
            return typeof(Form1).GetField(name, Any).GetValue(f) as T;
        }

        public static object Call(Form1 f, string method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, Any).Invoke(f, args);
        }

        /// <summary>
        /// Raises a control's event the way WinForms does (OnClick, OnLeave, ...), so it reaches
        /// whatever handler the designer wired.
        /// </summary>
        public static void Raise(Control c, string onEvent, EventArgs e = null)
        {
            MethodInfo m = c.GetType().GetMethods(Any).First(x => x.Name == onEvent && x.GetParameters().Length == 1);
            m.Invoke(c, new object[] { e ?? EventArgs.Empty });
        }

        /// <summary>
        /// Drops a file on the form as Explorer does.
        /// </summary>
        public static void Drop(Form1 f, string path)
        {
            Raise(f, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { path }), 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
        }

        public static void Click(Form1 f, string button)
        {
            Raise(Find<Control>(f, button), "OnClick");
        }
    }

    /// <summary>
    /// Answers the modal dialogs a job opens, as a user would: message boxes get Yes/OK and
    /// their texts are kept; file dialogs get the next queued path (or Cancel when none); a
    /// colour dialog gets the next queued colour (or keeps its own) and OK.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        readonly Timer timer = new Timer { Interval = 50 };
        public readonly List<string> Messages = new List<string>();
        public readonly Queue<string> Files = new Queue<string>();
        public readonly Queue<Color> Colors = new Queue<Color>();

        public Dialogs(Form main)
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f == main || !f.Visible) continue;
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    FieldInfo owner = f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null)
                    {
                        Messages.Add((string)text.GetValue(f));
                        f.DialogResult = DialogResult.Yes;
                        f.Close();
                    }
                    else if (owner != null && owner.GetValue(f) is FileDialog dlg && Files.Count > 0)
                    {
                        ((ComboBox)Field(typeof(FileDialog), "fileNameComboBox", dlg)).Text = Files.Dequeue();
                        ((Button)Field(typeof(FileDialog), "openSaveButton", dlg)).PerformClick();
                    }
                    else if (owner != null && owner.GetValue(f) is FileDialog)
                    {
                        ((Button)Field(typeof(FileDialog), "cancelButton", owner.GetValue(f))).PerformClick();
                    }
                    else if (owner != null && owner.GetValue(f) is ColorDialog colour)
                    {
                        if (Colors.Count > 0) colour.Color = Colors.Dequeue();
                        Buttons(f).First(b => b.Text == "OK").PerformClick();
                    }
                }
            };
            timer.Start();
        }

        static IEnumerable<Button> Buttons(Control c)
        {
            foreach (Control x in c.Controls)
            {
                if (x is Button b) yield return b;
                foreach (Button y in Buttons(x)) yield return y;
            }
        }

        static object Field(Type t, string name, object o)
        {
            return t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
