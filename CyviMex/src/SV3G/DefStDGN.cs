/*
 * Turns an XML definition into byte layouts and then reads named fields out of raw byte buffers.
 * The constructor reads a few attributes and builds one _Header and a list of _Data record
 * layouts. Each layout is an _Udaje dictionary of Udaj decoders, and CreateUdaj picks each
 * decoder's subclass from the Typ attribute. At read time, GetValue, Format and IsDataValid all go
 * through PrepareGetUdaj. For record fields, PrepareGetUdaj uses GetDataDef to pick the layout
 * from the buffer's Verzia value, then computes the base offset. The chosen Udaj checks bounds
 * with IsDataPresent before its subclass decodes bytes at that base offset plus its own Offset.
 */
using BriviNo.Extensions;
using CyviMex.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using static BriviNo.MAP.Languages;

namespace CyviMex.SV3G
{
    /// <summary>
    /// One parsed definition: a header layout, the record layouts that may follow it, and a few
    /// attributes. Every field is readonly, and DataDefs is filled by the constructor.
    /// </summary>
    public class DefStDGN : ID_Texts<int, IntID>
    {
        /// <summary>
        /// Set in the constructor by Enum.TryParse on the attribute of the same name.
        /// </summary>
        public readonly EVycitavanie Vycitavanie;
        /// <summary>
        /// Read from the ID_prava attribute.
        /// </summary>
        public readonly uint Rights;
        /// <summary>
        /// Read from the MaxVelkost attribute.
        /// </summary>
        public readonly uint MaxLen;

        /// <summary>
        /// Header layout. Its Len is the number of bytes before the first record, and it holds the
        /// Verzia field used to pick a record layout.
        /// </summary>
        public readonly _Header Hlavicka;
        /// <summary>
        /// Kept in XML order; the first entry is the fallback in GetDataDef. With no Data elements
        /// the list is empty, and every record-level lookup then throws from PrepareGetUdaj.
        /// </summary>
        public readonly List<_Data> DataDefs = new List<_Data>();

        /// <summary>
        /// Used by the Format overload that takes no language, to read the module's current LangID.
        /// </summary>
        protected readonly SV3G SV3G;

        /// <summary>
        /// Example: with a header Len of 16, a 16-byte buffer gives null, so a buffer holding only
        /// a header cannot resolve any record field.
        /// </summary>
        public _Data GetDataDef(byte[] _DataBytes)
        {
            // The buffer must be longer than the header. With no layouts or a null buffer the
            // result is null.
            if ((DataDefs.Count > 0) && (_DataBytes != null) && (Hlavicka.Len < _DataBytes.Length))
            {
                // DataVersionID is null when the header has no Verzia field, and then the first
                // layout is always used.
                if (Hlavicka.DataVersionID != null)
                {
                    // The Verzia field of the header chooses which record layout to use. When no
                    // layout has a matching ID, the first one is used.
                    int v = Convert.ToInt32(Hlavicka.DataVersionID.GetValue(_DataBytes, 0));
                    // Layouts are scanned in list order, so if two share an ID the earlier one
                    // wins.
                    foreach (var d in DataDefs)
                    {
                        if (d.ID == v)
                            return d;
                    }
                }
                return DataDefs[0];
            }

            // PrepareGetUdaj turns this null into an ArgumentOutOfRangeException for record-level
            // names.
            return null;
        }

        /// <summary>
        /// Shared first step of GetValue, both Format overloads and IsDataValid. It returns the
        /// field decoder and the base offset to add to the field's own Offset. It returns false
        /// only for a null buffer and throws for unknown names. _DataIdx is not checked against the
        /// buffer length; an index past the end is caught later by IsDataPresent, which makes the
        /// callers return null, "" or false.
        /// </summary>
        public bool PrepareGetUdaj(string _ValueName, byte[] _data, int _DataIdx, out Udaj _udaj, out int _DataOffset)
        {
            // Both out values must be set before the early false return.
            _udaj = null;
            _DataOffset = 0;

            // A null buffer is not an error. Each wrapper then returns its empty result: null, ""
            // or false.
            if (_data == null)
                return false;
            // The name is checked only after the buffer, so a null buffer with a null name returns
            // false instead of throwing.
            if (_ValueName == null)
                throw new ArgumentNullException(nameof(_ValueName));

            // A negative index means the name is looked up in the header. Otherwise it is looked
            // up in the record at that index.
            if (_DataIdx < 0)
            {
                // Header fields are looked up in Hlavicka.Udaje, whatever record layout the buffer
                // selects.
                if (!Hlavicka.Udaje.TryGetValue(_ValueName, out _udaj))
                    throw new ArgumentOutOfRangeException(nameof(_ValueName), $"{_ValueName} not found in header struct");

                // Header offsets count from the start of the buffer.
                _DataOffset = 0;
            }
            else
            {
                // The layout depends on this buffer's Verzia value, so the same name can resolve
                // to different fields in different buffers. A buffer no longer than the header
                // also ends in the "not found in data struct" exception, even when the name
                // exists.
                _Data data = GetDataDef(_data);
                if ((data == null) || (!data.Udaje.TryGetValue(_ValueName, out _udaj)))
                    throw new ArgumentOutOfRangeException(nameof(_ValueName), $"{_ValueName} not found in data struct");

                // Records follow the header back to back, all using the layout chosen by the
                // header version. Example: header 16, record 10, index 2 gives offset 36.
                _DataOffset = Hlavicka.Len + (_DataIdx * data.Len);
            }

            return true;
        }

        /// <summary>
        /// The boxed result's type depends on the field type. Bit gives int, Dec gives long, DecU,
        /// Hex and IDHDV give ulong, and the four Udaj_DecU_32 subclasses give uint. ASCII gives
        /// string, DUMP gives byte[], and the date types give DateTime.
        /// </summary>
        public object GetValue(string _ValueName, byte[] _data, int _DataIdx)
        {
            // Null comes back both for a null buffer and for a field that runs past the end of the
            // buffer.
            if (PrepareGetUdaj(_ValueName, _data, _DataIdx, out Udaj udaj, out int DataOffset))
                return udaj.GetValue(_data, DataOffset);

            return null;
        }

        /// <summary>
        /// _SW is passed to the decoder unchanged; of the shown decoders, only Udaj_Napoveda uses
        /// it, for its lookup.
        /// </summary>
        public string Format(string _ValueName, byte[] _data, int _DataIdx, ELangID _langID, string _SW)
        {
            if (PrepareGetUdaj(_ValueName, _data, _DataIdx, out Udaj udaj, out int DataOffset))
                return udaj.Format(_data, DataOffset, _langID, _SW);

            return string.Empty;
        }

        /// <summary>
        /// False for a null buffer or a field beyond the buffer end; otherwise each Udaj subclass
        /// applies its own value check.
        /// </summary>
        public bool IsDataValid(string _ValueName, byte[] _data, int _DataIdx, string _SW)
        {
            if (PrepareGetUdaj(_ValueName, _data, _DataIdx, out Udaj udaj, out int DataOffset))
                return udaj.IsDataValid(_data, DataOffset, _SW);

            return false;
        }

        /// <summary>
        /// Needs SV3G and its ModuleContext to be set, because the language comes from there.
        /// </summary>
        public string Format(string _ValueName, byte[] _data, int _DataIdx, string _SW)
        {
            return Format(_ValueName, _data, _DataIdx, SV3G.ModuleContext.LangID, _SW);
        }

        //

        public DefStDGN
        (
            XElement _element,
            SV3G _SV3G
        )
        :
        base(_element)
        {
            // The ID has to fit in 16 bits.
            if (ID > ushort.MaxValue)
                throw _element.MakeException("ID out of range");

            // The attribute is required. Enum.TryParse here is case-sensitive and also accepts a
            // numeric string.
            string s = _element.ThrowIfNoAttribute(nameof(Vycitavanie)).Value;
            if (!Enum.TryParse(s, out Vycitavanie))
                throw _element.MakeException($"invalid value of attribute {nameof(Vycitavanie)}({s})");

            // Stored before the header and records are built, although those receive _SV3G
            // directly.
            SV3G = _SV3G;

            Rights = _element.ThrowIfNotTryParseUintAttribute("ID_prava");
            MaxLen = _element.ThrowIfNotTryParseUintAttribute("MaxVelkost");
            // The header must be a single Hlavicka child element, and it is built before any
            // record layout.
            Hlavicka = new _Header(_element.ThrowIfNotSingleElement("Hlavicka"), _SV3G);
            // Each Data child becomes a record layout in document order; none at all is accepted
            // here.
            foreach (var e in _element.Elements("Data"))
                DataDefs.Add(new _Data(e, _SV3G));
        }

        //

        public enum EVycitavanie
        {
            Jednorazovo,
            Priebezne
        }

        //

        public abstract class Udaj : ID_Texts<string, StrID>
        {
            /// <summary>
            /// Position from the base offset that PrepareGetUdaj computes. It is counted in bytes,
            /// except in Udaj_Bit, where it counts bits.
            /// </summary>
            public readonly int Offset;
            /// <summary>
            /// Field length in bytes, or in bits for Udaj_Bit. CreateUdaj rejects values below 1,
            /// and each subclass constructor may narrow the range further.
            /// </summary>
            public readonly int Rozsah;
            /// <summary>
            /// Taken from an optional Platnost child element, and -1 when that element is absent.
            /// </summary>
            public readonly int Platnost;

            /// <summary>
            /// Gives the decoders access to ModuleContext and Napovedy.
            /// </summary>
            protected readonly SV3G SV3G;

            /// <summary>
            /// Virtual so that IsDataPresent can measure bit fields in whole bytes.
            /// </summary>
            public virtual int ByteOffset => Offset;
            /// <summary>
            /// IsDataPresent needs ByteOffset + base + ByteRozsah bytes. Example: Offset 4, Rozsah
            /// 2 and base 36 need a buffer of at least 42 bytes.
            /// </summary>
            public virtual int ByteRozsah => Rozsah;

            /// <summary>
            /// Called only after IsDataPresent has passed, so implementations may index the buffer
            /// directly.
            /// </summary>
            protected abstract object GetValueAsObject(byte[] _DataBytes, int _DataOffset);
            protected abstract string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW);

            /// <summary>
            /// The base rule is presence only; subclasses that override this also check the decoded
            /// value.
            /// </summary>
            public virtual bool IsDataValid(byte[] _data, int _DataOffset, string _SW)
                => IsDataPresent(_data, _DataOffset);

            public object GetValue(byte[] _data, int _DataOffset)
            {
                if (!IsDataPresent(_data, _DataOffset))
                    return null;

                return GetValueAsObject(_data, _DataOffset);
            }

            /// <summary>
            /// An absent field formats as an empty string, not as an error.
            /// </summary>
            public string Format(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                if (!IsDataPresent(_data, _DataOffset))
                    return string.Empty;

                return FormatData(_data, _DataOffset, _langID, _SW);
            }

            /// <summary>
            /// Same language source as DefStDGN.Format, so SV3G must be set.
            /// </summary>
            public string Format(byte[] _data, int _DataOffset, string _SW)
            {
                return Format(_data, _DataOffset, SV3G.ModuleContext.LangID, _SW);
            }

            protected Udaj
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_element)
            {
                Offset = _Offset;
                Rozsah = _Rozsah;
                Platnost = _Platnost;

                SV3G = _SV3G;
            }

            /// <summary>
            /// Every decoder relies on this bounds check. GetValue, Format and IsDataValid call it
            /// before any byte is read, so the decoders themselves do not check length.
            /// </summary>
            protected bool IsDataPresent(byte[] _data, int _DataOffset) => (_data != null) && (_data.Length >= (ByteOffset + _DataOffset + ByteRozsah));
        }

        /// <summary>
        /// A field of 1 to 32 bits that may start at any bit position and cross byte boundaries.
        /// </summary>
        public class Udaj_Bit : Udaj
        {
            /// <summary>
            /// Offset and Rozsah of a Bit field count bits, not bytes. The presence check rounds
            /// them to bytes, e.g. offset 13 with 5 bits gives byte 1 and 2 bytes, so bits 16-17
            /// in the next byte are covered.
            /// </summary>
            public override int ByteOffset => Offset / 8;
            public override int ByteRozsah => (Offset % 8 + Rozsah + 7) / 8;

            public Udaj_Bit
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
                // The 32-bit limit keeps the accumulated value within an int.
                if (Rozsah > 32)
                    throw _element.MakeException("Rozsah>32");
            }

            protected override object GetValueAsObject(byte[] _DataBytes, int _DataOffset)
                => GetData(_DataBytes, _DataOffset);

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                // A binary string padded on the left to Rozsah digits. Example: a 5-bit value of 3
                // gives "00011".
                return Convert.ToString(GetData(_data, _DataOffset), 2).PadLeft(Rozsah, '0');
            }

            private int GetData(byte[] _DataBytes, int _DataOffset)
            {
                // Offset is in bits here, while callers supply _DataOffset in bytes.
                _DataOffset = _DataOffset * 8 + Offset;
                // A single bit is read without the loop.
                if (Rozsah == 1)
                {
                    if (_DataBytes.GetBit(_DataOffset))
                        return 1;
                    else
                        return 0;
                }
                else
                {
                    int i = 0;
                    // Bits are read most significant first, so the first bit at the offset ends up
                    // as the top bit of the result. Rozsah is limited to 32 so the value fits in
                    // an int, and at exactly 32 the top bit turns the result negative.
                    for (int k = _DataOffset; k < _DataOffset + Rozsah; k++)
                    {
                        // Shifting before OR-ing builds the value from the first bit down.
                        // Example: bits 1, 0, 1 give 1, then 10, then 101, which is 5.
                        i <<= 1;
                        if (_DataBytes.GetBit(k))
                            i |= 1;
                    }
                    return i;
                }
            }
        }

        /// <summary>
        /// Signed integer of up to 8 bytes, read by the GetInt64 extension with the field's length.
        /// </summary>
        public class Udaj_Dec : Udaj
        {
            public Udaj_Dec
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
                if (_Rozsah > 8)
                    throw _element.MakeException("Rozsah>8");
            }

            protected override object GetValueAsObject(byte[] _DataBytes, int _DataOffset)
                => GetData(_DataBytes, _DataOffset);

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                // "N0" with no culture argument uses the current culture's digit grouping, unlike
                // Udaj_Verzia, which uses the requested language.
                return GetData(_data, _DataOffset).ToString("N0");
            }

            private long GetData(byte[] _DataBytes, int _DataOffset)
            {
                return _DataBytes.GetInt64(_DataOffset + Offset, Rozsah);
            }
        }

        /// <summary>
        /// Unsigned integer of up to 8 bytes. Udaj_Hex and Udaj_IDHDV reuse its reading and change
        /// only formatting or validation.
        /// </summary>
        public class Udaj_DecU : Udaj
        {
            public Udaj_DecU
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
                if (_Rozsah > 8)
                    throw _element.MakeException("Rozsah>8");
            }

            protected override object GetValueAsObject(byte[] _DataBytes, int _DataOffset)
                => GetData(_DataBytes, _DataOffset);

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                return GetData(_data, _DataOffset).ToString("N0");
            }

            /// <summary>
            /// Protected so that derived types can reach the raw value.
            /// </summary>
            protected ulong GetData(byte[] _DataBytes, int _DataOffset)
            {
                return _DataBytes.GetUInt64(_DataOffset + Offset, Rozsah);
            }
        }

        /// <summary>
        /// Reads like Udaj_DecU but formats in hexadecimal.
        /// </summary>
        public class Udaj_Hex : Udaj_DecU
        {
            public Udaj_Hex
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
            }

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                // Upper-case hex with no prefix or padding. Example: 255 gives "FF", and 10 gives
                // "A".
                return GetData(_data, _DataOffset).ToString("X");
            }
        }

        /// <summary>
        /// Reads like Udaj_DecU. Validation and text come from _IntegerTypes, while GetValue still
        /// returns the raw ulong.
        /// </summary>
        public class Udaj_IDHDV : Udaj_DecU
        {
            public Udaj_IDHDV
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
            }

            public override bool IsDataValid(byte[] _data, int _DataOffset, string _SW)
                => IsDataPresent(_data, _DataOffset) && _IntegerTypes.IsValidHdvNum(GetData(_data, _DataOffset));

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                return _IntegerTypes.ToHdvNum(GetData(_data, _DataOffset), false, " ");
            }
        }

        /// <summary>
        /// Common base for unsigned fields of up to 4 bytes that return uint. Each subclass
        /// supplies its own FormatData.
        /// </summary>
        public abstract class Udaj_DecU_32 : Udaj
        {
            public Udaj_DecU_32
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
                if (_Rozsah > 4)
                    throw _element.MakeException("Rozsah>4");
            }

            protected override object GetValueAsObject(byte[] _DataBytes, int _DataOffset)
                => GetData(_DataBytes, _DataOffset);

            protected uint GetData(byte[] _DataBytes, int _DataOffset)
            {
                // GetUInt32 is given the field length, so fields shorter than 4 bytes go through
                // the same call.
                return _DataBytes.GetUInt32(_DataOffset + Offset, Rozsah);
            }
        }

        /// <summary>
        /// The value is formatted by ToVNum.
        /// </summary>
        public class Udaj_SN : Udaj_DecU_32
        {
            public Udaj_SN
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
            }

            public override bool IsDataValid(byte[] _data, int _DataOffset, string _SW)
            {
                if (!IsDataPresent(_data, _DataOffset))
                    return false;

                uint d = GetData(_data, _DataOffset);
                // Valid serial numbers have at most six decimal digits.
                return (d <= 999999);
            }

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                return GetData(_data, _DataOffset).ToVNum();
            }
        }

        /// <summary>
        /// The value is formatted by ToSNum.
        /// </summary>
        public class Udaj_SNum : Udaj_DecU_32
        {
            public Udaj_SNum
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
            }

            public override bool IsDataValid(byte[] _data, int _DataOffset, string _SW)
            {
                if (!IsDataPresent(_data, _DataOffset))
                    return false;

                uint d = GetData(_data, _DataOffset);
                // Zero means no number is set.
                return (0 < d);
            }

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                return GetData(_data, _DataOffset).ToSNum();
            }
        }

        /// <summary>
        /// Besides formatting, a field of this type in the header selects the record layout in
        /// GetDataDef.
        /// </summary>
        public class Udaj_Verzia : Udaj_DecU_32
        {
            public Udaj_Verzia
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
            }

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                // The culture is picked from ValuesCultureInfo by the numeric value of the
                // language ID, so the grouping follows the requested language.
                return GetData(_data, _DataOffset).ToString("N0", ValuesCultureInfo[(int)_langID]);
            }
        }

        /// <summary>
        /// A numeric field whose meaning comes from a lookup in SV3G.Napovedy, keyed by TypText and
        /// the value.
        /// </summary>
        public class Udaj_Napoveda : Udaj_DecU_32
        {
            /// <summary>
            /// The text between the parentheses of the Typ attribute, as cut out by CreateUdaj.
            /// </summary>
            public readonly string TypText;

            public Udaj_Napoveda
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                string _TypText,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
                TypText = _TypText;
            }

            public override bool IsDataValid(byte[] _data, int _DataOffset, string _SW)
            {
                if (!IsDataPresent(_data, _DataOffset))
                    return false;

                uint d = GetData(_data, _DataOffset);
                // Valid only when the lookup finds an entry for this value under the module's
                // Rights and _SW. A null SV3G or Napovedy makes the whole chain null, so the
                // result is false.
                return (SV3G?.Napovedy?.GetHodnota(TypText, (int)d, SV3G.ModuleContext.Rights, _SW) != null);
            }

            /// <summary>
            /// The overridden form always uses the full "number (text)" output.
            /// </summary>
            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
                => FormatData(_data, _DataOffset, _langID, _SW, false);

            /// <summary>
            /// Example: value 3 with texts "A" and "B" gives "3 (A = B)", or just "A = B" when
            /// _DescriptionOnly is true.
            /// </summary>
            public string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW, bool _DescriptionOnly)
            {
                uint d = GetData(_data, _DataOffset);
                // The same lookup as in IsDataValid, so a value that fails validation formats as
                // the bare number.
                var h = SV3G?.Napovedy?.GetHodnota(TypText, (int)d, SV3G.ModuleContext.Rights, _SW);
                if (h != null)
                {
                    string s = h.LngText(_langID);
                    string sL = h.LngTextL(_langID);
                    // Both texts are joined as "s = sL" when both exist. Otherwise whichever one
                    // is not empty is used.
                    string t = string.IsNullOrEmpty(s) ? (string.IsNullOrEmpty(sL) ? string.Empty : sL) : (string.IsNullOrEmpty(sL) ? s : s + " = " + sL);
                    if (_DescriptionOnly)
                        return t;
                    else
                        return $"{d} ({t})";
                }
                else
                {
                    // Without a lookup entry the full form falls back to the raw number, and the
                    // description-only form gives an empty string.
                    return _DescriptionOnly ? string.Empty : d.ToString();
                }
            }
        }

        /// <summary>
        /// The value is resolved to a name through ModuleContext.InterfaceMAP.
        /// </summary>
        public class Udaj_ID_Uzivatel : Udaj_DecU_32
        {
            public Udaj_ID_Uzivatel
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
            }

            public override bool IsDataValid(byte[] _data, int _DataOffset, string _SW)
            {
                if (!IsDataPresent(_data, _DataOffset))
                    return false;

                // Only the low 16 bits of the stored value are used as the user ID. ID 0 is valid
                // even when it has no name.
                ushort i = (ushort)GetData(_data, _DataOffset);
                return (!string.IsNullOrEmpty(SV3G.ModuleContext.InterfaceMAP.GetName(i)) || (i == 0));
            }

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                ushort i = (ushort)GetData(_data, _DataOffset);

                string name = SV3G.ModuleContext.InterfaceMAP.GetName(i);
                // When no name is found, the decimal ID is shown instead of an empty string.
                return (string.IsNullOrEmpty(name) ? i.ToString() : name);
            }
        }

        /// <summary>
        /// Fixed-length text field of Rozsah bytes.
        /// </summary>
        public class Udaj_ASCII : Udaj
        {
            public Udaj_ASCII
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
            }

            protected override object GetValueAsObject(byte[] _DataBytes, int _DataOffset)
                => GetData(_DataBytes, _DataOffset);

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
                => GetData(_data, _DataOffset);

            private string GetData(byte[] _DataBytes, int _DataOffset)
            {
                _DataOffset += Offset;
                // The string does not stop at a zero byte; zero bytes stay in it as '\0'
                // characters, and Encoding.ASCII turns bytes above 0x7F into '?'.
                return Encoding.ASCII.GetString(_DataBytes, _DataOffset, Rozsah);
            }
        }

        /// <summary>
        /// Raw byte field, handed out as a copy or shown as hex.
        /// </summary>
        public class Udaj_DUMP : Udaj
        {
            public Udaj_DUMP
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
            }

            protected override object GetValueAsObject(byte[] _DataBytes, int _DataOffset)
                => GetData(_DataBytes, _DataOffset);

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                // BitConverter gives upper-case hex pairs joined by hyphens, e.g. "0A-1B-FF".
                return BitConverter.ToString(_data, Offset + _DataOffset, Rozsah);
            }

            private byte[] GetData(byte[] _DataBytes, int _DataOffset)
            {
                _DataOffset += Offset;
                // A fresh array, so the caller can change the result without touching the source
                // buffer.
                byte[] res = new byte[Rozsah];

                Array.Copy(_DataBytes, _DataOffset, res, 0, Rozsah);
                return res;
            }
        }

        /// <summary>
        /// Archive timestamp to the minute, stored in 3 or 5 bytes.
        /// </summary>
        public class Udaj_CasArchiv : Udaj
        {
            /// <summary>
            /// This is read once per process, so a process that keeps running across New Year still
            /// resolves 3-byte years against the old year.
            /// </summary>
            protected static readonly int ActualYear = DateTime.Now.Year;

            public Udaj_CasArchiv
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
                // Only the 3-byte packed form and the 5-byte one-byte-per-field form can be
                // decoded.
                if ((Rozsah != 3) && (Rozsah != 5))
                    throw _element.MakeException("CasArchiv: Rozsah!=3 && Rozsah!=5");
            }

            public override bool IsDataValid(byte[] _data, int _DataOffset, string _SW)
            {
                if (!IsDataPresent(_data, _DataOffset))
                    return false;

                // MinValue marks both an empty field and a field that does not form a real date.
                return (!GetData(_data, _DataOffset).Equals(DateTime.MinValue));
            }

            protected override object GetValueAsObject(byte[] _DataBytes, int _DataOffset)
                => GetData(_DataBytes, _DataOffset);

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                DateTime res = GetData(_data, _DataOffset);
                // Empty or impossible dates show as "-".
                return (res.Equals(DateTime.MinValue) ? "-" : res.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            /// <summary>
            /// The defaults below are used only if a branch sets result; otherwise MinValue is
            /// returned.
            /// </summary>
            private DateTime GetData(byte[] _DataBytes, int _DataOffset)
            {
                _DataOffset += Offset;

                int i_Rok = 2000;
                int i_Mesic = 1;
                int i_Den = 1;
                int i_Hodiny = 0;
                int i_Minuty = 0;

                bool result = false;
                if (Rozsah == 3)
                {
                    // All three bytes zero means no timestamp.
                    if ((_DataBytes[_DataOffset] != 0) || (_DataBytes[_DataOffset + 1] != 0) || (_DataBytes[_DataOffset + 2] != 0))
                    {
                        // The 3-byte layout is year(4 bits) month(4) | day(5) hour high 3 bits |
                        // hour low 2 bits minute(6). A month or day of 0, or an hour above 23,
                        // fails when the DateTime is built below.
                        i_Rok = _DataBytes[_DataOffset] >> 4;
                        i_Mesic = _DataBytes[_DataOffset] & 15;
                        i_Den = _DataBytes[_DataOffset + 1] >> 3;
                        // Example: low three bits of the second byte 011 and top two bits of the
                        // third byte 10 give 3 << 2 | 2 = 14 hours.
                        i_Hodiny = ((_DataBytes[_DataOffset + 2] >> 6) | ((_DataBytes[_DataOffset + 1] & 7) << 2));
                        i_Minuty = _DataBytes[_DataOffset + 2] & 63;

                        // The 3-byte form stores only the low 4 bits of the year, so the current
                        // year's upper bits are added. Example: in 2025 a stored 7 gives 2016 + 7
                        // = 2023, while a stored 12 gives 2028, which is later than 2025 and so
                        // becomes 2012.
                        i_Rok += ActualYear & unchecked((int)0xFFFFFFF0);
                        if (i_Rok > ActualYear)
                            i_Rok -= 16;

                        result = true;
                    }
                }
                if (Rozsah == 5)
                {
                    // All five bytes zero means no timestamp.
                    if ((_DataBytes[_DataOffset] != 0) ||
                        (_DataBytes[_DataOffset + 1] != 0) ||
                        (_DataBytes[_DataOffset + 2] != 0) ||
                        (_DataBytes[_DataOffset + 3] != 0) ||
                        (_DataBytes[_DataOffset + 4] != 0))
                    {
                        // The 5-byte form is year-2000, month, day, hour and minute, each in its
                        // own byte. Seconds are always 0.
                        i_Rok = 2000 + _DataBytes[_DataOffset];
                        i_Mesic = _DataBytes[_DataOffset + 1];
                        i_Den = _DataBytes[_DataOffset + 2];
                        i_Hodiny = _DataBytes[_DataOffset + 3];
                        i_Minuty = _DataBytes[_DataOffset + 4];

                        result = true;
                    }
                }

                if (result)
                {
                    try
                    {
                        // The DateTime constructor throws ArgumentOutOfRangeException for
                        // components out of range, such as month 13 or minute 60.
                        return new DateTime(i_Rok, i_Mesic, i_Den, i_Hodiny, i_Minuty, 0);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }

                    // Non-zero bytes that do not form a real date give MinValue, as all-zero bytes
                    // do, so IsDataValid reports them as invalid.
                    return DateTime.MinValue;
                }
                else
                    return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Date stored as packed BCD bytes in the order day, month, year since 2000, then hour,
        /// minute and second for the 6-byte form.
        /// </summary>
        public class Udaj_DatumBCD : Udaj
        {
            public Udaj_DatumBCD
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
                // 2 bytes hold month and year, 3 bytes hold a date, and 6 bytes hold a date and
                // time.
                if ((Rozsah != 2) && (Rozsah != 3) && (Rozsah != 6))
                    throw _element.MakeException($"invalid Rozsah{Rozsah}");
            }

            public override bool IsDataValid(byte[] _data, int _DataOffset, string _SW)
            {
                if (!IsDataPresent(_data, _DataOffset))
                    return false;

                // A MinValue result is still valid when every byte is 0x00 or 0xFF, because that
                // means an empty field. Non-blank bytes that do not form a date are invalid.
                if (GetData(_data, _DataOffset).Equals(DateTime.MinValue))
                    return _data.Skip(_DataOffset + ByteOffset).Take(ByteRozsah).All(x => (x == 0) || (x == 0xFF));
                else
                    return true;
            }

            protected override object GetValueAsObject(byte[] _DataBytes, int _DataOffset)
                => GetData(_DataBytes, _DataOffset);

            protected override string FormatData(byte[] _data, int _DataOffset, ELangID _langID, string _SW)
            {
                DateTime date = GetData(_data, _DataOffset);
                if (date.Equals(DateTime.MinValue))
                    return "-";

                // The text matches the stored precision: month, day or second.
                switch (Rozsah)
                {
                    case 2: return date.ToString("yyyy-MM");
                    case 3: return date.ToString("yyyy-MM-dd");
                    case 6: return date.ToString("yyyy-MM-dd HH:mm:ss");
                    default: return string.Empty;
                }
            }

            /// <summary>
            /// Virtual so that Udaj_Datum can read the same layout from plain binary bytes.
            /// </summary>
            protected virtual int ProcessDateByte(byte b)
            {
                // Packed BCD: 0x59 gives 5*10 + 9 = 59. Nibbles above 9 are not rejected, so 0x1A
                // gives 20.
                return ((b & 15) + ((b >> 4) * 10));
            }

            private DateTime GetData(byte[] _data, int _DataOffset)
            {
                _DataOffset += Offset;

                if ((Rozsah == 2) || (Rozsah == 3) || (Rozsah == 6))
                {
                    // A field made only of 0x00 and 0xFF bytes is treated as empty and yields
                    // MinValue, which FormatData shows as "-".
                    if (_data.Skip(_DataOffset).Take(Rozsah).Any(x => (x != 0) && (x != 0xFF)))
                    {
                        try
                        {
                            if (Rozsah == 2)
                            {
                                // The 2-byte form stores the month first and then the year.
                                int mesic = ProcessDateByte(_data[_DataOffset]);
                                int rok = ProcessDateByte(_data[_DataOffset + 1]) + 2000;

                                // The 2-byte form holds only month and year, so the date is set to
                                // the last day of that month. Example: 0x02 0x24 gives 2024-02-29.
                                return new DateTime(rok, mesic, DateTime.DaysInMonth(rok, mesic));
                            }
                            else
                            {
                                // Day comes first, so 0x15 0x03 0x24 gives 2024-03-15.
                                int den = ProcessDateByte(_data[_DataOffset]);
                                int mesic = ProcessDateByte(_data[_DataOffset + 1]);
                                int rok = ProcessDateByte(_data[_DataOffset + 2]) + 2000;
                                int hodiny = 0, minuty = 0, sekundy = 0;
                                if (Rozsah == 6)
                                {
                                    hodiny = ProcessDateByte(_data[_DataOffset + 3]);
                                    minuty = ProcessDateByte(_data[_DataOffset + 4]);
                                    sekundy = ProcessDateByte(_data[_DataOffset + 5]);
                                }

                                // An impossible value such as day 0x31 in month 0x02 throws and is
                                // turned into MinValue below.
                                return new DateTime(rok, mesic, den, hodiny, minuty, sekundy);
                            }
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                        }
                    }
                }

                // Reached both for blank fields and for bytes that fail date construction.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Same layout and rules as Udaj_DatumBCD, but each byte holds its number directly.
        /// Example: 24 in the year byte gives 2024.
        /// </summary>
        public class Udaj_Datum : Udaj_DatumBCD
        {
            public Udaj_Datum
            (
                int _Offset,
                int _Rozsah,
                int _Platnost,
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_Offset, _Rozsah, _Platnost, _element, _SV3G)
            {
            }

            /// <summary>
            /// Plain binary bytes. The byte order and the 2000 year base are the same as for the
            /// BCD form.
            /// </summary>
            protected override int ProcessDateByte(byte b) => b;
        }

        //

        public class _Udaje : DictionaryID<string, Udaj>
        {
            /// <summary>
            /// Reads the attributes shared by every field type, then chooses the decoder subclass
            /// from Typ. Each subclass constructor then adds its own length limits.
            /// </summary>
            private static Udaj CreateUdaj(XElement _element, SV3G _SV3G)
            {
                int i_Offset = _element.ThrowIfNotTryParseIntAttribute("Offset");
                int i_Rozsah = _element.ThrowIfNotTryParseIntAttribute("Rozsah");

                // A null result here means the Platnost element is absent.
                XElement xE = _element.CheckIfSingleElement("Platnost");
                // When there is no Platnost element the value is -1.
                int i_Platnost = ((xE == null) ? -1 : xE.ThrowIfNotTryParseInt(true, true));

                // Checked before the type is known, so every field type needs a length of at least
                // 1.
                if (i_Rozsah < 1)
                    throw _element.MakeException("Rozsah<1");

                string s = _element.ThrowIfNoAttribute("Typ").Value;
                // A type written in parentheses, e.g. "(Name)", is a lookup field. The text inside
                // the parentheses is the lookup type name, and it must not be empty.
                if ((s.Length > 2) && s.StartsWith("(") && s.EndsWith(")"))
                    return new Udaj_Napoveda(i_Offset, i_Rozsah, i_Platnost, s.Substring(1, s.Length - 2), _element, _SV3G);

                // The match is exact and case-sensitive; any other Typ text throws.
                switch (s)
                {
                    case "ASCII": return new Udaj_ASCII(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "Bit": return new Udaj_Bit(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "CasArchiv": return new Udaj_CasArchiv(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "Datum": return new Udaj_Datum(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "DatumBCD": return new Udaj_DatumBCD(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "Dec": return new Udaj_Dec(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "DecU": return new Udaj_DecU(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "DUMP": return new Udaj_DUMP(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "Hex": return new Udaj_Hex(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "ID_Uzivatel": return new Udaj_ID_Uzivatel(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "IDHDV": return new Udaj_IDHDV(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "SN": return new Udaj_SN(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "SNum": return new Udaj_SNum(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    case "Verzia": return new Udaj_Verzia(i_Offset, i_Rozsah, i_Platnost, _element, _SV3G);
                    default:
                        throw _element.MakeException($"invalid value of attribute Typ({s})");
                }
            }

            /// <summary>
            /// A field dictionary keyed by field name, as PrepareGetUdaj looks fields up with
            /// TryGetValue.
            /// </summary>
            public _Udaje
            (
                XElement _element,
                SV3G _SV3G
            )
            :
            base(8)
            {
                // Each Udaj child element becomes one decoder, in document order.
                foreach (var e in _element.ThrowIfNoElements("Udaj"))
                {
                    Add(CreateUdaj(e, _SV3G));
                }
            }
        }

        //

        public class _Header
        {
            /// <summary>
            /// Length of the header in bytes. Record fields are read only from buffers longer than
            /// this.
            /// </summary>
            public readonly int Len;
            public readonly _Udaje Udaje;
            /// <summary>
            /// The single Verzia field, or null when the header has none.
            /// </summary>
            public readonly Udaj DataVersionID;

            public _Header
            (
                XElement _element,
                SV3G _SV3G
            )
            {
                // Velkost is the header length in bytes. Record offsets start right after it.
                Len = _element.ThrowIfNotTryParseIntAttribute("Velkost");
                Udaje = new _Udaje(_element, _SV3G);
                // Every header field is checked, so a second Verzia anywhere in the header is
                // rejected.
                foreach (var udaj in Udaje)
                {
                    if (udaj.Value is Udaj_Verzia)
                    {
                        // Only one Verzia field is allowed, because it alone is used to choose the
                        // record layout.
                        if (DataVersionID != null)
                            throw _element.MakeException("more than one element of type Verzia");
                        else
                            DataVersionID = udaj.Value;
                    }
                }
            }
        }

        //

        public class _Data : IntID
        {
            /// <summary>
            /// Record stride in bytes. Record N starts at Hlavicka.Len + N * Len.
            /// </summary>
            public readonly int Len;
            public readonly _Udaje Udaje;

            /// <summary>
            /// The ID read by the IntID base is compared with the header's Verzia value in
            /// GetDataDef.
            /// </summary>
            public _Data
            (
                XElement _element,
                SV3G _SV3G
            )
            :
            base(_element)
            {
                Len = _element.ThrowIfNotTryParseIntAttribute("Velkost");
                Udaje = new _Udaje(_element, _SV3G);
            }
        }
    }
}
