/*
 * Loads and validates the SV3G definition XML into lookup tables for help texts, diagnostic
 * definitions, software and hardware modules, systems and device configurations. StartUpdate may
 * refresh the local copy from a source directory on a background thread, which the constructor
 * waits for before reading. Loading checks the root name, a SHA-1 hash of the root content against
 * its Hash attribute and the Vlastnosti ID, then parses sections in an order where later ones
 * check references to earlier ones. Warnings collected through AddWarning are shown together in
 * one message box at the end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

using BriviNo.MAP;
using BriviNo.MAP.MAP_Module;

using ATM_Lib.BMSP;

namespace CyviMex.SV3G {
	public class SV3G {
		public const string SrcDir = @"//SERVER/Company/ZALLETRA/SW/MAP/MAP predpisy";
		public const string FileName = "SV3G.xml";
		public const string RootName = "SV3G";
		public readonly string FilePath;

		private static volatile System.Threading.Thread UpdateThread;
		private static volatile bool UpdateDone;
		/// <summary>
		/// Returns while a thread exists or after a finished copy. The local file is replaced only
		/// when the source exists and its UTC write time is later; caught exceptions are swallowed
		/// and UpdateDone is then still set.
		/// </summary>
		public static void StartUpdate() {
			lock(UpdateLock) {
				if(UpdateThread != null || UpdateDone) return;
				UpdateThread = new System.Threading.Thread(() => {
					try {
						string SrcFilepath = Path.Combine(SrcDir, FileName);
						string DstFilepath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? string.Empty, FileName);
						if(File.Exists(SrcFilepath)) {
							DateTime SrcTimestampUTC = File.GetLastWriteTimeUtc(SrcFilepath);

							if(File.Exists(DstFilepath)) {
								DateTime DstTimestampUTC = File.GetLastWriteTimeUtc(DstFilepath);
								if(SrcTimestampUTC <= DstTimestampUTC) {
									UpdateDone = true;
									return;
								}
							}

							File.Copy(SrcFilepath, DstFilepath, true);
						}
					} catch { }
					UpdateDone = true;
				});
				// Started inside the lock, so the constructor never joins an unstarted thread nor
				// clears the field before Start.
				UpdateThread.Start();
			}
		}

		public readonly IModuleContext ModuleContext;

		public readonly Properties Properties;

		public readonly Napovedy Napovedy = new Napovedy();

		public readonly DictionaryID<int, DefStDGN> DefStDGN = new DictionaryID<int, DefStDGN>(1024);
		public readonly DictionaryID<int, DefCmdDGN> DefCmdDGN = new DictionaryID<int, DefCmdDGN>(1024);
		public readonly DictionaryID<int, DefSeqCmdDGN> DefSeqCmdDGN = new DictionaryID<int, DefSeqCmdDGN>(1024);

		public readonly DictionaryID<string, SW> ModSW = new DictionaryID<string, SW>(512);

		public readonly DictionaryID<string, RodinaHW> RodinyHW = new DictionaryID<string, RodinaHW>(128);
		public readonly DictionaryID<string, HW> ModHW = new DictionaryID<string, HW>(512);

		public readonly List<FUS> FUS = new List<FUS>(8);

		public readonly IReadOnlyList<ConfigZar> ConfigZar;

		private readonly List<string> Warnings = new List<string>();

		public SV3G(IModuleContext _ModuleContext, string _FilePath = null) {
			lock (UpdateLock) {
				if(UpdateThread != null) {
					// Waits up to 5 s, then aborts and allows another 100 ms; a thread still alive
					// makes construction fail.
					if(!UpdateThread.Join(5000)) {
						UpdateThread.Abort();
						if(!UpdateThread.Join(100)) {
							throw new InvalidOperationException("Cannot stop SV3G.xml update thread");
						}
					}
					// With the thread finished normally, UpdateDone keeps StartUpdate from copying
					// again.
					UpdateThread = null;
				}
			}

			ModuleContext = _ModuleContext;

			XDocument XDoc;
			Stopwatch TSW = Stopwatch.StartNew();

			// Defaults to SV3G.xml beside the executing assembly, the same file StartUpdate
			// writes.
			FilePath = _FilePath ?? Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? string.Empty, FileName);
			//compute hash
			XmlReader reader;
			byte[] bytes;
			string hashString;
			string hashInFile;
			
			try {
				XDoc = XDocument.Load(FilePath, LoadOptions.SetLineInfo);
			} catch (Exception ex) {
				// Any load failure, including a missing file, surfaces as XmlException carrying
				// the original as inner exception.
				throw new XmlException("Error loading SV3G.xml: " + ex.Message, ex);
			}

			Trace.WriteLine("SV3G.xml load time:" + TSW.Elapsed);

			if (XDoc.Root == null || XDoc.Root.Name != RootName) {
				throw new XmlException("root element name != SV3G");
			}

			//własny hash - niezależny od zmian w formatowaniu
			reader = CopyElement(XDoc.Root).CreateReader();
			reader.MoveToContent();
			// Only the root's inner XML is hashed, so the Hash attribute on the root does not feed
			// into its own value.
			bytes = new UTF8Encoding().GetBytes(reader.ReadInnerXml());
			SHA1Managed sha1 = new SHA1Managed();
			sha1.ComputeHash(bytes);
			// Uppercase hex without dashes; the comparison with the attribute is ordinal and
			// case-sensitive.
			hashString = BitConverter.ToString(sha1.Hash).Replace("-", "");
			hashInFile = XDoc.Root.ThrowIfNoAttribute("Hash", cs: true).Value;
			if (!hashString.Equals(hashInFile)) {
				Trace.WriteLine("SV3G.xml invalid hash\r\ncomputed: " + hashString + "\r\nin file : " + hashInFile);
				throw new XmlException("invalid hash");
			}

			//Vlastnosti
			Properties = new Properties(XDoc.Root.ThrowIfNotSingleElement("Vlastnosti"));
			if (!Properties.ID.Equals(FileName)) {
				throw new XmlException("wrong Vlastnosti.ID " + Properties.ID);
			}

			//Texty
			foreach (XElement itemE in XDoc.Root.ThrowIfNotSingleElement("Texty").ThrowIfNoElements("Napoveda")) {
				Napovedy.Add(new Napoveda(itemE));
			}

			//DGN
			XElement DGNE = XDoc.Root.ThrowIfNotSingleElement("DGN");
			foreach (XElement itemE in DGNE.ThrowIfNoElements("StDGN")) {
				// StDGN definitions load before ModSW because each SW's Zoznam_StDGN indices are
				// checked against them.
				DefStDGN.Add(new DefStDGN(itemE, this));
			}
			foreach (XElement itemE in DGNE.ThrowIfNoElements("CmdDGN")) {
				DefCmdDGN.Add(new DefCmdDGN(itemE));
			}
			foreach (XElement itemE in DGNE.Elements("SeqCmdDGN")) {
				DefSeqCmdDGN.Add(new DefSeqCmdDGN(itemE));
			}

			XElement ModulesE = XDoc.Root.ThrowIfNotSingleElement("Modules");
			foreach (XElement itemE in ModulesE.ThrowIfNotSingleElement("ModSW").ThrowIfNoElements("SW")) {
				ModSW.Add(new SW(itemE));
				// Reads back the entry just added so its struct list is validated immediately.
				KeyValuePair<string, SW> me = ModSW.Last();
				foreach (int idx in me.Value.Zoznam_StDGN) {
					if (!DefStDGN.ContainsKey(idx)) {
						throw itemE.MakeException("unknown struct " + idx);
					}
				}
			}
			foreach (XElement itemE in ModulesE.ThrowIfNotSingleElement("ModHW").ThrowIfNoElements("Rodina")) {
				RodinyHW.Add(new RodinaHW(itemE));
			}
			// Flattens every family's HW into one table; the same HW ID in two families makes Add
			// throw.
			foreach (var rodina in RodinyHW) {
				foreach (var modhw in rodina.Value.ModHW) {
					ModHW.Add(modhw.Value);
				}
			}

			foreach (XElement itemE in XDoc.Root.ThrowIfNotSingleElement("Systems").ThrowIfNoElements("FUS")) {
				FUS.Add(new FUS(itemE));
			}

			List<ConfigZar> ConfigZars = new List<ConfigZar>();
			// Assigned before the loop, so each ConfigZar built with this already sees the entries
			// added before it.
			ConfigZar = ConfigZars;
			foreach (var itemE in XDoc.Root.ThrowIfNotSingleElement("Config").ThrowIfNoElements("ConfigZar")) {
				ConfigZars.Add(new ConfigZar(itemE, this));
			}

			Trace.WriteLine("SV3G.xml load and parse time: " + TSW.Elapsed);

			if(Warnings.Any()) {
				MessageBox.Show(string.Join(Environment.NewLine, Warnings.Select(x => "# " + x)), "SV3G Warnings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private static readonly Object UpdateLock = new Object();

		internal void AddWarning(XElement _Element, string _Msg) {
			Warnings.Add(_Element.MakeExceptionMsg(_Msg));
		}

		internal static XElement CopyElement(XElement element) {
			// Deep copy built from names, attributes and nodes; child elements are copied
			// recursively, other nodes are passed as they are.
			return new XElement(element.Name, element.Attributes(), from n in element.Nodes() let e = n as XElement select e != null ? CopyElement(e) : n);
		}
	}
}
