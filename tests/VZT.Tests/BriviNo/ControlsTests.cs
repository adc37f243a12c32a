/*
 * Drives the custom WinForms controls on a shown form, because focus changes and validation need
 * visible controls that have handles. The tests cover validated text boxes that reject unparsable
 * edits and write their text in a fixed format, and a combo box that falls back to its committed
 * item. They also cover a read-only rich text box that refuses focus and a radio button whose
 * Enter handling is suppressed.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BriviNo.Controls;
using Xunit;

namespace VZT.Tests.BriviNo
{
    public class ControlsTests
    {
        [Fact]
        public void TextBoxValidating_KeepsOnlyParsableText_InItsKindsFormat()
        {
            using (var form = new Form())
            {
                var number = new TextBoxValidatingInt();
                var hdv = new TextBoxValidatingHDV();
                var uic = new TextBoxValidatingUIC();
                var snum = new TextBoxValidatingSNum();
                form.Controls.AddRange(new Control[] { number, hdv, uic, snum });
                form.Show();

                number.Text = "42";
                number.Text = "4x2";          // an invalid edit goes back to the last valid text
                Assert.Equal("42", number.Text);
                // While empty text is allowed, clearing gives a null Value; once AllowEmptyText is
                // false, an empty edit is handled like any invalid edit and reverts to the last
                // valid text.
                number.Text = "";
                Assert.Null(number.Value);
                number.AllowEmptyText = false;
                number.Text = "+7";
                number.Text = "";
                Assert.Equal("+7", number.Text);
                number.Focus();
                hdv.Focus();                   // losing focus rewrites the canonical text
                Assert.Equal("7", number.Text);

                // In "1-5" the part after the dash counts as three digits, giving 1005, and a text
                // with two dashes is rejected so the previous text stays; setting Value writes the
                // part after the dash padded to three digits.
                hdv.Text = "1-5";
                Assert.Equal(1005u, hdv.Value);
                hdv.Text = "1-2-3";
                Assert.Equal("1-5", hdv.Text);
                hdv.Value = 1005;
                Assert.Equal("1-005", hdv.Text);
                hdv.Value = 12345678;          // "12345-678" would not parse back: above 7 digits
                Assert.Equal("", hdv.Text);

                // The box accepts both the grouped twelve-digit form and a thirteen-digit run
                // whose last digit is left out of Value, and both give 123456789012; setting Value
                // writes it back grouped 2-2-4-3 with a dash before the last digit.
                uic.Text = "12-34-5678-901-2";
                Assert.Equal(123456789012UL, uic.Value);
                uic.Text = "1234567890123";
                Assert.Equal(123456789012UL, uic.Value);
                uic.Value = 123456789012UL;
                Assert.Equal("12 34 5678 901-2", uic.Text);

                // A lower-case prefix and a space still parse, and the formatted text is an
                // upper-case S followed by six zero-padded digits.
                snum.Text = "s 12";
                Assert.Equal((ushort)12, snum.Value);
                snum.Value = 12;
                Assert.Equal("S000012", snum.Text);
            }
        }

        [Fact]
        public void ComboBoxExt_RestoresCommittedItem_OnDropDownClosedAndLeave()
        {
            using (var form = new Form())
            {
                var combo = new ComboBoxExt();
                var other = new TextBox();
                form.Controls.AddRange(new Control[] { combo, other });
                form.Show();
                combo.DisplayMember = "Value";
                combo.ValueMember = "Key";
                combo.DataSource = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(1, "a"), new KeyValuePair<int, string>(2, "b"), new KeyValuePair<int, string>(3, "c") };
                int committed = 0;
                combo.SelectionChangeCommitted += delegate { committed++; };

                // SetCommitedValue selects the item whose key is 2, raises
                // SelectionChangeCommitted exactly once and records that item as CommitedItem.
                combo.SetCommitedValue(2);
                Assert.Equal(1, committed);
                Assert.Equal(2, ((KeyValuePair<int, string>)combo.CommitedItem).Key);

                // Closing the list is expected to put back the committed key 2 and to discard
                // index 2, which was picked while the list was open.
                combo.DroppedDown = true;
                combo.SelectedIndex = 2;       // only browsed in the open list
                combo.DroppedDown = false;
                Assert.Equal(2, combo.SelectedValue);

                // Likewise, a selection made while the combo has focus is undone when focus moves
                // to the other box.
                combo.Focus();
                combo.SelectedIndex = 0;
                other.Focus();
                Assert.Equal(2, combo.SelectedValue);

                // A new DataSource without the committed key leaves no committed item.
                combo.DataSource = new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(4, "d") };
                Assert.Null(combo.CommitedItem);
            }
        }

        [Fact]
        public void RichTextBoxExt_ReadOnly_TakesNoFocus()
        {
            using (var form = new Form())
            {
                var box = new RichTextBoxExt { ReadOnly = true };
                var other = new TextBox();
                form.Controls.AddRange(new Control[] { other, box });
                form.Show();
                // While ReadOnly is set, Focus leaves the box unfocused; after ReadOnly is
                // cleared, focus moves to the box again once the other box has held it.
                box.Focus();
                Assert.False(box.Focused);
                box.ReadOnly = false;
                other.Focus();
                box.Focus();
                Assert.True(box.Focused);
            }
        }

        [Fact]
        public void RadioButtonEx_SuppressesEnter_SoFocusDoesNotCheck()
        {
            using (var form = new Form())
            {
                var suppressing = new RadioButtonEx();
                var plain = new RadioButtonEx { SuppressOnEnter = false };
                form.Controls.AddRange(new Control[] { new TextBox(), suppressing, plain });
                int entered = 0;
                suppressing.Enter += delegate { entered++; };
                plain.Enter += delegate { entered += 10; };
                form.Show();

                // By default the button suppresses Enter, so taking focus raises no handler and
                // leaves it unchecked, while the plain button raises its handler (adding 10) and
                // becomes checked just by taking focus.
                suppressing.Focus();
                Assert.Equal((0, false), (entered, suppressing.Checked));
                plain.Focus();
                Assert.Equal((10, true), (entered, plain.Checked));
            }
        }
    }
}
