/*
 * Per-track mode is tested with the shipped ini left as it is, so every lossy encoder and gain
 * tool is switched on. Tracks go through rig.Track, and copy builds each expected output path for
 * mutagen to read. Gain and the log copies are checked only after the second, last track.
 */
using System.IO;
using Xunit;

// per-track mode with every lossy encoder and gain tool of the shipped ini
public class LossyTests
{
	/// <summary>
	/// The order matters to copy: index 3 takes the m4a extension, so copy (2, 3) gives
	/// "out/aac/Test Artist/Test Album/02 - Second Song.m4a".
	/// </summary>
	static readonly string[] Formats = { "mp3", "mpc", "ogg", "aac" };

	// track n's copy in the folder of Formats [format]
	static string copy (int n, int format) => "out/" + Formats [format] + "/Test Artist/Test Album/0" + n
		+ (n == 1 ? " - First Song." : " - Second Song.") + (format == 3 ? "m4a" : Formats [format]);

	[Fact]
	public void EachEncoderMakesATaggedCopy ()
	{
		using var rig = Rig.TwoTracks ();
		rig.Track (rig.Ini (), 1, "First Song");
		Assert.Contains ("TIT2=First Song", rig.Tags (copy (1, 0)));
		Assert.Contains ("Title=First Song", rig.Tags (copy (1, 1)));
		Assert.Contains ("title=First Song", rig.Tags (copy (1, 2)));
		string aac = rig.Tags (copy (1, 3));
		Assert.Contains ("©nam=First Song", aac);
		// A total of 0 shows that the AAC tag carries only the track number.
		Assert.Contains ("trkn=(1, 0)", aac);
	}

	[Fact]
	public void LastTrackAppliesGainToEveryFormatAndCopiesTheLog ()
	{
		using var rig = Rig.TwoTracks ();
		string ini = rig.Ini ();
		rig.Track (ini, 1, "First Song");
		rig.Track (ini, 2, "Second Song");
		for (int n = 1; n <= 2; n++) {
			string mp3 = rig.Tags (copy (n, 0));
			Assert.Contains ("REPLAYGAIN_TRACK_GAIN=", mp3);
			Assert.Contains ("Title=" + (n == 1 ? "First Song" : "Second Song"), mp3);
			// mutagen prints MPC gain as part of the stream info, so "Gain: " is looked for there.
			Assert.Contains ("Gain: ", rig.Tags (copy (n, 1)));
			Assert.Contains ("REPLAYGAIN_ALBUM_GAIN=", rig.Tags (copy (n, 2)));
			Assert.Contains ("replaygain_track_gain=", rig.Tags (copy (n, 3)));
		}
		// Once the last track is done, the log is copied into every format's album folder.
		foreach (string format in Formats)
			Assert.Equal ("rip log\n", File.ReadAllText (rig.Path2 ("out/" + format + "/Test Artist/Test Album/Test Album.log")));
	}
}
