/*
 * Drives the settings form through its private fields and handlers by reflection, copies with
 * xclip, and measures speech as the length of the WAV file that SPEECHLIB_WAV names. Start() pumps
 * messages so the form can join the clipboard chain before anything is copied. Lytt waits for the
 * next complete WAV, deletes it and returns its seconds, so each copy needs its own Lytt, and -1
 * means nothing was spoken in time. Registry values persist across Start calls within one test,
 * which lets a second form show that settings are reloaded.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using SpeechLib;
using Xunit;

namespace LingSpeak.Tests
{
	public class FormInnstillingerTest : ProgramTest
	{
		private const int WM_QUERYENDSESSION = 0x11;
		private const int WM_DRAWCLIPBOARD = 0x308;
		private const int WM_CHANGECBCHAIN = 0x30D;

		[Fact]
		public void StartViserIkonOgMenyOgLeserIkkeDetSomLaaPaaUtklippstavlen()
		{
			// Copied before Start, so the form must not speak what was already on the clipboard.
			Kopier("Dette lå der før start.");
			FormInnstillinger f = Start();

			NotifyIcon ikon = Felt<NotifyIcon>(f, "Systemtrauikon");
			// The resource property is non-public. Icons are compared by their saved bytes because
			// Icon has no value equality.
			PropertyInfo ressurs = typeof(FormInnstillinger).Assembly.GetType("LingSpeak.Grafikkressurser")
				.GetProperty("LingSpeakikon", BindingFlags.NonPublic | BindingFlags.Static);
			Assert.True(ikon.Visible);
			Assert.Equal(Bytes((Icon)ressurs.GetValue(null)), Bytes(ikon.Icon));
			Assert.Equal(new[] { "Innstillinger", "Om LingSpeak...", "Avslutt" },
				ikon.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
			Assert.False(f.Visible);
			// -1 means no finished WAV appeared within two seconds.
			Assert.Equal(-1, Lytt(2000));
		}

		[Fact]
		public void KopiertTekstLesesOpp()
		{
			Start();
			Kopier("Hei.");
			// Lytt deletes the file, so the next copy yields a fresh WAV whose length can be
			// compared.
			double kort = Lytt();
			Kopier("Hei, dette er en lengre tekst som også leses opp.");
			Assert.True(kort > 0);
			Assert.True(Lytt() > kort);
		}

		[Fact]
		public void AnnetEnnTekstHoppesOverOgTekstOverFemtusenTegnKuttes()
		{
			Start();
			using (Bitmap bilde = new Bitmap(4, 4))
			using (MemoryStream png = new MemoryStream())
			{
				bilde.Save(png, ImageFormat.Png);
				// Offered only as image/png, so the clipboard holds no text to speak.
				Kopier("-t image/png", png.ToArray());
			}
			Assert.Equal(-1, Lytt(2000));

			// Each repeat is 13 characters, so 500 of them make 6500. If the form cuts copied text
			// at 5000, the whole text and its first 5000 characters give byte-identical WAVs and
			// equal lengths.
			string lang = string.Concat(Enumerable.Repeat("Ett ord til. ", 500));
			Kopier(lang.Substring(0, 5000));
			double femtusen = Lytt();
			Kopier(lang);
			Assert.Equal(femtusen, Lytt());
		}

		[Fact]
		public void InnstillingerVisesOgLukkeknappenSkjulerDemBare()
		{
			FormInnstillinger f = Start();
			Kall(f, "SystemtraumenyInnstillinger_Click", null, EventArgs.Empty);
			Assert.True(f.Visible);

			// The close button is expected only to hide the form, which must stay usable.
			f.Close();
			Assert.False(f.Visible);
			Assert.False(f.IsDisposed);
			Kall(f, "Systemtrauikon_MouseDoubleClick", null, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
			Assert.True(f.Visible);

			// Speech must keep working while the form is hidden.
			Kopier("Fortsatt i gang.");
			Assert.True(Lytt() > 0);
		}

		[Fact]
		public void ValgtStemmeLagresBrukesOgVelgesIgjen()
		{
			FormInnstillinger f = Start();
			ComboBox kombo = Felt<ComboBox>(f, "komboStemme");
			// A fresh voice lists espeak-ng's voices. The combo box must show the same names in
			// the same order.
			ISpeechObjectTokens stemmer = new SpVoiceClass().GetVoices("", "");
			Assert.Equal(Enumerable.Range(0, stemmer.Count).Select(i => stemmer.Item(i).GetDescription(0)),
				kombo.Items.Cast<string>());

			string valgt = (string)kombo.Items[0];
			kombo.SelectedIndex = 0;
			Assert.Equal(valgt, Registry.CurrentUser.OpenSubKey(Noekkel).GetValue("Stemme"));
			Assert.Equal(valgt, Felt<SpVoice>(f, "stemmen").Voice.GetDescription(0));

			// A second form in the same test reads the registry that the first one wrote.
			FormInnstillinger neste = Start();
			Assert.Equal(valgt, Felt<ComboBox>(neste, "komboStemme").SelectedItem);
			Assert.Equal(valgt, Felt<SpVoice>(neste, "stemmen").Voice.GetDescription(0));
		}

		[Fact]
		public void HastighetLagresBrukesOgSettesIgjen()
		{
			const string tekst = "En tekst som leses med to hastigheter.";
			FormInnstillinger f = Start();
			Kopier(tekst);
			double normal = Lytt();

			TrackBar glider = Felt<TrackBar>(f, "glidebryterHastighet");
			// Setting Value does not raise Scroll, so the handler is called by hand.
			glider.Value = 6;
			Kall(f, "glidebryterHastighet_Scroll", glider, EventArgs.Empty);
			Assert.Equal(6, Registry.CurrentUser.OpenSubKey(Noekkel).GetValue("Hastighet"));
			Kopier(tekst);
			// At rate 6, 175·3^0.6 ≈ 338 words a minute against 175, so the speech should take
			// about half as long. The 0.8 bound leaves room.
			Assert.InRange(Lytt(), 0, normal * 0.8);

			Assert.Equal(6, Felt<TrackBar>(Start(), "glidebryterHastighet").Value);
		}

		[Fact]
		public void LagretHastighetUtenforGlidebryterenStarterSomNull()
		{
			using (RegistryKey noekkel = Registry.CurrentUser.CreateSubKey(Noekkel))
			{
				noekkel.SetValue("Stemme", "");
				// Written before Start so the form reads them when it is built.
				noekkel.SetValue("Hastighet", 9, RegistryValueKind.DWord);
			}
			Assert.Equal(0, Felt<TrackBar>(Start(), "glidebryterHastighet").Value);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AvsluttForlaterKjedenStopperTalenOgEnderMeldingsloekken(bool oktenSlutter)
		{
			// The neighbour joins the chain first, so the form that joins after it must pass
			// clipboard messages on to it.
			Nabo nabo = NyNabo();
			FormInnstillinger f = Start();
			bool ikonetFrigitt = false;
			Felt<NotifyIcon>(f, "Systemtrauikon").Disposed += (s, e) => ikonetFrigitt = true;
			bool tidenUte = false;
			// The exit is triggered from inside Application.Run, because ending that message loop
			// is part of what is checked.
			Timer avslutt = new Timer { Interval = 100 };
			// If the exit hangs, this timer ends the loop after ten seconds. The test then fails
			// through tidenUte instead of blocking.
			Timer vakt = new Timer { Interval = 10000 };
			avslutt.Tick += (s, e) =>
			{
				avslutt.Stop();
				if (oktenSlutter)
				{
					FormInnstillinger.SendMessage(f.Handle, WM_QUERYENDSESSION, IntPtr.Zero, IntPtr.Zero);
				}
				else
				{
					Kall(f, "SystemtraumenyAvslutt_Click", null, EventArgs.Empty);
				}
			};
			vakt.Tick += (s, e) => { vakt.Stop(); tidenUte = true; Application.ExitThread(); };
			avslutt.Start();
			vakt.Start();
			Application.Run();
			vakt.Stop();

			Assert.False(tidenUte);
			Assert.True(f.IsDisposed);
			Assert.True(ikonetFrigitt);
			Assert.Null(Felt<SpVoice>(f, "stemmen"));
			// Cleared so that only messages arriving after the exit count.
			nabo.Meldinger.Clear();
			Kopier("Etter avslutt.");
			Assert.True(Pump(() => nabo.Meldinger.Any(m => m.Msg == WM_DRAWCLIPBOARD), 5000));
		}

		[Fact]
		public void KjedeendringOmNesteTarEtterfoelgerenOgAndreSendesVidere()
		{
			Nabo nabo = NyNabo();
			FormInnstillinger f = Start();
			Kopier("Til begge.");
			Assert.True(Lytt() > 0);
			Assert.True(Pump(() => nabo.Meldinger.Any(m => m.Msg == WM_DRAWCLIPBOARD), 5000));

			// 0x123 is not the form's next window, so the form must pass the message on to the
			// neighbour unchanged.
			FormInnstillinger.SendMessage(f.Handle, WM_CHANGECBCHAIN, (IntPtr)0x123, (IntPtr)0x456);
			Assert.True(Pump(() => nabo.Meldinger.Any(m => m.Msg == WM_CHANGECBCHAIN
				&& m.WParam == (IntPtr)0x123 && m.LParam == (IntPtr)0x456), 5000));

			// The neighbour leaves the chain. The form must take the neighbour's successor as its
			// next window and stop forwarding to it.
			nabo.Forlat();
			Pump(300);
			nabo.Meldinger.Clear();
			Kopier("Bare til LingSpeak.");
			Assert.True(Lytt() > 0);
			// Gives any forwarded message time to arrive before its absence is asserted.
			Pump(300);
			Assert.DoesNotContain(nabo.Meldinger, m => m.Msg == WM_DRAWCLIPBOARD);
		}

		private static byte[] Bytes(Icon ikon)
		{
			using (MemoryStream s = new MemoryStream())
			{
				ikon.Save(s);
				return s.ToArray();
			}
		}
	}
}
