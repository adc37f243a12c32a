/*
 * Builds one software entry from an XML element: the base constructor reads the element first,
 * then four child values are read, the ID is checked against NazSW and VerSW, and two optional
 * lists of integers are filled.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace CyviMex.SV3G
{
    public class SW : ID_Texts<string, StrID>
    {
        public readonly string ID_Rodina;
        public readonly string NazSW;
        public readonly uint VerSW;
        public readonly string Procesor;

        public readonly List<int> Zoznam_StDGN = new List<int>(16);
        public readonly List<int> Zoznam_CmdDGN = new List<int>(16);

        public SW(XElement _element)
            : base(_element)
        {
            ID_Rodina = _element.ThrowIfNotSingleElement("ID_Rodina").ThrowIfHasElements().Value;

            NazSW = _element.ThrowIfNotSingleElement("NazSW").ThrowIfHasElements().Value;

            VerSW = _element.ThrowIfNotSingleElement("VerSW").ThrowIfNotTryParseUint(true);

            Procesor = _element.ThrowIfNotSingleElement("Procesor").ThrowIfHasElements().Value;

            // The ID must equal NazSW, an underscore and VerSW in decimal; for example, NazSW
            // "ABC" with VerSW 12 needs ID "ABC_12", otherwise an exception is thrown.
            if (!ID.Equals(NazSW + '_' + VerSW))
                throw _element.MakeException("inconsistent ID, NazSW, VerSW: " + ID + "!=" + NazSW + '_' + VerSW);

            // When this element is absent, its list stays empty; otherwise its items are added in
            // document order.
            XElement z = _element.Element("Zoznam_StDGN");
            if (z != null)
                foreach (XElement u in z.ThrowIfNoElements("ID_StDGN"))
                    Zoznam_StDGN.Add(u.ThrowIfNotTryParseInt(true, true));

            z = _element.Element("Zoznam_CmdDGN");
            if (z != null)
                foreach (XElement u in z.ThrowIfNoElements("ID_CmdDGN"))
                    Zoznam_CmdDGN.Add(u.ThrowIfNotTryParseInt(true, true));
        }
    }
}
