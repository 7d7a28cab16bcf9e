/*
 * Renders one collapsible entry with a name, a version and a read-only RTF license box below them.
 * A small drawn plus/minus button flips the expanded flag and resizes the control's height, either
 * to end just below the license box or to fit only the name row, then Refresh repaints the button.
 * DropDownAble hides that button and forces the collapsed size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXNEBEXDownloader
{
	public partial class AboutBoxItem : UserControl
	{
		public AboutBoxItem()
		{
			InitializeComponent();
		}

		private void pictureBox_expand_Paint(object sender, PaintEventArgs e)
		{
			Pen background = new Pen(Color.FromName("ControlDark"));
			Pen textPen = new Pen(Color.FromName("ControlText"));

			/* box */
			e.Graphics.DrawRectangle(background, 0, 0, 8, 8);

			/* horizontal line */
			e.Graphics.DrawLine(textPen, 2, 4, 6, 4);

			/* vertical line (when collapsed) */
			if (!expanded)
			{
				e.Graphics.DrawLine(textPen, 4, 2, 4, 6);
			}

			background.Dispose();
			textPen.Dispose();
		}

		bool expandable = false;
		bool expanded = true;

		private void pictureBox_expand_Click(object sender, EventArgs e)
		{
			expanded = !expanded;
			if (!expanded)
			{
				// With the designer's values (name label Top 0, Height 13) the collapsed height is
				// 2 * 0 + 13 = 13 pixels.
				Height = 2 * AssemblyName.Top + AssemblyName.Height;
			}
			else
			{
				// With the designer's layout this is 16 + 109 + 2 = 127 pixels.
				Height = RichTextBox_license.Top + RichTextBox_license.Height + 2;
			}

			Refresh();
		}

		public string LicenseText
		{
			set
			{
				if (RichTextBox_license.InvokeRequired)
				{
					RichTextBox_license.Invoke(new Action(() => { RichTextBox_license.Rtf = value; }));
				}
				else
				{
					RichTextBox_license.Rtf = value;
				}
			}
			get { return RichTextBox_license.Rtf; }
		}
		
		public bool DropDownAble
		{
			set
			{
				expandable = value;
				if (expandable)
				{
					pictureBox_expand.Visible = true;
				}
				else
				{
					pictureBox_expand.Visible = false;
					expanded = true;
					// Setting expanded to true first makes the toggle flip it to false, so a
					// non-expandable item always ends collapsed.
					pictureBox_expand_Click(null, null);
				}
			}
			get { return expandable; }
		}
	}
}
