/*
 * Holds per-module metadata read from the module assembly's attributes, plus runtime settings
 * supplied later through InitModule. Each instance registers itself in a static map keyed by
 * assembly. GetIModuleContext can then find the context of whichever module's code is on the
 * current call stack. InitModule must run before LogException, which reports through InterfaceMAP.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BriviNo.Extensions;
using System.Diagnostics;

namespace BriviNo.MAP.MAP_Module
{
	public class ModuleContext : IModuleContext
	{
		/// <summary>
		/// Filled by the constructor; Dictionary.Add throws if a second context is built for the
		/// same assembly.
		/// </summary>
		private static readonly Dictionary<Assembly, ModuleContext> Items = new Dictionary<Assembly, ModuleContext>();
		public readonly Languages Languages;
		public Languages.ELangID LangID => Languages.ID;
		public InterfaceMAP InterfaceMAP { get; private set; }
		public ushort PC_ID { get; private set; }
		public uint Rights { get; private set; }
		public VersionMAP VersionMAP { get; }
		public string VersionStr { get; }
		public string Version
			=> $"{VersionMAP.Major}.{VersionMAP.Minor}.{VersionStr}{(VersionMAP.Modified == 0 ? "" : "#")}";
		public string Name { get; }
		public string Copyright { get; }
		public FormBase MainForm { get; set; }
		public Icon TalmenexIcon { get; set; }
		public Bitmap TalmenexBitmap { get; set; }
		public bool DesignMode { get; set; } = true;

		public ModuleContext(Assembly _ModuleAssembly)
		{
			// GetCustomAttribute returns null when the attribute is absent, so each attribute read
			// here must exist on the assembly or construction throws.
			ModuleVersionAttribute ModuleVersionAttribute = _ModuleAssembly.GetCustomAttribute<ModuleVersionAttribute>();
			VersionMAP = new VersionMAP
			{
				Major = (uint)ModuleVersionAttribute.Version.Major,
				Minor = (uint)ModuleVersionAttribute.Version.Minor,
				Revision = (uint)ModuleVersionAttribute.Version.Build,
				Modified = (uint)ModuleVersionAttribute.Version.Revision,
			};
			VersionStr = ModuleVersionAttribute.VersionStr;
			AssemblyCopyrightAttribute AssemblyCopyrightAttribute =
				_ModuleAssembly.GetCustomAttribute<AssemblyCopyrightAttribute>();
			Copyright = AssemblyCopyrightAttribute.Copyright;
			SupportedLanguagesAttribute SupportedLanguagesAttribute =
				_ModuleAssembly.GetCustomAttribute<SupportedLanguagesAttribute>();
			Languages = new Languages(SupportedLanguagesAttribute.Default, SupportedLanguagesAttribute.Supported);
			AssemblyTitleAttribute AssemblyTitleAttribute =
				_ModuleAssembly.GetCustomAttribute<AssemblyTitleAttribute>();
			Name = AssemblyTitleAttribute.Title;
			Items.Add(_ModuleAssembly, this);
		}
		public void InitModule(InterfaceMAP _I, ushort _PC_ID, uint _Rights)
		{
			InterfaceMAP = _I;
			PC_ID = _PC_ID;
			Rights = _Rights;
			// A zero handle from the host means none was supplied, so the embedded resource is
			// used instead.
			TalmenexIcon = InterfaceMAP.iconTalmenex != IntPtr.Zero
				? Icon.FromHandle(InterfaceMAP.iconTalmenex)
				: Properties.Resources.iconTalmenex;
			TalmenexBitmap = InterfaceMAP.bitmapTalmenex != IntPtr.Zero
				? Image.FromHbitmap(InterfaceMAP.bitmapTalmenex)
				: Properties.Resources.bitmapTalmenex;
		}
		public static IModuleContext GetIModuleContext()
		{
			StackFrame[] Stack = new StackTrace().GetFrames();
			if (Stack != null)
			{
				// Frames run from the innermost call outward, so the nearest registered assembly
				// on the stack wins; null means no registered module code is calling.
				foreach (StackFrame Frame in Stack)
				{
					Assembly Assembly = Frame.GetMethod().DeclaringType?.Assembly;
					if (Assembly != null && Items.TryGetValue(Assembly, out ModuleContext MC))
						return MC;
				}
			}
			return null;
		}
		public void SetThreadLanguage()
		{
			Languages.SetThreadLanguage();
		}
		public void LogException(string _Msg, Exception _E)
		{
			InterfaceMAP.LogNewLineStr(Name + ": " + (string.IsNullOrEmpty(_Msg) ? "Exception" : _Msg) + ".\n # " +
									   _E.MakeLogString(true));
		}
		public void SafeCloseMainForm()
		{
			FormBase F = MainForm;
			// The lambda reads MainForm again when it runs, since it may have been cleared between
			// this check and the invoke.
			if (F != null)
				F.SafeInvoke(() => MainForm?.Close(), false, true);
		}
	}
}
