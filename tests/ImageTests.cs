/*
 * Image mode is tested by having run write a 10-second WAV, an optional cue and a log into the rip
 * folder, then launching the program once with the image settings plus each test's overrides. The
 * checks read back the single FLAC with metaflac, the loose cue file, the emptied rip folder, and
 * the per-track lossy copies through mutagen.
 */
using System.IO;
using System.Linq;
using Xunit;

// image mode: one run for the whole disc, the tracks cut out of the FLAC image by its cue
public class ImageTests
{
	/// <summary>
	/// The second track starts at INDEX 00:05:00, so in the 10-second image each track gets five
	/// seconds.
	/// </summary>
	const string Cue = "PERFORMER \"Test Artist\"\nTITLE \"Test Album\"\nFILE \"Test Album.wav\" WAVE\n"
		+ "  TRACK 01 AUDIO\n    TITLE \"First Song\"\n    INDEX 01 00:00:00\n"
		+ "  TRACK 02 AUDIO\n    TITLE \"Second Song\"\n    INDEX 01 00:05:00\n";

	/// <summary>
	/// The FILENAME pattern is why the image is expected as "Test Artist - Test Album.flac".
	/// </summary>
	static readonly string[] Image = { "FLAC_INFO.FILETYPE=image", "FLAC_INFO.FILENAME=%artist - %album" };

	/// <summary>
	/// Overrides come after Image, so Rig.Ini applies them later and a repeated key takes the
	/// test's value.
	/// </summary>
	static string run (Rig rig, string cue, params string[] overrides)
	{
		rig.Wav ("Test Album.wav", 10);
		// A null cue lets a test see how the program reports an image with no cue beside it.
		if (cue != null)
			File.WriteAllText (Path.Combine (rig.Rip, "Test Album.cue"), cue);
		File.WriteAllText (Path.Combine (rig.Rip, "Test Album.log"), "rip log\n");
		// The nine arguments follow Rig.Track's order, except that the album name also fills the
		// title slot and the track number is 1.
		return rig.Run (rig.Ini (Image.Concat (overrides).ToArray ()), Path.Combine (rig.Rip, "Test Album.wav"),
			"Test Artist", "Test Album", "Test Album", "2005", "1", "Rock", "Test Album.wav");
	}

	[Fact]
	public void ImageGetsCueAndLogAndEachTrackItsCopies ()
	{
		using var rig = new Rig ();
		run (rig, Cue);
		string flac = "out/flac/Test Artist/Test Album/Test Artist - Test Album.flac";
		// The embedded CUESHEET must point at the FLAC, not the WAV it was ripped from.
		Assert.Contains ("FILE \"Test Artist - Test Album.flac\" WAVE", rig.FlacTag (flac, "CUESHEET"));
		Assert.Equal ("rip log", rig.FlacTag (flac, "LOG"));
		Assert.EndsWith (" dB", rig.FlacTag (flac, "REPLAYGAIN_ALBUM_GAIN"));
		Assert.Contains ("FILE \"Test Artist - Test Album.flac\" WAVE", File.ReadAllText (rig.Path2 ("out/flac/Test Artist/Test Album/Test Album.cue")));
		// Nothing is left in the rip folder: the WAV, the cue and the log have all been moved or
		// removed.
		Assert.Empty (Directory.GetFiles (rig.Rip));

		string mp3 = rig.Tags ("out/mp3/Test Artist/Test Album/02 - Second Song.mp3");
		Assert.Contains ("TIT2=Second Song", mp3);
		Assert.Contains ("TRCK=02", mp3);
		Assert.Contains ("REPLAYGAIN_TRACK_GAIN=", mp3);
		// The second track runs from 5 seconds to the 10-second end, which mutagen prints as "5.00
		// seconds".
		Assert.Contains ("5.00 seconds", mp3);
		Assert.Contains ("Title=First Song", rig.Tags ("out/mpc/Test Artist/Test Album/01 - First Song.mpc"));
		Assert.Contains ("REPLAYGAIN_TRACK_GAIN=", rig.Tags ("out/ogg/Test Artist/Test Album/02 - Second Song.ogg"));
		Assert.Contains ("©nam=Second Song", rig.Tags ("out/aac/Test Artist/Test Album/02 - Second Song.m4a"));
	}

	[Fact]
	public void ImageWithoutCueIsReported ()
	{
		using var rig = new Rig ();
		string output = run (rig, null, Rig.FlacOnly);
		Assert.Contains ("Could not find the cue file: " + rig.Rip + "/*.cue", output);
		Assert.DoesNotContain ("Exception", output);
		// Failing on a missing cue leaves the source WAV in place.
		Assert.True (File.Exists (Path.Combine (rig.Rip, "Test Album.wav")));
	}

	[Fact]
	public void TitleTagOffStillEncodesEveryTrack ()
	{
		using var rig = new Rig ();
		// With title and track number tags off, each cut track must still be encoded, only without
		// a TIT2 frame.
		run (rig, Cue, Rig.FlacOnly.Concat (new[] { "MP3_INFO.USE=y", "MP3_INFO.TITLE_TAG=n", "MP3_INFO.TRACKNUMBER_TAG=n" }).ToArray ());
		foreach (string name in new[] { "01 - First Song.mp3", "02 - Second Song.mp3" }) {
			string mp3 = rig.Tags ("out/mp3/Test Artist/Test Album/" + name);
			Assert.Contains ("MPEG 1 layer 3", mp3);
			Assert.DoesNotContain ("TIT2=", mp3);
		}
	}
}
