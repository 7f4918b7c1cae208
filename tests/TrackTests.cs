/*
 * Per-track mode is tested with every lossy tool off through Rig.FlacOnly, running tracks one at a
 * time as the ripper does. The tests check how the program builds album folders and file names
 * from the cue and arguments, and how it tags each FLAC. They also check how it rewrites and moves
 * the cue and log, and that album gain, cleanup and deletion wait for the last track.
 */
using System.IO;
using System.Linq;
using Xunit;

// per-track mode with flac and metaflac: folders, names, tags, the cue and the log
public class TrackTests
{
	const string Folder = "out/flac/Test Artist/Test Album/";

	[Fact]
	public void TwoTracksMakeTaggedFlacsCueLogAndGain ()
	{
		using var rig = Rig.TwoTracks ();
		string ini = rig.Ini (Rig.FlacOnly);
		rig.Track (ini, 1, "First Song");
		// After track 1 its WAV has been moved away, but the log stays in the rip folder until the
		// last track.
		Assert.False (File.Exists (Path.Combine (rig.Rip, "01.wav")));
		Assert.True (File.Exists (Path.Combine (rig.Rip, "Test Album.log")));
		rig.Track (ini, 2, "Second Song");

		string flac = Folder + "01 - First Song.flac";
		Assert.Equal ("First Song", rig.FlacTag (flac, "TITLE"));
		Assert.Equal ("Test Artist", rig.FlacTag (flac, "ARTIST"));
		Assert.Equal ("01", rig.FlacTag (flac, "TRACKNUMBER"));
		Assert.Equal ("flacattack", rig.FlacTag (flac, "COMMENT"));
		// Album gain appears on both files only once track 2, the last one, has run.
		foreach (string f in new[] { flac, Folder + "02 - Second Song.flac" })
			Assert.EndsWith (" dB", rig.FlacTag (f, "REPLAYGAIN_ALBUM_GAIN"));

		var fileLines = File.ReadAllLines (rig.Path2 (Folder + "Test Album.cue")).Where (l => l.StartsWith ("FILE"));
		// Each FILE line in the moved cue now names the track's FLAC instead of its WAV.
		Assert.Equal (new[] { "FILE \"01 - First Song.flac\" WAVE", "FILE \"02 - Second Song.flac\" WAVE" }, fileLines);
		Assert.Equal ("rip log\n", File.ReadAllText (rig.Path2 (Folder + "Test Album.log")));
		Assert.Empty (Directory.GetFiles (rig.Rip));
	}

	[Fact]
	public void LastTrackDeletesCueAndLogWhenAsked ()
	{
		using var rig = Rig.TwoTracks ();
		string ini = rig.Ini (Rig.FlacOnly.Concat (new[] { "TAG_INFO.DELETE_CUE=y", "TAG_INFO.DELETE_LOG=y" }).ToArray ());
		rig.Track (ini, 1, "First Song");
		// The cue survives the first track; DELETE_CUE and DELETE_LOG act only after the last one,
		// leaving just the FLACs.
		Assert.True (File.Exists (rig.Path2 (Folder + "Test Album.cue")));
		rig.Track (ini, 2, "Second Song");
		Assert.Equal (new[] { "01 - First Song.flac", "02 - Second Song.flac" },
			Directory.GetFiles (rig.Path2 (Folder)).Select (Path.GetFileName).OrderBy (n => n));
	}

	[Fact]
	public void VariousCompilationSharesOneFolder ()
	{
		// The cue's PERFORMER is Various while each track passes its own artist.
		using var rig = Rig.TwoTracks (Rig.Cue.Replace ("PERFORMER \"Test Artist\"", "PERFORMER \"Various\""));
		string ini = rig.Ini (Rig.FlacOnly.Concat (new[] { "FLAC_INFO.FILENAME=%artist - %title", "LOG_INFO.FLAC_LOG_FILENAME=%artist" }).ToArray ());
		rig.Track (ini, 1, "First Song", "Artist One");
		rig.Track (ini, 2, "Second Song", "Artist Two");
		string folder = "out/flac/Various/Test Album/";
		Assert.Equal ("Artist Two", rig.FlacTag (folder + "Artist Two - Second Song.flac", "ARTIST"));
		Assert.True (File.Exists (rig.Path2 (folder + "Artist One - First Song.flac")));
		Assert.True (File.Exists (rig.Path2 (folder + "Various.log")));
		// The folder is taken from the cue's performer, and the track artist appears only in the
		// file name and tag, so no per-artist folder is made.
		Assert.False (Directory.Exists (rig.Path2 ("out/flac/Artist One")));
	}

	[Theory]
	[InlineData ("y", "01 - What  Yes,No- Maybe.flac")]
	[InlineData ("n", "01 - What_ Yes,No- Maybe.flac")]
	public void ForbiddenCharactersAreReplaced (string matchEac, string expected)
	{
		using var rig = Rig.TwoTracks ();
		string ini = rig.Ini (Rig.FlacOnly.Append ("REPLACEMENT_INFO.MATCH_EAC=" + matchEac).ToArray ());
		rig.Track (ini, 1, "What? Yes/No: Maybe");
		// The tag keeps the title unchanged; only the file name and the cue's FILE line are
		// cleaned.
		Assert.Equal ("What? Yes/No: Maybe", rig.FlacTag (Folder + expected, "TITLE"));
		Assert.Contains ("FILE \"" + expected + "\" WAVE", File.ReadAllText (rig.Path2 (Folder + "Test Album.cue")));
	}

	[Fact]
	public void FirstTrackWithoutCueEncodesNothing ()
	{
		using var rig = new Rig ();
		rig.Wav ("01.wav", 1);
		string output = rig.Track (rig.Ini (Rig.FlacOnly), 1, "First Song");
		Assert.Contains ("Flacattack was unable to find a valid cue sheet.", output);
		Assert.True (File.Exists (Path.Combine (rig.Rip, "01.wav")));
		// No FLAC exists anywhere, and the WAV stays in the rip folder.
		Assert.Empty (Directory.GetFiles (rig.Dir, "*.flac", SearchOption.AllDirectories));
	}

	[Fact]
	public void OnlyTheTracksOwnFileLineIsRewritten ()
	{
		// The two file names share a prefix, so a loose match would also rewrite the Reprise line.
		using var rig = Rig.TwoTracks (Rig.Cue.Replace ("01.wav", "Intro.wav").Replace ("02.wav", "Intro (Reprise).wav"));
		File.Move (Path.Combine (rig.Rip, "01.wav"), Path.Combine (rig.Rip, "Intro.wav"));
		// rig.Track is not used here because it builds the WAV name from the track number.
		rig.Run (rig.Ini (Rig.FlacOnly), Path.Combine (rig.Rip, "Intro.wav"), "Test Artist", "Intro", "Test Album", "2005", "1", "Rock", "Intro.wav");
		var fileLines = File.ReadAllLines (rig.Path2 (Folder + "Test Album.cue")).Where (l => l.StartsWith ("FILE"));
		Assert.Equal (new[] { "FILE \"01 - Intro.flac\" WAVE", "FILE \"Intro (Reprise).wav\" WAVE" }, fileLines);
	}
}
