/*
 * Opens the About dialog through the tray menu handler. The dialog is modal and blocks the
 * handler, so a timer on the same message loop reads its labels and images and then presses OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LingSpeak.Tests
{
	public class OmLingSpeakTest : ProgramTest
	{
		[Fact]
		public void OmLingSpeakViserProduktVersjonCopyrightOgOSOgLukkesMedOK()
		{
			FormInnstillinger f = Start();
			string[] rader = null;
			bool harBilder = false;
			Timer se = new Timer { Interval = 300 };
			se.Tick += (s, e) =>
			{
				// The timer keeps polling until the dialog exists, then stops so it reads the
				// dialog only once.
				Form om = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Name == "OmLingSpeak");
				if (om == null)
				{
					return;
				}
				se.Stop();
				rader = new[] { "etikettProduktnavn", "etikettVersjon", "etikettCopyright", "etikettOS" }
					.Select(navn => Felt<Label>(om, navn).Text).ToArray();
				harBilder = Felt<PictureBox>(om, "pictureBox1").Image != null && om.BackgroundImage != null;
				Felt<Button>(om, "okButton").PerformClick();
			};
			se.Start();
			// Returns once OK has closed the dialog.
			Kall(f, "SystemtraumenyOm_Click", null, EventArgs.Empty);

			Assert.Equal(new[]
			{
				"LingSpeak",
				"Versjon " + typeof(FormInnstillinger).Assembly.GetName().Version,
				"Copyright © IxraRel 2026",
				"Operativsystem: ",
			}, rader);
			Assert.True(harBilder);
		}
	}
}
