/*
 * Covers the BriviNo extension methods in groups: text and number conversions, date and time
 * formatting, enum descriptions, byte-array bit and integer access with class marshalling,
 * collection helpers, WinForms control helpers and exception log strings. The constructor switches
 * the thread to the invariant culture, and Dispose restores the culture saved in a field. This way
 * formats such as "1,536.00kB" and "1.5" print and parse the same on any machine. Most checks pack
 * several results into one tuple, so a single Assert compares them all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BriviNo.Extensions;
using Xunit;

namespace VZT.Tests.BriviNo
{
    public class ExtensionsTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the culture before
        /// it is replaced.
        /// </summary>
        readonly CultureInfo Culture = Thread.CurrentThread.CurrentCulture;

        public ExtensionsTests() { Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture; }

        public void Dispose() { Thread.CurrentThread.CurrentCulture = Culture; }

        [Fact]
        public void TextAndNumbers()
        {
            // ConvertToNullable treats whitespace-only text as no value, and RemoveAllWhitespace
            // also drops tabs, newlines and the non-breaking space.
            Assert.Null(" \t".ConvertToNullable<int>());
            Assert.Equal(42, "42".ConvertToNullable<int>());
            Assert.Equal("abcd", "a b\t\nc\u00A0d".RemoveAllWhitespace());
            Assert.Equal("Prilis zlutoucky kun", "Příliš žluťoučký kůň".RemoveDiacritics());
            // DashToEmpty blanks a lone dash but leaves "--"; ReplaceAfterFirstChar keeps the text
            // up to the first separator and replaces the rest, and appends the separator when
            // there is none; _ConvertTo gives 0 for "x".
            Assert.Equal(("", "--"), ("-".DashToEmpty(), "--".DashToEmpty()));
            Assert.Equal(("a.x", "abc.x"), ("a.b.c".ReplaceAfterFirstChar('.', "x"), "abc".ReplaceAfterFirstChar('.', "x")));
            Assert.Equal((12, 0, (int?)5), ("12"._ConvertTo<int>(), "x"._ConvertTo<int>(), "5"._ConvertTo<int?>()));
            Assert.Equal(1.5m, "1.5".ToDecimal());

            // An integer is read as minutes (125 is 2:05), but a double is read as hours (2.5 is
            // 2:30).
            Assert.Equal(("2:05", "2:30"), (125u.FormatMotoH(), 2.5.FormatMotoH()));
            Assert.Equal(("V000005", "M000006", "S000012"), (5.ToVNum(), 6u.ToMNum(), ((ushort)12).ToSNum()));
            // With true, all twelve digits are grouped 2-2-4-3; with false the last digit is
            // dropped, and depending on digits three and four, the last seven or six of the
            // remaining eleven digits are kept, with a dash before the final three.
            Assert.Equal("12 34 5678 901-2", 123456789012UL.ToHdvNum(true));
            Assert.Equal("5678-901", 123456789012UL.ToHdvNum(false));   // country 34 keeps 7 digits
            Assert.Equal("234-567", 125412345678UL.ToHdvNum(false));    // country 54 keeps 6
            Assert.Equal("12001234567", 120012345678UL.ToHdvNum(false)); // country 00 falls through
            // Shorter numbers are formatted on their own: seven digits split 4-3 and three digits
            // stay as they are; the uint overload prints eight digits with thousands separators.
            Assert.Equal(("1234-567", "123"), (1234567UL.ToHdvNum(false), 123UL.ToHdvNum(false)));
            Assert.Equal(("1234-567", "12,345,678"), (1234567u.ToHdvNum(), 12345678u.ToHdvNum()));
            // Expected results are an empty string for four digits, the first three of six digits,
            // digits five to eight of twelve, and an exception for 999999999999.
            Assert.Equal(("", "123", "5678"), (9999UL.ToHdvType(), 123456UL.ToHdvType(), 123456789012UL.ToHdvType()));
            Assert.Throws<ArgumentOutOfRangeException>(() => 999999999999UL.ToHdvType());
            Assert.Equal((true, false, true, false), (100000000000L.IsValidTSI(), (-1L).IsValidTSI(), 9999999u.IsValidNationalPart(), 999.IsValidNationalPart()));
            // By default the steps are 1024, so 1024 stays plain and 1536 is 1.5ki; with false the
            // steps are 1000, so 1500 is 1.5k and 15000 is 15k.
            Assert.Equal(("1024", "1.5ki", "1.5k", "15k"), (1024L.ToStringMetric(), 1536.ToStringMetric(), 1500L.ToStringMetric(false), 15000.ToStringMetric(false)));
            Assert.Equal((8, 64, 1), (0xFFUL.BitCount(), (-1).BitCount(), ((sbyte)1).BitCount()));
            // 0x42 and 42 convert into each other, and a nibble above 9 (0x4A) or a value above 99
            // throws.
            Assert.Equal((42, 0x42, 0x42), (((byte)0x42).FromBCD(), ((byte)42).ToBCD(), 42.ToByteBCD()));
            Assert.Throws<ArgumentOutOfRangeException>(() => ((byte)0x4A).FromBCD());
            Assert.Throws<ArgumentOutOfRangeException>(() => ((byte)100).ToBCD());
            // 5 within 0..10 maps to 50 within 0..100, 0.5 within 0..1 maps to 25 within 0..50,
            // and 3 within 0..4 maps to 7.5 when the result is kept decimal.
            Assert.Equal((50, 25, 7.5m), (5.Transform(10, 0, 100, 0), 0.5m.Transform(1, 0, 50, 0), 3.TransformToDecimal(4, 0, 10, 0)));
            // The expected values match moving each channel toward 255 for a positive factor, 100
            // + 155 * 0.5 = 177.5 giving 177, and scaling it down for a negative one, 100 * 0.5 =
            // 50.
            Assert.Equal((177, 50), (Color.FromArgb(100, 100, 100).ChangeBrightness(0.5f).R, Color.FromArgb(100, 100, 100).ChangeBrightness(-0.5f).R));

            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brivi_" + Guid.NewGuid().ToString("N")));
            try
            {
                // Creates a file of the given length and returns GetSize's text, which uses 1024
                // steps and two decimals, so 1536 * 1024 bytes shows as 1,536.00kB.
                Func<long, string> size = _Length =>
                {
                    var path = Path.Combine(dir.FullName, _Length + ".bin");
                    using (var file = File.Create(path)) file.SetLength(_Length);
                    return new FileInfo(path).GetSize();
                };
                Assert.Equal(("100.00B", "1,536.00kB", "2.00MB"), (size(100), size(1536 * 1024), size(2 * 1024 * 1024)));
            }
            finally { dir.Delete(true); }
        }

        [Fact]
        public void DatesAndTimes()
        {
            // The result packs the two-digit year, month and day as decimal digits into one
            // number.
            Assert.Equal(230704u, new DateTime(2023, 7, 4).ToHMHrevision());
            // The 900 ms fraction is dropped rather than rounded.
            Assert.Equal(1L, new DateTime(1970, 1, 1, 0, 0, 1, 900).ToUnixTime());
            // 86400 seconds is exactly one day after the epoch, and the result is of Utc kind.
            var day = _DateTime.FromUnixTime(86400);
            Assert.Equal((new DateTime(1970, 1, 2), DateTimeKind.Utc), (day, day.Kind));
            // FormatHM rounds to whole minutes (90.6 is 1:31), keeps a minus sign and lets hours
            // go past 24; FormatHMS likewise rounds 59.6 s up to 0:01:00.
            Assert.Equal(("1:31", "-0:30", "25:00"), (TimeSpan.FromMinutes(90.6).FormatHM(), TimeSpan.FromMinutes(-30).FormatHM(), TimeSpan.FromHours(25).FormatHM()));
            Assert.Equal(("0:01:00", "1:02:03"), (TimeSpan.FromSeconds(59.6).FormatHMS(), TimeSpan.FromSeconds(3723).FormatHMS()));
        }

        [Flags]
        enum EPart { [Description("Part A")] A = 1, B = 2 }

        [Fact]
        public void Enums()
        {
            // The Description text is used when present and the member name otherwise; flag
            // combinations are joined with ", ", an undefined value prints as its number, and the
            // attribute lookup gives null when the member lacks it.
            Assert.Equal(("Part A", "B", "A, B", "8"), (EPart.A.GetDescription(), EPart.B.GetDescription(), (EPart.A | EPart.B).GetDescription(), ((EPart)8).GetDescription()));
            Assert.Equal("Part A", EPart.A.GetEnumValueAttribute<DescriptionAttribute>().Description);
            Assert.Null(EPart.B.GetEnumValueAttribute<DescriptionAttribute>());
        }

        /// <summary>
        /// Pack = 1 removes the padding after the one-byte Command, so the class marshals to
        /// exactly three bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        class Telegram
        {
            public byte Command;
            public ushort Address;
        }

        [Fact]
        public void ByteArraysAndMarshalling()
        {
            var bits = new byte[] { 0x05, 0x02 };
            // Bit 9 is bit 1 of byte 1 (0x02); reading bit 16 past the end gives false, while
            // setting it throws, and GetBits(0, 3) returns the low three bits, 0b101 = 5.
            Assert.Equal((true, false, 5UL), (bits.GetBit(9), bits.GetBit(16), bits.GetBits(0, 3)));
            Assert.Throws<IndexOutOfRangeException>(() => bits.SetBit(16, true));
            // The eight-bit field starting at bit 3 receives 3, so byte 0 becomes 0x05 | 0x18 =
            // 0x1D.
            bits.SetBits(0x3, 3, 8);
            Assert.Equal(new byte[] { 0x1D, 0x00 }, bits); // the field's old bit 9 is cleared

            var word = new byte[] { 0x00, 0x80 };
            // GetUInt16 gives 32768 unsigned, and reads that start at or past the end return zero
            // instead of throwing.
            Assert.Equal((-32768, 32768u, 0, (byte)0), (word.GetInt16(0), word.GetUInt16(0), word.GetInt16(1), word.GetByte(2)));
            // The sign comes from the top byte present: a single FF read as two bytes is 255 and
            // read as one byte is -1, and 34 92 is sign-extended to 0xFFFF9234 by GetInt32 but not
            // by GetUInt32.
            Assert.Equal((255, -1), (new byte[] { 0xFF }.GetInt32(0, 2), new byte[] { 0xFF }.GetInt32(0, 1)));
            Assert.Equal((unchecked((int)0xFFFF9234), 0x9234u), (new byte[] { 0x34, 0x92 }.GetInt32(0, 2), new byte[] { 0x34, 0x92 }.GetUInt32(0, 2)));
            Assert.Equal((-2L, 0xFEUL, 0L), (new byte[] { 0xFE }.GetInt64(0, 1), new byte[] { 0xFE }.GetUInt64(0, 8), new byte[] { 0xFE }.GetInt64(1, 1)));
            Assert.Throws<ArgumentOutOfRangeException>(() => word.GetInt32(0, 5));
            var buffer = new byte[4];
            // With length 1 only the low byte 0x34 is stored; SetInt64(-2, 0, 2) later overwrites
            // bytes 0 and 1 with FE FF and leaves the rest.
            buffer.SetInt32(0x1234, 0, 1);
            buffer.SetUInt16(2, 0xABCD);
            Assert.Equal(new byte[] { 0x34, 0, 0xCD, 0xAB }, buffer);
            buffer.SetInt64(-2, 0, 2);
            Assert.Equal(new byte[] { 0xFE, 0xFF, 0xCD, 0xAB }, buffer);

            // Fields are laid out in declaration order, with Address little-endian: 7, then 02 01.
            var bytes = new Telegram { Command = 7, Address = 0x0102 }.MarshalToByteArray();
            Assert.Equal(new byte[] { 7, 0x02, 0x01 }, bytes);
            var framed = new byte[] { 0xAA, 9, 0x04, 0x03 };
            // All three overloads read from offset 1, past the 0xAA byte: into a new instance,
            // into an existing one, and by Type.
            var read = framed.MarshalToClass<Telegram>(1);
            var into = new Telegram();
            framed.MarshalToClass(into, 1);
            var typed = (Telegram)framed.MarshalToClass(typeof(Telegram), 1);
            Assert.Equal(new[] { 9, 0x0304, 9, 0x0304, 9, 0x0304 }, new int[] { read.Command, read.Address, into.Command, into.Address, typed.Command, typed.Address });
            // Three bytes written at offset 1 would not fit into a three-byte buffer, and this is
            // expected to throw.
            Assert.Throws<InvalidOperationException>(() => into.MarshalToByteArray(new byte[3], 1));
        }

        class Row
        {
            public int Id { get; set; }
            public List<int> Items { get; set; }
            [NotMapped] public string Cache { get; set; }
            public int ReadOnly => Id * 2;
        }

        [Fact]
        public void Collections()
        {
            int sum = 0;
            new[] { 1, 2, 3 }.ForEach(_x => sum += _x);
            Assert.Equal(6, sum);
            // Two nulls count as equal and null against non-null as different, and elements are
            // compared across collection types.
            Assert.Equal((true, false, true), (((int[])null).SequenceEqualEx(null), new[] { 1 }.SequenceEqualEx(null), new[] { 1 }.SequenceEqualEx(new List<int> { 1 })));
            var items = new[] { (3, "a"), (1, "b"), (1, "c"), (3, "d") };
            // On ties the first element met wins: "b" before "c" for key 1 and "a" before "d" for
            // key 3; an empty sequence throws.
            Assert.Equal(("b", "a"), (items.MinBy(_x => _x.Item1).Item2, items.MaxBy(_x => _x.Item1).Item2));
            Assert.Throws<InvalidOperationException>(() => new int[0].MinBy(_x => _x));
            var list = new List<int> { 1, 2, 3 };
            list.Swap(0, 2);
            Assert.Equal(new[] { 3, 2, 1 }, list);

            var one = new string('x', 2);
            // The two "xx" strings are equal but are separate objects, so the reference comparer
            // keeps both and drops only the repeated instance.
            var set = new HashSet<string>(ReferenceEqualityComparer<string>.Instance) { one, new string('x', 2), one };
            Assert.Equal(2, set.Count);

            // The copy carries Id over, leaves the [NotMapped] Cache null and shares the Items
            // list instead of cloning it.
            var row = new Row { Id = 4, Items = new List<int>(), Cache = "c" };
            var copy = row.ShallowCopyEntity();
            Assert.Equal((4, (string)null), (copy.Id, copy.Cache));
            Assert.Same(row.Items, copy.Items);
        }

        [Fact]
        public void ControlsAndToolStrips()
        {
            using (var form = new Form())
            {
                var panel = new Panel();
                var inner = new Panel();
                panel.Controls.Add(inner);
                form.Controls.AddRange(new Control[] { panel, new Button() });
                // The search goes into nested children, so it finds inner inside panel, and it
                // skips controls of other types.
                Assert.Equal(new Control[] { panel, inner }, form.GetControlsOfType<Panel>());

                // Before the handle exists the updater is skipped.
                Assert.Equal(0, panel.SafeInvoke(() => 1));
                form.Show();
                Assert.Equal(1, panel.SafeInvoke(() => 1));

                // From another thread the updater runs on the UI thread, and its failure comes back
                // wrapped to the calling thread.
                var call = Task.Run(() => panel.SafeInvoke(() => throw new FormatException("bad")));
                // Pumping messages on this thread lets the invoked delegate run while the task
                // waits for it.
                while (!call.IsCompleted)
                    Application.DoEvents();
                var E = Assert.IsType<InvalidOperationException>(call.Exception.InnerException);
                Assert.Equal("SafeInvoke", E.Message);
                Assert.IsType<FormatException>(E.InnerException);

                // Without waiting, the failure goes to the module context's log.
                TestModule.TakeLog();
                Task.Run(() => panel.SafeBeginInvoke(() => throw new FormatException("late"))).Wait();
                // The delegate runs later on the UI thread, so the loop pumps messages for up to
                // 100 rounds of 10 ms until the text appears in the log.
                for (int i = 0; i < 100 && !TestModule.Log.ToString().Contains("late"); i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                // The entry starts with the assembly name and puts the exception after a newline
                // and " # ".
                Assert.Contains("VZT.Tests: unhandled exception in InvokeUpdater.\n # System.FormatException: late", TestModule.TakeLog());

                var group = new[] { new RadioButton(), new RadioButton { Checked = true }, new RadioButton() };
                var clicked = new List<RadioButton>();
                // The first call checks group[0] and clears group[1], and the callback receives
                // the clicked button on each call.
                group.RadioButtonProcessClick(true, group[0], clicked.Add);
                group.RadioButtonProcessClick(true, group[0], clicked.Add); // unchecks in this mode
                Assert.Equal(new[] { false, false, false }, group.Select(_r => _r.Checked));
                Assert.Equal(new[] { group[0], group[0] }, clicked);

                // Every control is removed from the collection and disposed, including panel.
                form.Controls.DisposeAll();
                Assert.Empty(form.Controls);
                Assert.True(panel.IsDisposed);
            }

            var strip = new ToolStrip();
            var hidden = new ToolStripButton { Available = false };
            var menu = new ToolStripMenuItem();
            menu.DropDownItems.AddRange(new ToolStripItem[] { new ToolStripSeparator(), new ToolStripMenuItem() });
            strip.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), menu, new ToolStripSeparator(), hidden, new ToolStripSeparator(), new ToolStripButton(), new ToolStripSeparator() });
            // The leading and trailing separators are hidden, and of two separators with only a
            // hidden item between them the later one is hidden; the separator that opens the
            // menu's drop-down is hidden as well.
            strip.Items.CleanUpSeparators();
            Assert.Equal(new[] { false, true, true, false, false, true, false }, strip.Items.Cast<ToolStripItem>().Select(_i => _i.Available));
            Assert.False(menu.DropDownItems[0].Available);
        }

        [Fact]
        public void Exceptions()
        {
            var E = new InvalidOperationException("outer", new ArgumentException("inner", new Exception("deepest")));
            // Each exception appears as its type and message, and "\nInnerException " comes before
            // each inner one; the default form is expected to put an extra blank line before the
            // first InnerException.
            Assert.Equal("System.InvalidOperationException: outer\nInnerException System.ArgumentException: inner\nInnerException System.Exception: deepest", E.MakeLogString(false));
            Assert.StartsWith("System.InvalidOperationException: outer\n\nInnerException", E.MakeLogString());
        }
    }
}
