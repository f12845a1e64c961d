// Test helper: runs an action and answers every form it opens (message boxes, dialogs) so that no test blocks.
// A WinForms timer ticks inside the form's modal loop, records the form's text and its controls' texts
// (and under Mono the message box's text) and then clicks the named button or closes the form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace VALNENEX.Tests
{
    public static class FormWatch
    {
        // AAnswer gets each form once; it may click or fill it and returns true when it has closed it.
        public static List<string> Run(Action AAction, string AButton = null, Func<Form, bool> AAnswer = null)
        {
            var lSeen = new List<string>();
            var lDone = new Dictionary<Form, int>();
            var lTimer = new Timer { Interval = 150 };
            lTimer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!f.Visible)
                        continue;
                    if (lDone.ContainsKey(f))
                    {
                        // an answered form still open after 3 seconds is closed: a test never blocks
                        if (++lDone[f] > 20)
                            f.Close();
                        continue;
                    }
                    lDone[f] = 0;
                    var lTexts = new List<string> { f.Text };
                    FieldInfo lMsg = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (lMsg != null)
                        lTexts.Add((string)lMsg.GetValue(f));
                    Collect(f, lTexts);
                    lSeen.Add(string.Join("\n", lTexts));
                    if (AAnswer != null && AAnswer(f))
                        continue;
                    Button lButton = AButton == null ? null : Find<Button>(f, b => b.Name == AButton || b.Text.Replace("&", "") == AButton);
                    if (lButton != null)
                        lButton.PerformClick();
                    else
                        f.Close();
                }
            };
            lTimer.Start();
            try
            {
                AAction();
                Application.DoEvents();
            }
            finally
            {
                lTimer.Stop();
                lTimer.Dispose();
            }
            return lSeen;
        }

        public static T Find<T>(Control AParent, Func<T, bool> AMatch) where T : Control
        {
            foreach (Control c in AParent.Controls)
            {
                if (c is T t && AMatch(t))
                    return t;
                T lFound = Find(c, AMatch);
                if (lFound != null)
                    return lFound;
            }
            return null;
        }

        static void Collect(Control AParent, List<string> ATexts)
        {
            foreach (Control c in AParent.Controls)
            {
                if (!string.IsNullOrEmpty(c.Text))
                    ATexts.Add(c.Text);
                if (c is ListBox lb)
                    ATexts.AddRange(lb.Items.Cast<object>().Select(o => o.ToString()));
                if (c is ListView lv)
                    ATexts.AddRange(lv.Items.Cast<ListViewItem>().Select(o => o.Text));
                Collect(c, ATexts);
            }
        }
    }
}
