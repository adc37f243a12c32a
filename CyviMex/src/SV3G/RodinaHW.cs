/*
 * Parses a hardware family, building each HW child with the family ID and keying it by the HW's
 * own ID.
 */
using System.Xml.Linq;

using ATM_Lib.BMSP;

namespace CyviMex.SV3G {
	public class RodinaHW : StrID {
		public readonly DictionaryID<string, HW> ModHW = new DictionaryID<string, HW>(8);

		public RodinaHW(XElement _element) : base(_element) {
			foreach (XElement itemE in _element.ThrowIfNoElements("HW")) {
				ModHW.Add(new HW(itemE, ID));
			}
		}
	}
}
