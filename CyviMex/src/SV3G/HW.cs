/*
 * Parses a hardware entry with its texts, the ID of its containing family and an optional document
 * list whose names come from element text.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace CyviMex.SV3G {
	public class HW : ID_Texts<string, StrID> {
		public readonly string ID_Rodina;

		public readonly List<Doc> Docs = new List<Doc>(16);

		public HW(XElement _element, string _ID_Rodina) : base(_element) {
			ID_Rodina = _ID_Rodina;
			// Zoznam_Doc is optional; without it Docs stays empty.
			XElement Zoznam_DocE = _element.Element("Zoznam_Doc");
			if (Zoznam_DocE != null) {
				foreach (XElement itemE in Zoznam_DocE.ThrowIfNoElements("Doc")) {
					Docs.Add(new Doc(itemE));
				}
			}
		}

		public class Doc : StrID {
			public readonly string Name;

			public Doc(XElement _element) : base(_element) {
				_element.ThrowIfHasElements();
				Name = _element.Value;
			}
		}
	}
}
