/*
 * Builds, from one FUS XML element, a tree of devices, their FUM entries and each FUM's addresses,
 * plus a set of KZ entries keyed by integer ID. Devices are parsed first because each KZ
 * constructor scans every FUM of every device through GetAllFUM and keeps the FUMs that have
 * exactly one address pointing at that KZ. Children keep a reference to their parent, which
 * FullName uses to build names such as "F1-D2: M3" for FUS F1, device D2 and FUM M3.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using ATM_Lib.BMSP;

namespace CyviMex.SV3G {
	public class FUS : ID_Texts<string ,StrID> {
		public readonly DictionaryID<int, KZ> ZoznKZ = new DictionaryID<int, KZ>(8);
		public readonly List<Device> ZoznZar = new List<Device>(16);

		/// <summary>
		/// Yields FUMs device by device in list order; it is lazy, so it reads ZoznZar when
		/// enumerated, not when called.
		/// </summary>
		private IEnumerable<Device.FUM> GetAllFUM() {
			foreach (Device Zar in ZoznZar) {
				foreach (Device.FUM FUM in Zar.ZoznFUM) {
					yield return FUM;
				}
			}
		}

		public FUS(XElement _element) : base(_element) {
			foreach (XElement itemE in _element.ThrowIfNotSingleElement("ZoznZar").ThrowIfNoElements("Zar")) {
				ZoznZar.Add(new Device(this, itemE));
			}
			foreach (XElement itemE in _element.ThrowIfNotSingleElement("Kom").ThrowIfNoElements("KZ")) {
				ZoznKZ.Add(new KZ(this, itemE));
			}
		}

		public class KZ : ID_TextsParent<int, IntID, FUS> {
			public readonly byte AdrMaster;
			public readonly uint KomRych;
			public readonly uint BMSP;
			public readonly AddrFUM[] AddrsFUM;

			public KZ(FUS _P, XElement _element) : base(_P, _element) {
				int AdrMaster_ = _element.ThrowIfNotSingleElement("AdrMaster").ThrowIfNotTryParseInt(cs: true, shex: true);
				// The parsed value is checked with NodeID.IsMaster before the byte cast, so
				// AdrMaster always passes that check.
				if (!NodeID.IsMaster(AdrMaster_)) {
					throw _element.MakeException("out of range: not BMSP Master NodeID");
				} else {
					AdrMaster = (byte)AdrMaster_;
				}
				KomRych = _element.ThrowIfNotSingleElement("KomRych").ThrowIfNotTryParseUint(true);
				BMSP = _element.ThrowIfNotSingleElement("BMSP").ThrowIfNotTryParseUint(true);
				if (BMSP != 1 && BMSP != 2) {
					throw _element.MakeException("out of range: BMSP version != 1 || 2");
				}
				// A FUM with zero or several addresses for this KZ is left out; with exactly one,
				// that address is paired with the FUM.
				AddrsFUM = (from item in Parent.GetAllFUM() where item.Addreses.Count(_adr => _adr.ID_KZ == ID) == 1 select new AddrFUM(item.Addreses.First(_adr => _adr.ID_KZ == ID), item)).ToArray();
			}

			public class AddrFUM {
				public readonly Device.FUM.Address Address;
				public readonly Device.FUM FUM;

				public AddrFUM(Device.FUM.Address _Address, Device.FUM _FUM) {
					Address = _Address;
					FUM = _FUM;
				}

				public override string ToString() { return string.Format("{0}: {1}", FUM.ID, Address); }
			}
		}

		public class Device : StrIDParent<FUS> {
			public string FullName => Parent.ID + "-" + ID;

			public readonly List<FUM> ZoznFUM = new List<FUM>(16);

			public Device(FUS _P, XElement _element) : base(_P, _element) {
				foreach (XElement itemE in _element.ThrowIfNoElements("FUM")) {
					ZoznFUM.Add(new FUM(this, itemE));
				}
			}

			public class FUM : ID_TextsParent<string, StrID, Device> {
				public readonly uint Rights;

				public string FullName => Parent.FullName + ": " + ID;

				public readonly List<Address> Addreses = new List<Address>(16);

				public FUM(Device _P, XElement _element) : base(_P, _element) {
					foreach (XElement itemE in _element.ThrowIfNotSingleElement("Kom").ThrowIfNoElements("Adr")) {
						Addreses.Add(new Address(itemE));
					}

					Rights = _element.ThrowIfNotTryParseUintAttribute("ID_prava");
				}

				/// <summary>
				/// Linear scan returning the first address whose ID_KZ matches, or null when none
				/// does.
				/// </summary>
				public Address GetAdr(int _ID_KZ) {
					foreach (Address Adr in Addreses) {
						if (Adr.ID_KZ == _ID_KZ) {
							return Adr;
						}
					}
					return null;
				}

				public class Address {
					public readonly int ID_KZ;
					public readonly int ID_KL;
					public readonly byte NodeID;
					public readonly byte NodeID_SlaveMode;

					public Address(XElement _element) {
						ID_KZ = _element.ThrowIfNotTryParseIntAttribute("ID_KZ", true);
						ID_KL = _element.ThrowIfNotTryParseIntAttribute("ID_KL", true);
						uint NodeID_ = _element.ThrowIfNotTryParseUint(false);
						// Values above 255 are rejected before the byte cast instead of wrapping
						// around.
						if (NodeID_ > 255) { throw _element.MakeException("out of range"); } else { NodeID = (byte)NodeID_; }
						// Stays NodeID.Invalid unless this address is a master node and has a
						// SlaveMod child.
						NodeID_SlaveMode = ATM_Lib.BMSP.NodeID.Invalid;
						if (ATM_Lib.BMSP.NodeID.IsMaster(NodeID) && _element.Elements("SlaveMod").Any()) {
							XElement XE = _element.ThrowIfNotSingleElement("SlaveMod");
							NodeID_ = XE.ThrowIfNotTryParseUint(true);
							if (NodeID_ > 255) { throw XE.MakeException("out of range"); } else { NodeID_SlaveMode = (byte)NodeID_; }
						}
					}
					public override string ToString() {
						return string.Format("KZ{0}, KL{1}: {2} ({3})", ID_KZ, ID_KL, NodeID, NodeID_SlaveMode);
					}
				}
			}
		}
	}
}
