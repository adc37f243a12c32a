/*
 * Writes one module's log file and mirrors every write to System.Diagnostics.Trace. The file path
 * is fixed in the constructor from the module name, PC_ID and the creation time. The file is
 * opened lazily on the first Write or StartLine. That first open also starts a one-shot background
 * thread that prunes old log files with the same prefix. A single open failure disables file
 * output for the life of the instance, while Trace output continues.
 */
using BriviNo.Extensions;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace BriviNo.MAP.MAP_Module
{
	public class Logger : IDisposable
	{
		public readonly string FileNameSubDir;
		public readonly string FileNamePrefix;
		public readonly string FileNameDateFormat;
		public const string FileNameExtension = "log";
		public const string LogJoinSeparator = ",";
		public const int MaxFileCount = 200;
		public const string LogStartLineTimestampFormat = "yyyy-MM-dd HH:mm:ss.fff,";
		/// <summary>
		/// Pruning deletes a file only when it is past the newest MaxFileCount and also older than
		/// this age, so both limits must be exceeded.
		/// </summary>
		public readonly TimeSpan MaxFileAge = new TimeSpan(90, 0, 0, 0);
		public bool AutoFlush;
		public readonly string SeparatorLine = new string('=', 100);
		private readonly IModuleContext ModuleContext;
		private readonly Thread Cleanup;
		private readonly Encoding FileEncoding = Encoding.UTF8;
		private StreamWriter Log;
		/// <summary>
		/// Set after the first failed open so later writes do not retry on every call.
		/// </summary>
		private bool Failed;
		private readonly bool AppendExistingFiles;
		private readonly string DirName;
		private readonly string FileName;
		public Logger(IModuleContext _ModuleContext,
			string _FileNameDateFormat = "yyyyMMdd_HHmmss", bool _AppendExistingFiles = false)
		{
			ModuleContext = _ModuleContext;
			FileNameSubDir = Path.Combine("Log", "MAP_" + ModuleContext.Name);
			// For example, a module named X with PC_ID 7 gives the prefix "MAP_X_ID0007_".
			FileNamePrefix = $"MAP_{ModuleContext.Name}_ID{ModuleContext.PC_ID:D4}_";
			FileNameDateFormat = _FileNameDateFormat;
			AppendExistingFiles = _AppendExistingFiles;
			DirName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileNameSubDir);
			// The name is computed once, so reopening after Close targets the same file; with
			// AppendExistingFiles false the StreamWriter overwrites it.
			FileName = Path.Combine(DirName, FileNamePrefix + DateTime.Now.ToString(FileNameDateFormat) + ".log");
			Cleanup = new Thread(
				new ThreadStart(
					delegate
					{
						try
						{
							string Pattern = FileNamePrefix + "*.log";
							// Sorting by name descending treats names as newest first, which holds
							// when FileNameDateFormat sorts lexically, as the default does; the
							// first MaxFileCount are kept unconditionally.
							foreach (string File in (from i in Directory.GetFiles(DirName, Pattern)
													 orderby i descending
													 select i).Skip(MaxFileCount).ToArray())
							{
								DateTime FileDate = System.IO.File.GetLastWriteTime(File);
								if (DateTime.Now - FileDate > MaxFileAge)
									System.IO.File.Delete(File);
							}
						}
						catch (Exception E)
						{
							ModuleContext.LogException("Logger cleanup", E);
						}
					}));
		}
		public void OpenFile()
		{
			if (Log == null && !Failed)
			{
				try
				{
					Directory.CreateDirectory(DirName);
					Log = new StreamWriter(FileName, AppendExistingFiles, FileEncoding);
				}
				catch (Exception E)
				{
					Failed = true;
					ModuleContext.LogException("opening " + FileName, E);
				}
				// Runs after the try/catch, so cleanup starts even if opening failed; the
				// Unstarted check is needed because a Thread cannot be started twice.
				if ((Cleanup.ThreadState & ThreadState.Unstarted) != 0)
					Cleanup.Start();
			}
		}
		public void Write(string _String)
		{
			OpenFile();
			Log?.Write(_String);
			System.Diagnostics.Trace.Write(_String);
			if (AutoFlush)
				Flush();
		}
		public void Write(params string[] _Strings)
		{
			Write(string.Concat(_Strings));
		}
		public void WriteJoin(params string[] _Strings)
		{
			Write(string.Join(LogJoinSeparator, _Strings));
		}
		public void WriteTimestamp()
		{
			Write(DateTime.Now.ToString(LogStartLineTimestampFormat));
		}
		public void StartLine(bool _TimeStamp)
		{
			OpenFile();
			// Lines are begun with a newline rather than ended with one, so later Write calls keep
			// appending to the current line.
			Log?.WriteLine();
			System.Diagnostics.Trace.WriteLine(string.Empty);
			if (_TimeStamp)
				WriteTimestamp();
		}
		public void StartLine(bool _TimeStamp, string _String)
		{
			StartLine(_TimeStamp);
			Write(_String);
		}
		public void StartLine(bool _TimeStamp, params string[] _Strings)
		{
			StartLine(_TimeStamp, string.Concat(_Strings));
		}
		public void StartLineJoin(bool _TimeStamp, params string[] _Strings)
		{
			StartLine(_TimeStamp, string.Join(LogJoinSeparator, _Strings));
		}
		public void Flush()
		{
			Log?.Flush();
		}
		public void Close()
		{
			Log?.Dispose();
			Log = null;
		}
#region IDisposable Members
		public void Dispose()
		{
			Close();
		}
#endregion
	}
}
