using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;


namespace LingSpeak
{
	#region Konstruktør og miljøabstraksjon
    /// <summary>
    /// Opened modally from the tray menu; InitializeComponent gives the OK button a DialogResult,
    /// so pressing it closes the dialog.
    /// </summary>
    class OmLingSpeak : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.SaveFileDialog dialogLagreFil;
        private System.Windows.Forms.OpenFileDialog dialogAapneFil;
        private System.Windows.Forms.PictureBox pictureBox1;
        internal System.Windows.Forms.Label etikettOS;
        internal System.Windows.Forms.Label etikettProduktnavn;
        internal System.Windows.Forms.Label etikettVersjon;
        internal System.Windows.Forms.Label etikettCopyright;
        internal System.Windows.Forms.Label etikettDemolisensUtgaar;
        private System.Windows.Forms.Button okButton;

        public OmLingSpeak()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

			this.etikettProduktnavn.Text = this.AssemblyProduct;
            this.etikettVersjon.Text = this.etikettVersjon.Text + " " + this.AssemblyVersion;
            this.etikettCopyright.Text = this.AssemblyCopyright;
            // The OS description follows the label's resource text after a single space.
            this.etikettOS.Text = this.etikettOS.Text + " " + OSInfo.finnProdukttype();

			// Must run after the texts above are set, or accessibility tools would read the
			// designer texts instead.
			this.etikettProduktnavn.AccessibleName = this.etikettProduktnavn.Text;
			this.etikettVersjon.AccessibleName = this.etikettVersjon.Text;
			this.etikettCopyright.AccessibleName = this.etikettCopyright.Text;
			// This label's text comes only from the form's resources; no code sets it.
			this.etikettDemolisensUtgaar.AccessibleName = this.etikettDemolisensUtgaar.Text;
			this.etikettOS.AccessibleName = this.etikettOS.Text;
        }
        #endregion

        #region Assemblystatusabstraksjoner
        /// <summary>
        /// Every property below reads from the assembly that contains this form.
        /// </summary>
        private Assembly applikasjonsassembly()
        {
            return Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// A code base ending in Prog.exe with no usable title attribute yields Prog.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = applikasjonsassembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(applikasjonsassembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                // The version comes from the assembly name rather than from a version attribute
                // lookup.
                return applikasjonsassembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Not used by the constructor; it follows the same first-attribute-or-empty rule as the
        /// properties below.
        /// </summary>
        public string AssemblyDescription
        {
            get
            {
                // Get all Description attributes on this assembly
                object[] attributes = applikasjonsassembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // If there aren't any Description attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Description attribute, return its value
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                // Get all Product attributes on this assembly
                object[] attributes = applikasjonsassembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // If there aren't any Product attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Product attribute, return its value
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                // Get all Copyright attributes on this assembly
                object[] attributes = applikasjonsassembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                // If there aren't any Copyright attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Copyright attribute, return its value
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                // Get all Company attributes on this assembly
                object[] attributes = applikasjonsassembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // If there aren't any Company attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Company attribute, return its value
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion


        #region Windows generert kode
        // <summary>
        // Clean up any resources being used.
        // </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not when the
            // finalizer calls with disposing false.
            if (disposing)
            {
              	if (components != null)
            	{
            		components.Dispose();
            	}
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        // <summary>
        // Required method for Designer support - do not modify
        // the contents of this method with the code editor.
        // </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OmLingSpeak));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.etikettOS = new System.Windows.Forms.Label();
            this.etikettProduktnavn = new System.Windows.Forms.Label();
            this.etikettVersjon = new System.Windows.Forms.Label();
            this.etikettCopyright = new System.Windows.Forms.Label();
            this.etikettDemolisensUtgaar = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.okButton = new System.Windows.Forms.Button();
            this.dialogLagreFil = new System.Windows.Forms.SaveFileDialog();
            this.dialogAapneFil = new System.Windows.Forms.OpenFileDialog();
            this.tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel.Controls.Add(this.etikettOS, 0, 5);
            this.tableLayoutPanel.Controls.Add(this.etikettProduktnavn, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.etikettVersjon, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.etikettCopyright, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.etikettDemolisensUtgaar, 0, 3);
            this.tableLayoutPanel.Controls.Add(this.pictureBox1, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.okButton, 0, 6);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // etikettOS
            // 
            resources.ApplyResources(this.etikettOS, "etikettOS");
            this.tableLayoutPanel.SetColumnSpan(this.etikettOS, 2);
            this.etikettOS.Name = "etikettOS";
            // 
            // etikettProduktnavn
            // 
            resources.ApplyResources(this.etikettProduktnavn, "etikettProduktnavn");
            this.etikettProduktnavn.Name = "etikettProduktnavn";
            // 
            // etikettVersjon
            // 
            resources.ApplyResources(this.etikettVersjon, "etikettVersjon");
            this.tableLayoutPanel.SetColumnSpan(this.etikettVersjon, 2);
            this.etikettVersjon.Name = "etikettVersjon";
            // 
            // etikettCopyright
            // 
            resources.ApplyResources(this.etikettCopyright, "etikettCopyright");
            this.tableLayoutPanel.SetColumnSpan(this.etikettCopyright, 2);
            this.etikettCopyright.Name = "etikettCopyright";
            // 
            // etikettDemolisensUtgaar
            // 
            resources.ApplyResources(this.etikettDemolisensUtgaar, "etikettDemolisensUtgaar");
            this.tableLayoutPanel.SetColumnSpan(this.etikettDemolisensUtgaar, 2);
            this.etikettDemolisensUtgaar.Name = "etikettDemolisensUtgaar";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = Grafikkressurser.ixrarel_logo_130x35;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.tableLayoutPanel.SetColumnSpan(this.okButton, 2);
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.okButton.Name = "okButton";
            // 
            // dialogLagreFil
            // 
            resources.ApplyResources(this.dialogLagreFil, "dialogLagreFil");
            // 
            // dialogAapneFil
            // 
            this.dialogAapneFil.FileName = "openFileDialog1";
            // 
            // OmLingSpeak
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = Grafikkressurser.lingspell_about;
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OmLingSpeak";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }

}
