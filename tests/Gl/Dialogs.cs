using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Tests.Gl
{
    /// <summary>
    /// Answers the modal dialogs that a job opens on the test's thread (Quest messages, option
    /// forms): each one is closed with Answer and its text kept in Seen, so a test that meets an
    /// unexpected message fails instead of hanging. Progress dialogs (no close box) are left alone.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        readonly Timer timer = new Timer { Interval = 300 };
        public readonly List<string> Seen = new List<string>();
        public DialogResult Answer;
        /// <summary>Fills a dialog's fields (its text boxes, say) before it is closed.</summary>
        public Action<Form> Fill;

        public Dialogs(DialogResult answer = DialogResult.Cancel)
        {
            Answer = answer;
            // Mono's file dialogs start in the desktop folder and refuse Save or Open, with a
            // message box the timer below can't reach, while that folder does not exist.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (!form.Modal || !form.ControlBox || form.DialogResult != DialogResult.None) continue;
                    Seen.Add(form.Text + ": " + string.Join(" ", form.Controls.OfType<Label>().Select(l => l.Text.Trim())));
                    if (Fill != null) Fill(form);
                    form.DialogResult = Answer;
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Reports' Executor opens each written file with Process.Start; a no-op xdg-open first on
        /// PATH stands for the desktop's viewer.
        /// </summary>
        public static void NoOpOpener()
        {
            string dir = Path.Combine(Path.GetTempPath(), "quarofen-tests-bin");
            string opener = Path.Combine(dir, "xdg-open");
            if (!File.Exists(opener))
            {
                Directory.CreateDirectory(dir);
                File.WriteAllText(opener, "#!/bin/sh\nexit 0\n");
                System.Diagnostics.Process.Start("chmod", "+x " + opener).WaitForExit();
            }
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.StartsWith(dir)) Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
