// Stand-in for SpeechLib, the COM interop of Windows' speech API (SAPI 5), which Linux lacks.
// It holds only the types and members that LingSpeak calls, in SAPI's shapes, and hands the
// speech on to espeak-ng: the voices are those that `espeak-ng --voices` lists. The sound card
// that SpMMAudioOut stands for is a device these machines lack: where the environment variable
// SPEECHLIB_WAV names a file, each utterance is written to that file as WAV instead of played.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace SpeechLib
{
	[Flags]
	public enum SpeechVoiceSpeakFlags
	{
		SVSFlagsAsync = 1,
		SVSFPurgeBeforeSpeak = 2
	}

	public enum SpeechAudioFormatType
	{
		SAFT16kHz16BitMono
	}

	public class SpAudioFormat
	{
		public SpeechAudioFormatType Type { get; set; }
	}

	public interface ISpeechBaseStream
	{
		SpAudioFormat Format { get; }
	}

	public interface SpMMAudioOut : ISpeechBaseStream
	{
	}

	/// <summary>
	/// The sound card. It only keeps the format that is set; SpVoiceClass plays or writes the sound.
	/// </summary>
	public class SpMMAudioOutClass : SpMMAudioOut
	{
		private readonly SpAudioFormat format = new SpAudioFormat();

		public SpAudioFormat Format
		{
			get { return format; }
		}
	}

	/// <summary>
	/// One installed voice: its name as espeak-ng prints it, and the voice file that selects it.
	/// </summary>
	public class SpObjectToken
	{
		private readonly string navn;
		internal readonly string fil;

		internal SpObjectToken(string navn, string fil)
		{
			this.navn = navn;
			this.fil = fil;
		}

		public string GetDescription(int Locale)
		{
			return navn;
		}
	}

	public interface ISpeechObjectTokens
	{
		int Count { get; }
		SpObjectToken Item(int Index);
	}

	internal class SpObjectTokens : ISpeechObjectTokens
	{
		private readonly List<SpObjectToken> tokens;

		internal SpObjectTokens(List<SpObjectToken> tokens)
		{
			this.tokens = tokens;
		}

		public int Count
		{
			get { return tokens.Count; }
		}

		public SpObjectToken Item(int Index)
		{
			return tokens[Index];
		}
	}

	public interface SpVoice
	{
		int Rate { get; set; }
		SpObjectToken Voice { get; set; }
		bool AllowAudioOutputFormatChangesOnNextSet { get; set; }
		ISpeechBaseStream AudioOutputStream { get; set; }
		ISpeechObjectTokens GetVoices(string RequiredAttributes, string OptionalAttributes);
		int Speak(string Text, SpeechVoiceSpeakFlags Flags);
	}

	/// <summary>
	/// Speaks through espeak-ng, one process an utterance.
	/// </summary>
	public class SpVoiceClass : SpVoice
	{
		private Process ytring;

		public int Rate { get; set; }
		public SpObjectToken Voice { get; set; }
		public bool AllowAudioOutputFormatChangesOnNextSet { get; set; }
		public ISpeechBaseStream AudioOutputStream { get; set; }

		public ISpeechObjectTokens GetVoices(string RequiredAttributes, string OptionalAttributes)
		{
			List<SpObjectToken> tokens = new List<SpObjectToken>();
			using (Process p = startEspeak("--voices", false))
			{
				// Columns: Pty, Language, Age/Gender, VoiceName, File, Other Languages.
				p.StandardOutput.ReadLine();
				string linje;
				while ((linje = p.StandardOutput.ReadLine()) != null)
				{
					string[] felt = linje.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (felt.Length >= 5)
					{
						tokens.Add(new SpObjectToken(felt[3], felt[4]));
					}
				}
				p.WaitForExit();
			}
			return new SpObjectTokens(tokens);
		}

		public int Speak(string Text, SpeechVoiceSpeakFlags Flags)
		{
			if ((Flags & SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak) != 0
				&& ytring != null && !ytring.HasExited)
			{
				ytring.Kill();
				ytring.WaitForExit();
			}
			if (string.IsNullOrEmpty(Text))
			{
				return 0;
			}

			// SAPI's rate runs from -10 to 10; 0 is espeak-ng's normal 175 words a minute, and each
			// end is three times faster or slower.
			int ordIMinuttet = (int)Math.Round(175 * Math.Pow(3, Rate / 10.0));
			string argumenter = "--stdin -b 1 -s " + ordIMinuttet;
			if (Voice != null)
			{
				argumenter += " -v " + Voice.fil;
			}
			string wav = Environment.GetEnvironmentVariable("SPEECHLIB_WAV");
			if (!string.IsNullOrEmpty(wav))
			{
				argumenter += " -w \"" + wav + "\"";
			}

			ytring = startEspeak(argumenter, true);
			byte[] tekst = new UTF8Encoding(false).GetBytes(Text);
			ytring.StandardInput.BaseStream.Write(tekst, 0, tekst.Length);
			ytring.StandardInput.Close();
			if ((Flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) == 0)
			{
				ytring.WaitForExit();
			}
			return 0;
		}

		private static Process startEspeak(string argumenter, bool medInndata)
		{
			ProcessStartInfo info = new ProcessStartInfo("espeak-ng", argumenter);
			info.UseShellExecute = false;
			info.RedirectStandardInput = medInndata;
			info.RedirectStandardOutput = !medInndata;
			return Process.Start(info);
		}
	}
}
