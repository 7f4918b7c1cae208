// Stand-in for the aejw.Ini.cIni settings reader, which no package registry serves. It holds
// only the two members the program calls and hands the parsing on to IniParser.
using System.IO;
using System.Text;
using IniParser;
using IniParser.Model;

namespace aejw.Ini
{
	public class cIni
	{
		private IniData data;

		// A missing file is not an error here: Main checks the file itself after this.
		public cIni (string path)
		{
			if (File.Exists (path))
				data = new FileIniDataParser ().ReadFile (path, Encoding.Default);
		}

		// returns the value of key in [section], or defaultValue when either is missing
		public string ReadValue (string section, string key, string defaultValue)
		{
			if (data == null || !data.Sections.ContainsSection (section) || !data [section].ContainsKey (key))
				return defaultValue;
			return data [section] [key];
		}
	}
}
