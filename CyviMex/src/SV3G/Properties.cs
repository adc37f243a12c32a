/*
 * Reads a properties element: the author name and creation date from its single Vytvoril child,
 * and a numeric XMLID. Each check here throws an XmlException that names the element path and
 * line.
 */
using System;
using System.Globalization;
using System.Xml.Linq;


using ATM_Lib.BMSP;

namespace CyviMex.SV3G {
	public class Properties : StrID {
		public readonly string Author;
		public readonly DateTime Created;
		public readonly uint XMLID;

		public Properties(XElement _element) : base(_element) {
			XElement VytvorylE = _element.ThrowIfNotSingleElement("Vytvoril");
			XElement DatumE = VytvorylE.ThrowIfNotSingleElement("Datum");
			// With cs: false, Meno must exist but may be empty.
			Author = VytvorylE.ThrowIfNoAttribute("Meno", cs: false).Value;
			// The date must match exactly, such as "2020-01-31 13:45:00", parsed with the
			// invariant culture.
			if(!DateTime.TryParseExact(DatumE.Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out Created)) { throw DatumE.MakeException("error parsing"); }
			// ID_XML must hold uint text with no child elements.
			XMLID = _element.ThrowIfNotSingleElement("ID_XML").ThrowIfNotTryParseUint(true);
		}
	}
}
