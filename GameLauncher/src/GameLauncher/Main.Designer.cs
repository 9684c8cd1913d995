namespace GameLauncher
{
    partial class Main
    {
        private System.ComponentModel.IContainer? components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            panel_chanelSelect = new Panel();
            label2 = new Label();
            btn_changechannel = new Button();
            edit_channel = new TextBox();
            label3 = new Label();
            combox_selectServer = new ComboBox();
            download_panel = new Panel();
            down_prog = new ProgressBar();
            labStats = new Label();
            btn_Start = new Button();
            label1 = new Label();
            panel_chanelSelect.SuspendLayout();
            download_panel.SuspendLayout();
            SuspendLayout();
            // 
            // panel_chanelSelect
            // 
            panel_chanelSelect.Controls.Add(label2);
            panel_chanelSelect.Controls.Add(btn_changechannel);
            panel_chanelSelect.Controls.Add(edit_channel);
            panel_chanelSelect.Controls.Add(label3);
            panel_chanelSelect.Controls.Add(combox_selectServer);
            panel_chanelSelect.Location = new Point(768, 23);
            panel_chanelSelect.Name = "panel_chanelSelect";
            panel_chanelSelect.Size = new Size(346, 140);
            panel_chanelSelect.TabIndex = 10;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(10, 21);
            label2.Name = "label2";
            label2.Size = new Size(47, 17);
            label2.TabIndex = 6;
            label2.Text = "端口号:";
            // 
            // btn_changechannel
            // 
            btn_changechannel.Location = new Point(259, 18);
            btn_changechannel.Name = "btn_changechannel";
            btn_changechannel.Size = new Size(49, 23);
            btn_changechannel.TabIndex = 9;
            btn_changechannel.Text = "设置";
            btn_changechannel.UseVisualStyleBackColor = true;
            btn_changechannel.Click += btn_changechannel_Click;
            // 
            // edit_channel
            // 
            edit_channel.Location = new Point(72, 18);
            edit_channel.Name = "edit_channel";
            edit_channel.Size = new Size(162, 23);
            edit_channel.TabIndex = 5;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(11, 63);
            label3.Name = "label3";
            label3.Size = new Size(47, 17);
            label3.TabIndex = 8;
            label3.Text = "服务器:";
            // 
            // combox_selectServer
            // 
            combox_selectServer.FormattingEnabled = true;
            combox_selectServer.Location = new Point(72, 60);
            combox_selectServer.Name = "combox_selectServer";
            combox_selectServer.Size = new Size(162, 25);
            combox_selectServer.TabIndex = 7;
            combox_selectServer.SelectedIndexChanged += onChannelSelectChanged;
            // 
            // download_panel
            // 
            download_panel.Controls.Add(down_prog);
            download_panel.Controls.Add(labStats);
            download_panel.Controls.Add(btn_Start);
            download_panel.Controls.Add(label1);
            download_panel.Location = new Point(180, 584);
            download_panel.Name = "download_panel";
            download_panel.Size = new Size(822, 150);
            download_panel.TabIndex = 1;
            // 
            // down_prog
            // 
            down_prog.Anchor = AnchorStyles.Bottom;
            down_prog.Location = new Point(84, 99);
            down_prog.Name = "down_prog";
            down_prog.Size = new Size(655, 23);
            down_prog.TabIndex = 0;
            // 
            // labStats
            // 
            labStats.AutoSize = true;
            labStats.Location = new Point(240, 25);
            labStats.Name = "labStats";
            labStats.Size = new Size(0, 17);
            labStats.TabIndex = 3;
            // 
            // btn_Start
            // 
            btn_Start.Location = new Point(619, 3);
            btn_Start.Name = "btn_Start";
            btn_Start.Size = new Size(140, 67);
            btn_Start.TabIndex = 0;
            btn_Start.Text = "开始游戏";
            btn_Start.UseVisualStyleBackColor = true;
            btn_Start.Click += btn_Start_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(175, 25);
            label1.Name = "label1";
            label1.Size = new Size(59, 17);
            label1.TabIndex = 2;
            label1.Text = "当前状态:";
            // 
            // Main
            // 
            AcceptButton = btn_Start;
            AutoScaleDimensions = new SizeF(7f, 17f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1299, 842);
            Controls.Add(panel_chanelSelect);
            Controls.Add(download_panel);
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            Name = "Main";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "weldalix";
            FormClosing += Window_Closing;
            Load += Form1_Load;
            panel_chanelSelect.ResumeLayout(false);
            panel_chanelSelect.PerformLayout();
            download_panel.ResumeLayout(false);
            download_panel.PerformLayout();
            ResumeLayout(false);
        }

        private Panel panel_chanelSelect;
        private Label label2;
        private Button btn_changechannel;
        private TextBox edit_channel;
        private Label label3;
        private ComboBox combox_selectServer;
        private Panel download_panel;
        private ProgressBar down_prog;
        private Label labStats;
        private Button btn_Start;
        private Label label1;
    }
}
