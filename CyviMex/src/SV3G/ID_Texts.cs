/*
 * Supplies shared base classes for the XML model: ID holders read from an ID attribute, variants
 * that also keep a parent reference, and Texts, which stores per-language strings. ID_Texts
 * combines the two by creating its ID object by reflection from the same element that Texts reads,
 * so that element must satisfy both. Lookups fall back to another language when the requested one
 * has no text.
 */
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

using MAP = BriviNo.MAP;

namespace CyviMex.SV3G {
	public class StrID : BaseID<string> {
		public StrID(XElement _Element) : base(_Element.ThrowIfNoAttribute("ID", cs: true).Value) { }
	}
	
	public class IntID : BaseID<int> {
		public IntID(XElement _Element) : base(_Element.ThrowIfNotTryParseIntAttribute("ID", true)) {	}
	}
	
	public class StrIDParent<TParent> : StrID, IParent<TParent> {
		private readonly TParent _Parent;
		public StrIDParent(TParent _P, XElement _Element) : base(_Element) {
			_Parent = _P;
		}

		public TParent Parent => _Parent;
	}

	public class UintIDParent<TParent> : IntID, IParent<TParent> {
		private readonly TParent _Parent;
		public UintIDParent(TParent _P, XElement _Element) : base(_Element) {
			_Parent = _P;
		}

		public TParent Parent => _Parent;
	}
	
	public class ID_Texts<T_ID, T_IID> : Texts, IID<T_ID> where T_IID : BaseID<T_ID> {
		private T_IID _ID;

		public ID_Texts(XElement _Element) : base(_Element) {
			try {
				// Activator wraps constructor exceptions in TargetInvocationException; an inner
				// exception of exactly type XmlException is rethrown on its own so callers see the
				// parse error, anything else is rethrown still wrapped.
				_ID = (T_IID)System.Activator.CreateInstance(typeof(T_IID), _Element);
			} catch (TargetInvocationException exc) {
				if(exc.InnerException != null && exc.InnerException.GetType() == typeof(XmlException)) {
					throw exc.InnerException;
				} else {
					throw;
				}
			}
		}

		public T_ID ID => _ID.ID;

		public override string ToString() { return string.Format("ID:{0}", ID); }
	}
	
	public class ID_TextsParent<T_ID, T_IID, TParent> : ID_Texts<T_ID, T_IID>, IParent<TParent> where T_IID : BaseID<T_ID> {
		private readonly TParent _Parent;
		public ID_TextsParent(TParent _P, XElement _Element) : base(_Element) {
			_Parent = _P;
		}

		public TParent Parent => _Parent;
	}

	public class TextsParent<TParent> : Texts, IParent<TParent> {
		private readonly TParent _Parent;
		public TextsParent(TParent _P, XElement _Element) : base(_Element) {
			_Parent = _P;
		}

		public TParent Parent => _Parent;
	}

	public class Texts {
		/// <summary>
		/// One slot per ELangID, indexed by the enum's integer value; TextL strings go in the
		/// second array.
		/// </summary>
		private readonly string[] _txt = new string[6];
		private readonly string[] _txtL = new string[6];

		public Texts(XElement _Element) {
			foreach (XElement item in _Element.ThrowIfNoElements("Text")) {
				item.ThrowIfHasElements();
				string ID = item.ThrowIfNoAttribute("Lng", true).Value;
				if(!System.Enum.TryParse(ID, true, out MAP.Languages.ELangID id) || !System.Enum.IsDefined(typeof(MAP.Languages.ELangID), id)) {
					throw item.MakeException("unexpected Lng attribute value (" + ID + ")");
				}
				_txt[(int)id] = item.Value;
			}

			// Runs after every Text is read, so a TextL only needs a Text in the same language
			// somewhere in the element, not before it.
			foreach (XElement item in _Element.Elements("TextL")) {
				item.ThrowIfHasElements();
				string ID = item.ThrowIfNoAttribute("Lng", true).Value;
				if(!System.Enum.TryParse(ID, true, out MAP.Languages.ELangID id) || !System.Enum.IsDefined(typeof(MAP.Languages.ELangID), id)) {
					throw item.MakeException("unexpected Lng attribute value (" + ID + ")");
				}
				if(string.IsNullOrEmpty(_txt[(int)id])) {
					throw item.MakeException("no Text for TextL");
				}
				_txtL[(int)id] = item.Value;
			}
		}

		/// <summary>
		/// Returns the text at the index if non-empty, else the first non-empty text in enum order,
		/// else null; with only index 2 filled, asking for index 0 returns the index 2 text.
		/// </summary>
		private string TextLookup(string[] _texts, uint _idx) {
			if(!string.IsNullOrEmpty(_texts[_idx])) {
				return _texts[_idx];
			} else {
				foreach (string txt in _texts) if (!string.IsNullOrEmpty(txt)) {
					return txt;
				}
			}
			return null;
		}
		
		public string LngText(MAP.Languages.ELangID _langID) { return TextLookup(_txt, (uint)_langID); }

		public string LngTextL(MAP.Languages.ELangID _langID) { return TextLookup(_txtL, (uint)_langID); }
	}
}
