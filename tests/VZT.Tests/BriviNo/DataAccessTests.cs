/*
 * Tests the hashed XML settings files, the hash-checking stream reader and the file and approval
 * checks of the spreadsheet parser. All of them work on files in a fresh temporary folder, which
 * Dispose deletes together with its contents. The XML test saves, reopens and then edits the file,
 * showing that a changed body or a changed file name makes Open throw. The reader test builds a
 * text file whose optional first line holds a SHA-1 of the remaining UTF-8 bytes.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BriviNo.DataAccess.Excel;
using BriviNo.DataAccess.XML;
using BriviNo.Extensions;
using Xunit;

namespace VZT.Tests.BriviNo
{
    /// <summary>
    /// GetFileName returns the name the saved file must carry, which is why the copy saved as
    /// other.xml is refused.
    /// </summary>
    public class HashedSettings : XmlHashedFile
    {
        public HashedSettings() { }
        public HashedSettings(string _Tool, uint _Revision) : base(_Tool, _Revision) { }
        protected override string GetFileName() { return "settings.xml"; }
        public string Port { get; set; }
        public int Speed { get; set; }
    }

    public class DataAccessTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, named from a new GUID and created when the field
        /// is initialized.
        /// </summary>
        readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "brivi_" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() { Directory.Delete(Dir, true); }

        [Fact]
        public void XmlHashedFile_SavesOpensAndRefusesChangedContent()
        {
            var path = Path.Combine(Dir, "settings.xml");
            var saved = new HashedSettings("Tool", 12) { Port = "COM3", Speed = 115200 };
            saved.Save(path);

            // Opening restores the properties and the FileInfo header written by Save: version,
            // tool name and revision, creation stamp and the current user name.
            var opened = XmlFile.Open<HashedSettings>(path);
            Assert.Equal(("COM3", 115200), (opened.Port, opened.Speed));
            Assert.Equal("settings.xml", opened.FileInfo.Name);
            Assert.Equal(saved.FileInfo.Version, opened.FileInfo.Version);
            Assert.Equal(("Tool", 12u), (opened.FileInfo.CreatedBy.Tool.Name, opened.FileInfo.CreatedBy.Tool.Version));
            Assert.Equal(saved.FileInfo.CreatedBy.created, opened.FileInfo.CreatedBy.created);
            Assert.Equal(Environment.UserName, opened.FileInfo.CreatedBy.UserName);

            // Changing COM3 to COM4 in the saved text is enough to make Open report a HASH
            // mismatch.
            File.WriteAllText(path, File.ReadAllText(path).Replace("COM3", "COM4"));
            var E = Assert.Throws<InvalidOperationException>(() => XmlFile.Open<HashedSettings>(path));
            Assert.Contains("HASH", E.Message);

            // A renamed copy is refused on its name before the hash is looked at.
            var copy = Path.Combine(Dir, "other.xml");
            saved.Save(copy);
            Assert.Contains("File name", Assert.Throws<InvalidOperationException>(() => XmlFile.Open<HashedSettings>(copy)).Message);
        }

        /// <summary>
        /// Gives the hash as upper-case hex with no dashes, the form the file carries after "Hash="
        /// on its first line.
        /// </summary>
        static string Sha1(byte[] _Bytes)
        {
            return BitConverter.ToString(new SHA1Managed().ComputeHash(_Bytes)).Replace("-", "");
        }

        [Theory]
        [InlineData(true, true, false)]  // correct hash, BOM before the hash line
        [InlineData(true, false, true)]  // content changed after the hash was written
        [InlineData(false, false, true)] // no hash line, BOM skipped
        [InlineData(false, false, false)]
        public void StreamReaderHash_ChecksHashLine(bool _HashLine, bool _Changed, bool _Bom)
        {
            const string content = "[PPRD]\r\n1=100\r\nŽluťoučký=2\r\n";
            var bytes = Encoding.UTF8.GetBytes(content);
            // The hash is taken over the unchanged content, so in the _Changed row it goes stale
            // once 100 is turned into 101.
            var text = _HashLine ? "Hash=" + Sha1(bytes) + "\r\n" + (_Changed ? content.Replace("100", "101") : content) : content;
            var path = Path.Combine(Dir, "t.ini");
            // UTF8Encoding(_Bom) decides whether a byte order mark comes before the first line,
            // and the reader is expected to handle both cases.
            File.WriteAllText(path, text, new UTF8Encoding(_Bom));

            using (var reader = new StreamReaderHash(path))
            {
                Assert.Equal(_HashLine, reader.HashPresent);
                Assert.Equal(_HashLine && !_Changed, reader.HashOK);
                // ReadToEnd returns everything after the hash line, or the whole content when
                // there is no hash line.
                Assert.Equal(_HashLine ? text.Substring(text.IndexOf('\n') + 1) : content, reader.ReadToEnd());
            }
        }

        [Fact]
        public void ExcelParser_RefusesMissingFileAndUnknownExtension_AndReadsApproval()
        {
            // Reading a sheet needs Excel's OLE DB provider, which Mono lacks; these branches come first.
            var missing = Path.Combine(Dir, "none.xlsx");
            // GetSheet's message must match "File <path> not found." exactly, while an existing
            // data.XLSX holding one character is refused as not in correct format.
            Assert.Contains("not found", Assert.Throws<Exception>(() => new ExcelParser(missing)).Message);
            Assert.Equal("File " + missing + " not found.", Assert.Throws<Exception>(() => ExcelParser.GetSheet("Sheet1", missing)).Message);
            var csv = Path.Combine(Dir, "data.XLSX");
            File.WriteAllText(csv, "x");
            Assert.Contains("is not in correct format", Assert.Throws<Exception>(() => new ExcelParser(csv)).Message);

            var table = new DataTable();
            table.Columns.Add("Approval Status", typeof(string));
            // IsApproved rejects "Pending" but accepts "pending" and a DBNull cell, so the
            // comparison is case-sensitive and an empty status passes.
            Assert.False(ExcelParser.IsApproved(table.Rows.Add("Pending")));
            Assert.True(ExcelParser.IsApproved(table.Rows.Add("pending")));
            Assert.True(ExcelParser.IsApproved(table.Rows.Add(DBNull.Value)));
        }
    }
}
