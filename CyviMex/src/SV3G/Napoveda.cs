/*
 * Holds help values grouped by help ID and rights level and finds the one for a numeric value.
 * Each Napoveda lists value ranges, shared or tied to named SW keys; GetHodnota picks the Napoveda
 * with the highest rights level the caller's rights reach, then the narrowest range containing the
 * value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CyviMex.SV3G {
	public class Napovedy : Dictionary<string, List<Napoveda>> {
		public Napoveda.Hodnota GetHodnota(string _NapovedaID, int _HodnotaID, uint _Rights, string _SW) {
			Napoveda.Hodnota result = null;
			if (TryGetValue(_NapovedaID, out Napoveda itemN, _Rights)) {
				result = itemN.Search(_HodnotaID, _SW);
			}
			return result;
		}

		internal void Add(Napoveda _Napoveda) {
			if(!TryGetValue(_Napoveda.ID, out List<Napoveda> itemL)) {
				Add(_Napoveda.ID, new List<Napoveda> { _Napoveda });
			} else {
				itemL.Add(_Napoveda);
				// Keeps each list in ascending ID_Prava order, which TryGetValue relies on when it
				// takes the last match.
				itemL.Sort((item1, item2) => item1.ID_Prava - item2.ID_Prava);
			}
		}

		public bool TryGetValue(string _ID, out Napoveda _item, uint _Rights) {
			if (_ID != null && TryGetValue(_ID, out List<Napoveda> ItemL) && ItemL.Count > 0) {
				// Picks the highest ID_Prava not above _Rights: with levels 0, 5, 10 and rights 7
				// it returns the level 5 entry; rights below every level give false.
				_item = ItemL.LastOrDefault(x => _Rights >= x.ID_Prava);
				return _item != null;
			}
			_item = null;
			return false;
		}
	}

	public class Napoveda : StrID	{
		public readonly int ID_Prava;

		public class Hodnota : ID_Texts<string, StrID> {
			public readonly uint Min;
			public readonly uint Max;

			public Hodnota(XElement _Element) : base(_Element) {
				// ID is a single value "5" (Min = Max = 5) or a range "3:7" (Min 3, Max 7); a
				// leading colon fails parsing, as does Max below Min.
				int separatorIndex = ID.IndexOf(':');
				if(separatorIndex < 1) {
					if(!uint.TryParse(ID, out Min)) { throw _Element.MakeException("error parsing ID"); }
					Max = Min;
				} else {
					if(!uint.TryParse(ID.Substring(0, separatorIndex), out Min)) { throw _Element.MakeException("error parsing ID"); }
					if(!uint.TryParse(ID.Substring(separatorIndex+1), out Max) || Max < Min ) { throw _Element.MakeException("error parsing ID"); }
				}
			}

			public string FormatRange() {
				if(Min != Max) {
					return string.Format("{0}-{1}", Min, Max);
				} else {
					return Min.ToString();
				}
			}

			public override string ToString() { return FormatRange(); }
		}

		private readonly Hodnoty HodnotyDefault = new Hodnoty();
		private readonly Dictionary<string, Hodnoty> HodnotySW = new Dictionary<string, Hodnoty>(64);

		public Napoveda(XElement _element) :	base(_element) {
			ID_Prava = _element.ThrowIfNotTryParseIntAttribute("ID_Prava", true);
			foreach(XElement item in _element.ThrowIfNoElements("Hodnota")) {
				string sw = item.Attribute("SW")?.Value;
				if(string.IsNullOrEmpty(sw)) {
					HodnotyDefault.Add(item);
					continue;
				}
				// An element with SW "A, B" is added under both A and B; keys that are empty after
				// trimming are skipped.
				foreach (string key in sw.Split(',')) {
					string clearedKey = key.Trim();
					if(string.IsNullOrEmpty(clearedKey)) continue;
					if (HodnotySW.TryGetValue(clearedKey, out Hodnoty values)) {
						values.Add(item);
					} else {
						HodnotySW.Add(clearedKey, new Hodnoty(new Hodnota(item)));
					}
				}
			}
		}
		internal Hodnota Search(int _ID, string _SW) {
			// When _SW has its own set, only that set is searched, with no fallback to the default
			// values.
			if (!string.IsNullOrEmpty(_SW) && HodnotySW.TryGetValue(_SW, out Hodnoty HodnotyValue)) {
				return HodnotyValue.Search(_ID);
			}
			return HodnotyDefault.Search(_ID);
		}

		public override string ToString() { return string.Format("ID:{0}, Rights:{1}", ID, ID_Prava); }

		private class Hodnoty {
			private readonly List<Hodnota> Items;

			public Hodnoty() {	Items = new List<Hodnota>(256); }

			public Hodnoty(Hodnota _NewItem) { Items = new List<Hodnota>(256) { _NewItem }; }

			public void Add(XElement _XItem) {
				Hodnota NewItem = new Hodnota(_XItem);
				if(Items.FindIndex(x => x.Max == NewItem.Max && x.Min == NewItem.Min) >= 0) { throw _XItem.MakeException("Duplicite element Hodnota " + NewItem.FormatRange()); }
				Items.Add(NewItem);
			}
			
			public Hodnota Search(int _ID) {
				uint BestDiff = uint.MaxValue;
				Hodnota Best = null;
				foreach(Hodnota hv in Items) {
					// The int ID and uint bounds compare as long, so a negative ID matches no
					// range.
					if( hv.Min <= _ID && _ID <= hv.Max) {
						// Keeps the narrowest range, the first one on ties: for ID 15 among 0-100
						// and 10-20 it returns 10-20; a single-value range ends the scan.
						if(BestDiff > hv.Max - hv.Min) { Best = hv; BestDiff = hv.Max - hv.Min; if(BestDiff == 0) { break; } }
					}
				}
				return Best;
			}
		}
	}
}
