using System;
using System.Collections.Generic;
using System.IO;

namespace BriviNo.MAP
{
	/// <summary>
	/// The device tables of the data file Tables.ini beside the assemblies, loaded once on first
	/// use. A section [device type] holds lines "configuration id=encoder ticks per round".
	/// </summary>
	public sealed class TablesIni
	{
		public enum EDeviceType
		{
			PPRD
		}

		public class CfgDevItem
		{
			public uint unTicksPerRound;
		}

		public const string FileName = "Tables.ini";

		private static readonly Lazy<TablesIni> _Instance = new Lazy<TablesIni>(() => new TablesIni(Path.Combine(Path.GetDirectoryName(typeof(TablesIni).Assembly.Location) ?? string.Empty, FileName)));

		public static TablesIni Instance => _Instance.Value;

		public readonly Dictionary<EDeviceType, Dictionary<uint, CfgDevItem>> CfgDevs = new Dictionary<EDeviceType, Dictionary<uint, CfgDevItem>>();

		/// <summary>
		/// False when the file is missing or malformed; the tables then stay empty.
		/// </summary>
		public bool IsLoaded { get; }

		internal TablesIni(string _Path)
		{
			foreach (EDeviceType type in Enum.GetValues(typeof(EDeviceType)))
				CfgDevs[type] = new Dictionary<uint, CfgDevItem>();
			try
			{
				Dictionary<uint, CfgDevItem> section = null;
				foreach (string raw in File.ReadAllLines(_Path))
				{
					string line = raw.Trim();
					if (line.Length == 0 || line.StartsWith(";"))
						continue;
					if (line.StartsWith("["))
					{
						section = CfgDevs[(EDeviceType)Enum.Parse(typeof(EDeviceType), line.Trim('[', ']'), true)];
						continue;
					}
					string[] pair = line.Split('=');
					section[uint.Parse(pair[0].Trim())] = new CfgDevItem { unTicksPerRound = uint.Parse(pair[1].Trim()) };
				}
				IsLoaded = true;
			}
			catch (Exception)
			{
				foreach (var table in CfgDevs.Values)
					table.Clear();
				IsLoaded = false;
			}
		}
	}
}
