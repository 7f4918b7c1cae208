/*
 * Converts one ripped wav into a FLAC file and optional lossy copies by running external programs
 * one at a time, waiting for each to finish. Main reads nine arguments and an ini file, checks
 * that every needed executable exists, and fills %-placeholders in folder and file templates
 * through replaceVariables. With FILETYPE "image" it rewrites the cue sheet, encodes one image,
 * then decodes it track by track into temp.wav for each lossy encoder. Otherwise each run handles
 * one track and finishes the album only when the track number equals the count of FILE lines in
 * the cue sheet.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections;
using System.Text;


namespace flacattack
{
	/// <summary>
	/// All members are static, and they share nothing except the files on disk and the process's
	/// current directory. Main is the only entry point. The helpers read or rewrite cue sheets,
	/// build names, and start external programs through callExe.
	/// </summary>
	class MainClass
	{
		/// <summary>
		/// Runs the whole job top to bottom with no loop, so each invocation processes exactly one
		/// source wav. Settings are read first, then executables are verified, then names are
		/// templated, then the FLAC encode runs, then the lossy encodes, then gain, log and cue
		/// handling. A failed external program does not stop later steps, because callExe does not
		/// report the exit code.
		/// </summary>
		public static void Main (string[] args)
		{
			// check for 9 parameters

			if (args.Length != 9) {
				// Console.ReadLine blocks until Enter is pressed before the return. Every early
				// exit in Main does the same, so an error message stays on screen.
				Console.WriteLine ("Flacattack 1.03, Copyright (C) 2004-2005 Sam Porter\nFebruary 25, 2005\n");
				Console.WriteLine ("flacattack needs 9 parameters."); 
				Console.WriteLine ("\nUsage:\nflacattack <ini> <source> <artist> <title> <album>\n<date> <tracknumber> <genre> <original filename>\n"); 
				Console.ReadLine();
				return;
			}

			// write version header to output

			Console.WriteLine ("Flacattack 1.03, Copyright (C) 2004-2005 Sam Porter\nFebruary 25, 2005\n");

			// assign command line arguments to variables

			aejw.Ini.cIni settings = new aejw.Ini.cIni(args[0]);

			// The arguments are positional: [0] ini path, [1] source wav, [2] artist, [3] title,
			// [4] album, [5] date, [6] track number, [7] genre, [8] original file name. The input*
			// values are the raw strings later written into tags.
			string source = args[1];
			string inputArtist = args[2];
			string inputTitle = args[3];
			string inputAlbum = args[4];
			string inputDate = args[5];
			string inputTracknumber = args[6];
			string inputGenre = args[7];
			// This must contain ".wav", because fixCueImage and fixCueIndividual cut it at the
			// first ".wav" to get the stem they look for in the cue sheet's FILE lines.
			string originalFilename = args[8];


			// check if the ini file exists.

			if (!File.Exists(args[0])) {
				// This check runs after settings was already constructed from args[0]. Only here
				// does a missing ini file stop the run.
				Console.WriteLine ("Location of .ini file is not valid");
				Console.ReadLine();
				return;
			}

			// make sure all exes are valid

			ArrayList exes = new ArrayList();
			// exes and name are parallel lists. Each Add pair below keeps index i of one matching
			// index i of the other, so verifyExes can print the right label for a missing path.
			ArrayList name = new ArrayList();

			// Each key is read with "" as the default passed to ReadValue. Yes/no flags are
			// lowercased, so "Y" and "y" both enable a feature, and any other value leaves it off.
			// EXE, PATH, FILENAME, COMMENT and OTHER_OPTIONS keep their case because they are
			// paths or text passed on verbatim.
			string flacExe = settings.ReadValue("FLAC_INFO", "EXE", "");
			// The PATH value loses one leading slash and gets platform separators before
			// placeholders are filled. The resulting folder is relative unless it starts with a
			// drive.
			string flacHDFolder = fixFolderSlashes(settings.ReadValue("FLAC_INFO", "PATH", ""));
			string flacHDFilename = settings.ReadValue ("FLAC_INFO", "FILENAME", "");
			// Only "image" (any case) selects the whole-disc branch of Main. Every other value,
			// including empty, selects the per-track branch, which needs a numeric track number.
			string flacType = settings.ReadValue("FLAC_INFO", "FILETYPE", "").ToLower();
			string flacCompressionLevel = settings.ReadValue("FLAC_INFO", "COMPRESSION_LEVEL", "");
			string flacVerify = settings.ReadValue("FLAC_INFO", "VERIFY", "").ToLower();
			string flacArtist = settings.ReadValue("FLAC_INFO", "ARTIST_TAG", "").ToLower();
			string flacAlbum = settings.ReadValue("FLAC_INFO", "ALBUM_TAG", "").ToLower();
			string flacTitle = settings.ReadValue("FLAC_INFO", "TITLE_TAG", "").ToLower();
			string flacDate = settings.ReadValue("FLAC_INFO", "DATE_TAG", "").ToLower();
			string flacGenre = settings.ReadValue("FLAC_INFO", "GENRE_TAG", "").ToLower();
			string flacTracknumber = settings.ReadValue("FLAC_INFO", "TRACKNUMBER_TAG", "").ToLower();
			string flacComment = settings.ReadValue("FLAC_INFO", "COMMENT_TAG", "").ToLower();
			string flacCommentInput = settings.ReadValue("FLAC_INFO", "COMMENT", "");
			string flacOtherOptions = settings.ReadValue("FLAC_INFO", "OTHER_OPTIONS", "");

			// The FLAC encoder is checked on every run because both branches always call it.
			exes.Add (flacExe); name.Add ("flac");

			string embedCue = settings.ReadValue("TAG_INFO", "EMBED_CUE", "").ToLower();
			string embedLog = settings.ReadValue("TAG_INFO", "EMBED_LOG", "").ToLower();
			string deleteCue = settings.ReadValue("TAG_INFO", "DELETE_CUE", "").ToLower();
			string deleteLog = settings.ReadValue("TAG_INFO", "DELETE_LOG", "").ToLower();
			string tagExe = settings.ReadValue("TAG_INFO", "EXE", "");

			// The tag executable is needed when either the cue sheet or the log is to be embedded.
			// It is only called in those places and after mp3 gain.
			if (embedCue == "y" || embedLog == "y") {
				exes.Add (tagExe); name.Add ("tag");
			}

			string useLame = settings.ReadValue("MP3_INFO", "USE", "").ToLower();
			string lameExe = settings.ReadValue("MP3_INFO", "EXE", "");
			string lameOptions = settings.ReadValue("MP3_INFO", "OPTIONS", "");
			string lameHDFolder = fixFolderSlashes(settings.ReadValue("MP3_INFO", "PATH", ""));
			string lameHDFilename = settings.ReadValue("MP3_INFO", "FILENAME", "");
			string lameCompressionLevel = settings.ReadValue("MP3_INFO", "COMPRESSION_LEVEL", "");
			string lameArtist = settings.ReadValue("MP3_INFO", "ARTIST_TAG", "").ToLower();
			string lameAlbum = settings.ReadValue("MP3_INFO", "ALBUM_TAG", "").ToLower();
			string lameTitle = settings.ReadValue("MP3_INFO", "TITLE_TAG", "").ToLower();
			string lameDate = settings.ReadValue("MP3_INFO", "DATE_TAG", "").ToLower();
			string lameGenre = settings.ReadValue("MP3_INFO", "GENRE_TAG", "").ToLower();
			string lameTracknumber = settings.ReadValue("MP3_INFO", "TRACKNUMBER_TAG", "").ToLower();
			string lameComment = settings.ReadValue("MP3_INFO", "COMMENT_TAG", "").ToLower();
			string lameCommentInput = settings.ReadValue("MP3_INFO", "COMMENT", "");
			string lameOtherOptions = settings.ReadValue("MP3_INFO", "OTHER_OPTIONS", "");
			// Each lossy encoder's EXE is checked only when its USE flag is on. Its other settings
			// are still read either way, and they are simply unused when the flag is off.
			if (useLame == "y") {
				exes.Add (lameExe); name.Add ("lame");
			}

			string useMppenc = settings.ReadValue("MPC_INFO", "USE", "").ToLower();
			string mppencExe = settings.ReadValue("MPC_INFO", "EXE", "");
			string mppencOptions = settings.ReadValue("MPC_INFO", "OPTIONS", "");
			string mppencHDFolder = fixFolderSlashes(settings.ReadValue("MPC_INFO", "PATH", ""));
			string mppencHDFilename = settings.ReadValue("MPC_INFO", "FILENAME", "");
			string mppencCompressionLevel = settings.ReadValue("MPC_INFO", "COMPRESSION_LEVEL", "");
			string mppencArtist = settings.ReadValue("MPC_INFO", "ARTIST_TAG", "").ToLower();
			string mppencAlbum = settings.ReadValue("MPC_INFO", "ALBUM_TAG", "").ToLower();
			string mppencTitle = settings.ReadValue("MPC_INFO", "TITLE_TAG", "").ToLower();
			string mppencDate = settings.ReadValue("MPC_INFO", "DATE_TAG", "").ToLower();
			string mppencGenre = settings.ReadValue("MPC_INFO", "GENRE_TAG", "").ToLower();
			string mppencTracknumber = settings.ReadValue("MPC_INFO", "TRACKNUMBER_TAG", "").ToLower();
			string mppencComment = settings.ReadValue("MPC_INFO", "COMMENT_TAG", "").ToLower();
			string mppencCommentInput = settings.ReadValue("MPC_INFO", "COMMENT", "");
			string mppencOtherOptions = settings.ReadValue("MPC_INFO", "OTHER_OPTIONS", "");
			if (useMppenc == "y") {
				exes.Add (mppencExe); name.Add ("mppenc");
			}

			string useOggenc = settings.ReadValue("OGG_INFO", "USE", "").ToLower();
			string oggencExe = settings.ReadValue("OGG_INFO", "EXE", "");
			string oggencOptions = settings.ReadValue("OGG_INFO", "OPTIONS", "");
			string oggencHDFolder = fixFolderSlashes(settings.ReadValue("OGG_INFO", "PATH", ""));
			string oggencHDFilename = settings.ReadValue("OGG_INFO", "FILENAME", "");
			string oggencCompressionLevel = settings.ReadValue("OGG_INFO", "COMPRESSION_LEVEL", "");
			string oggencArtist = settings.ReadValue("OGG_INFO", "ARTIST_TAG", "").ToLower();
			string oggencAlbum = settings.ReadValue("OGG_INFO", "ALBUM_TAG", "").ToLower();
			string oggencTitle = settings.ReadValue("OGG_INFO", "TITLE_TAG", "").ToLower();
			string oggencDate = settings.ReadValue("OGG_INFO", "DATE_TAG", "").ToLower();
			string oggencGenre = settings.ReadValue("OGG_INFO", "GENRE_TAG", "").ToLower();
			string oggencTracknumber = settings.ReadValue("OGG_INFO", "TRACKNUMBER_TAG", "").ToLower();
			string oggencComment = settings.ReadValue("OGG_INFO", "COMMENT_TAG", "").ToLower();
			string oggencCommentInput = settings.ReadValue("OGG_INFO", "COMMENT", "");
			string oggencOtherOptions = settings.ReadValue("OGG_INFO", "OTHER_OPTIONS", "");
			if (useOggenc == "y") {
				exes.Add (oggencExe); name.Add ("oggenc");
			}

			string useFaac = settings.ReadValue("AAC_INFO", "USE", "").ToLower();
			string faacExe = settings.ReadValue("AAC_INFO", "EXE", "");
			string faacOptions = settings.ReadValue("AAC_INFO", "OPTIONS", "");
			string faacHDFolder = fixFolderSlashes(settings.ReadValue("AAC_INFO", "PATH", ""));
			string faacHDFilename = settings.ReadValue("AAC_INFO", "FILENAME", "");
			string faacCompressionLevel = settings.ReadValue("AAC_INFO", "COMPRESSION_LEVEL", "");
			string faacArtist = settings.ReadValue("AAC_INFO", "ARTIST_TAG", "").ToLower();
			string faacAlbum = settings.ReadValue("AAC_INFO", "ALBUM_TAG", "").ToLower();
			string faacTitle = settings.ReadValue("AAC_INFO", "TITLE_TAG", "").ToLower();
			string faacDate = settings.ReadValue("AAC_INFO", "DATE_TAG", "").ToLower();
			string faacGenre = settings.ReadValue("AAC_INFO", "GENRE_TAG", "").ToLower();
			string faacTracknumber = settings.ReadValue("AAC_INFO", "TRACKNUMBER_TAG", "").ToLower();
			string faacComment = settings.ReadValue("AAC_INFO", "COMMENT_TAG", "").ToLower();
			string faacCommentInput = settings.ReadValue("AAC_INFO", "COMMENT", "");
			string faacOtherOptions = settings.ReadValue("AAC_INFO", "OTHER_OPTIONS", "");
			// EXTENSION is kept as written, so it must match the case of the files on disk. It
			// becomes both the output suffix and the pattern that aacgain's file search uses.
			string faacExtension = settings.ReadValue("AAC_INFO", "EXTENSION", "");
			if (useFaac == "y") {
				exes.Add (faacExe); name.Add ("faac");
			}

			string useMetaflac = settings.ReadValue("METAFLAC_INFO", "USE", "").ToLower();
			string metaflacExe = settings.ReadValue("METAFLAC_INFO", "EXE", "");
			string metaflacFinalCommand = settings.ReadValue("METAFLAC_INFO", "OPTIONS", "");
			// In image mode metaflacExe is called unconditionally to remove a metadata block from
			// the finished image, so it is required there even when its USE flag is off.
			if (useMetaflac == "y" || flacType == "image") {
				exes.Add (metaflacExe); name.Add ("metaflac");
			}

			string useMp3gain = settings.ReadValue("MP3GAIN_INFO", "USE", "").ToLower();
			string mp3gainExe = settings.ReadValue("MP3GAIN_INFO", "EXE", "");
			string mp3gainFinalCommand = settings.ReadValue("MP3GAIN_INFO", "OPTIONS", "");
			if (useMp3gain == "y") {
				exes.Add (mp3gainExe); name.Add ("mp3gain");
				// The mp3 gain step is followed by a run of the tag executable on all mp3s, so
				// tagExe is checked again here. It can appear twice in the list, and if it is
				// missing, the message prints twice.
				exes.Add (tagExe); name.Add ("tag");
			}

			string useRg = settings.ReadValue("REPLAYGAIN_INFO", "USE", "").ToLower();
			string rgExe = settings.ReadValue("REPLAYGAIN_INFO", "EXE", "");
			string rgFinalCommand = settings.ReadValue("REPLAYGAIN_INFO", "OPTIONS", "");
			if (useRg == "y") {
				exes.Add (rgExe); name.Add ("replaygain");
			}

			string useVorbisgain = settings.ReadValue("VORBISGAIN_INFO", "USE", "").ToLower();
			string vorbisgainExe = settings.ReadValue("VORBISGAIN_INFO", "EXE", "");
			string vorbisgainFinalCommand = settings.ReadValue("VORBISGAIN_INFO", "OPTIONS", "");
			if (useVorbisgain == "y") {
				exes.Add (vorbisgainExe); name.Add ("vorbisgain");
			}

			string useAacgain = settings.ReadValue("AACGAIN_INFO", "USE", "").ToLower();
			string aacgainExe = settings.ReadValue("AACGAIN_INFO", "EXE", "");
			string aacgainFinalCommand = settings.ReadValue("AACGAIN_INFO", "OPTIONS", "");
			if (useAacgain == "y") {
				exes.Add (aacgainExe); name.Add ("aacgain");
			}

			// check log information

			string flacLogMove = settings.ReadValue("LOG_INFO", "FLAC_LOG_USE", "").ToLower();
			// Each log folder and file name is a template like the encoder paths. It is filled by
			// replaceVariables in the branch below, and the log copies land there.
			string flacLogFolder = fixFolderSlashes(settings.ReadValue("LOG_INFO", "FLAC_LOG_PATH", ""));
			string flacLogFilename = settings.ReadValue("LOG_INFO", "FLAC_LOG_FILENAME", "");
			string mp3LogMove = settings.ReadValue("LOG_INFO", "MP3_LOG_USE", "").ToLower();
			string mp3LogFolder = fixFolderSlashes(settings.ReadValue("LOG_INFO", "MP3_LOG_PATH", ""));
			string mp3LogFilename = settings.ReadValue("LOG_INFO", "MP3_LOG_FILENAME", "");
			string mpcLogMove = settings.ReadValue("LOG_INFO", "MPC_LOG_USE", "").ToLower();
			string mpcLogFolder = fixFolderSlashes(settings.ReadValue("LOG_INFO", "MPC_LOG_PATH", ""));
			string mpcLogFilename = settings.ReadValue("LOG_INFO", "MPC_LOG_FILENAME", "");
			string oggLogMove = settings.ReadValue("LOG_INFO", "OGG_LOG_USE", "").ToLower();
			string oggLogFolder = fixFolderSlashes(settings.ReadValue("LOG_INFO", "OGG_LOG_PATH", ""));
			string oggLogFilename = settings.ReadValue("LOG_INFO", "OGG_LOG_FILENAME", "");
			string aacLogMove = settings.ReadValue("LOG_INFO", "AAC_LOG_USE", "").ToLower();
			string aacLogFolder = fixFolderSlashes(settings.ReadValue("LOG_INFO", "AAC_LOG_PATH", ""));
			string aacLogFilename = settings.ReadValue("LOG_INFO", "AAC_LOG_FILENAME", "");


			// verifyExes returns true when any path is missing. The run stops before anything on
			// disk is touched.
			if (verifyExes(exes, name) == true) return;

			// user input variables

			string cueFilename = settings.ReadValue("CUE_INFO", "FILENAME", "");


			// find user input variables

			string useEacReplacement = settings.ReadValue("REPLACEMENT_INFO", "MATCH_EAC", "");

			// The order here, * | / : ? < >, must match the order of findString in fixCue2 and the
			// indices used in userCharacterReplacement. Reordering one without the others maps
			// characters to the wrong replacement.
			string[] characters = new string[7] {
			settings.ReadValue ( "REPLACEMENT_INFO", "ASTERISK", "" ),
			settings.ReadValue ( "REPLACEMENT_INFO", "PIPE", "" ),
			settings.ReadValue ( "REPLACEMENT_INFO", "FORWARD_SLASH", "" ),
			settings.ReadValue ( "REPLACEMENT_INFO", "COLON", "" ),
			settings.ReadValue ( "REPLACEMENT_INFO", "QUESTION_MARK", "" ),
			settings.ReadValue ( "REPLACEMENT_INFO", "LESS_THAN", "" ),
			settings.ReadValue ( "REPLACEMENT_INFO", "GREATER_THAN", "" )
		};

			// These sanitized copies feed only folder and file names through replaceVariables.
			// Tags keep using the raw input* values.
			string originalArtist, originalTitle, originalAlbum, originalGenre;

			// do replacements first
			if (useEacReplacement != "y") {
				// args[2], [3], [4] and [7] are the same strings as inputArtist, inputTitle,
				// inputAlbum and inputGenre. Date and track number are not sanitized at all.
				originalArtist = userCharacterReplacement (args [2], characters);
				originalTitle = userCharacterReplacement (args [3], characters);
				originalAlbum = userCharacterReplacement (args [4], characters);
				originalGenre = userCharacterReplacement (args [7], characters);
			} else {
				// With MATCH_EAC set, the fixed mapping replaces the ini values. For example
				// "AC/DC: Live?" becomes "AC,DC- Live ".
				originalArtist = eacCharacterReplacement (args [2]);
				originalTitle = eacCharacterReplacement (args [3]);
				originalAlbum = eacCharacterReplacement (args [4]);
				originalGenre = eacCharacterReplacement (args [7]);
			}

			// get source directory

			string sourceDirectory = Path.GetDirectoryName (source);

			// check if we have an image compression
			if (flacType == "image") {
				// Image branch: one wav holds the whole disc. The cue sheet from the source
				// directory is moved to the FLAC folder, rewritten, and passed to the encoder, and
				// the lossy files are cut from the finished image.
				Console.WriteLine ("Image file compression");

				// get cue filename of source directory
				string[] cueFile = findFile (sourceDirectory, "cue");
				// findFile returns an empty array when there is no cue file. When cue files do
				// exist, the first one found is used.
				if (cueFile.Length != 0 && File.Exists (cueFile[0])) {
				} else {
					// The message shows the searched pattern. The run stops before any file is
					// created or moved.
					Console.WriteLine ("Could not find the cue file: " + sourceDirectory + Path.DirectorySeparatorChar + "*.cue");
					Console.ReadLine ();
					return;
				}

				// find performer in cue file temporarily

				string cuePerformer = getPerformer (cueFile [0]);

				// The match is exact and case-sensitive. Only a sheet whose first performer is
				// literally "Various" makes %artist in folder and log templates use that word
				// instead of the sanitized artist argument. The performer value is not sanitized.
				if (cuePerformer == "Various") {
					// The lossy FILENAME templates are left untouched in this branch.
					// encodeLossyImage fills them once per track with that track's title and
					// number, whereas %title and %tracknumber in folders here get the argument
					// values.
					flacHDFolder = replaceVariables (flacHDFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					lameHDFolder = replaceVariables (lameHDFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mppencHDFolder = replaceVariables (mppencHDFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggencHDFolder = replaceVariables (oggencHDFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					faacHDFolder = replaceVariables (faacHDFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacLogFolder = replaceVariables (flacLogFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mp3LogFolder = replaceVariables (mp3LogFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mpcLogFolder = replaceVariables (mpcLogFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggLogFolder = replaceVariables (oggLogFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					aacLogFolder = replaceVariables (aacLogFolder, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacHDFilename = replaceVariables (flacHDFilename, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					cueFilename = replaceVariables (cueFilename, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacLogFilename = replaceVariables (flacLogFilename, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mp3LogFilename = replaceVariables (mp3LogFilename, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mpcLogFilename = replaceVariables (mpcLogFilename, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggLogFilename = replaceVariables (oggLogFilename, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					aacLogFilename = replaceVariables (aacLogFilename, cuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
				} else {
					// Same templates as above, filled with the sanitized artist. Since each
					// placeholder is replaced once, a template like "%artist\%album" with artist
					// "A" and album "B" becomes "A\B".
					flacHDFolder = replaceVariables (flacHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					lameHDFolder = replaceVariables (lameHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mppencHDFolder = replaceVariables (mppencHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggencHDFolder = replaceVariables (oggencHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					faacHDFolder = replaceVariables (faacHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacLogFolder = replaceVariables (flacLogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mp3LogFolder = replaceVariables (mp3LogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mpcLogFolder = replaceVariables (mpcLogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggLogFolder = replaceVariables (oggLogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					aacLogFolder = replaceVariables (aacLogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacHDFilename = replaceVariables (flacHDFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					cueFilename = replaceVariables (cueFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacLogFilename = replaceVariables (flacLogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mp3LogFilename = replaceVariables (mp3LogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mpcLogFilename = replaceVariables (mpcLogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggLogFilename = replaceVariables (oggLogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					aacLogFilename = replaceVariables (aacLogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
				}

				// create directory to move cue sheet into

				Directory.CreateDirectory (flacHDFolder);

				// move cue sheet to new directory (overwriting as necessary)

				string newCueFile = flacHDFolder + Path.DirectorySeparatorChar + cueFilename + ".cue";
				// File.Move throws when the destination exists, so an older sheet from a previous
				// run is removed first.
				if (File.Exists (newCueFile)) {
					File.Delete (newCueFile);
				}
				// The sheet is moved, not copied, so it is gone from the source directory
				// afterwards. A second run on the same folder will not find it.
				File.Move (cueFile [0], newCueFile);

				// fix cue sheetm, inputting the correct filenames for the image files

				fixCueImage (newCueFile, originalFilename, flacHDFilename);

				// replace characters in <file> brackets

				if (useEacReplacement != "y")
					fixCue2 (newCueFile, characters);

				// name of new file

				string newFlacFile = sourceDirectory + Path.DirectorySeparatorChar + flacHDFilename + ".flac";

				// call flac executable

				string command = "--delete-input-file --cuesheet=\"" + newCueFile + "\" -o \"" + newFlacFile + "\"";
				// COMPRESSION_LEVEL is appended after a dash, so the ini should hold just the
				// level, for example "8" becoming " -8".
				command += " -" + flacCompressionLevel;
				if (flacVerify == "y")
					command += " -V";
				command += " " + flacOtherOptions;
				// Only artist, album, date, genre and comment tags go into the image. Title and
				// track number differ per track and are not written here, even when their flags
				// are on.
				if (flacArtist == "y")
					command += " -T \"artist=" + escapeArgument (inputArtist) + "\"";
				if (flacAlbum == "y")
					command += " -T \"album=" + escapeArgument (inputAlbum) + "\"";
				if (flacDate == "y")
					command += " -T \"date=" + escapeArgument (inputDate) + "\"";
				if (flacGenre == "y")
					command += " -T \"genre=" + escapeArgument (inputGenre) + "\"";
				if (flacComment == "y")
					command += " -T \"comment=" + escapeArgument (flacCommentInput) + "\"";
				// The source path is the last argument and is quoted but not escaped. The tag
				// values above go through escapeArgument because they are user text inside quotes.
				command += " \"" + source + "\"";


				string finalFlac = flacHDFolder + Path.DirectorySeparatorChar + flacHDFilename + ".flac";
				// An earlier image of the same name is removed before encoding, so the later move
				// does not fail on an existing file.
				if (File.Exists (finalFlac)) {
					File.Delete (finalFlac);
				}
				callExe (flacExe, command, "");
				// When FLAC_INFO PATH is empty and templates match, both paths can be equal. The
				// move is then skipped, because moving a file onto itself is not needed.
				if (newFlacFile != finalFlac)
					File.Move (newFlacFile, finalFlac);

				// This is a four-slot layout, unlike the six slots of the per-track branch.
				// encodeLossyImage reads [0] artist, [1] album, [2] genre, [3] date and supplies
				// title and track number itself.
				string[] filenameInfo = new string[4];
				filenameInfo [0] = originalArtist;
				filenameInfo [1] = originalAlbum;
				filenameInfo [2] = originalGenre;
				filenameInfo [3] = inputDate;

				// find titles for cue
				string[] titles = getCueInfo (newCueFile, "image");
				int tracks = titles.Length;


				// move to one of the individual file encoding routines!

				if (useLame == "y") {
					// Title and track number are left open here and filled per track by
					// encodeLossyImage. The quote opened after --tt is closed at the start of
					// lameOptions2. If the title tag is off, no quote is opened and no title is
					// inserted.
					string lameOptions1 = lameCompressionLevel + " " + lameOtherOptions;
					// The three pieces are glued around the title and track number inside
					// encodeLossyImage. Pieces two and three start with a closing quote only when
					// the matching tag flag opened one.
					string lameOptions2 = "";
					string lameOptions3 = "";
					if (lameArtist == "y")
						lameOptions1 += " --ta \"" + escapeArgument (inputArtist) + "\"";
					if (lameTitle == "y") {
						lameOptions1 += " --tt \"";
						lameOptions2 += "\"";
					}
					if (lameAlbum == "y")
						lameOptions2 += " --tl \"" + escapeArgument (inputAlbum) + "\"";
					if (lameDate == "y")
						lameOptions2 += " --ty \"" + escapeArgument (inputDate) + "\"";
					if (lameTracknumber == "y") {
						lameOptions2 += " --tn \"";
						lameOptions3 += "\"";
					}
					if (lameGenre == "y")
						lameOptions3 += " --tg \"" + escapeArgument (inputGenre) + "\"";
					if (lameComment == "y")
						lameOptions3 += " --tc \"" + escapeArgument (lameCommentInput) + "\"";

					// The input name temp.wav comes before the output path here. The trailing open
					// quote is closed by lameOptions4 after encodeLossyImage inserts the output
					// file path.
					lameOptions3 += " temp.wav \"";

					string lameOptions4 = "\"";

					// For each track this decodes a slice of finalFlac into temp.wav and runs the
					// encoder on it. finalFlac must therefore still exist and hold the embedded
					// sheet.
					encodeLossyImage (lameExe, lameHDFolder, lameHDFilename, lameOptions1, lameOptions2, lameOptions3, lameOptions4, filenameInfo, ".mp3", tracks, titles, finalFlac, flacExe);

					// do replay gain
					if (useMp3gain == "y") {
						// Every .mp3 in the folder is passed, including files left there by
						// earlier runs, each quoted. FinalCommand supplies the options that come
						// first.
						string forLoopCommand = mp3gainFinalCommand;
						string[] lameFiles = findFile (lameHDFolder, "mp3");
						foreach (string element in lameFiles) {
							forLoopCommand += " \"" + element + "\"";
						}
						Console.WriteLine ("\n\nApplying replay-gain to mp3s. Please wait ...\n");

						callExe (mp3gainExe, forLoopCommand, "");

						// The *.mp3 pattern is passed as literal text. UseShellExecute is false,
						// so no shell expands it, and matching is left to the tag program.
						string tagCommand = "--force id3v1 --force apev2 \"" + lameHDFolder + Path.DirectorySeparatorChar + "*.mp3\"";
						callExe (tagExe, tagCommand, "");
					}
				}

				if (useMppenc == "y") {
					string mppencOptions1 = mppencCompressionLevel;
					string mppencOptions2 = "";
					string mppencOptions3 = "";
					if (mppencOtherOptions != "")
						mppencOptions1 += " " + mppencOtherOptions;
					if (mppencArtist == "y")
						mppencOptions1 += " --artist \"" + escapeArgument (inputArtist) + "\"";
					if (mppencTitle == "y") {
						mppencOptions1 += " --title \"";
						mppencOptions2 += "\"";
					}
					if (mppencAlbum == "y")
						mppencOptions2 += " --album \"" + escapeArgument (inputAlbum) + "\"";
					if (mppencDate == "y")
						mppencOptions2 += " --year \"" + escapeArgument (inputDate) + "\"";
					if (mppencTracknumber == "y") {
						mppencOptions2 += " --track \"";
						mppencOptions3 += "\"";
					}
					if (mppencGenre == "y")
						mppencOptions3 += " --genre \"" + escapeArgument (inputGenre) + "\"";
					if (mppencComment == "y")
						mppencOptions3 += " --comment \"" + escapeArgument (mppencCommentInput) + "\"";

					mppencOptions3 += " temp.wav \"";

					string mppencOptions4 = "\"";

					encodeLossyImage (mppencExe, mppencHDFolder, mppencHDFilename, mppencOptions1, mppencOptions2, mppencOptions3, mppencOptions4, filenameInfo, ".mpc", tracks, titles, finalFlac, flacExe);

					// do replay gain
					if (useRg == "y") {
						string forLoopCommand = "--auto *.mpc";
						Console.WriteLine ("\n\nApplying replay-gain to mpcs. Please wait ...\n");
						// The relative *.mpc pattern is resolved in mppencHDFolder because that
						// folder is given as the child's working directory.
						callExe (rgExe, forLoopCommand, mppencHDFolder);
					}
				}

				if (useOggenc == "y") {
					string oggencOptions1 = oggencCompressionLevel;
					string oggencOptions2 = "";
					string oggencOptions3 = "";
					if (oggencOtherOptions != "")
						oggencOptions1 += " " + oggencOtherOptions;
					if (oggencArtist == "y")
						oggencOptions1 += " -a \"" + escapeArgument (inputArtist) + "\"";
					if (oggencTitle == "y") {
						oggencOptions1 += " -t \"";
						oggencOptions2 += "\"";
					}
					if (oggencAlbum == "y")
						oggencOptions2 += " -l \"" + escapeArgument (inputAlbum) + "\"";
					if (oggencDate == "y")
						oggencOptions2 += " -d \"" + escapeArgument (inputDate) + "\"";
					if (oggencTracknumber == "y") {
						oggencOptions2 += " -N \"";
						oggencOptions3 += "\"";
					}
					if (oggencGenre == "y")
						oggencOptions3 += " -G \"" + escapeArgument (inputGenre) + "\"";
					if (oggencComment == "y")
						oggencOptions3 += " -c \"comment=" + escapeArgument (oggencCommentInput) + "\"";

					oggencOptions3 += " temp.wav -o \"";

					string oggencOptions4 = "\"";

					encodeLossyImage (oggencExe, oggencHDFolder, oggencHDFilename, oggencOptions1, oggencOptions2, oggencOptions3, oggencOptions4, filenameInfo, ".ogg", tracks, titles, finalFlac, flacExe);

					// do replay gain
					if (useVorbisgain == "y") {
						// vorbisgain gets the folder path itself, not a list of files as mp3gain
						// and aacgain do.
						string forLoopCommand = vorbisgainFinalCommand + " \"" + oggencHDFolder + "\"";
						Console.WriteLine ("\n\nApplying replay-gain to oggs. Please wait ...\n");
						callExe (vorbisgainExe, forLoopCommand, "");
					}
				}

				if (useFaac == "y") {
					string faacOptions1 = faacCompressionLevel;
					string faacOptions2 = "";
					string faacOptions3 = "";
					if (faacOtherOptions != "")
						faacOptions1 += " " + faacOtherOptions;
					// The exact, case-sensitive value "aac" adds this switch. Any other extension,
					// such as "m4a", leaves it out.
					if (faacExtension == "aac")
						faacOptions1 += " -w ";
					if (faacArtist == "y")
						faacOptions1 += " --artist \"" + escapeArgument (inputArtist) + "\"";
					if (faacTitle == "y") {
						faacOptions1 += " --title \"";
						faacOptions2 += "\"";
					}
					if (faacAlbum == "y")
						faacOptions2 += " --album \"" + escapeArgument (inputAlbum) + "\"";
					if (faacDate == "y")
						faacOptions2 += " --year \"" + escapeArgument (inputDate) + "\"";
					if (faacTracknumber == "y") {
						faacOptions2 += " --track \"";
						faacOptions3 += "\"";
					}
					if (faacGenre == "y")
						faacOptions3 += " --genre \"" + escapeArgument (inputGenre) + "\"";
					if (faacComment == "y")
						faacOptions3 += " --comment \"" + escapeArgument (faacCommentInput) + "\"";

					// The faac pieces put the output path after -o and the input temp.wav at the
					// very end, in faacOptions4, which is the reverse of the lame order.
					faacOptions3 += " -o \"";

					string faacOptions4 = "\" temp.wav";

					// The extension gets its dot here, so EXTENSION in the ini is written without
					// one.
					encodeLossyImage (faacExe, faacHDFolder, faacHDFilename, faacOptions1, faacOptions2, faacOptions3, faacOptions4, filenameInfo, "." + faacExtension, tracks, titles, finalFlac, flacExe);

					// do replay gain
					if (useAacgain == "y") {
						string forLoopCommand = aacgainFinalCommand;
						string[] aacFiles = findFile (faacHDFolder, faacExtension);
						foreach (string element in aacFiles) {
							forLoopCommand += " \"" + element + "\"";
						}
						Console.WriteLine ("\n\nApplying replay-gain to aacs. Please wait ...\n");

						// callExe waits for aacgain to exit before moving on, so the metaflac
						// steps below never run on the image while gain is still working.
						callExe (aacgainExe, forLoopCommand, "");
					}
				}

				// found tag positions
				string metaflacLowerCommand = "--remove --block-number=2 \"" + finalFlac + "\"";
				// This runs only after every lossy encoder has finished reading the image, because
				// it modifies finalFlac in place.
				callExe (metaflacExe, metaflacLowerCommand, "");

				// embed cue sheet
				if (embedCue == "y") {
					// The tag program is given the path of the moved and rewritten sheet. This
					// must run before the DELETE_CUE step removes that file.
					string tagCommand = "-f \"CUESHEET=" + newCueFile + "\" \"" + finalFlac + "\"";
					callExe (tagExe, tagCommand, "");
				}

				// do replay gain
				if (useMetaflac == "y") {
					Console.WriteLine ("\n\nApplying replay-gain to flac image. Please wait ...\n");
					// The variable is reused. The gain command is OPTIONS followed by the quoted
					// image path.
					metaflacLowerCommand = metaflacFinalCommand + " \"" + finalFlac + "\"";
					callExe (metaflacExe, metaflacLowerCommand, "");
				}

				// find log file and move it and rename it

				string tempLogFile = sourceDirectory + Path.DirectorySeparatorChar + getLogFilename (inputAlbum);
				// The final log name comes from the templated LOG_INFO folder and file name, plus
				// ".log".
				string finalLogFile = flacLogFolder + Path.DirectorySeparatorChar + flacLogFilename + ".log";

				// There are three outcomes. If the log exists and moving is on, it is moved and
				// copied. If it exists and moving is off, it is deleted. If it is missing, the
				// user is asked to wait and one retry follows.
				if (File.Exists (tempLogFile)) {
					if (flacLogMove == "y") {
						// copy log file to flac folder as well maybe
						if (File.Exists (finalLogFile)) {
							File.Delete (finalLogFile);
						}
						if (!Directory.Exists (flacLogFolder)) {
							Directory.CreateDirectory (flacLogFolder);
						}

						// The log is moved once to the FLAC log folder. Each lossy copy below is
						// then made from that moved file, which is why the move comes first.
						File.Move (tempLogFile, finalLogFile);
						// A copy is made only when both the encoder and its log flag are on. The
						// existing copy is deleted first because File.Copy without overwrite fails
						// on an existing target.
						if (useLame == "y" && mp3LogMove == "y") {
							if (!Directory.Exists (mp3LogFolder)) {
								Directory.CreateDirectory (mp3LogFolder);
							}
							if (File.Exists (mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log")) {
								File.Delete (mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log");
							}
							File.Copy (finalLogFile, mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log");
						}
						if (useMppenc == "y" && mpcLogMove == "y") {
							if (!Directory.Exists (mpcLogFolder)) {
								Directory.CreateDirectory (mpcLogFolder);
							}
							if (File.Exists (mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log")) {
								File.Delete (mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log");
							}
							File.Copy (finalLogFile, mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log");
						}
						if (useOggenc == "y" && oggLogMove == "y") {
							if (!Directory.Exists (oggLogFolder)) {
								Directory.CreateDirectory (oggLogFolder);
							}
							if (File.Exists (oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log")) {
								File.Delete (oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log");
							}
							File.Copy (finalLogFile, oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log");
						}
						if (useFaac == "y" && aacLogMove == "y") {
							if (!Directory.Exists (aacLogFolder)) {
								Directory.CreateDirectory (aacLogFolder);
							}
							if (File.Exists (aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log")) {
								File.Delete (aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log");
							}
							File.Copy (finalLogFile, aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log");
						}
					} else {
						// With moving off, the log is simply removed from the source directory.
						File.Delete (tempLogFile);
					}
				} else {
					if (flacLogMove == "y") {
						// The log may still be open or not yet written when this runs. The prompt
						// waits for Enter, then the same move logic is tried once more.
						Console.WriteLine ("\n\nWARNING:\nPlease hit enter after you have closed the EAC ripping window.");
						Console.WriteLine ("The log file needs to be moved. If you close this encoder window before closing");
						Console.WriteLine ("the EAC ripping window, you will have to manually move the log file and it will");
						Console.WriteLine ("not be renamed correctly.\n\nYou may also have received this message if you have");
						Console.WriteLine ("enabled moving the log file in Flacattack, but have disabled log file creation");
						Console.WriteLine ("in EAC.");
						Console.ReadLine ();
						if (File.Exists (tempLogFile)) {
							// copy log file to flac folder as well maybe
							if (File.Exists (finalLogFile)) {
								File.Delete (finalLogFile);
							}
							if (!Directory.Exists (flacLogFolder)) {
								Directory.CreateDirectory (flacLogFolder);
							}

							File.Move (tempLogFile, finalLogFile);
							if (useLame == "y" && mp3LogMove == "y") {
								if (!Directory.Exists (mp3LogFolder)) {
									Directory.CreateDirectory (mp3LogFolder);
								}
								if (File.Exists (mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log")) {
									File.Delete (mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log");
								}
								File.Copy (finalLogFile, mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log");
							}
							if (useMppenc == "y" && mpcLogMove == "y") {
								if (!Directory.Exists (mpcLogFolder)) {
									Directory.CreateDirectory (mpcLogFolder);
								}
								if (File.Exists (mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log")) {
									File.Delete (mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log");
								}
								File.Copy (finalLogFile, mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log");
							}
							if (useOggenc == "y" && oggLogMove == "y") {
								if (!Directory.Exists (oggLogFolder)) {
									Directory.CreateDirectory (oggLogFolder);
								}
								if (File.Exists (oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log")) {
									File.Delete (oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log");
								}
								File.Copy (finalLogFile, oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log");
							}
							if (useFaac == "y" && aacLogMove == "y") {
								if (!Directory.Exists (aacLogFolder)) {
									Directory.CreateDirectory (aacLogFolder);
								}
								if (File.Exists (aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log")) {
									File.Delete (aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log");
								}
								File.Copy (finalLogFile, aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log");
							}
						}
					} else {
						Console.WriteLine ("\n\nWARNING:\nPlease hit enter after you have closed the EAC ripping window.");
						Console.WriteLine ("The log file needs to be deleted. If you close this encoder window before closing");
						Console.WriteLine ("the EAC ripping window, you will have to manually delete the log file.\n\nYou may");
						Console.WriteLine ("also have received this message if you have enabled moving the log file in");
						Console.WriteLine ("Flacattack, but have disabled log file creation in EAC.");
						Console.ReadLine ();
						// If the log appeared after the prompt, it is deleted, along with any
						// final log left from an earlier run.
						if (File.Exists (tempLogFile)) {
							File.Delete (tempLogFile);
							if (File.Exists (finalLogFile)) {
								File.Delete (finalLogFile);
							}
						}
					}
				}

				// embed the log file
				if (embedLog == "y") {
					// The tag program gets finalLogFile's path. This must come before DELETE_LOG
					// removes that file.
					string tagCommand = "-f \"LOG=" + finalLogFile + "\" \"" + finalFlac + "\"";
					callExe (tagExe, tagCommand, "");
				}

				// delete final log file if selected
				if (deleteLog == "y" && File.Exists (finalLogFile)) {
					// Deletion comes last, after any embedding has read the file.
					File.Delete (finalLogFile);
				}

				// delete cue sheet if selected
				if (deleteCue == "y" && File.Exists (newCueFile)) {
					File.Delete (newCueFile);
				}
			} else {
				// Per-track branch: each run encodes one wav. The cue sheet stays in the source
				// directory until the last track's run deletes it.
				Console.WriteLine ("Individual file compression");

				// person is encoding on a track by track level

				int trackNumber = Convert.ToInt32 (inputTracknumber);

				// if single digit, make it string and place a 0 in front of it
				if (trackNumber < 10) {
					inputTracknumber = "0" + trackNumber.ToString ();
				}

				// get cue filename of source directory
				string[] cueFile = findFile (sourceDirectory, "cue");

				// copy cue file over to HD directory ONLY if track 01
				string finalCueFile = "";

				string tempCuePerformer = "";

				// Only track 1 creates the FLAC folder and copies the sheet. Later tracks rewrite
				// that copy, so tracks must be processed starting from 1.
				if (trackNumber == 1) {
					if (cueFile.Length != 0) {
						tempCuePerformer = getPerformer (cueFile [0]);

						if (tempCuePerformer == "Various") {
							// Folder and cue name are filled here so the copy can be placed. The
							// second fill after this block then finds no placeholders left in them
							// and does not change them.
							flacHDFolder = replaceVariables (flacHDFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
							cueFilename = replaceVariables (cueFilename, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
						} else {
							flacHDFolder = replaceVariables (flacHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
							cueFilename = replaceVariables (cueFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
						}

						// create directory to move cue sheet into
						if (!Directory.Exists (flacHDFolder)) {
							Directory.CreateDirectory (flacHDFolder);
						}

						// move cue sheet to new directory (overwriting as necessary)

						finalCueFile = flacHDFolder + Path.DirectorySeparatorChar + cueFilename + ".cue";
						if (File.Exists (finalCueFile)) {
							File.Delete (finalCueFile);
						}
						// The sheet is copied, not moved. Later tracks still read cueFile[0] for
						// the performer and the last-track count.
						File.Copy (cueFile [0], finalCueFile);
					} else {
						Console.WriteLine ("Flacattack was unable to find a valid cue sheet.");
						Console.ReadLine ();
						return;
					}
				} else {
					// have to find the performer tag of the first track of the cue to determine
					// if we have a directory issue

					tempCuePerformer = getPerformer (cueFile [0]);
				}

				// Lossy FILENAME templates are not filled here. encodeLossyIndividual fills them
				// from filenameInfo, always with the sanitized artist.
				if (tempCuePerformer == "Various") {
					flacHDFolder = replaceVariables (flacHDFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					lameHDFolder = replaceVariables (lameHDFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mppencHDFolder = replaceVariables (mppencHDFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggencHDFolder = replaceVariables (oggencHDFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					faacHDFolder = replaceVariables (faacHDFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacLogFolder = replaceVariables (flacLogFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mp3LogFolder = replaceVariables (mp3LogFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mpcLogFolder = replaceVariables (mpcLogFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggLogFolder = replaceVariables (oggLogFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					aacLogFolder = replaceVariables (aacLogFolder, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacLogFilename = replaceVariables (flacLogFilename, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mp3LogFilename = replaceVariables (mp3LogFilename, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mpcLogFilename = replaceVariables (mpcLogFilename, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggLogFilename = replaceVariables (oggLogFilename, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					aacLogFilename = replaceVariables (aacLogFilename, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					cueFilename = replaceVariables (cueFilename, tempCuePerformer, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
				} else {
					flacHDFolder = replaceVariables (flacHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					lameHDFolder = replaceVariables (lameHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mppencHDFolder = replaceVariables (mppencHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggencHDFolder = replaceVariables (oggencHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					faacHDFolder = replaceVariables (faacHDFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacLogFolder = replaceVariables (flacLogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mp3LogFolder = replaceVariables (mp3LogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mpcLogFolder = replaceVariables (mpcLogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggLogFolder = replaceVariables (oggLogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					aacLogFolder = replaceVariables (aacLogFolder, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					flacLogFilename = replaceVariables (flacLogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mp3LogFilename = replaceVariables (mp3LogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					mpcLogFilename = replaceVariables (mpcLogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					oggLogFilename = replaceVariables (oggLogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					aacLogFilename = replaceVariables (aacLogFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
					cueFilename = replaceVariables (cueFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);
				}

				// This is recomputed on every track from the templated folder and name. It must
				// match the path track 1 copied the sheet to.
				finalCueFile = flacHDFolder + Path.DirectorySeparatorChar + cueFilename + ".cue";

				// The FLAC file name always uses the sanitized artist, even when folders use
				// "Various".
				flacHDFilename = replaceVariables (flacHDFilename, originalArtist, originalAlbum, originalTitle, inputTracknumber, originalGenre, inputDate);

				// Renames the first FILE line that still contains this track's wav stem to the new
				// flac name. A line already rewritten on an earlier track no longer matches, so
				// each run fixes its own entry.
				fixCueIndividual (finalCueFile, originalFilename, flacHDFilename);

				// Character replacement runs on every FILE line of the sheet, so doing it once, on
				// track 1, covers the whole sheet.
				if ((trackNumber == 1) && (useEacReplacement != "y"))
					fixCue2 (finalCueFile, characters);

				// call executable now!
				string finalFlacFile = sourceDirectory + Path.DirectorySeparatorChar + flacHDFilename + ".flac";

				// There is no --delete-input-file here, because the lossy encoders below read the
				// same source wav. It is deleted only after they finish.
				string flacCommand = "-o \"" + finalFlacFile + "\"";
				flacCommand += " -" + flacCompressionLevel;
				if (flacVerify == "y")
					flacCommand += " -V";
				if (flacOtherOptions != "")
					flacCommand += " " + flacOtherOptions;
				if (flacArtist == "y")
					flacCommand += " -T \"artist=" + escapeArgument (inputArtist) + "\"";
				if (flacAlbum == "y")
					flacCommand += " -T \"album=" + escapeArgument (inputAlbum) + "\"";
				// Per track, title and track number tags are available and are written when their
				// flags are on.
				if (flacTitle == "y")
					flacCommand += " -T \"title=" + escapeArgument (inputTitle) + "\"";
				if (flacDate == "y")
					flacCommand += " -T \"date=" + escapeArgument (inputDate) + "\"";
				if (flacTracknumber == "y")
					flacCommand += " -T \"tracknumber=" + escapeArgument (inputTracknumber) + "\"";
				if (flacGenre == "y")
					flacCommand += " -T \"genre=" + escapeArgument (inputGenre) + "\"";
				if (flacComment == "y")
					flacCommand += " -T \"comment=" + escapeArgument (flacCommentInput) + "\"";

				flacCommand += " \"" + source + "\"";
				// The same delete-then-move pattern as image mode, so a file from an earlier run
				// does not block File.Move.
				string finalFlac = flacHDFolder + Path.DirectorySeparatorChar + flacHDFilename + ".flac";
				if (File.Exists (finalFlac)) {
					File.Delete (finalFlac);
				}
				callExe (flacExe, flacCommand, "");
				if (finalFlacFile != finalFlac)
					File.Move (finalFlacFile, finalFlac);

				// The six slots follow replaceVariables' parameter order: artist, album, title,
				// track number, genre, date. encodeLossyIndividual passes them through in that
				// order.
				string[] filenameInfo = new string[6];
				filenameInfo [0] = originalArtist;
				filenameInfo [1] = originalAlbum;
				filenameInfo [2] = originalTitle;
				filenameInfo [3] = inputTracknumber;
				filenameInfo [4] = originalGenre;
				filenameInfo [5] = inputDate;

				// move to one of the individual file encoding routines!

				if (useLame == "y") {
					string lameCommand = lameCompressionLevel;
					if (lameOtherOptions != "")
						lameCommand += " " + lameOtherOptions;
					if (lameArtist == "y")
						lameCommand += " --ta \"" + escapeArgument (inputArtist) + "\"";
					if (lameTitle == "y")
						lameCommand += " --tt \"" + escapeArgument (inputTitle) + "\"";
					if (lameAlbum == "y")
						lameCommand += " --tl \"" + escapeArgument (inputAlbum) + "\"";
					if (lameDate == "y")
						lameCommand += " --ty \"" + escapeArgument (inputDate) + "\"";
					if (lameTracknumber == "y")
						lameCommand += " --tn \"" + escapeArgument (inputTracknumber) + "\"";
					if (lameGenre == "y")
						lameCommand += " --tg \"" + escapeArgument (inputGenre) + "\"";
					if (lameComment == "y")
						lameCommand += " --tc \"" + escapeArgument (lameCommentInput) + "\"";

					// The command ends with the quoted source and an open quote.
					// encodeLossyIndividual adds the output path and lameCommand2 closes it,
					// giving for example "... \"in.wav\" \"Music\\A\\03 - T.mp3\"".
					lameCommand += " \"" + source + "\" \"";

					string lameCommand2 = "\"";

					encodeLossyIndividual (lameExe, lameHDFolder, lameHDFilename, lameCommand, lameCommand2, filenameInfo, ".mp3");
				}

				if (useMppenc == "y") {
					string mppencCommand = mppencCompressionLevel;
					if (mppencOtherOptions != "")
						mppencCommand += " " + mppencOtherOptions;
					if (mppencArtist == "y")
						mppencCommand += " --artist \"" + escapeArgument (inputArtist) + "\"";
					if (mppencTitle == "y")
						mppencCommand += " --title \"" + escapeArgument (inputTitle) + "\"";
					if (mppencAlbum == "y")
						mppencCommand += " --album \"" + escapeArgument (inputAlbum) + "\"";
					if (mppencDate == "y")
						mppencCommand += " --year \"" + escapeArgument (inputDate) + "\"";
					if (mppencTracknumber == "y")
						mppencCommand += " --track \"" + escapeArgument (inputTracknumber) + "\"";
					if (mppencGenre == "y")
						mppencCommand += " --genre \"" + escapeArgument (inputGenre) + "\"";
					if (mppencComment == "y")
						mppencCommand += " --comment \"" + escapeArgument (mppencCommentInput) + "\"";

					mppencCommand += " \"" + source + "\" \"";

					string mppencCommand2 = "\"";

					encodeLossyIndividual (mppencExe, mppencHDFolder, mppencHDFilename, mppencCommand, mppencCommand2, filenameInfo, ".mpc");
				}

				if (useOggenc == "y") {
					string oggencCommand = oggencCompressionLevel;
					if (oggencOtherOptions != "")
						oggencCommand += " " + oggencOtherOptions;
					if (oggencArtist == "y")
						oggencCommand += " -a \"" + escapeArgument (inputArtist) + "\"";
					if (oggencTitle == "y")
						oggencCommand += " -t \"" + escapeArgument (inputTitle) + "\"";
					if (oggencAlbum == "y")
						oggencCommand += " -l \"" + escapeArgument (inputAlbum) + "\"";
					if (oggencDate == "y")
						oggencCommand += " -d \"" + escapeArgument (inputDate) + "\"";
					if (oggencTracknumber == "y")
						oggencCommand += " -N \"" + escapeArgument (inputTracknumber) + "\"";
					if (oggencGenre == "y")
						oggencCommand += " -G \"" + escapeArgument (inputGenre) + "\"";
					if (oggencComment == "y")
						oggencCommand += " -c \"comment=" + escapeArgument (oggencCommentInput) + "\"";

					// oggenc takes the input first and the output after -o, so the open quote
					// follows -o.
					oggencCommand += " \"" + source + "\" -o \"";

					string oggencCommand2 = "\"";

					encodeLossyIndividual (oggencExe, oggencHDFolder, oggencHDFilename, oggencCommand, oggencCommand2, filenameInfo, ".ogg");
				}

				if (useFaac == "y") {
					string faacCommand = faacCompressionLevel;
					if (faacOtherOptions != "")
						faacCommand += " " + faacOtherOptions;
					if (faacExtension == "aac")
						faacCommand += " -w ";
					if (faacArtist == "y")
						faacCommand += " --artist \"" + escapeArgument (inputArtist) + "\"";
					if (faacTitle == "y")
						faacCommand += " --title \"" + escapeArgument (inputTitle) + "\"";
					if (faacAlbum == "y")
						faacCommand += " --album \"" + escapeArgument (inputAlbum) + "\"";
					if (faacDate == "y")
						faacCommand += " --year \"" + escapeArgument (inputDate) + "\"";
					if (faacTracknumber == "y")
						faacCommand += " --track \"" + escapeArgument (inputTracknumber) + "\"";
					if (faacGenre == "y")
						faacCommand += " --genre \"" + escapeArgument (inputGenre) + "\"";
					if (faacComment == "y")
						faacCommand += " --comment \"" + escapeArgument (faacCommentInput) + "\"";

					faacCommand += " -o \"";

					// For faac the input wav goes last, after the closing quote of the output
					// path.
					string faacCommand2 = "\" \"" + source + "\"";

					encodeLossyIndividual (faacExe, faacHDFolder, faacHDFilename, faacCommand, faacCommand2, filenameInfo, "." + faacExtension);
				}

				// delete wav file after everything is down

				File.Delete (source);

				// determine if we are at the last track by reading the cue file
				// get titles for cue file "out" ... to be used for counting to see how far we are

				string[] outCueInfo = getCueInfo (cueFile [0], "individual");
				int outCueInfoLength = outCueInfo.Length;

				// find log file and move it and rename it if it exists
				string tempLogFile = sourceDirectory + Path.DirectorySeparatorChar + getLogFilename (inputAlbum);
				string finalLogFile = flacLogFolder + Path.DirectorySeparatorChar + flacLogFilename + ".log";

				// Log handling, sheet deletion and every gain step run only on the last track, so
				// gain sees the whole album's files.
				if (trackNumber == outCueInfoLength) {
					if (File.Exists (tempLogFile)) {
						if (flacLogMove == "y") {
							// copy log file to flac folder as well maybe
							if (File.Exists (finalLogFile)) {
								File.Delete (finalLogFile);
							}
							if (!Directory.Exists (flacLogFolder)) {
								Directory.CreateDirectory (flacLogFolder);
							}
							File.Move (tempLogFile, finalLogFile);
							if (useLame == "y" && mp3LogMove == "y") {
								if (!Directory.Exists (mp3LogFolder)) {
									Directory.CreateDirectory (mp3LogFolder);
								}
								if (File.Exists (mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log")) {
									File.Delete (mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log");
								}
								File.Copy (finalLogFile, mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log");
							}
							if (useMppenc == "y" && mpcLogMove == "y") {
								if (!Directory.Exists (mpcLogFolder)) {
									Directory.CreateDirectory (mpcLogFolder);
								}
								if (File.Exists (mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log")) {
									File.Delete (mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log");
								}
								File.Copy (finalLogFile, mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log");
							}
							if (useOggenc == "y" && oggLogMove == "y") {
								if (!Directory.Exists (oggLogFolder)) {
									Directory.CreateDirectory (oggLogFolder);
								}
								if (File.Exists (oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log")) {
									File.Delete (oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log");
								}
								File.Copy (finalLogFile, oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log");
							}
							if (useFaac == "y" && aacLogMove == "y") {
								if (!Directory.Exists (aacLogFolder)) {
									Directory.CreateDirectory (aacLogFolder);
								}
								if (File.Exists (aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log")) {
									File.Delete (aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log");
								}
								File.Copy (finalLogFile, aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log");
							}
						} else {
							File.Delete (tempLogFile);
						}
					} else {
						if (flacLogMove == "y") {
							Console.WriteLine ("\n\nWARNING:\nPlease hit enter after you have closed the EAC ripping window.");
							Console.WriteLine ("The log file needs to be moved. If you close this encoder window before closing");
							Console.WriteLine ("the EAC ripping window, you will have to manually move the log file and it will");
							Console.WriteLine ("not be renamed correctly.\n\nYou may also have received this message if you have");
							Console.WriteLine ("enabled moving the log file in Flacattack, but have disabled log file creation");
							Console.WriteLine ("in EAC.");
							Console.ReadLine ();
							if (File.Exists (tempLogFile)) {
								// copy log file to flac folder as well maybe
								if (File.Exists (finalLogFile)) {
									File.Delete (finalLogFile);
								}
								if (!Directory.Exists (flacLogFolder)) {
									Directory.CreateDirectory (flacLogFolder);
								}
								File.Move (tempLogFile, finalLogFile);
								if (useLame == "y" && mp3LogMove == "y") {
									if (!Directory.Exists (mp3LogFolder)) {
										Directory.CreateDirectory (mp3LogFolder);
									}
									if (File.Exists (mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log")) {
										File.Delete (mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log");
									}
									File.Copy (finalLogFile, mp3LogFolder + Path.DirectorySeparatorChar + mp3LogFilename + ".log");
								}
								if (useMppenc == "y" && mpcLogMove == "y") {
									if (!Directory.Exists (mpcLogFolder)) {
										Directory.CreateDirectory (mpcLogFolder);
									}
									if (File.Exists (mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log")) {
										File.Delete (mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log");
									}
									File.Copy (finalLogFile, mpcLogFolder + Path.DirectorySeparatorChar + mpcLogFilename + ".log");
								}
								if (useOggenc == "y" && oggLogMove == "y") {
									if (!Directory.Exists (oggLogFolder)) {
										Directory.CreateDirectory (oggLogFolder);
									}
									if (File.Exists (oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log")) {
										File.Delete (oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log");
									}
									File.Copy (finalLogFile, oggLogFolder + Path.DirectorySeparatorChar + oggLogFilename + ".log");
								}
								if (useFaac == "y" && aacLogMove == "y") {
									if (!Directory.Exists (aacLogFolder)) {
										Directory.CreateDirectory (aacLogFolder);
									}
									if (File.Exists (aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log")) {
										File.Delete (aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log");
									}
									File.Copy (finalLogFile, aacLogFolder + Path.DirectorySeparatorChar + aacLogFilename + ".log");
								}
							}
						} else {
							Console.WriteLine ("\n\nWARNING:\nPlease hit enter after you have closed the EAC ripping window.");
							Console.WriteLine ("The log file needs to be deleted. If you close this encoder window before closing");
							Console.WriteLine ("the EAC ripping window, you will have to manually delete the log file.\n\nYou may");
							Console.WriteLine ("also have received this message if you have enabled moving the log file in");
							Console.WriteLine ("Flacattack, but have disabled log file creation in EAC.");
							Console.ReadLine ();
							if (File.Exists (tempLogFile)) {
								File.Delete (tempLogFile);
								if (File.Exists (finalLogFile)) {
									File.Delete (finalLogFile);
								}
							}
						}
					}

					// delete cue file from flac hd
					File.Delete (cueFile [0]);

					// do replay gain
					if (useMetaflac == "y") {
						// Every .flac in the FLAC folder is passed in one call, so the whole
						// folder is processed together.
						string forLoopCommand = metaflacFinalCommand;
						string[] individualFlacs = findFile (flacHDFolder, "flac");
						foreach (string element in individualFlacs) {
							forLoopCommand += " \"" + element + "\"";
						}
						Console.WriteLine ("\nApplying replay-gain to flacs. Please wait ...\n");

						callExe (metaflacExe, forLoopCommand, "");
					}

					// Gain runs only when its encoder is also enabled, so the folder is expected
					// to hold files from this album.
					if (useMp3gain == "y" && useLame == "y") {
						string forLoopCommand = mp3gainFinalCommand;
						string[] lameFiles = findFile (lameHDFolder, "mp3");
						foreach (string element in lameFiles) {
							forLoopCommand += " \"" + element + "\"";
						}
						Console.WriteLine ("\n\nApplying replay-gain to mp3s. Please wait ...\n");

						callExe (mp3gainExe, forLoopCommand, "");

						string tagCommand = "--force id3v1 --force apev2 \"" + lameHDFolder + Path.DirectorySeparatorChar + "*.mp3\"";
						callExe (tagExe, tagCommand, "");
					}

					if (useRg == "y" && useMppenc == "y") {
						string forLoopCommand = "--auto *.mpc";
						Console.WriteLine ("\n\nApplying replay-gain to mpcs. Please wait ...\n");
						// As in image mode, the relative pattern resolves in mppencHDFolder
						// because that folder is the working directory.
						callExe (rgExe, forLoopCommand, mppencHDFolder);
					}

					if (useVorbisgain == "y" && useOggenc == "y") {
						// Here vorbisgain gets a quoted "*.ogg" pattern inside the folder, unlike
						// image mode, which passes the folder alone.
						string forLoopCommand = vorbisgainFinalCommand + " \"" + oggencHDFolder + Path.DirectorySeparatorChar + "*.ogg\"";
						Console.WriteLine ("\n\nApplying replay-gain to oggs. Please wait ...\n");
						callExe (vorbisgainExe, forLoopCommand, "");
					}

					if (useAacgain == "y" && useFaac == "y") {
						string forLoopCommand = aacgainFinalCommand;
						string[] aacFiles = findFile (faacHDFolder, faacExtension);
						foreach (string element in aacFiles) {
							forLoopCommand += " \"" + element + "\"";
						}
						Console.WriteLine ("\n\nApplying replay-gain to aacs. Please wait ...\n");

						callExe (aacgainExe, forLoopCommand, "");
					}

					// delete final log file if selected
					if (deleteLog == "y" && File.Exists (finalLogFile)) {
						File.Delete (finalLogFile);
					}

					// delete final cue file if selected
					if (deleteCue == "y" && File.Exists (finalCueFile)) {
						// The sheet in the FLAC folder is deleted only after everything else has
						// run.
						File.Delete (finalCueFile);
					}
				}
			}
		}

		// routine to call the external programs. important to use a routine, because we have to be able to wait for the 
		// external program to finish.

		private static void callExe (string pathToExe, string arguments, string workingDirectory)
		{
			// Starts the program directly, without a shell. The arguments go as one string, so
			// quoting inside it decides how the program splits them.
			Process externalProcess;

			// start process with specified commands
			var startInfo = new ProcessStartInfo()
			{
				UseShellExecute = false,
				WorkingDirectory = workingDirectory,
				FileName = pathToExe,
				Arguments = arguments
			};

			// An empty workingDirectory leaves the child in this process's current directory. That
			// is where relative names such as temp.wav are created.
			externalProcess = Process.Start (startInfo);

			// WaitForExit blocks until the child ends. Callers rely on this to read, move or
			// delete its output right after. The exit code is not read, so later steps run whether
			// or not the program succeeded.
			externalProcess.WaitForExit ();
			if (!externalProcess.HasExited) {
				externalProcess.Kill ();
			}
		}

		// escapes a value so that it stays a single quoted argument on the command line

		private static string escapeArgument (string value)
		{
			// Null is returned as is and an empty string gives "". Callers always wrap the result
			// in double quotes themselves.
			if (value == null)
				return value;

			StringBuilder escaped = new StringBuilder ();
			// Counts a run of backslashes without writing it yet, because how many to emit depends
			// on what follows. For example C:\dir\ becomes C:\dir\\ and a"b becomes a\"b.
			int backslashes = 0;
			foreach (char character in value) {
				if (character == '\\') {
					backslashes++;
					continue;
				}
				// Backslashes before a quote are doubled and one more escapes the quote itself.
				// For example \" becomes \\\", so the parser reads a backslash and a literal
				// quote.
				if (character == '"')
					escaped.Append ('\\', backslashes * 2 + 1);
				else
					escaped.Append ('\\', backslashes);
				escaped.Append (character);
				backslashes = 0;
			}
			// Trailing backslashes are doubled because the caller's closing quote follows them.
			// Otherwise the last one would escape that quote.
			escaped.Append ('\\', backslashes * 2);
			return escaped.ToString ();
		}

		// funtion to replace %artist, %album, %title variables with corresponding text.

		private static string replaceVariables (string variable, string artist, string album, string title, string tracknumber, string genre, string date)
		{
			// Replacements run in a fixed order, and each scans the result of the previous one. A
			// value containing text like "%album" would itself be replaced by a later step.
			if (variable.IndexOf ("%artist") != -1) {
				variable = variable.Replace ("%artist", artist);
			}
			if (variable.IndexOf ("%album") != -1) {
				variable = variable.Replace ("%album", album);
			}
			if (variable.IndexOf ("%title") != -1) {
				variable = variable.Replace ("%title", title);
			}
			if (variable.IndexOf ("%tracknumber") != -1) {
				variable = variable.Replace ("%tracknumber", tracknumber);
			}
			if (variable.IndexOf ("%genre") != -1) {
				variable = variable.Replace ("%genre", genre);
			}
			if (variable.IndexOf ("%date") != -1) {
				variable = variable.Replace ("%date", date);
			}
			if (variable.IndexOf ("%letter") != -1) {
				// Uses the first character of artist, so a template with %letter needs a non-empty
				// artist. For example "Music\%letter\%artist" with artist "Beck" becomes
				// "Music\B\Beck".
				variable = variable.Replace ("%letter", artist.Substring (0, 1));
			}
			return variable;
		}

		// function to fix the cue sheets for an image
		// function does the following:
		// 1) replaces <file> name with common final name, i.e. label%artist - %title; usually '- %title'

		private static void fixCueImage (string file, string originalSource, string imageFilename)
		{
			// Keeps the text before the first ".wav". "Disc.wav" gives "Disc", which is then
			// searched for in FILE lines.
			originalSource = originalSource.Substring (0, originalSource.IndexOf (".wav"));

			// The whole file is read and written with the same Encoding.Default, so non-ASCII text
			// round-trips in the system code page.
			StreamReader sr = new StreamReader (file, Encoding.Default);
			string element = "";
			ArrayList original = new ArrayList ();
			ArrayList final = new ArrayList ();

			while (element != null) {
				element = sr.ReadLine ();
				if (element != null) {
					original.Add (element);
				}
			}
			sr.Close ();

			string line = "";

			foreach (string element2 in original) {
				line = element2;

				// Any line containing "FILE" and the stem is rewritten, so every matching entry is
				// changed. For example FILE "Disc.wav" WAVE becomes FILE "Artist - Album.flac"
				// WAVE.
				if ((line.IndexOf ("FILE") != -1) && (line.IndexOf (originalSource) != -1)) {
					int firstQuote = line.IndexOf ("\"");
					int secondQuote = line.IndexOf ("\"", firstQuote + 1);
					// Replaces only the text between the first two quotes and keeps everything
					// after the second quote, such as the type keyword.
					line = line.Substring (0, firstQuote + 1) + imageFilename + ".flac" + line.Substring (secondQuote);
				}
				final.Add (line);
			}

			line = "";
			foreach (string element2 in final) {
				// Lines are rejoined with "\n" only, whatever the original line endings were.
				line = line + element2 + "\n";
			}

			// The file is rewritten in full, not appended, because the second StreamWriter
			// argument is false.
			if (File.Exists (file)) {
				StreamWriter sw = new StreamWriter (file, false, Encoding.Default);
				sw.Write (line);
				sw.Close ();
			}
		}

		// function to fix the cue sheets for an individual compressed flac file
		// function does the following:
		// 1) replaces <file> name with common final name, i.e. label%artist - %title; usually '- %title'


		private static void fixCueIndividual (string file, string originalSource, string individualFilename)
		{
			// Same stem rule as fixCueImage. The name must contain ".wav" or Substring fails.
			originalSource = originalSource.Substring (0, originalSource.IndexOf (".wav"));

			StreamReader sr = new StreamReader (file, Encoding.Default);
			string element = "";
			ArrayList original = new ArrayList ();
			ArrayList final = new ArrayList ();

			while (element != null) {
				element = sr.ReadLine ();
				if (element != null) {
					original.Add (element);
				}
			}
			sr.Close ();

			string line = "";
			int found = 0;

			foreach (string element2 in original) {
				line = element2;
				// found stops after the first match, so only one FILE line changes per call, even
				// if the stem appears in several lines.
				if ((line.IndexOf ("FILE") != -1) && (line.IndexOf (originalSource) != -1) && (found == 0)) {
					int firstQuote = line.IndexOf ("\"");
					int secondQuote = line.IndexOf ("\"", firstQuote + 1);
					line = line.Substring (0, firstQuote + 1) + individualFilename + ".flac" + line.Substring (secondQuote);
					found++;
				} 
				final.Add (line);
			}

			line = "";
			foreach (string element2 in final) {
				line = line + element2 + "\n";
			}

			if (File.Exists (file)) {
				StreamWriter sw = new StreamWriter (file, false, Encoding.Default);
				sw.Write (line);
				sw.Close ();
			}
		}

		// funtion to fix the <file> directive in the CUE FILE.  Change the filename to replace any asterisk, forward slash, question mark, pipe, or stuff like that

		private static void fixCue2 (string file, string[] characters)
		{
			StreamReader sr = new StreamReader (file, Encoding.Default);
			string element = "";
			ArrayList original = new ArrayList ();
			ArrayList final = new ArrayList ();

			while (element != null) {
				element = sr.ReadLine ();
				if (element != null) {
					original.Add (element);
				}
			}
			sr.Close ();

			// The index order matches the characters array built in Main, so findString[i] is
			// replaced by characters[i].
			string[] findString = new string[] {
			"*",
			"|",
			"/",
			":",
			"?",
			"<",
			">" };

			string line = "";

			foreach (string element2 in original) {
				// The replacement applies to the whole FILE line, not just the quoted name. Lines
				// without "FILE" are copied unchanged.
				if (element2.IndexOf ("FILE") != -1) {
					line = element2;
					for (int i = 0; i < findString.Length; i++) {
						line = line.Replace (findString [i], characters [i]);
					}
					final.Add (line);
				} else {
					final.Add (element2);
				}
			}

			line = "";
			foreach (string element2 in final) {
				line = line + element2 + "\n";
			}

			if (File.Exists (file)) {
				StreamWriter sw = new StreamWriter (file, false, Encoding.Default);
				sw.Write (line);
				sw.Close ();
			}
		}

		// finds the files of the type "type" in directory "dir"

		private static string[] findFile (string dir, string type)
		{
			// Returns full paths of matching files, or an empty array when there are none.
			// GetFiles does not guarantee any order, so callers that use element [0] get whichever
			// comes first.
			string[] file = Directory.GetFiles (dir, "*." + type);
			return file;
		}

		// function to change characters that EAC uses in the album, title, artists

		private static string eacCharacterReplacement (string input)
		{
			// Each mapping is fixed and applied in sequence. For example "A*B|C" becomes "AxB!C"
			// and "<Live>" becomes "[Live]".
			string output = input.Replace ("*", "x");
			output = output.Replace ("|", "!");
			output = output.Replace ("/", ",");
			if (output.IndexOf ("\\") != -1) {
				output = output.Substring (0, output.IndexOf ("\\") - 1);
			}
			output = output.Replace (":", "-");
			output = output.Replace ("?", " ");
			output = output.Replace ("<", "[");
			output = output.Replace (">", "]");
			return output;
		}

		// /	\ : * ? " < > |

		// custom replacements

		private static string userCharacterReplacement (string input, string[] characters)
		{
			// Same sequence as the fixed mapping, but each replacement comes from the ini. An
			// empty value removes that character.
			string output = input.Replace ("*", characters [0]);
			output = output.Replace ("|", characters [1]);
			output = output.Replace ("/", characters [2]);
			if (output.IndexOf ("\\") != -1) {
				output = output.Substring (0, output.IndexOf ("\\") - 1);
			}
			output = output.Replace (":", characters [3]);
			output = output.Replace ("?", characters [4]);
			output = output.Replace ("<", characters [5]);
			output = output.Replace (">", characters [6]);
			return output;
		}

		// function to extract track titles from cue files
		// returns array of titles
		// if called by image, get tracks without the number in front, that is, track 1 == first title, ...

		private static string[] getCueInfo (string file, string type)
		{
			// Titles are collected the same way for both types. Only the returned count differs.
			StreamReader sr = new StreamReader (file, Encoding.Default);
			string element = "";
			ArrayList original = new ArrayList ();
			ArrayList cueInfo = new ArrayList ();
			int count = 0;
			int fileLines = 0;

			while (element != null) {
				element = sr.ReadLine ();
				if (element != null) {
					original.Add (element);
				}
			}
			sr.Close ();

			if (type == "image") {
				int i = 0;
				foreach (string element2 in original) {
					// The first TITLE is skipped because it is the disc-level title at the top of
					// the sheet. For a sheet with TITLE "Album" then tracks "One", "Two", the
					// result is ["One", "Two"].
					if (element2.IndexOf ("TITLE") != -1) {
						if (i != 0) {
							int firstQuote = element2.IndexOf ("\"");
							// Takes everything from the first quote and strips all quotes, so a
							// TITLE line needs a quoted value. TITLE "Song" gives Song.
							string cueTitle = element2.Substring (firstQuote);
							cueTitle = cueTitle.Replace ("\"", "");
							cueInfo.Add (cueTitle);
						}
						i++;
					}
				}
				count = cueInfo.Count;
			} else {
				int i = 0;
				foreach (string element2 in original) {
					if (element2.IndexOf ("TITLE") != -1) {
						if (i != 0) {
							int firstQuote = element2.IndexOf ("\"");
							string cueTitle = element2.Substring (firstQuote);
							cueTitle = cueTitle.Replace ("\"", "");

							cueInfo.Add (cueTitle);
						}
						i++;
					}
					// For per-track sheets, each FILE line stands for one track's wav. This count,
					// not the number of titles, sets the length Main uses to detect the last
					// track.
					if (element2.IndexOf ("FILE") != -1) {
						fileLines++;
					}
				}
				count = fileLines;
			}

			string[] returnArray = new string[count];
			// Copies the first count titles into a plain string array for the callers.
			for (int j = 0; j < count; j++) {
				returnArray [j] = cueInfo [j].ToString ();
			}

			return returnArray;
		}

		// function to fix the folder path and add a slash at the beginning if needed,
		// and take away last slash if needed

		private static string fixFolderSlashes (string folder)
		{
			// An empty path stays empty. "/Music/%artist" becomes "Music\%artist" on Windows, with
			// only one leading slash removed.
			if (folder != "") {
				if ((folder.Substring (0, 1) == "\\") || (folder.Substring (0, 1) == "/")) {
					folder = folder.Substring (1);
				} 
				// Only forward slashes are converted to the platform separator. Backslashes are
				// left as written.
				folder = folder.Replace ('/', Path.DirectorySeparatorChar);
			}
			return folder;
		}

		// function to read the cue sheet to find the performer

		private static string getPerformer (string file)
		{
			StreamReader sr = new StreamReader (file, Encoding.Default);
			string element = "";
			ArrayList original = new ArrayList ();

			while (element != null) {
				element = sr.ReadLine ();
				if (element != null) {
					original.Add (element);
				}
			}
			sr.Close ();

			foreach (string element2 in original) {
				// Returns on the first PERFORMER line, which is normally the disc-level one.
				// Everything from the first quote on, minus all quotes, is the result.
				if (element2.IndexOf ("PERFORMER") != -1) {
					int firstQuote = element2.IndexOf ("\"");
					string cuePerformer = element2.Substring (firstQuote);
					cuePerformer = cuePerformer.Replace ("\"", "");

					return cuePerformer;
				}
			}

			// With no PERFORMER line the result is "", which never equals "Various", so the
			// sanitized artist is used.
			return "";
		}

		// function to encode an individual flac file

		private static void encodeLossyIndividual (string pathToEncoder, string encoderFolder, string encoderFilename, string encoderOptions1, string encoderOptions2, string[] filenameInfo, string extension)
		{
			// first make sure directory exists
			if (!Directory.Exists (encoderFolder)) {
				// Creates the encoder's folder, including missing parents, before the encoder
				// writes into it.
				Directory.CreateDirectory (encoderFolder);
			}

			// determine final filename
			string finalFilename = replaceVariables (encoderFilename, filenameInfo [0], filenameInfo [1], filenameInfo [2], filenameInfo [3], filenameInfo [4], filenameInfo [5]);
			string finalEncoding = encoderFolder + Path.DirectorySeparatorChar + finalFilename + extension;

			// if the final mp3 exists, clear it first
			if (File.Exists (finalEncoding)) {
				// Removes an older output of the same name first, so the encoder writes a fresh
				// file.
				File.Delete (finalEncoding);
			}

			// create the final command
			string encoderCommand = encoderOptions1 + finalEncoding + encoderOptions2;

			// call the encoder exececutable
			callExe (pathToEncoder, encoderCommand, "");
		}

		// function to encode an image

		private static void encodeLossyImage (string pathToEncoder, string encoderFolder, string encoderFilename, string encoderOptions1, string encoderOptions2, string encoderOptions3, string encoderOptions4, string[] filenameInfo, string extension, int tracks, string[] titles, string image, string pathToFlac)
		{
			// first make sure directory exists
			if (!Directory.Exists (encoderFolder)) {
				// Runs once before the loop, so every track in this call shares the folder.
				Directory.CreateDirectory (encoderFolder);
			}

			// Tracks are numbered from 1 and match titles[track - 1]. A sheet with zero titles
			// runs no iterations.
			for (int track = 1; track <= tracks; track++) {
				// do numbering
				string tracknumber; 
				if (track < 10) {
					// Track numbers are padded to two digits: 3 becomes "03" and 12 stays "12".
					tracknumber = "0" + track.ToString ();
				} else {
					tracknumber = track.ToString ();
				}

				// create final filename
				string finalFilename = replaceVariables (encoderFilename, filenameInfo [0], filenameInfo [1], titles [track - 1], tracknumber, filenameInfo [2], filenameInfo [3]);

				string finalEncoding = encoderFolder + Path.DirectorySeparatorChar + finalFilename + extension;

				if (File.Exists (finalEncoding)) {
					File.Delete (finalEncoding);
				}

				// cut up wav file
				string encoderCommand;
				int tempTrack = track + 1;
				if (track == tracks) {
					// The last track's range is open-ended, "N.1-", so it runs to the end of the
					// image. For example track 5 of 5 gives --cue=5.1-.
					encoderCommand = "-d --cue=" + track + ".1- \"" + image + "\" -o temp.wav";
				} else {
					// Decodes from index 1 of this track up to index 1 of the next. For example
					// track 2 gives --cue=2.1-3.1, written to temp.wav in the current directory.
					encoderCommand = "-d --cue=" + track + ".1-" + tempTrack + ".1 \"" + image + "\" -o temp.wav";
				}
				callExe (pathToFlac, encoderCommand, "");

				// call encoder
				string[] encoderCommands = new string[7];
				encoderCommands [0] = encoderOptions1;
				// The title goes only inside a quote that the caller's option pieces opened, that
				// is where the next piece starts by closing it, and is escaped there.
				encoderCommands [1] = encoderOptions2.StartsWith ("\"") ? escapeArgument (titles [track - 1]) : "";
				encoderCommands [2] = encoderOptions2;
				// The track number is inserted raw, in the same way. It is always digits built
				// just above.
				encoderCommands [3] = encoderOptions3.StartsWith ("\"") ? tracknumber : "";
				encoderCommands [4] = encoderOptions3;
				encoderCommands [5] = finalEncoding;
				encoderCommands [6] = encoderOptions4;

				encoderCommand = encoderCommands [0] + encoderCommands [1] + encoderCommands [2] + encoderCommands [3] + encoderCommands [4] + encoderCommands [5] + encoderCommands [6];

				// The encoder reads temp.wav, the slice just decoded. The order of decode, then
				// encode, then delete must hold for every track.
				callExe (pathToEncoder, encoderCommand, "");

				// temp.wav is removed before the next track's decode writes a new one with the
				// same name.
				File.Delete ("temp.wav");
			}
		}

		// function to see if the exes exist

		private static bool verifyExes (ArrayList pathToExe, ArrayList exe)
		{
			bool foundProblem = false;

			// Checks each path as given. File.Exists does not search PATH, so each EXE value must
			// name an existing file, absolute or relative to the current directory.
			for (int i = 0; i < pathToExe.Count; i++) {
				if (!File.Exists (pathToExe [i].ToString ())) {
					Console.WriteLine ("Could not find the " + exe [i] + " executable.");
					foundProblem = true;
				}
			}

			// The pause comes once, after all missing programs are listed, not once per missing
			// program.
			if (foundProblem == true)
				Console.ReadLine ();
			return foundProblem;
		}

		// function to find eac log file if it exists

		private static string getLogFilename (string originalAlbum)
		{
			// Every character in \ / : * ? " < > | except the double quote becomes a space. For
			// example "AC/DC: Live?" gives "AC DC  Live .log".
			string final = originalAlbum.Replace ("*", " ");
			final = final.Replace ("|", " ");
			final = final.Replace ("/", " ");
			final = final.Replace ("\\", " ");
			final = final.Replace (":", " ");
			final = final.Replace ("?", " ");
			final = final.Replace ("<", " ");
			final = final.Replace (">", " ");
			return final + ".log";
		}
	}
}
