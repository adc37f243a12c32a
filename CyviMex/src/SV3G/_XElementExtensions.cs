/*
 * Helpers for reading XML configuration that fail with XmlException messages naming the bad
 * element. Each message carries the element's absolute path and, when available, its line number.
 * The path comes from GetAbsoluteXPath, built from GetRelativeXPath and GetIndexSuffix. The Throw…
 * methods check the shape of child elements and attributes and parse integer values. They return
 * the checked node or value so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CyviMex.SV3G
{
    internal static class _XElementExtensions
    {
        public static string GetAbsoluteXPath(this XElement _element)
        {
            if (_element == null)
                throw new ArgumentNullException("_element");

            // Ancestors() runs from the nearest parent up to the root, so Reverse puts the root
            // first. For b in <root><a/><a><b/></a></root> the result is "/root/a[2]/b".
            return string.Concat(_element.Ancestors().Select(_e => GetRelativeXPath(_e)).Reverse().ToArray()) + GetRelativeXPath(_element);
        }

        public static string MakeExceptionMsg(this XElement _Element, string _ErrorStr)
        {
            IXmlLineInfo lineInfo = _Element;
            // HasLineInfo is true only when the document was loaded with line info, for example
            // LoadOptions.SetLineInfo. Otherwise the line part is left out.
            return "element " + _Element.GetAbsoluteXPath() + " " + (lineInfo.HasLineInfo() ? string.Format("at line {0}", lineInfo.LineNumber) : string.Empty) + ": \n " + _ErrorStr;
        }

        public static XmlException MakeException(this XElement _Element, string _ErrorStr, Exception _InnerException)
        {
            if (_InnerException != null)
                return new XmlException(_Element.MakeExceptionMsg(_ErrorStr), _InnerException);
            return new XmlException(_Element.MakeExceptionMsg(_ErrorStr));
        }

        public static XmlException MakeException(this XElement _Element, string _ErrorStr)
        {
            return _Element.MakeException(_ErrorStr, null);
        }

        /// <summary>
        /// Any exception is wrapped, including XmlExceptions from nested helpers, so an outer call
        /// adds its own path and message while keeping the inner one.
        /// </summary>
        public static T TryAndReThrowAsXmlException<T>(this XElement _Element, string _ErrorStr, Func<T> _Func)
        {
            try
            {
                return _Func();
            }
            catch (Exception e)
            {
                throw _Element.MakeException(_ErrorStr, e);
            }
        }

        /// <summary>
        /// Returns null both for no match and for several matches, so callers cannot tell the two
        /// apart. Only direct children are checked, and enumeration stops after the second match.
        /// </summary>
        public static XElement CheckIfSingleElement(this XElement _element, string _name)
        {
            using (IEnumerator<XElement> en = _element.Elements(_name).GetEnumerator())
            {
                if (!en.MoveNext())
                    return null;
                if (en.MoveNext())
                    return null;
                return en.Current;
            }
        }

        public static XElement ThrowIfNotSingleElement(this XElement _element, string _name)
        {
            using (IEnumerator<XElement> en = _element.Elements(_name).GetEnumerator())
            {
                if (!en.MoveNext())
                    throw _element.MakeException("no " + _name + " elements");
                if (en.MoveNext())
                    throw _element.MakeException("too many " + _name + " elements");
                return en.Current;
            }
        }

        public static IEnumerable<XElement> ThrowIfNoElements(this XElement _element, string _name)
        {
            // Stored in an array so the returned sequence can be enumerated again without
            // re-running the query.
            XElement[] elements = _element.Elements(_name).ToArray();
            if (!elements.Any())
                throw _element.MakeException("no elements " + _name);
            return elements;
        }

        public static XElement ThrowIfHasElements(this XElement _element)
        {
            if (_element.HasElements)
                throw _element.MakeException("unexpected elements");
            return _element;
        }

        public static XAttribute ThrowIfNoAttribute(this XElement _element, string _s, bool cs = false)
        {
            XAttribute attribute = _element.Attribute(_s);
            if (attribute == null)
                throw _element.MakeException("no attribute " + _s);
            // When cs is true an empty value is rejected, but a value of only whitespace still
            // passes.
            if (cs && string.IsNullOrEmpty(attribute.Value))
                throw _element.MakeException("empty attribute " + _s);
            return attribute;
        }

        public static uint ThrowIfNotTryParseUint(this XElement _element, bool _TestNoElements)
        {
            uint value;
            if (!uint.TryParse(_element.GetValueWithoutElements(_TestNoElements), out value))
                throw _element.MakeException("error parsing uint");
            return value;
        }

        public static int ThrowIfNotTryParseInt(this XElement _element, bool cs, bool _TestNoElements = true, bool shex = false)
        {
            int value;
            string text = _element.GetValueWithoutElements(_TestNoElements).Trim();
            // With shex, text starting with 0x is read as hex, e.g. "0x1F" gives 31.
            if (!(shex && text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? int.TryParse(text.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out value)
                : int.TryParse(text, out value)))
                throw _element.MakeException("error parsing int");
            // Hex parsing fills all 32 bits, so "0xFFFFFFFF" gives -1, which this check then
            // rejects when cs is true.
            if (cs && value < 0)
                throw _element.MakeException("int<0");
            return value;
        }

        public static uint ThrowIfNotTryParseUintAttribute(this XElement _element, string _attribute)
        {
            uint value;
            if (!uint.TryParse(_element.ThrowIfNoAttribute(_attribute, false).Value, out value))
                throw _element.MakeException("error parsing uint attribute " + _attribute);
            return value;
        }

        public static int ThrowIfNotTryParseIntAttribute(this XElement _element, string _attribute, bool _NonNegative = false)
        {
            int value;
            if (!int.TryParse(_element.ThrowIfNoAttribute(_attribute, false).Value, out value))
                throw _element.MakeException("error parsing int attribute " + _attribute);
            if (_NonNegative && value < 0)
                throw _element.MakeException("int<0");
            return value;
        }

        /// <summary>
        /// Without the check, only direct text and CDATA children are joined and child elements are
        /// ignored: &lt;v&gt;1&lt;x&gt;2&lt;/x&gt;3&lt;/v&gt; gives "13". With the check, any child
        /// element throws.
        /// </summary>
        private static string GetValueWithoutElements(this XElement _element, bool _TestNoElements)
        {
            if (!_TestNoElements)
                return string.Concat(_element.Nodes().OfType<XText>().Select(_t => _t.Value));
            return _element.ThrowIfHasElements().Value;
        }

        /// <summary>
        /// Positions are 1-based, as in XPath, and are added only when the parent has more than one
        /// child of the same name. The root gets no suffix.
        /// </summary>
        internal static string GetIndexSuffix(XElement _element)
        {
            if (_element.Parent == null)
                return "";

            XElement[] siblings = _element.Parent.Elements(_element.Name).ToArray();
            if (siblings.Length == 1)
                return "";

            int index = 1;
            foreach (XElement sibling in siblings)
            {
                if (ReferenceEquals(sibling, _element))
                    return "[" + index + "]";
                index++;
            }
            // Reached only if the element is not among its parent's same-named children.
            throw new InvalidOperationException("element has been removed from its parent.");
        }

        internal static string GetRelativeXPath(XElement _element)
        {
            if (_element == null)
                throw new ArgumentNullException("_element");
            // Only the local name is used, so namespaces do not appear in the path.
            return "/" + _element.Name.LocalName + GetIndexSuffix(_element);
        }
    }
}
