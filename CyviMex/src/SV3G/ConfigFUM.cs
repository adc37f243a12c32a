/*
 * Builds read-only configuration objects from XML elements and resolves their IDs against an SV3G
 * parent that is already loaded. ConfigZar looks up its FUS, its device and its KZ, and throws an
 * element-located exception for any unknown reference. It then builds one ConfigFUM per child
 * element and passes the resolved device down. ConfigFUM finds its FUM from the device ID and Pos,
 * and parses nullable ushort settings in which a trailing asterisk sets an ignore-checksum flag.
 * DefCmdDGN and DefSeqCmdDGN read diagnostic command definitions and ordered command-ID sequences
 * on top of the ID_Texts base parsing.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using BriviNo.Extensions;

namespace CyviMex.SV3G {
    public class ConfigZar {
        public readonly string ID_FUS;
        public readonly string ID_Zar;
        public readonly int ID_KZ;
        public readonly string Type;
        public readonly string Description;

        public readonly FUS FUS;
        public readonly FUS.Device Zar;
        public readonly FUS.KZ KZ;
        public readonly System.Collections.Generic.IReadOnlyList<ConfigFUM> ConfigFUM;

        public ConfigZar(XElement _Element, SV3G _ParentSV3G) {
            // The constructor keeps the concrete List so it can append children at the end, while
            // callers only see it through IReadOnlyList.
            System.Collections.Generic.List <ConfigFUM> ConfigFUMlist = new System.Collections.Generic.List<ConfigFUM>();
            ConfigFUM = ConfigFUMlist;

            ID_FUS = _Element.ThrowIfNoAttribute("ID_FUS").Value;
            // FirstOrDefault takes the first match, so if FUS IDs repeat, the earliest one in the
            // parent's list wins.
            FUS = _ParentSV3G.FUS.FirstOrDefault(x => x.ID.Equals(ID_FUS));
            if (FUS == null) { throw _Element.MakeException("unknown FUS " + ID_FUS); }

            ID_Zar = _Element.ThrowIfNoAttribute("ID_Zar").Value;
            // The device is searched only inside the resolved FUS, so the same ID_Zar under a
            // different FUS does not match.
            Zar = FUS.ZoznZar.FirstOrDefault(x => x.ID.Equals(ID_Zar));
            if (Zar == null) { throw _Element.MakeException("unknown Zar " + ID_FUS + "-" + ID_Zar); }

            ID_KZ = _Element.ThrowIfNotTryParseIntAttribute("ID_KZ");
            // KZ is keyed by the parsed integer in FUS.ZoznKZ; a missing key throws here rather
            // than leaving KZ unset.
            if (!FUS.ZoznKZ.TryGetValue(ID_KZ, out KZ)) { throw _Element.MakeException($"unknown KZ {ID_FUS}-{ID_KZ}"); }

            Type = _Element.ThrowIfNoAttribute("Type").Value.DashToEmpty();
            Description = _Element.ThrowIfNoAttribute("Description").Value.DashToEmpty();

            // Every child receives the resolved device, so its Pos is interpreted relative to that
            // device.
            foreach (XElement ConfigFUMitem in _Element.ThrowIfNoElements("ConfigFUM")) {
                ConfigFUMlist.Add(new ConfigFUM(ConfigFUMitem, Zar, _ParentSV3G));
            }
        }

        public override string ToString() {
            return $"ID_FUS:{ID_FUS}, Type:{Type}, ID_Zar:{ID_Zar}, ID_KZ:{ID_KZ}, Description:{Description}";
        }
    }

    public class ConfigFUM {
        public enum ECfgSpec {
            CfgDiamRS = 1,
            CfgHDV = 2,
            CfgRM2 = 3,
        }

        public readonly string Pos;
        public readonly ushort? CfgA;
        public readonly bool IgnoreChecksumCfgA;
        public readonly ushort? CfgK;
        public readonly bool IgnoreChecksumCfgK;
        public readonly ECfgSpec? CfgSpec;
        public readonly bool IgnoreChecksumCfgSpec;
        public readonly ushort? CfgAStId;
        public readonly ushort? CfgKStId;

        public readonly FUS.Device.FUM FUM;

        public ConfigFUM(XElement _Element, FUS.Device _ParentZar, SV3G _ParentSV3G) {
            Pos = _Element.ThrowIfNoAttribute("Pos").Value.DashToEmpty();
            // For example, device "D1" with Pos "2" looks for FUM "D1-2", and an empty Pos looks
            // for a FUM whose ID is "D1" itself.
            var ID_FUM = string.IsNullOrEmpty(Pos) ? _ParentZar.ID : _ParentZar.ID + "-" + Pos;

            FUM = _ParentZar.ZoznFUM.FirstOrDefault(x => x.ID.Equals(ID_FUM));
            if (FUM == null) { throw _Element.MakeException("FUM " + ID_FUM + " not found in " + _ParentZar.Parent.ID + "-" + _ParentZar.ID); }


            (CfgA, IgnoreChecksumCfgA) = _Element.TryAndReThrowAsXmlException("error processing attribute CfgA", () => {
                var tmp = _Element.ThrowIfNoAttribute("CfgA").Value.DashToEmpty();
                var ignore = false;
                // A trailing "*" is removed and sets the ignore flag, so "1234*" yields CfgA 1234
                // with IgnoreChecksumCfgA true. Conversion failures are rethrown with the
                // attribute-specific message.
                if (tmp.EndsWith("*")) {
                    tmp = tmp.Remove(tmp.Length - 1);
                    ignore = true;
                }
                return (tmp.ConvertToNullable<ushort>(), ignore);
            });

            (CfgK, IgnoreChecksumCfgK) = _Element.TryAndReThrowAsXmlException("error processing attribute CfgK", () => {
                var tmp = _Element.ThrowIfNoAttribute("CfgK").Value.DashToEmpty();
                var ignore = false;
                if (tmp.EndsWith("*")) {
                    tmp = tmp.Remove(tmp.Length - 1);
                    ignore = true;
                }
                return (tmp.ConvertToNullable<ushort>(), ignore);
            });

            // The StId attributes get no asterisk handling, so a trailing "*" reaches the ushort
            // conversion unchanged.
            CfgAStId = _Element.TryAndReThrowAsXmlException("error processing attribute CfgAStId", () => _Element.ThrowIfNoAttribute("CfgAStId").Value.DashToEmpty().ConvertToNullable<ushort>());
            CfgKStId = _Element.TryAndReThrowAsXmlException("error processing attribute CfgKStId", () => _Element.ThrowIfNoAttribute("CfgKStId").Value.DashToEmpty().ConvertToNullable<ushort>());

            // The attribute is read outside the wrapping call, so a missing CfgSpec throws without
            // the "error processing attribute CfgSpec" message.
            var CfgSpecString = _Element.ThrowIfNoAttribute("CfgSpec").Value.DashToEmpty();
            (CfgSpec, IgnoreChecksumCfgSpec) = _Element.TryAndReThrowAsXmlException("error processing attribute CfgSpec", () => {
                var ignore = false;
                if (CfgSpecString.EndsWith("*")) {
                    CfgSpecString = CfgSpecString.Remove(CfgSpecString.Length - 1);
                    ignore = true;
                }
                // If nothing is left after stripping the asterisk, CfgSpec is null, but the ignore
                // flag is still kept.
                if (string.IsNullOrEmpty(CfgSpecString)) {
                    return ((ECfgSpec?)null, ignore);
                } else {
                    // Enum.Parse accepts member names such as "CfgHDV" and also numeric strings. A
                    // number like "7" parses without error, so IsDefined catches it: it only adds
                    // a warning and keeps the undefined value. Unknown names throw and are
                    // wrapped.
                    var value = (ECfgSpec)Enum.Parse(typeof(ECfgSpec), CfgSpecString);
                    if (!Enum.IsDefined(typeof(ECfgSpec), value)) { _ParentSV3G.AddWarning(_Element, "attribute CfgSpec: unknown value " + CfgSpecString); }
                    return ((ECfgSpec?)value, ignore);
                }
            });
        }

        public override string ToString() {
            return "Pos:" + Pos + "(" + FUM.ID + ")";
        }
    }

    public class DefCmdDGN : ID_Texts<int, IntID> {
        public enum ERezim {
            DGN,
            AktivnaDGN
        }

        public readonly ERezim Rezim;
        public readonly uint Rights;
        public readonly bool Restart;
        public readonly int RqDelay;
        public System.Collections.Generic.List<StDGN> Filter;

        public class StDGN : IntID {
            public System.Collections.Generic.List<string> Hlavicka = new System.Collections.Generic.List<string>();
            /// <summary>
            /// Hlavicka is optional. Each ID_Udaj is checked with ThrowIfHasElements before its
            /// text is appended, in document order.
            /// </summary>
            public StDGN(XElement _element) : base(_element) {
                var Hlavickaitem = _element.Element("Hlavicka");
                if (Hlavickaitem != null) {
                    foreach (var Udajitem in Hlavickaitem.Elements("ID_Udaj")) {
                        Udajitem.ThrowIfHasElements();
                        Hlavicka.Add(Udajitem.Value);
                    }
                }
            }
        }

        public DefCmdDGN(XElement _element) : base(_element) {
            // IDs above ushort.MaxValue (65535) are rejected; for example, 70000 throws here.
            if (ID > ushort.MaxValue) { throw _element.MakeException("ID out of range"); }
            var rezim = _element.ThrowIfNoAttribute("Rezim").Value;
            // Enum.TryParse without ignoreCase matches "DGN" or "AktivnaDGN" case-sensitively and
            // also accepts numeric strings.
            if (!Enum.TryParse(rezim, out Rezim)) {
                throw _element.MakeException("invalid value of attribute Rezim(" + rezim + ")");
            }

            Rights = _element.ThrowIfNotTryParseUintAttribute("ID_prava");
            // FUMrestart is optional. When it is absent, Restart stays false; when present, it
            // must parse as a bool.
            var restart = _element.Attribute("FUMrestart");
            if (restart != null && !bool.TryParse(restart.Value, out Restart)) {
                throw _element.MakeException("error parsing attribute FUMrestart");
            }

            // When RqDelay is absent, it stays 0.
            if (_element.Attribute("RqDelay") != null) { RqDelay = _element.ThrowIfNotTryParseIntAttribute("RqDelay"); }

            var fItem = _element.Element("Filter");
            // Filter stays null when there is no Filter element. A Filter element with no StDGN
            // children gives an empty list instead, so callers can tell the two cases apart.
            if (fItem != null) {
                Filter = new System.Collections.Generic.List<StDGN>();
                foreach (var fDGNitem in fItem.Elements("StDGN")) {
                    Filter.Add(new StDGN(fDGNitem));
                }
            }
        }
    }

    public class DefSeqCmdDGN : ID_Texts<int, IntID> {
        public System.Collections.Generic.List<int> ID_CmdDGN = new System.Collections.Generic.List<int>();

        public DefSeqCmdDGN(XElement _element) : base(_element) {
            // Command IDs keep their XML order, and they are not checked here against any
            // DefCmdDGN.
            foreach (var cmditem in _element.ThrowIfNotSingleElement("Zoznam_CmdDGN").ThrowIfNoElements("ID_CmdDGN")) {
                ID_CmdDGN.Add(cmditem.ThrowIfNotTryParseInt(true, true));
            }
        }
    }
}
