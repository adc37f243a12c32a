using System;
using System.Drawing;

namespace BriviNo.MAP.MAP_Module
{
	/// <summary>
	/// What a module knows of itself and of the host that loaded it.
	/// </summary>
	public interface IModuleContext
	{
		string Name { get; }
		ushort PC_ID { get; }
		string VersionStr { get; }
		string Version { get; }
		VersionMAP VersionMAP { get; }
		string Copyright { get; }
		bool DesignMode { get; }
		FormBase MainForm { get; }
		Languages.ELangID LangID { get; }
		uint Rights { get; }
		InterfaceMAP InterfaceMAP { get; }
		Icon TalmenexIcon { get; }
		Bitmap TalmenexBitmap { get; }
		void LogException(string _Msg, Exception _E);
		void SafeCloseMainForm();
		void SetThreadLanguage();
	}
}
