using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// The forms share one X display and one clipboard chain.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LingSpeak.Tests
{
	/// <summary>
	/// Runs the program's forms on the test's own thread under X. Each test starts with an empty
	/// registry key and a WAV file of its own for the SpeechLib stand-in (SPEECHLIB_WAV); what
	/// joined the clipboard chain leaves it again, last first, when the test ends.
	/// </summary>
	public abstract class ProgramTest : IDisposable
	{
		protected const string Noekkel = @"Software\IxraRel\LingSpeak";
		private const BindingFlags Privat = BindingFlags.NonPublic | BindingFlags.Instance;
		private readonly string wav = Path.Combine(Path.GetTempPath(), "lingspeak-" + Guid.NewGuid().ToString("N") + ".wav");
		private readonly List<Action> iKjeden = new List<Action>();

		protected ProgramTest()
		{
			Registry.CurrentUser.DeleteSubKeyTree(Noekkel, false);
			Environment.SetEnvironmentVariable("SPEECHLIB_WAV", wav);
		}

		public void Dispose()
		{
			for (int i = iKjeden.Count - 1; i >= 0; i--)
			{
				iKjeden[i]();
			}
			File.Delete(wav);
		}

		/// <summary>
		/// The settings window as Program.Main makes it, with the message of its joining pumped.
		/// </summary>
		protected FormInnstillinger Start()
		{
			FormInnstillinger f = new FormInnstillinger();
			iKjeden.Add(() =>
			{
				if (!f.IsDisposed)
				{
					f.GetType().GetField("overstyrLukkeknapp", Privat).SetValue(f, false);
					f.Close();
				}
			});
			Pump(300);
			return f;
		}

		protected Nabo NyNabo()
		{
			Nabo nabo = new Nabo();
			iKjeden.Add(nabo.Forlat);
			return nabo;
		}

		protected static T Felt<T>(object o, string navn)
		{
			return (T)o.GetType().GetField(navn, Privat).GetValue(o);
		}

		protected static void Kall(object o, string navn, params object[] argumenter)
		{
			o.GetType().GetMethod(navn, Privat).Invoke(o, argumenter);
		}

		/// <summary>
		/// Copies as a user does, with xclip, which then serves the clipboard in the background.
		/// </summary>
		protected static void Kopier(string tekst)
		{
			Kopier("", Encoding.UTF8.GetBytes(tekst));
		}

		protected static void Kopier(string xclipValg, byte[] data)
		{
			ProcessStartInfo info = new ProcessStartInfo("xclip", "-selection clipboard " + xclipValg);
			info.UseShellExecute = false;
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			using (Process p = Process.Start(info))
			{
				p.StandardInput.BaseStream.Write(data, 0, data.Length);
				p.StandardInput.Close();
				p.WaitForExit();
			}
		}

		protected static bool Pump(Func<bool> ferdig, int millisekunder)
		{
			Stopwatch tid = Stopwatch.StartNew();
			while (!ferdig())
			{
				if (tid.ElapsedMilliseconds > millisekunder)
				{
					return false;
				}
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return true;
		}

		protected static void Pump(int millisekunder)
		{
			Pump(() => false, millisekunder);
		}

		/// <summary>
		/// Pumps messages until the next utterance is written and gives its length in seconds, or
		/// -1 where nothing was spoken. The file is then removed for the next one.
		/// </summary>
		protected double Lytt(int millisekunder = 10000)
		{
			double sekunder = -1;
			Pump(() => (sekunder = Sekunder()) >= 0, millisekunder);
			File.Delete(wav);
			return sekunder;
		}

		// espeak-ng fills in the RIFF size when it has written the whole file.
		private double Sekunder()
		{
			if (!File.Exists(wav))
			{
				return -1;
			}
			using (FileStream fs = File.OpenRead(wav))
			{
				byte[] hode = new byte[44];
				if (fs.Read(hode, 0, 44) < 44 || BitConverter.ToInt32(hode, 4) != fs.Length - 8)
				{
					return -1;
				}
				return (fs.Length - 44) / (double)BitConverter.ToInt32(hode, 28);
			}
		}

		/// <summary>
		/// Another clipboard viewer in the chain, such as a second program's window.
		/// </summary>
		protected sealed class Nabo : NativeWindow
		{
			public readonly List<Message> Meldinger = new List<Message>();
			private readonly IntPtr neste;
			private bool medlem = true;

			public Nabo()
			{
				CreateHandle(new CreateParams { Caption = "" });
				neste = FormInnstillinger.SetClipboardViewer(Handle);
				Pump(300);
				Meldinger.Clear();
			}

			public void Forlat()
			{
				if (medlem)
				{
					FormInnstillinger.ChangeClipboardChain(Handle, neste);
					medlem = false;
				}
			}

			protected override void WndProc(ref Message m)
			{
				Meldinger.Add(m);
				base.WndProc(ref m);
			}
		}
	}
}
