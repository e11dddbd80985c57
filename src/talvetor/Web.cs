/*
 * A dialog window with a dark color scheme, filled entirely by one embedded browser whose
 * navigation, drag-drop, context menu and shortcuts are disabled, and which callers reach through
 * a public field.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace talvetor
{
    public class Web : Form
    {
        public WebBrowser oBrowser;

        private IContainer components;

        private WebBrowser Browser;

        public Web()
        {
            InitializeComponent();

            // Set after InitializeComponent, which creates the browser; before that call the field
            // would stay null.
            this.oBrowser = this.Browser;
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( Web ) );
            this.Browser = new WebBrowser();
            this.SuspendLayout();
            // 
            // Browser
            // 
            this.Browser.AllowNavigation = false;
            this.Browser.AllowWebBrowserDrop = false;
            this.Browser.Dock = DockStyle.Fill;
            this.Browser.IsWebBrowserContextMenuEnabled = false;
            this.Browser.Location = new Point( 0, 0 );
            this.Browser.MinimumSize = new Size( 20, 20 );
            this.Browser.Name = "Browser";
            this.Browser.Size = new Size( 800, 450 );
            this.Browser.TabIndex = 0;
            this.Browser.TabStop = false;
            this.Browser.WebBrowserShortcutsEnabled = false;
            // 
            // Web
            // 
            this.AutoScaleDimensions = new SizeF( 6F, 13F );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = Color.FromArgb( 50, 53, 70 );
            this.ClientSize = new Size( 800, 450 );
            this.Controls.Add( this.Browser );
            this.ForeColor = Color.FromArgb( 222, 221, 219 );
            this.Icon = ( (Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.Name = "Web";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Отчет";
            this.ResumeLayout( false );
        }
    }
}
