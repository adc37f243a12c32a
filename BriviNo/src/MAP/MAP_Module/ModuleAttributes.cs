/*
 * Assembly-level attributes that carry a module's version and its language set; the constructors
 * only store their arguments.
 */
using System;

namespace BriviNo.MAP.MAP_Module
{
	/// <summary>
	/// The module's version, read by ModuleContext; Revision of Version marks a modified build.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class ModuleVersionAttribute : Attribute
	{
		public Version Version { get; }
		public string VersionStr { get; }

		public ModuleVersionAttribute(string _Version, string _VersionStr)
		{
			Version = new Version(_Version);
			VersionStr = _VersionStr;
		}
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public class SupportedLanguagesAttribute : Attribute
	{
		public Languages.ELangID Default { get; }
		public Languages.ELangID[] Supported { get; }

		/// <summary>
		/// Because of params, listing no supported languages yields an empty array, not null.
		/// </summary>
		public SupportedLanguagesAttribute(Languages.ELangID _Default, params Languages.ELangID[] _Supported)
		{
			Default = _Default;
			Supported = _Supported;
		}
	}
}
