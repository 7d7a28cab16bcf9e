using System;
using System.Linq;
using System.Windows.Forms;

namespace EvalBoards.Tests
{
    public sealed partial class Units
    {
        /// <summary>Runs ACT on the first modal dialog of type T that opens while OPEN runs, then closes it.</summary>
        public static void OnDialog<T>(Action open, Action<T> act) where T : Form
        {
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
                    if (dialog == null)
                        return;
                    timer.Stop();
                    act(dialog);
                    dialog.Close();
                };
                timer.Start();
                open();
            }
        }
    }
}
