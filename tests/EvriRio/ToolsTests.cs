using System;
using System.Linq;
using System.Windows.Forms;
using EvriRio;
using Tests.Gl;
using Xunit;

namespace Tests.EvriRio
{
    public class ToolsTests
    {
        /// <summary>ALL-3: the calculator (F2) in decimal arithmetic, driven by its buttons.</summary>
        [Fact]
        public void CalculatorWorksInDecimals()
        {
            using (var form = new CalculatorForm())
            {
                form.Show();
                foreach (string key in new[] { "C", "0", ".", "1", "+", "0", ".", "2", "*", "3", "=" })
                    form.Controls.OfType<Button>().First(b => b.Text == key).PerformClick();
                Assert.Equal("0.9", form.Controls.OfType<Label>().Single().Text.Trim());
            }
        }

        /// <summary>ALL-2: the calendar (F3) opens over the root's notes, as the menus open it.</summary>
        [Fact]
        public void CalendarOpensOverTheRootsNotes()
        {
            using (var folder = new SqliteFolder())
            using (var dialogs = new Dialogs())
            {
                var root = folder.Prepare(new QuarofenEnvironment()).RootTables;
                var day = (CalendarRec)root.Calendar.Create();
                day.Date = DateTime.Today;
                day.NoteSet(9, "Συνάντηση");
                day.Insert();
                using (var form = new CalendarForm(root))
                {
                    form.Show();
                    Application.DoEvents();
                    Assert.Empty(dialogs.Seen);
                }
            }
        }
    }
}
