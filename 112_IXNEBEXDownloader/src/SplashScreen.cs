/*
 * Borderless fixed-size startup window that replaces the designer's version placeholder with this
 * assembly's version.
 */
using System;
using System.Windows.Forms;

namespace IXNEBEXDownloader
{
    public partial class SplashScreen : Form
    {
        public SplashScreen()
        {
            InitializeComponent();

            lVersion.Text = typeof(SplashScreen).Assembly.GetName().Version.ToString();
        }
    }
}
