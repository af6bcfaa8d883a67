/*
 * Shows a topmost notice with resource text and Program.Email, with File in the title. Once shown,
 * a one-second timer fades it out and disposes it, which also disposes its tray icon.
 */
namespace WelleVik {
	
	using System;
	using System.Windows.Forms;

public class TaskBar:Form
{
	static TaskBar endForm;
	static System.Windows.Forms.Timer fadeTimer;
    private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Label EndMessage;
	public System.Windows.Forms.NotifyIcon notifyIcon1;

	/// <summary>
	/// Must be set before the form loads, because Load reads it into the title.
	/// </summary>
	public string File="";

	public TaskBar()
	{
		InitializeComponent();
		EndMessage.Text=Program.ResourceText(45)+Program.Email;
		endForm=this;
	}

	void EndForm_Load(object sender, System.EventArgs e)
	{
		this.Text=this.Text+Program.ResourceText(44)+"("+File+")";
	}

	 public static void MyTimerEvent(object source, System.EventArgs e) {
          // From full opacity, the form drops below 0.25 after about 31 ticks, roughly half a
          // minute. The static endForm means only the most recently constructed form fades.
          endForm.Opacity-=0.025;
          if(endForm.Opacity<0.25)
          {
			fadeTimer.Stop();
          	endForm.Dispose();
           }
     }

	void EndForm_Shown(object sender, System.EventArgs e)
	{
        fadeTimer = new System.Windows.Forms.Timer();
        fadeTimer.Tick += new EventHandler(MyTimerEvent);
        fadeTimer.Interval = 1000; // 1000 ms = 1 s
        fadeTimer.Start();
	}

	protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Форма, созданная конструктором

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskBar));
            this.EndMessage = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.SuspendLayout();
            // 
            // EndMessage
            // 
            this.EndMessage.AutoSize = true;
            this.EndMessage.Location = new System.Drawing.Point(12, 9);
            this.EndMessage.Name = "EndMessage";
            this.EndMessage.Size = new System.Drawing.Size(151, 13);
            this.EndMessage.TabIndex = 0;
            this.EndMessage.Text = "Your file has been sent to ZENDENIA";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            // 
            // TaskBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(455, 33);
            this.Controls.Add(this.EndMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TaskBar";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "ZENDENIA direct  ";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.EndForm_Load);
            this.Shown += new System.EventHandler(this.EndForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
			}
			#endregion
}
}
