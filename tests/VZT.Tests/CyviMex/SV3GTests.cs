/*
 * Loads the shipped SV3G.xml catalogue and edited copies of it. The tests check status texts, bus
 * addresses, the refusal of changed or incomplete files, help-text lookup by rights and SW, and
 * the decoding of diagnostic structures. Save writes each edited document with its Hash attribute
 * recomputed, so only the intended change is judged; the hash case skips that step.
 * TestModuleContext supplies English and resolves user 7 to a name for the ID_Uzivatel field.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using BriviNo.MAP;
using CyviMex.SV3G;
using Xunit;

namespace VZT.Tests.CyviMex
{
    public class SV3GTests
    {
        private static readonly TestModuleContext Context = new TestModuleContext();

        /// <summary>
        /// RepoFile walks up from the output folder, so the tests read the file in the checkout.
        /// </summary>
        private static string Shipped => TestModuleContext.RepoFile(Path.Combine("VZTUI", "SV3G.xml"));

        /// <summary>
        /// Saves the document to a temporary file, with its Hash computed as SV3G.cs computes it
        /// unless _Rehash is false.
        /// </summary>
        private static string Save(XDocument _Doc, bool _Rehash = true)
        {
            // Rebuilds the element tree with the same attributes and nodes; a reader over this
            // copy supplies the text that is hashed.
            XElement Copy(XElement _e) => new XElement(_e.Name, _e.Attributes(), _e.Nodes().Select(_n => _n is XElement x ? Copy(x) : _n));
            if (_Rehash)
            {
                XmlReader reader = Copy(_Doc.Root).CreateReader();
                reader.MoveToContent();
                using (var sha1 = SHA1.Create())
                    _Doc.Root.SetAttributeValue("Hash", BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(reader.ReadInnerXml()))).Replace("-", ""));
            }
            // A new GUID on each call gives every saved document its own file.
            string path = Path.Combine(Path.GetTempPath(), "SV3G_" + Guid.NewGuid().ToString("N") + ".xml");
            _Doc.Save(path);
            return path;
        }

        [Fact]
        public void ShippedCatalogueLoadsWithStatusTexts()
        {
            var sv3g = new SV3G(Context, Shipped);

            Assert.Equal("SV3G.xml", sv3g.Properties.ID);
            // IDs 101, 1 and 5 of StatusModul map to the three English texts, and 5 also has a
            // Czech one.
            Assert.Equal(new[] { "Power-on", "Started up", "Running" },
                new[] { 101, 1, 5 }.Select(_s => sv3g.Napovedy.GetHodnota("StatusModul", _s, 0, null)?.LngText(Languages.ELangID.EN)));
            Assert.Equal("V chodu", sv3g.Napovedy.GetHodnota("StatusModul", 5, 0, null).LngText(Languages.ELangID.CZ));
            // The bus of the VZT link; AdrMaster is written in hex.
            FUS.KZ kz = sv3g.FUS.Single().ZoznKZ[1];
            // The master address is written in hex in the file and must equal CommVZT's master
            // node.
            Assert.Equal(VZT_Lib.VZT.CommVZT.NodeID_Master, kz.AdrMaster);
            Assert.Equal(VZT_Lib.VZT.CommVZT.NodeID_VZT, kz.AddrsFUM.Single().Address.NodeID);
            Assert.Null(sv3g.ConfigZar.Single().ConfigFUM.Single().CfgAStId);
            // Record -1 reads the header; Status 5 is shown with its StatusModul text.
            Assert.Equal("5 (Running)", sv3g.DefStDGN[1].Format("Status", new byte[] { 5, 0 }, -1, null));
        }

        [Theory]
        [InlineData("hash", "invalid hash")]
        [InlineData("id", "wrong Vlastnosti.ID other.xml")]
        [InlineData("section", "element /SV3G at line")]
        [InlineData("element", "element /SV3G/Systems/FUS/Kom/KZ at line")]
        public void ChangedOrIncompleteCatalogueIsRefused(string _Change, string _Message)
        {
            var doc = XDocument.Load(Shipped);
            switch (_Change)
            {
                case "hash": doc.Root.Descendants("Text").First().Value = "changed"; break;
                case "id": doc.Root.Element("Vlastnosti").SetAttributeValue("ID", "other.xml"); break;
                case "section": doc.Root.Element("Config").Remove(); break;
                case "element": doc.Root.Descendants("AdrMaster").Single().Remove(); break;
            }

            // Every edit except "hash" is rehashed, so the hash check passes and the refusal comes
            // from the edit itself; the message names the missing element's path.
            var ex = Assert.Throws<XmlException>(() => new SV3G(Context, Save(doc, _Change != "hash")));

            Assert.Contains(_Message, ex.Message);
        }

        [Theory]
        [InlineData(15, 0, null, "narrow")]
        [InlineData(50, 0, null, "wide")]
        [InlineData(15, 0, "SW_A", "sw")]
        [InlineData(50, 0, "SW_B", null)]
        [InlineData(50, 0, "SW_C", "wide")]
        [InlineData(15, 7, null, "rights 5")]
        [InlineData(50, 7, null, null)]
        public void NapovedyLookupByRightsAndSW(int _ID, uint _Rights, string _SW, string _Expected)
        {
            // The rights-0 help T holds a wide range 0:100, a narrow range 10:20 inside it, and ID
            // 15 tied to SW_A and SW_B; the rights-5 help T holds only ID 15.
            var doc = XDocument.Load(Shipped);
            doc.Root.Element("Texty").Add(XElement.Parse(
                @"<Napoveda ID='T' ID_Prava='5'><Hodnota ID='15'><Text Lng='EN'>rights 5</Text></Hodnota></Napoveda>"),
                XElement.Parse(@"<Napoveda ID='T' ID_Prava='0'>
                    <Hodnota ID='0:100'><Text Lng='EN'>wide</Text></Hodnota>
                    <Hodnota ID='10:20'><Text Lng='EN'>narrow</Text></Hodnota>
                    <Hodnota ID='15' SW='SW_A, SW_B'><Text Lng='EN'>sw</Text></Hodnota></Napoveda>"));
            var sv3g = new SV3G(Context, Save(doc));

            // Traced cases: 15 lies in both ranges and the narrow one wins; 15 with SW_A picks the
            // SW entry; 50 with SW_B, which the help names, finds nothing, while SW_C, named
            // nowhere, falls back to wide; with rights 7 the rights-5 help answers 15 and nothing
            // answers 50.
            Assert.Equal(_Expected, sv3g.Napovedy.GetHodnota("T", _ID, _Rights, _SW)?.LngText(Languages.ELangID.EN));
        }

        [Theory]
        [InlineData(1, "Ver", -1, "1")]
        [InlineData(1, "Flags", -1, "1010")]
        [InlineData(1, "SN", -1, "V012345")]
        [InlineData(1, "Hex", 0, "CDAB")]
        [InlineData(1, "Dec", 0, "-2")]
        [InlineData(1, "Text", 0, "OK")]
        [InlineData(2, "Date", 0, "2025-12-31")]
        [InlineData(2, "Date", 1, "-")]
        [InlineData(2, "User", 0, "Novak")]
        [InlineData(2, "User", 1, "9")]
        [InlineData(2, "On", 0, "1")]
        [InlineData(2, "On", 1, "0")]
        public void DgnStructureDecodesAndFormatsValues(int _Version, string _Name, int _Record, string _Expected)
        {
            // Builds one Udaj field with offset, range and type attributes and an English text
            // equal to its ID.
            string Udaj(string _ID, int _Offset, int _Rozsah, string _Typ)
                => $"<Udaj ID='{_ID}' Offset='{_Offset}' Rozsah='{_Rozsah}' Typ='{_Typ}'><Text Lng='EN'>{_ID}</Text></Udaj>";
            var sv3g = new SV3G(Context, Shipped);
            var def = new DefStDGN(XElement.Parse(
                "<StDGN ID='2' Vycitavanie='Jednorazovo' ID_prava='0' MaxVelkost='16'><Text Lng='EN'>t</Text>"
                + "<Hlavicka Velkost='4'>" + Udaj("Ver", 0, 1, "Verzia") + Udaj("Flags", 8, 4, "Bit") + Udaj("SN", 2, 2, "SN") + "</Hlavicka>"
                + "<Data ID='1' Velkost='6'>" + Udaj("Hex", 0, 2, "Hex") + Udaj("Dec", 2, 1, "Dec") + Udaj("Text", 3, 2, "ASCII") + "</Data>"
                + "<Data ID='2' Velkost='6'>" + Udaj("Date", 0, 3, "DatumBCD") + Udaj("User", 3, 2, "ID_Uzivatel") + Udaj("On", 40, 1, "Bit") + "</Data>"
                + "</StDGN>"), sv3g);
            // Byte 0 is the version, which the cases pair with Data ID 1 or 2; bytes 2-3 give SN
            // V012345, and byte 1, 0x05, gives Flags 1010 from bit offset 8.
            byte[] header = { (byte)_Version, 0x05, 0x39, 0x30 };
            // Records are six bytes each. In version 2, record 0 has BCD date bytes 31 12 25, user
            // 7, which resolves to its name, and bit 40 (byte 5) set; record 1 has zero date
            // bytes, shown as "-", user 9, which has no name, and bit 40 clear. In version 1, AB
            // CD gives CDAB, FE gives -2 and the text gives "OK".
            byte[] records = _Version == 1
                ? new byte[] { 0xAB, 0xCD, 0xFE, (byte)'O', (byte)'K', 0 }
                : new byte[] { 0x31, 0x12, 0x25, 7, 0, 0x01, 0, 0, 0, 9, 0, 0 };

            Assert.Equal(_Expected, def.Format(_Name, header.Concat(records).ToArray(), _Record, null));
        }
    }
}
