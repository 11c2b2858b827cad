using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TormeVia.Tools
{
	/// <summary>
	/// Shows the progress of a command while Connect.ProcessEvent runs it.
	/// </summary>
	[ComVisible(false)]
	public class ProgressForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblAction;
		private System.Windows.Forms.ProgressBar progressBar1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ProgressForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblAction = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// 
			// lblAction
			// 
			this.lblAction.Location = new System.Drawing.Point(8, 8);
			this.lblAction.Name = "lblAction";
			this.lblAction.Size = new System.Drawing.Size(328, 16);
			this.lblAction.TabIndex = 0;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 32);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(328, 16);
			this.progressBar1.TabIndex = 1;
			// 
			// ProgressForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 58);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.lblAction);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ProgressForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ProgressForm";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public int ProgressMax
		{
			get { return progressBar1.Maximum; }
			set { progressBar1.Maximum = value; }
		}

		public int ProgressValue
		{
			get { return progressBar1.Value; }
			set { progressBar1.Value = value; Application.DoEvents(); }
		}

		public string ProgressAction
		{
			get { return lblAction.Text; }
			set { lblAction.Text = value; Application.DoEvents(); }
		}

		/// <summary>
		/// Shows a new progress window as Connect.Progress and runs the command while it shows.
		/// Connect.Progress stays set when this returns; the caller disposes it.
		/// </summary>
		public static void Show(string szTitle, Connect connect, string szCmd)
		{
			Connect.Progress = new ProgressForm();
			Connect.Progress.Text = szTitle;
			Connect.Progress.Show();
			connect.ProcessEvent(szCmd);
		}
	}
}
