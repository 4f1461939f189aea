/*
 * Runs as a hidden form with a tray icon that joins the Windows clipboard viewer chain and reads
 * aloud any text copied to the clipboard, using a SpeechLib voice. WndProc receives the clipboard
 * notifications, passes them down the chain and hands new text to lesOppTekst, which speaks it at
 * the stored rate. The nested Innstillinger class loads the voice name and rate from the current
 * user's registry when it is constructed, and writes both back on every property set; the combo
 * box and track bar feed it. Closing the window only hides it; the tray menu's exit or a session
 * end unhooks the clipboard chain, the voice and the tray icon.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Security.Permissions;
using System.Drawing;
using SpeechLib;
using Microsoft.Win32;


namespace LingSpeak
{
	public class FormInnstillinger : System.Windows.Forms.Form
	{
		/// <summary>
		/// Upper bound on characters per utterance: a clipboard text of 12000 characters is cut to
		/// its first 5000.
		/// </summary>
		private const int MAX_ANTALL_TEGN = 5000;




		#region Dll import
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);


		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern bool ChangeClipboardChain(IntPtr hWndRemove,IntPtr hWndNewNext);


		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		public static extern int SendMessage(IntPtr hwnd,int wMsg,IntPtr wParam,IntPtr lParam);
		#endregion

		


		#region Private data members
		/// <summary>
		/// Handle of the next window in the clipboard viewer chain, as returned by
		/// SetClipboardViewer; notifications are forwarded to it, and WM_CHANGECBCHAIN may replace
		/// it.
		/// </summary>
		private IntPtr nesteUtklippstavleabbonent = IntPtr.Zero;
		/// <summary>
		/// True until the first WM_DRAWCLIPBOARD arrives, which Windows sends right after
		/// SetClipboardViewer; that first message is skipped so text already on the clipboard is
		/// not read at startup.
		/// </summary>
		private bool oppstart = true;
		/// <summary>
		/// While true, FormClosing cancels the close and only hides the form; both avsluttApp
		/// overloads clear it so the next Close really shuts down.
		/// </summary>
		private bool overstyrLukkeknapp = true;
		private Innstillinger innstillinger = new Innstillinger();
		private SpeechLib.SpVoice stemmen;
		private SpeechLib.SpMMAudioOut utstroem;
		/// <summary>
		/// Set while populerKombo refills and selects the controls, so the change handlers do not
		/// write those programmatic values back to the registry.
		/// </summary>
		private bool endrerGrensesnitt;
		
		#endregion




		#region Konstruktør
		// Konstruktøren som setter ressurser for form i.h.t. gjeldende locale.
		public FormInnstillinger()
			: base()
		{
			// Must run first, because the tray icon and combo box used below are created here.
			InitializeComponent();

			ResourceManager res = new ResourceManager("LingSpeak.Grafikkressurser",
				Assembly.GetExecutingAssembly());
			this.Icon = (System.Drawing.Icon)res.GetObject("LingSpeakikon");
			Systemtrauikon.Icon = this.Icon;
			KeyPreview = true;

			registrerStemme();
			// The voice already exists when registration happens, so the first clipboard
			// notification finds stemmen ready; reading this.Handle also forces the window handle
			// to be created.
			registerUtklippstavleabbonent();
		}
		#endregion




		#region Hjelpemetoder for håndtering av utklippstavleabonnent
		private void registerUtklippstavleabbonent()
		{
			nesteUtklippstavleabbonent = SetClipboardViewer(this.Handle);
		}

		private void avregisterUtklippstavleabbonent()
		{
			ChangeClipboardChain(this.Handle, 
				nesteUtklippstavleabbonent);
			nesteUtklippstavleabbonent = System.IntPtr.Zero;
		}
		#endregion




		#region Windows meldingsbehandling
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch (m.Msg)
			{
				// Reads the new clipboard text, then passes the message on so the rest of the
				// chain is still notified.
				case (int)Win32Messages.WM_DRAWCLIPBOARD:
					hentUtklippstavledata();
					SendMessage(nesteUtklippstavleabbonent,
						m.Msg, m.WParam, m.LParam);
					break;
				case (int)Win32Messages.WM_CHANGECBCHAIN:
					prosesserAbbonentendring(m);
					break;
				// A logoff or shutdown query closes the form for real instead of hiding it, so the
				// cleanup in FormClosing runs.
				case (int)Win32Messages.WM_QUERYENDSESSION:
					avsluttApp(m);
					break;
				default:
					base.WndProc(ref m);
					break;
			}
		}

		private void avsluttApp(Message m)
		{
			overstyrLukkeknapp = false;
			Close();
			Application.Exit();
			base.WndProc(ref m);
		}

		private void avsluttApp()
		{
			overstyrLukkeknapp = false;
			Close();
			Application.Exit();
		}
		#endregion



		#region Hjelpemetoder for håndtering av utklippstavleabonnenter
		/// <summary>
		/// wParam is the viewer leaving the chain and lParam is its successor; if the leaving
		/// viewer is our direct successor we link past it, otherwise the message goes on down the
		/// chain.
		/// </summary>
		private void prosesserAbbonentendring(Message m)
		{
			if (m.WParam == nesteUtklippstavleabbonent)
			{
				nesteUtklippstavleabbonent = m.LParam;
			}
			else
			{
				SendMessage(nesteUtklippstavleabbonent, 
								m.Msg, m.WParam, m.LParam);
			}
		}
		
		private void hentUtklippstavledata()
		{
			if (!oppstart)
			{
				if (Clipboard.ContainsText())
				{
					string text = Clipboard.GetText();
					lesOppTekst(text);
				}

			}
			else
			{
				oppstart = false;
			}
		}
		#endregion



		#region Hendelsesmetoder
		private void FormInnstillinger_FormClosing(object sender, 
												   FormClosingEventArgs e)
		{
			// The close box only hides the form; the else branch is reached after avsluttApp and
			// releases the clipboard link, the voice and the tray icon.
			if (overstyrLukkeknapp)
			{
				Visible = false;
				e.Cancel = true;
			}
			else
			{
				avregisterUtklippstavleabbonent();
				avregistrerStemme();
				Systemtrauikon.Dispose();
			}
		}

		private void SystemtraumenyInnstillinger_Click(object sender, EventArgs e)
		{
			Visible = true;
		}

		private void SystemtraumenyOm_Click(object sender, EventArgs e)
		{
			OmLingSpeak omform = new OmLingSpeak();
			omform.ShowDialog();
		}

		private void komboStemme_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Ignores selections made by populerKombo; a user's choice is saved through the
			// property setter and made the active voice.
			if (endrerGrensesnitt) return;
			innstillinger.Stemmenavn = (string)komboStemme.SelectedItem;
			settValgtStemme();
		}

		private void glidebryterHastighet_Scroll(object sender, EventArgs e)
		{
			if (endrerGrensesnitt) return;
			innstillinger.Hastighet = glidebryterHastighet.Value;
		}

		private void settGrensesnittverdier()
		{
			for (int i = 0; i < komboStemme.Items.Count; i++)
			{
				if (komboStemme.Items[i].Equals(innstillinger.Stemmenavn))
				{
					komboStemme.SelectedIndex = i;
				}
			}

			// lesInnstillinger keeps the stored rate inside the track bar's -6..6 range, so this
			// assignment stays within the control's bounds.
			glidebryterHastighet.Value = innstillinger.Hastighet;
		}
		
		private void Systemtrauikon_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			SystemtraumenyInnstillinger_Click(null, null);
		}

		private void SystemtraumenyAvslutt_Click(object sender, EventArgs e)
		{
			avsluttApp();
		}
		#endregion


		#region Oppsett og avslutting av tekst-til-tale-maskin
		private void lesOppTekst(string tekst)
		{
			try
			{
				// Rate is reapplied on every call, so a slider change takes effect with the next
				// text.
				stemmen.Rate = innstillinger.Hastighet;

				if (tekst.Length > MAX_ANTALL_TEGN)
				{
					tekst = tekst.Substring(0, MAX_ANTALL_TEGN);
				}

				// Async returns at once so the UI thread is not blocked; PurgeBeforeSpeak drops
				// speech still in progress, so a new copy interrupts the previous one.
				stemmen.Speak(tekst, SpeechLib.SpeechVoiceSpeakFlags.SVSFlagsAsync | 
									 SpeechLib.SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
			}
			catch (Exception unntak)
			{
				MessageBox.Show("Felmelding: " + unntak.Message);
				Exception indreUnntak = unntak.InnerException;
				while (indreUnntak != null)
				{
					MessageBox.Show("Felmelding (inner): " + indreUnntak.Message);
					indreUnntak = indreUnntak.InnerException;
				}
			}
		}

		private void registrerStemme()
		{
			stemmen = new SpVoiceClass();
			populerKombo();
			// Must follow populerKombo: enumererStemmer leaves stemmen.Voice on the last voice it
			// listed, and this call sets the stored one again.
			settValgtStemme();
		}

		private void populerKombo()
		{
			endrerGrensesnitt = true;
			komboStemme.Items.Clear();

			foreach (string stemmenavn in enumererStemmer())
			{
				komboStemme.Items.Add(stemmenavn);
			}

			settGrensesnittverdier();
			endrerGrensesnitt = false;
		}

		private void settOppStemme()
		{
			// The output stream is created and attached only once, and only after a stored voice
			// has matched; format changes are turned off so the voice keeps 16 kHz 16-bit mono.
			if (utstroem == null)
			{
				utstroem = new SpMMAudioOutClass();
				stemmen.AllowAudioOutputFormatChangesOnNextSet = false;
				utstroem.Format.Type = SpeechAudioFormatType.SAFT16kHz16BitMono;
				stemmen.AudioOutputStream = utstroem;
			}
		}

		/// <summary>
		/// Assigns each installed voice to stemmen until its description equals the stored name,
		/// and returns whether one matched.
		/// </summary>
		private bool settValgtStemme()
		{
			ISpeechObjectTokens alleStemmer = stemmen.GetVoices("", "");
			bool stemmenFunnet = false;

			for (int i = 0; i < alleStemmer.Count && !stemmenFunnet; i++)
			{
				stemmen.Voice = alleStemmer.Item(i);

				if (stemmen.Voice.GetDescription(0).Equals(innstillinger.Stemmenavn))
				{
					settOppStemme();
					stemmenFunnet = true;
				}
			}

			return stemmenFunnet;
		}

		/// <summary>
		/// Descriptions are read through stemmen.Voice, so the active voice changes as a side
		/// effect of listing them.
		/// </summary>
		private List<string> enumererStemmer()
		{
			List<string> stemmenavnliste = new List<string>();
			ISpeechObjectTokens stemmeliste = stemmen.GetVoices("", "");

			for (int i = 0; i < stemmeliste.Count; i++)
			{
				stemmen.Voice = stemmeliste.Item(i);
				stemmenavnliste.Add(stemmen.Voice.GetDescription(0));
			}

			return stemmenavnliste;
		}

		private void avregistrerStemme()
		{
			if (stemmen != null)
			{
				// An empty string with PurgeBeforeSpeak stops any speech in progress before the
				// output stream is detached.
				stemmen.Speak("", 
					SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
				stemmen.AudioOutputStream = null;
			}

			stemmen = null;
		}
		#endregion



		#region Generert kode
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.NotifyIcon Systemtrauikon;
		private System.Windows.Forms.ContextMenuStrip Systemtraumeny;
		private System.Windows.Forms.ToolStripMenuItem SystemtraumenyInnstillinger;
		private System.Windows.Forms.ToolStripMenuItem SystemtraumenyAvslutt;
		private System.Windows.Forms.Label etikettStemme;
		private System.Windows.Forms.Label etikettHastighet;
		private System.Windows.Forms.ComboBox komboStemme;
		private System.Windows.Forms.TrackBar glidebryterHastighet;
		private System.Windows.Forms.ToolStripMenuItem SystemtraumenyOm;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.Systemtrauikon = new System.Windows.Forms.NotifyIcon(this.components);
			this.Systemtraumeny = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.SystemtraumenyInnstillinger = new System.Windows.Forms.ToolStripMenuItem();
			this.SystemtraumenyAvslutt = new System.Windows.Forms.ToolStripMenuItem();
			this.etikettStemme = new System.Windows.Forms.Label();
			this.etikettHastighet = new System.Windows.Forms.Label();
			this.komboStemme = new System.Windows.Forms.ComboBox();
			this.glidebryterHastighet = new System.Windows.Forms.TrackBar();
			this.SystemtraumenyOm = new System.Windows.Forms.ToolStripMenuItem();
			this.Systemtraumeny.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.glidebryterHastighet)).BeginInit();
			this.SuspendLayout();
			// 
			// Systemtrauikon
			// 
			this.Systemtrauikon.ContextMenuStrip = this.Systemtraumeny;
			this.Systemtrauikon.Text = "LingSpeak";
			this.Systemtrauikon.Visible = true;
			this.Systemtrauikon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Systemtrauikon_MouseDoubleClick);
			// 
			// Systemtraumeny
			// 
			this.Systemtraumeny.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SystemtraumenyInnstillinger,
            this.SystemtraumenyOm,
            this.SystemtraumenyAvslutt});
			this.Systemtraumeny.Name = "Systemtraumeny";
			this.Systemtraumeny.Size = new System.Drawing.Size(165, 70);
			// 
			// SystemtraumenyInnstillinger
			// 
			this.SystemtraumenyInnstillinger.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.SystemtraumenyInnstillinger.Name = "SystemtraumenyInnstillinger";
			this.SystemtraumenyInnstillinger.Size = new System.Drawing.Size(164, 22);
			this.SystemtraumenyInnstillinger.Text = "Innstillinger";
			this.SystemtraumenyInnstillinger.Click += new System.EventHandler(this.SystemtraumenyInnstillinger_Click);
			// 
			// SystemtraumenyAvslutt
			// 
			this.SystemtraumenyAvslutt.Name = "SystemtraumenyAvslutt";
			this.SystemtraumenyAvslutt.Size = new System.Drawing.Size(164, 22);
			this.SystemtraumenyAvslutt.Text = "Avslutt";
			this.SystemtraumenyAvslutt.Click += new System.EventHandler(this.SystemtraumenyAvslutt_Click);
			// 
			// etikettStemme
			// 
			this.etikettStemme.AutoSize = true;
			this.etikettStemme.Location = new System.Drawing.Point(18, 24);
			this.etikettStemme.Name = "etikettStemme";
			this.etikettStemme.Size = new System.Drawing.Size(48, 13);
			this.etikettStemme.TabIndex = 1;
			this.etikettStemme.Text = "Stemme:";
			// 
			// etikettHastighet
			// 
			this.etikettHastighet.AutoSize = true;
			this.etikettHastighet.Location = new System.Drawing.Point(18, 86);
			this.etikettHastighet.Name = "etikettHastighet";
			this.etikettHastighet.Size = new System.Drawing.Size(55, 13);
			this.etikettHastighet.TabIndex = 2;
			this.etikettHastighet.Text = "Hastighet:";
			// 
			// komboStemme
			// 
			this.komboStemme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.komboStemme.FormattingEnabled = true;
			this.komboStemme.Location = new System.Drawing.Point(21, 50);
			this.komboStemme.Name = "komboStemme";
			this.komboStemme.Size = new System.Drawing.Size(159, 21);
			this.komboStemme.TabIndex = 3;
			this.komboStemme.SelectedIndexChanged += new System.EventHandler(this.komboStemme_SelectedIndexChanged);
			// 
			// glidebryterHastighet
			// 
			this.glidebryterHastighet.Location = new System.Drawing.Point(21, 117);
			this.glidebryterHastighet.Maximum = 6;
			this.glidebryterHastighet.Minimum = -6;
			this.glidebryterHastighet.Name = "glidebryterHastighet";
			this.glidebryterHastighet.Size = new System.Drawing.Size(159, 42);
			this.glidebryterHastighet.TabIndex = 4;
			this.glidebryterHastighet.Scroll += new System.EventHandler(this.glidebryterHastighet_Scroll);
			// 
			// SystemtraumenyOm
			// 
			this.SystemtraumenyOm.Name = "SystemtraumenyOm";
			this.SystemtraumenyOm.Size = new System.Drawing.Size(164, 22);
			this.SystemtraumenyOm.Text = "Om LingSpeak...";
			this.SystemtraumenyOm.Click += new System.EventHandler(this.SystemtraumenyOm_Click);
			// 
			// FormInnstillinger
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(208, 183);
			this.Controls.Add(this.komboStemme);
			this.Controls.Add(this.glidebryterHastighet);
			this.Controls.Add(this.etikettStemme);
			this.Controls.Add(this.etikettHastighet);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormInnstillinger";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "LingSpeak";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormInnstillinger_FormClosing);
			this.Systemtraumeny.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.glidebryterHastighet)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion




		/// <summary>
		/// Window message ids that WndProc handles itself; every other message goes to the base
		/// class.
		/// </summary>
		private enum Win32Messages
		{
			WM_QUERYENDSESSION = 0x11,
			WM_DRAWCLIPBOARD = 0x308,
			WM_CHANGECBCHAIN = 0x030D
		}




		#region Subklasse Innstillinger
		/// <summary>
		/// Each property setter writes both values to the registry at once, so every slider step or
		/// voice choice is saved immediately.
		/// </summary>
		private class Innstillinger
		{
			private static string produktnoekkel = @"Software\IxraRel\LingSpeak";
			private string stemmenavn = "LingSpeak Arne (bokmål)";
			private int hastighet;

			public Innstillinger()
			{
				lesInnstillinger();
			}

			public string Stemmenavn
			{
				get { return stemmenavn; }
				set
				{
					stemmenavn = value;
					skrivInnstillinger();
				}
			}

			public int Hastighet
			{
				get { return hastighet; }
				set
				{
					hastighet = value;
					skrivInnstillinger();
				}
			}




			private void lesInnstillinger()
			{
				try
				{
					RegistryKey nk = 
						Registry.CurrentUser.OpenSubKey(produktnoekkel);

					// No key means nothing has been saved yet, so the field defaults stay.
					if (nk == null)
					{
						return;
					}

					stemmenavn = (string)nk.GetValue("Stemme");
					hastighet = (int)nk.GetValue("Hastighet");
					nk.Close();
				}
				finally
				{
					// Runs even when the read fails; a stored 9, for example, becomes 0.
					if (hastighet < -6 || 
						hastighet > 6)
					{
						hastighet = 0;
					}
				}
			}

			private void skrivInnstillinger()
			{
				// Any registry failure is swallowed, so a setting that cannot be saved still
				// applies for this session.
				try
				{
					RegistryKey nk =
						tvungenNoekkelopretting(produktnoekkel);
					
					nk.SetValue("Stemme", stemmenavn, RegistryValueKind.String);
					nk.SetValue("Hastighet", hastighet, RegistryValueKind.DWord);
					nk.Flush();
					nk.Close();
				}
				catch (Exception) { }
			}
			
			/// <summary>
			/// Opens the key for writing, or creates it when it is absent; the caller closes the
			/// returned key.
			/// </summary>
			private RegistryKey tvungenNoekkelopretting(string noekkelnavn)
			{
				RegistryKey nk =
					Registry.CurrentUser.OpenSubKey(noekkelnavn, true);

				if (nk == null)
				{
					nk = Registry.CurrentUser.CreateSubKey(noekkelnavn);
				}

				return nk;
			}
		}
		#endregion
	}
}
