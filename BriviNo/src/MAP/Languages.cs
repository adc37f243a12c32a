using System;
using System.Globalization;
using System.Threading;

namespace BriviNo.MAP
{
	/// <summary>
	/// The languages of a module: the default one, the supported ones and the chosen one.
	/// </summary>
	public class Languages
	{
		/// <summary>
		/// The values index ValuesCultureInfo.
		/// </summary>
		public enum ELangID
		{
			CZ,
			EN,
			DE,
			SK,
			PL,
			RU
		}

		public static readonly CultureInfo[] ValuesCultureInfo =
		{
			new CultureInfo("cs-CZ"),
			new CultureInfo("en-US"),
			new CultureInfo("de-DE"),
			new CultureInfo("sk-SK"),
			new CultureInfo("pl-PL"),
			new CultureInfo("ru-RU")
		};

		public readonly ELangID Default;
		public readonly ELangID[] Supported;
		private ELangID _ID;

		public Languages(ELangID _Default, ELangID[] _Supported)
		{
			Default = _Default;
			Supported = _Supported;
			_ID = _Default;
		}

		/// <summary>
		/// A language the module does not support selects the default one.
		/// </summary>
		public ELangID ID
		{
			get => _ID;
			set => _ID = Array.IndexOf(Supported, value) >= 0 ? value : Default;
		}

		public void SetThreadLanguage()
		{
			Thread.CurrentThread.CurrentUICulture = ValuesCultureInfo[(int)ID];
		}

		public void SetDefaultThreadLanguage()
		{
			Thread.CurrentThread.CurrentUICulture = ValuesCultureInfo[(int)Default];
		}
	}
}
