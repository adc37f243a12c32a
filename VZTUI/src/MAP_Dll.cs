/*
 * Exposes this module's static entry points to a host that calls them through marshalled types.
 * InitModule stores the host interface, PC id and rights in one shared ModuleContext and calls
 * SV3G.StartUpdate. RunModule builds the main form on a new STA thread and blocks until that
 * form's message loop ends. StopModule closes the form from whatever thread calls it. Most
 * properties read straight through to the context, and the context's MainForm and DesignMode are
 * the state that RunModule and StopModule share.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using BriviNo.Extensions;
using static BriviNo.MAP.Languages;
using BriviNo.MAP.MAP_Module;
using CyviMex.SV3G;
using InterfaceMAP = BriviNo.MAP.MAP_Module.InterfaceMAP;

namespace VZTUI
{
	internal static class MAP_Dll
	{
		/// <summary>
		/// Assigned on every run in ModuleSpecific_GetMainForm; if the constructor throws, the
		/// field keeps its previous value.
		/// </summary>
		public static SV3G SV3G;

		private const UInt32 MAP_InterfaceVersion = 6;

		/// <summary>
		/// Private so only this class sets MainForm, DesignMode and the language, while other code
		/// reads through Context.
		/// </summary>
		private static readonly ModuleContext WritableContext;


		static MAP_Dll()
		{
			// Built from the executing assembly, once, before any static member of this class is
			// used.
			WritableContext = new ModuleContext(System.Reflection.Assembly.GetExecutingAssembly());
		}


		public static IModuleContext Context => WritableContext;

		public static ELangID LangID => Context.LangID;

		public static InterfaceMAP InterfaceMAP => Context.InterfaceMAP;

		public static UInt16 PC_ID => Context.PC_ID;

		public static UInt32 Rights => Context.Rights;

		public static VersionMAP VersionMAP => Context.VersionMAP;

		public static String VersionStr => Context.VersionStr;

		public static String Name => Context.Name;

		public static String Copyright => Context.Copyright;

		public static Boolean DesignMode => Context.DesignMode;

		public static FormBase MainForm => Context.MainForm;

		public static Icon MirelIcon => Context.TalmenexIcon;

		public static Bitmap MirelBitmap => Context.TalmenexBitmap;


		/// <summary>
		/// Returns null if SV3G fails to load; the error is logged and shown, and RunModuleThread
		/// then returns without starting a message loop.
		/// </summary>
		private static FormBase ModuleSpecific_GetMainForm()
		{
			try
			{
				SV3G = new SV3G(Context);
			}
			catch (Exception E)
			{
				Context.InterfaceMAP.LogStr("Error loading SV3G.xml: " + E);
				MessageBox.Show(E.Message, "Error loading SV3G.xml", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return null;
			}

			return new Form_VZTUI();
		}


		private static UInt32 ModuleSpecific_InitModule()
		{
			CyviMex.SV3G.SV3G.StartUpdate();

			return /*ERV_OK*/ 0;
		}


		private static UInt32 ModuleSpecific_CanModuleRun(UInt16 /*TMPC_ID*/ _PC_ID)
		{
			// Any nonzero PC id gives 1, and zero gives 0.
			return (UInt32)(_PC_ID > 0 ? 1 : 0);
		}


		private static UInt32 ModuleSpecific_StopModule()
		{
			return /*ERV_OK*/ 0;
		}


		public static void DefaultHelpHandler()
		{
			InterfaceMAP.RunAcrobat(Name);
		}


		public static void LogException(String _Msg, Exception _E)
		{
			// A null or empty message is logged as "Exception" in front of the formatted
			// exception.
			InterfaceMAP.LogNewLineStr(Name + ": " + (!String.IsNullOrEmpty(_Msg) ? _Msg : "Exception") + " " + BriviNo.Extensions._Exception.MakeLogString(_E, true));
		}


		#region DLL interface

		/// <summary>
		/// Return interface version implemented by this MAP-Module
		/// </summary>
		/// <returns>Interface version</returns>
		[return: MarshalAs(UnmanagedType.U4)]
		public static UInt32 /*IDLLAccessor.*/ InterfaceVersion()
		{
			return MAP_InterfaceVersion;
		}


		/// <summary>
		/// Return MAP version as MAP_MA_VERSION [Version Major - Version Minor - Version Build]
		/// </summary>
		/// <returns>MAP_MA_VERSION [Version Major - Version Minor - Version Build]</returns>
		[return: MarshalAs(UnmanagedType.LPStruct)]
		[Obsolete(message: "Method ModuleVersion is deprecated, use property Version.", error: true)]
		public static VersionMAP /*IDLLAccessor.*/ ModuleVersion()
		{
			return VersionMAP;
		}


		/// <summary>
		/// Return the version string of the MAP-Module
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.BStr)]
		public static string /*IDLLAccessor.*/ ModuleVersionStr()
		{
			return VersionStr;
		}


		[return: MarshalAs(UnmanagedType.BStr)]
		public static string /*IDLLAccessor.*/ ModuleName()
		{
			return Name;
		}


		/// <summary>
		/// MAP-Modules can define if they want to run on specified PC, if "CanModuleRun" returns 0 -> RunModule not called
		/// </summary>
		/// <param name="_PC_ID"></param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U4)]
		public static UInt32 /*IDLLAccessor.*/ CanModuleRun([MarshalAs(UnmanagedType.U2)] UInt16 /*TMPC_ID*/ _PC_ID)
		{
			return ModuleSpecific_CanModuleRun(_PC_ID);
		}


		/// <summary>
		/// Runs the MAP-Module
		/// </summary>
		public static void /*IDLLAccessor.*/ RunModule()
		{
			// The handlers are named local functions so that the finally block can unsubscribe the
			// same delegates.
			void Application_ThreadException(Object sender, ThreadExceptionEventArgs e)
			{
				LogException("C# unhandled exception", e.Exception);
			}

			void CurrentDomain_UnhandledException(Object sender, UnhandledExceptionEventArgs e)
			{
				LogException("C# unhandled exception", e.ExceptionObject as Exception);
			}

			void RunModuleThread()
			{
				try
				{
					// Sets the language on this new thread, apart from the default set on the
					// calling thread before the thread started.
					WritableContext.Languages.SetThreadLanguage();

					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);

					// The assignment stores the form in the context, where StopModule looks for
					// it.
					if ((WritableContext.MainForm = ModuleSpecific_GetMainForm()) == null)
						return;

					// Appends the host's name for the current PC to the window title.
					MainForm.Text = MainForm.Text + " - " + InterfaceMAP.GetName(PC_ID);

					if (MainForm.HelpRequestedDefaultMAP)
						MainForm.HelpRequested += (_Sender, _EventArgs) =>
						{
							MAP_Dll.DefaultHelpHandler();
							_EventArgs.Handled = true;
						};

					if (MirelIcon != null)
						MainForm.Icon = MirelIcon;

					// DesignMode is false only while the form runs, and the finally block sets it
					// back to true.
					WritableContext.DesignMode = false;
					Application.Run(MainForm);
				}
				catch (Exception E)
				{
					LogException("main thread", E);
				}
				finally
				{
					try
					{
						// Disposing the form and clearing it means a later StopModule finds no
						// form and returns 0 without closing anything.
						MainForm?.Dispose();
						WritableContext.MainForm = null;
					}
					catch (Exception E)
					{
						LogException("main thread", E);
						throw;
					}
					WritableContext.DesignMode = true;
				}
			}

			try
			{
				Application.ThreadException += Application_ThreadException;
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

				WritableContext.Languages.SetDefaultThreadLanguage();

				InterfaceMAP.LogNewLineStr(" RunModule " + Name + " v" + Context.Version + " start");

				// Windows Forms needs a single-threaded apartment thread. Join keeps the host's
				// call blocked until the form closes and the thread ends.
				Thread thrMain = new Thread(RunModuleThread);

				thrMain.SetApartmentState(ApartmentState.STA);
				thrMain.Start();
				thrMain.Join();
			}
			catch (Exception E)
			{
				LogException("RunModule exception", E);
			}
			finally
			{
				InterfaceMAP.LogNewLineStr(" RunModule " + Name + " end");
				Application.ThreadException -= Application_ThreadException;
				AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
			}
		}


		[return: MarshalAs(UnmanagedType.U4)]
		public static UInt32 /*IDLLAccessor.*/ StopModule()
		{
			// Copied to a local so the null check and the close delegate use the same form even if
			// the run thread clears MainForm in between.
			FormBase tmpForm = MainForm;

			UInt32 Result /*: tERV*/ = /*ERV_OK*/0;

			if (tmpForm != null)
			{
				Result = ModuleSpecific_StopModule();

				// The close is sent to the form's thread through SafeInvoke, and closing the form
				// ends Application.Run so that RunModule can return.
				if (Result == /*ERV_OK*/ 0)
					/*ModuleUnload*/
					tmpForm.SafeInvoke(() => { tmpForm.Close(); }, true, true);
			}

			return Result;
		}


		[return: MarshalAs(UnmanagedType.U4)]
		public static UInt32 /*IDLLAccessor.*/InitModule([In][MarshalAs(UnmanagedType.LPStruct)]
		InterfaceMAP _I, [MarshalAs(UnmanagedType.U2)] UInt16 /*TMPC_ID*/ _PC_ID, [MarshalAs(UnmanagedType.U4)] UInt32 _Rights)
		{
			try
			{
				// If either step throws, the exception is logged and the method returns 255.
				WritableContext.InitModule(_I, _PC_ID, _Rights);

				return ModuleSpecific_InitModule();
			}
			catch (Exception E)
			{
				LogException("InitModule", E);
			}

			return /*ERV_ERR*/ 255;
		}


		// From BriviNo.MAP.MAP_Module.IDLLAccessor
		[return: MarshalAs(UnmanagedType.U4)]
		public static UInt32 /*IDLLAccessor.*/ SetLanguage([MarshalAs(UnmanagedType.U4)] UInt32 _LanguageID)
		{
			// Returns the ID read back from the context, not the argument.
			WritableContext.Languages.ID = (ELangID)_LanguageID;
			return (UInt32)LangID;
		}


		#endregion
	}
}
