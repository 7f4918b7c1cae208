using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

// One run of flacattack as the ripper makes it: a fresh working folder, empty standard input,
// the shipped ini with the test's own settings, and a rip folder the test fills.
public sealed class Rig : IDisposable
{
	public static readonly string Root = findRoot ();
	public readonly string Dir = Directory.CreateTempSubdirectory ("flacattack").FullName;
	public string Rip => Path.Combine (Dir, "rip");

	public const string Cue = "PERFORMER \"Test Artist\"\nTITLE \"Test Album\"\n"
		+ "FILE \"01.wav\" WAVE\n  TRACK 01 AUDIO\n    TITLE \"First Song\"\n    INDEX 01 00:00:00\n"
		+ "FILE \"02.wav\" WAVE\n  TRACK 02 AUDIO\n    TITLE \"Second Song\"\n    INDEX 01 00:00:00\n";

	// the lossy encoders, their gain tools and the tag tool switched off
	public static readonly string[] FlacOnly = { "MP3_INFO.USE=n", "MPC_INFO.USE=n", "OGG_INFO.USE=n", "AAC_INFO.USE=n", "MP3GAIN_INFO.USE=n",
		"REPLAYGAIN_INFO.USE=n", "VORBISGAIN_INFO.USE=n", "AACGAIN_INFO.USE=n", "TAG_INFO.EMBED_CUE=n", "TAG_INFO.EMBED_LOG=n" };

	public Rig ()
	{
		Directory.CreateDirectory (Rip);
	}

	// a two-track rip: 01.wav, 02.wav, the cue and the log
	public static Rig TwoTracks (string cue = Cue)
	{
		var rig = new Rig ();
		rig.Wav ("01.wav", 2);
		rig.Wav ("02.wav", 2, 660);
		File.WriteAllText (Path.Combine (rig.Rip, "Test Album.cue"), cue);
		File.WriteAllText (Path.Combine (rig.Rip, "Test Album.log"), "rip log\n");
		return rig;
	}

	public string Path2 (string relative) => Path.Combine (Dir, relative);

	// writes src/flacattack.ini with the stand-ins' paths made absolute and SECTION.KEY=value
	// overrides applied, and returns its path
	public string Ini (params string[] overrides)
	{
		var lines = File.ReadAllLines (Path.Combine (Root, "src", "flacattack.ini"))
			.Select (l => l.Replace ("=stubs/", "=" + Root + "/stubs/")).ToList ();
		foreach (string o in overrides) {
			string setting = o.Substring (o.IndexOf ('.') + 1), key = setting.Substring (0, setting.IndexOf ('=') + 1);
			int at = lines.FindIndex (lines.IndexOf ("[" + o.Substring (0, o.IndexOf ('.')) + "]"), l => l.StartsWith (key));
			lines [at] = setting;
		}
		string path = Path2 ("test.ini");
		File.WriteAllLines (path, lines);
		return path;
	}

	// a WAV of CD audio: a tone of the given pitch, a whole number of CD frames long
	public void Wav (string name, int seconds, int pitch = 440)
	{
		int samples = seconds * 44100;
		using var w = new BinaryWriter (File.Create (Path.Combine (Rip, name)));
		w.Write ("RIFF"u8); w.Write (36 + samples * 4); w.Write ("WAVEfmt "u8);
		w.Write (16); w.Write ((short) 1); w.Write ((short) 2); w.Write (44100); w.Write (44100 * 4); w.Write ((short) 4); w.Write ((short) 16);
		w.Write ("data"u8); w.Write (samples * 4);
		for (int i = 0; i < samples; i++) {
			short v = (short) (8000 * Math.Sin (2 * Math.PI * pitch * i / 44100));
			w.Write (v); w.Write (v);
		}
	}

	// runs flacattack with the ini and the ripper's eight other arguments
	public string Run (params string[] args) => Exec ("mono", new[] { findExe () }.Concat (args).ToArray ());

	// one track of the two-track rip, as the ripper calls it per track
	public string Track (string ini, int n, string title, string artist = "Test Artist", string album = "Test Album")
		=> Run (ini, Path.Combine (Rip, n.ToString ("00") + ".wav"), artist, title, album, "2005", n.ToString (), "Rock", n.ToString ("00") + ".wav");

	// runs a program in the working folder with standard input closed; returns all it printed
	public string Exec (string file, params string[] args)
	{
		var info = new ProcessStartInfo (file) { WorkingDirectory = Dir, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		foreach (string a in args)
			info.ArgumentList.Add (a);
		using var p = Process.Start (info);
		p.StandardInput.Close ();
		var err = p.StandardError.ReadToEndAsync ();
		string output = p.StandardOutput.ReadToEnd ();
		p.WaitForExit ();
		return output + err.Result;
	}

	// the value of a FLAC comment, or "" when it is missing
	public string FlacTag (string flac, string name)
	{
		string line = Exec ("metaflac", "--show-tag=" + name, Path2 (flac)).Trim ();
		return line.Substring (line.IndexOf ('=') + 1);
	}

	// what mutagen reads of an audio file: its stream (with MPC gain), its tags as NAME=value
	// lines, and an APEv2 tag where there is one beside them
	public string Tags (string file) => Exec ("/usr/bin/python3", "-c", "import sys, mutagen, mutagen.apev2\n"
		+ "print(mutagen.File(sys.argv[1]).pprint())\ntry: print(mutagen.apev2.APEv2(sys.argv[1]).pprint())\nexcept Exception: pass", Path2 (file));

	public void Dispose ()
	{
		Directory.Delete (Dir, true);
	}

	private static string findRoot ()
	{
		string dir = AppContext.BaseDirectory;
		while (!File.Exists (Path.Combine (dir, "src", "flacattack.csproj")))
			dir = Path.GetDirectoryName (dir);
		return dir;
	}

	private static string findExe () => Directory.GetFiles (Path.Combine (Root, "src", "bin"), "flacattack.exe", SearchOption.AllDirectories)
		.OrderByDescending (File.GetLastWriteTimeUtc).First ();
}
