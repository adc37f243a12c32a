using System;
using System.Linq;
using System.Windows.Forms;

namespace VZT.Tests
{
    /// <summary>
    /// Answers Mono's message box (its MessageBoxForm) as a user would.
    /// </summary>
    internal static class MessageBoxes
    {
        /// <summary>
        /// Presses the button named _Button of the open message box, on the box's own thread, and
        /// tells what the box showed; null while no box is open.
        /// </summary>
        public static (string Caption, string Buttons, Form Owner)? Press(string _Button)
        {
            try
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(_f => _f.GetType().Name == "MessageBoxForm");
                if (box == null || !box.IsHandleCreated)
                    return null;
                Func<(string, string, Form)> press = () =>
                {
                    var buttons = box.Controls.OfType<Button>().ToList();
                    var seen = (box.Text, string.Join("|", buttons.Select(_b => _b.Text)), box.Owner);
                    buttons.First(_b => _b.Text == _Button).PerformClick();
                    return seen;
                };
                return box.InvokeRequired ? ((string, string, Form))box.Invoke(press) : press();
            }
            catch (InvalidOperationException)
            {
                // The list of open forms changed, or the box closed, while it was read.
                return null;
            }
        }

        /// <summary>
        /// Answers the message box that _Show opens with the button named _Button, from a timer
        /// that runs in the box's modal loop, and tells what the box showed.
        /// </summary>
        public static (DialogResult Result, string Caption, string Buttons, Form Owner) Answer(Func<DialogResult> _Show, string _Button)
        {
            (string Caption, string Buttons, Form Owner)? seen = null;
            DialogResult result;
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += delegate
                {
                    if ((seen = Press(_Button)) != null)
                        timer.Stop();
                };
                timer.Start();
                result = _Show();
            }
            return (result, seen?.Caption, seen?.Buttons, seen?.Owner);
        }
    }
}
