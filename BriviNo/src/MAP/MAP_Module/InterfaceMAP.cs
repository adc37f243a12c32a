using System;
using System.Runtime.InteropServices;

namespace BriviNo.MAP.MAP_Module
{
	/// <summary>
	/// The services the host hands to a module in InitModule.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class InterfaceMAP
	{
		public delegate string DGetName(ushort _PC_ID);
		public delegate void DLogStr(string _Str);
		public delegate void DRunAcrobat(string _DocName);

		public DGetName GetName;
		public DLogStr LogStr;
		public DRunAcrobat RunAcrobat;
		public IntPtr iconTalmenex;
		public IntPtr bitmapTalmenex;

		/// <summary>
		/// Writes the text through LogStr on a new line of the host's log.
		/// </summary>
		public void LogNewLineStr(string _Str)
		{
			LogStr(Environment.NewLine + _Str);
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public class VersionMAP
	{
		public uint Major;
		public uint Minor;
		public uint Revision;
		public uint Modified;
	}
}
