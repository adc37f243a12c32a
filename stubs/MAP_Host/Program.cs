// Stand-in for the MAP host application: the host's part of loading a module and no more.
// Usage: MAP_Host <module dll> <PC_ID> <Rights> <language id> <user name>; type q to stop the module.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using BriviNo.MAP.MAP_Module;

namespace MAP_Host
{
	internal static class Program
	{
		private static int Main(string[] _Args)
		{
			if (_Args.Length < 5)
			{
				Console.WriteLine("usage: MAP_Host <module dll> <PC_ID> <Rights> <language id> <user name>");
				return 2;
			}
			ushort PC_ID = ushort.Parse(_Args[1]);
			uint Rights = uint.Parse(_Args[2]);
			uint LanguageID = uint.Parse(_Args[3]);
			string UserName = _Args[4];

			// A module exposes its DLL interface as the static class MAP_Dll.
			Type Module = Assembly.LoadFrom(_Args[0]).GetTypes().First(_T => _T.Name == "MAP_Dll");
			object Call(string _Name, params object[] _Params)
				=> Module.GetMethod(_Name, BindingFlags.Public | BindingFlags.Static).Invoke(null, _Params);

			Console.WriteLine($"interface version {Call("InterfaceVersion")}, module {Call("ModuleName")} {Call("ModuleVersionStr")}");
			if ((uint)Call("CanModuleRun", PC_ID) == 0)
			{
				Console.WriteLine("the module does not run on PC " + PC_ID);
				return 1;
			}

			InterfaceMAP Interface = new InterfaceMAP
			{
				GetName = _PC_ID => UserName,
				LogStr = _Str => Console.Write(_Str),
				RunAcrobat = _DocName => Console.WriteLine(Environment.NewLine + "open document: " + _DocName),
			};
			Console.WriteLine($"InitModule: {Call("InitModule", Interface, PC_ID, Rights)}, language: {Call("SetLanguage", LanguageID)}");

			Thread Input = new Thread(() =>
			{
				int Key;
				while ((Key = Console.Read()) >= 0)
				{
					if (char.ToLowerInvariant((char)Key) == 'q')
						Console.WriteLine("StopModule: " + Call("StopModule"));
				}
			}) { IsBackground = true };
			Input.Start();

			Call("RunModule");
			Console.WriteLine();
			Console.WriteLine("RunModule returned");
			return 0;
		}
	}
}
