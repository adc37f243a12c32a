using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using BriviNo.MAP.MAP_Module;
using Xunit;

namespace VZT.Tests.BriviNo
{
    public class FormBaseTests
    {
        class ToolForm : FormBase
        {
            public ToolForm() { DefaultMessageBoxCaption = "Tool"; }
            public void ShortCut(Keys _Key, Action _Action) { SetKeyShortCut(_Key, _Action); }
            public void ShortCut(Keys _Key, Func<Task> _Task) { SetKeyShortCut(_Key, _Task); }
            public KeyEventArgs Press(Keys _Key) { var e = new KeyEventArgs(_Key); OnKeyDown(e); return e; }
            public bool CmdKey(Keys _Key) { var m = new Message(); return ProcessCmdKey(ref m, _Key); }
            public void TabOrder(params Control[] _Controls) { SetTabOrder(_Controls); }
            public void TabOnEnter(params Control[] _Controls) { SetTabOnEnter(_Controls); }
        }

        /// <summary>
        /// Answers the message box that _Show opens with the button named _Button, from a timer
        /// that runs in the box's modal loop, and tells what the box showed.
        /// </summary>
        static (DialogResult Result, string Caption, string Buttons, Form Owner) Answer(Func<DialogResult> _Show, string _Button)
        {
            (DialogResult, string, string, Form) seen = default;
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += delegate
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(_f => _f.GetType().Name == "MessageBoxForm");
                    if (box == null)
                        return;
                    timer.Stop();
                    var buttons = box.Controls.OfType<Button>().ToList();
                    seen = (DialogResult.None, box.Text, string.Join("|", buttons.Select(_b => _b.Text)), box.Owner);
                    buttons.First(_b => _b.Text == _Button).PerformClick();
                };
                timer.Start();
                seen.Item1 = _Show();
            }
            return seen;
        }

        [Fact]
        public void MessageBoxHelpers_PassCaptionButtonsAndOwner()
        {
            using (var form = new ToolForm())
            {
                form.Show();
                Assert.Equal((DialogResult.No, "Tool", "Yes|No", (Form)form), Answer(() => form.MessageBoxYesNo("Delete?", null, false), "No"));
                Assert.Equal((DialogResult.OK, "Failure", "OK", (Form)form), Answer(() => form.MessageBoxErr("Broken", "Failure"), "OK"));
                // TopMost shows the box over a hidden topmost helper form.
                var topMost = Answer(() => form.MessageBoxTopMost("Go?", null, MessageBoxButtons.OKCancel), "OK");
                Assert.Equal((DialogResult.OK, "Tool", "OK|Cancel"), (topMost.Result, topMost.Caption, topMost.Buttons));
                Assert.True(topMost.Owner.TopMost);
            }
        }

        [Fact]
        public void KeyShortCuts_RunOnExactKey_AndSuppressIt()
        {
            using (var form = new ToolForm())
            {
                string ran = "";
                form.ShortCut(Keys.F5, () => ran += "a");
                form.ShortCut(Keys.F5, () => ran += "b"); // replaces the first binding
                form.ShortCut(Keys.F6, (Action)null);     // an empty entry passes the key on
                form.ShortCut(Keys.F7, async () => { await Task.Yield(); ran += "t"; });

                Assert.True(form.Press(Keys.F5).SuppressKeyPress);
                Assert.Equal("b", ran);
                Assert.False(form.Press(Keys.F5 | Keys.Shift).SuppressKeyPress);
                Assert.False(form.Press(Keys.F6).SuppressKeyPress);
                // A task that awaits still suppresses the key it handles.
                Assert.True(form.Press(Keys.F7).SuppressKeyPress);

                form.ShortCut(Keys.F5, (Action)null); // removes the binding
                Assert.False(form.Press(Keys.F5).SuppressKeyPress);
                form.ShortCut(Keys.F5, () => ran += "c");
                form.Enabled = false;
                Assert.False(form.Press(Keys.F5).SuppressKeyPress);
                Assert.Equal("b", ran.Replace("t", ""));
            }
        }

        [Fact]
        public void TabOrder_TabShiftTabAndTabOnEnter_FollowTheList()
        {
            using (var form = new ToolForm())
            {
                var a = new TextBox(); var b = new TextBox(); var c = new TextBox(); var d = new TextBox();
                form.Controls.AddRange(new Control[] { a, b, c, d });
                form.Show();
                form.TabOrder(c, a, b);
                form.TabOnEnter(a);

                c.Focus();
                Assert.True(form.CmdKey(Keys.Tab));
                Assert.True(a.Focused);
                Assert.True(form.CmdKey(Keys.Enter));
                Assert.True(b.Focused);
                Assert.False(form.CmdKey(Keys.Enter)); // b keeps Enter's normal meaning
                Assert.True(b.Focused);
                Assert.True(form.CmdKey(Keys.Tab));    // wraps round
                Assert.True(c.Focused);
                Assert.True(form.CmdKey(Keys.Shift | Keys.Tab));
                Assert.True(b.Focused);

                a.Enabled = false;
                c.Focus();
                Assert.True(form.CmdKey(Keys.Tab));    // skips what cannot take focus
                Assert.True(b.Focused);

                form.DisableDefaultTabProcessing = true;
                d.Focus();
                Assert.True(form.CmdKey(Keys.Tab));    // from outside the list to its start
                Assert.True(c.Focused);
            }
        }

        [Fact]
        public void UserControlBase_RaisesShownOnce()
        {
            using (var form = new Form())
            {
                var control = new UserControlBase();
                int shown = 0;
                control.Shown += delegate { shown++; };
                form.Controls.Add(control);
                Assert.Equal(0, shown);
                form.Show();
                Assert.Equal(1, shown);
                control.Visible = false;
                control.Visible = true;
                Assert.Equal(1, shown);
            }
        }
    }
}
