/*
 * These tests feed the program bad starting conditions and check that it stops, prints why, and
 * leaves the rip folder untouched.
 */
using System.IO;
using Xunit;

// what the program checks before it reads, moves or encodes anything
public class StartTests
{
	[Fact]
	public void WrongArgumentCountPrintsUsage ()
	{
		using var rig = new Rig ();
		// Three arguments instead of nine must bring up the usage text.
		string output = rig.Run (rig.Ini (), "a.wav", "Artist");
		Assert.Contains ("flacattack needs 9 parameters.", output);
		Assert.Contains ("Usage:", output);
	}

	[Fact]
	public void MissingIniIsReported ()
	{
		using var rig = new Rig ();
		rig.Wav ("01.wav", 1);
		string output = rig.Track (rig.Path2 ("missing.ini"), 1, "First Song");
		Assert.Contains ("Location of .ini file is not valid", output);
		// The WAV is still in the rip folder, so nothing was moved before the ini check.
		Assert.True (File.Exists (Path.Combine (rig.Rip, "01.wav")));
	}

	[Fact]
	public void MissingEncoderStopsBeforeEncoding ()
	{
		using var rig = new Rig ();
		rig.Wav ("01.wav", 1);
		File.WriteAllText (Path.Combine (rig.Rip, "Test Album.cue"), Rig.Cue);
		// Only the lame path is broken, so the other tools are still found.
		string output = rig.Track (rig.Ini ("MP3_INFO.EXE=/nowhere/lame"), 1, "First Song");
		Assert.Contains ("Could not find the lame executable.", output);
		// Together these show that the lame check ran and stopped the run before the flac check,
		// with no output folder created.
		Assert.DoesNotContain ("Could not find the flac", output);
		Assert.False (Directory.Exists (rig.Path2 ("out")));
		Assert.True (File.Exists (Path.Combine (rig.Rip, "01.wav")));
	}
}
