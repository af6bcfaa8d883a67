using System;
using System.Windows.Forms;

namespace WelleVik
{
    // Proxy settings, kept in Program and saved with the options
    public class Proxy : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox UseProxy;
        private System.Windows.Forms.Label labelAddr;
        private System.Windows.Forms.TextBox BoxAddr;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.TextBox BoxPort;
        private System.Windows.Forms.Label labelUser;
        private System.Windows.Forms.TextBox BoxUser;
        private System.Windows.Forms.Label labelPw;
        private System.Windows.Forms.TextBox BoxPw;
        private System.Windows.Forms.Button Ok;
        private System.Windows.Forms.Button Cancel;

        /// <summary>
        /// Each opening reloads the fields from Program's static values, so edits reach Program
        /// only through Ok_Click.
        /// </summary>
        public Proxy()
        {
            InitializeComponent();
            UseProxy.Checked = Program.UseProxy;
            BoxAddr.Text = Program.ProxyAddr;
            BoxPort.Text = Program.ProxyPort;
            BoxUser.Text = Program.ProxyUser;
            BoxPw.Text = Program.ProxyPw;
        }

        /// <summary>
        /// Copies every field back to Program as typed, with no validation; nothing is written to
        /// the registry here.
        /// </summary>
        void Ok_Click(object sender, System.EventArgs e)
        {
            Program.UseProxy = UseProxy.Checked;
            Program.ProxyAddr = BoxAddr.Text;
            Program.ProxyPort = BoxPort.Text;
            Program.ProxyUser = BoxUser.Text;
            Program.ProxyPw = BoxPw.Text;
            // Ends ShowDialog with OK. Cancel returns through its own DialogResult and
            // CancelButton, leaving Program unchanged.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.UseProxy = new System.Windows.Forms.CheckBox();
            this.labelAddr = new System.Windows.Forms.Label();
            this.BoxAddr = new System.Windows.Forms.TextBox();
            this.labelPort = new System.Windows.Forms.Label();
            this.BoxPort = new System.Windows.Forms.TextBox();
            this.labelUser = new System.Windows.Forms.Label();
            this.BoxUser = new System.Windows.Forms.TextBox();
            this.labelPw = new System.Windows.Forms.Label();
            this.BoxPw = new System.Windows.Forms.TextBox();
            this.Ok = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // UseProxy
            // 
            this.UseProxy.AutoSize = true;
            this.UseProxy.Location = new System.Drawing.Point(12, 12);
            this.UseProxy.Name = "UseProxy";
            this.UseProxy.Size = new System.Drawing.Size(74, 17);
            this.UseProxy.TabIndex = 0;
            this.UseProxy.Text = "Use proxy";
            this.UseProxy.UseVisualStyleBackColor = true;
            // 
            // labelAddr
            // 
            this.labelAddr.AutoSize = true;
            this.labelAddr.Location = new System.Drawing.Point(12, 41);
            this.labelAddr.Name = "labelAddr";
            this.labelAddr.Size = new System.Drawing.Size(45, 13);
            this.labelAddr.TabIndex = 1;
            this.labelAddr.Text = "Address";
            // 
            // BoxAddr
            // 
            this.BoxAddr.Location = new System.Drawing.Point(90, 38);
            this.BoxAddr.Name = "BoxAddr";
            this.BoxAddr.Size = new System.Drawing.Size(182, 20);
            this.BoxAddr.TabIndex = 2;
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new System.Drawing.Point(12, 67);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(26, 13);
            this.labelPort.TabIndex = 3;
            this.labelPort.Text = "Port";
            // 
            // BoxPort
            // 
            this.BoxPort.Location = new System.Drawing.Point(90, 64);
            this.BoxPort.Name = "BoxPort";
            this.BoxPort.Size = new System.Drawing.Size(60, 20);
            this.BoxPort.TabIndex = 4;
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Location = new System.Drawing.Point(12, 93);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new System.Drawing.Size(29, 13);
            this.labelUser.TabIndex = 5;
            this.labelUser.Text = "User";
            // 
            // BoxUser
            // 
            this.BoxUser.Location = new System.Drawing.Point(90, 90);
            this.BoxUser.Name = "BoxUser";
            this.BoxUser.Size = new System.Drawing.Size(182, 20);
            this.BoxUser.TabIndex = 6;
            // 
            // labelPw
            // 
            this.labelPw.AutoSize = true;
            this.labelPw.Location = new System.Drawing.Point(12, 119);
            this.labelPw.Name = "labelPw";
            this.labelPw.Size = new System.Drawing.Size(53, 13);
            this.labelPw.TabIndex = 7;
            this.labelPw.Text = "Password";
            // 
            // BoxPw
            // 
            this.BoxPw.Location = new System.Drawing.Point(90, 116);
            this.BoxPw.Name = "BoxPw";
            this.BoxPw.Size = new System.Drawing.Size(182, 20);
            this.BoxPw.TabIndex = 8;
            this.BoxPw.UseSystemPasswordChar = true;
            // 
            // Ok
            // 
            this.Ok.Location = new System.Drawing.Point(116, 146);
            this.Ok.Name = "Ok";
            this.Ok.Size = new System.Drawing.Size(75, 23);
            this.Ok.TabIndex = 9;
            this.Ok.Text = "OK";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.Location = new System.Drawing.Point(197, 146);
            this.Cancel.Name = "Cancel";
            this.Cancel.Size = new System.Drawing.Size(75, 23);
            this.Cancel.TabIndex = 10;
            this.Cancel.Text = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // Proxy
            // 
            this.AcceptButton = this.Ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.ClientSize = new System.Drawing.Size(284, 181);
            this.Controls.Add(this.UseProxy);
            this.Controls.Add(this.labelAddr);
            this.Controls.Add(this.BoxAddr);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.BoxPort);
            this.Controls.Add(this.labelUser);
            this.Controls.Add(this.BoxUser);
            this.Controls.Add(this.labelPw);
            this.Controls.Add(this.BoxPw);
            this.Controls.Add(this.Ok);
            this.Controls.Add(this.Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Proxy";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Proxy";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
