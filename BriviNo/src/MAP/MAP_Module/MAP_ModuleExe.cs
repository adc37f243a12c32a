/*
 * Validates the command line a host passes to the module and builds the InterfaceMAP callbacks the
 * module uses. With no arguments it prints the version and returns false. Otherwise it expects
 * five arguments: a masked Unix time that must lie within the last 60 seconds, rights, PC_ID,
 * language ID and user name. Any bad argument is logged and makes Main return false. On success it
 * starts a console reader that calls _StopModule when Q is typed.
 */
using BriviNo.Extensions;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace BriviNo.MAP.MAP_Module
{
	public class MAP_ModuleExe
	{
		private const long TimeMask = 0x5555555555555555;
		public uint Rights;
		/// <summary>
		/// Overwritten by TryParse during Main, which also stores 0 when parsing fails.
		/// </summary>
		public ushort PC_ID = 255;
		public uint LanguageID;
		public InterfaceMAP InterfaceMAP;

		public bool Main(string[] _Args, IModuleContext _Context, Action _StopModule)
		{
			string UserName = string.Empty;

			if (!_Args.Any())
			{
				Console.OutputEncoding = Encoding.Unicode;
				Console.Write(_Context.VersionStr);
				return false;
			}

			string ExecutingModulePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
			string ExecutingAssemblyDirectory = Path.GetDirectoryName(ExecutingModulePath);

			InterfaceMAP = new InterfaceMAP
			{
				GetName = _id => UserName,
				LogStr =
					str =>
					{
						Console.Write(str);
						Console.Out.Flush();
					},
				RunAcrobat =
					_DocName =>
					{
						string DocSubDir = "doc";
						// The passed name is ignored; the PDF is always chosen by module name,
						// preferring "<Name>_<LangID>.pdf" in the doc folder and falling back to
						// "<Name>_.pdf".
						_DocName = _Context.Name;
						string Folder = Path.Combine(ExecutingAssemblyDirectory, DocSubDir);
						string DocPath_ = Path.Combine(Folder, _DocName + "_.pdf");
						string DocPath = Path.Combine(Folder, $"{_DocName}_{_Context.LangID}.pdf");
						if (File.Exists(DocPath))
							_DocName = DocPath;
						else if (File.Exists(DocPath_))
							_DocName = DocPath_;
						else
							return;
						// Starting a document path opens it with its associated application;
						// nothing happens if neither PDF exists.
						System.Diagnostics.Process.Start(_DocName);
					},
				iconTalmenex = IntPtr.Zero, bitmapTalmenex = IntPtr.Zero
			};

			Console.OutputEncoding = Encoding.Unicode;

			if (_Args.Length < 5)
			{
				InterfaceMAP.LogNewLineStr($"arguments missing. only {_Args.Length}");
				return false;
			}

			if (!long.TryParse(_Args[0], out long TimeUnixLong))
			{
				InterfaceMAP.LogNewLineStr("no parse time");
				return false;
			}
			// The argument is XORed with TimeMask before conversion, so the caller must pass the
			// timestamp masked the same way.
			DateTime TimeUTC = _DateTime.FromUnixTime(TimeUnixLong ^ TimeMask);
			double DeltaSeconds = (DateTime.UtcNow - TimeUTC).TotalSeconds;
			// Strict bounds: a time in the future or one 60 or more seconds old is rejected.
			if (!(0 < DeltaSeconds && DeltaSeconds < 60))
			{
				InterfaceMAP.LogNewLineStr($"time delta seconds {DeltaSeconds} out of range <0,60>");
				return false;
			}
			if (!uint.TryParse(_Args[1], out Rights))
			{
				InterfaceMAP.LogNewLineStr("error parsing rights " + _Args[1]);
				return false;
			}
			if (!ushort.TryParse(_Args[2], out PC_ID))
			{
				InterfaceMAP.LogNewLineStr("error parsing PC_ID " + _Args[2]);
				return false;
			}
			if (!uint.TryParse(_Args[3], out LanguageID))
			{
				InterfaceMAP.LogNewLineStr("error parsing LanguageID " + _Args[3]);
				return false;
			}

			UserName = _Args[4];
			if (string.IsNullOrEmpty(UserName))
			{
				InterfaceMAP.LogNewLineStr("empty user name");
				return false;
			}

			Task.Factory.StartNew(
				() =>
				{
					Console.InputEncoding = Encoding.Unicode;
					try
					{
						while (true)
						{
							char Key = (char)Console.Read();
							// Matches only the character value of ConsoleKey.Q, which is uppercase
							// 'Q'; a lowercase q does not stop the module.
							if (Key == (char)ConsoleKey.Q)
								_StopModule();
						}
					}
					catch (Exception E)
					{
						_Context.LogException("exception when stopping module", E);
					}
				});

			return true;
		}
	}
}
