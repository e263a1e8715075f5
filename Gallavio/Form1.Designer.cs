namespace Gallavio
{
    partial class Form1
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.zedGraphControl1 = new ZedGraph.ZedGraphControl();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.buttonReference = new System.Windows.Forms.Button();
            this.buttonStart = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.textBoxIntegrationTime = new System.Windows.Forms.TextBox();
            this.checkBoxDark = new System.Windows.Forms.CheckBox();
            this.checkBoxLinear = new System.Windows.Forms.CheckBox();
            this.checkBoxSmooth = new System.Windows.Forms.CheckBox();
            this.checkBoxBaseline = new System.Windows.Forms.CheckBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // zedGraphControl1
            // 
            this.zedGraphControl1.Location = new System.Drawing.Point(12, 12);
            this.zedGraphControl1.Name = "zedGraphControl1";
            this.zedGraphControl1.Size = new System.Drawing.Size(760, 440);
            this.zedGraphControl1.TabIndex = 0;
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(12, 464);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(75, 25);
            this.buttonOpen.TabIndex = 1;
            this.buttonOpen.Text = "Open";
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // buttonReference
            // 
            this.buttonReference.Location = new System.Drawing.Point(93, 464);
            this.buttonReference.Name = "buttonReference";
            this.buttonReference.Size = new System.Drawing.Size(75, 25);
            this.buttonReference.TabIndex = 2;
            this.buttonReference.Text = "Reference";
            this.buttonReference.Click += new System.EventHandler(this.buttonReference_Click);
            // 
            // buttonStart
            // 
            this.buttonStart.Location = new System.Drawing.Point(174, 464);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(75, 25);
            this.buttonStart.TabIndex = 3;
            this.buttonStart.Text = "Start/Stop";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(255, 464);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 25);
            this.buttonSave.TabIndex = 4;
            this.buttonSave.Text = "Save";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // textBoxIntegrationTime
            // 
            this.textBoxIntegrationTime.Location = new System.Drawing.Point(336, 466);
            this.textBoxIntegrationTime.Name = "textBoxIntegrationTime";
            this.textBoxIntegrationTime.Size = new System.Drawing.Size(80, 20);
            this.textBoxIntegrationTime.TabIndex = 5;
            this.textBoxIntegrationTime.Text = "100000";
            // 
            // checkBoxDark
            // 
            this.checkBoxDark.Location = new System.Drawing.Point(426, 466);
            this.checkBoxDark.Name = "checkBoxDark";
            this.checkBoxDark.Size = new System.Drawing.Size(60, 20);
            this.checkBoxDark.TabIndex = 6;
            this.checkBoxDark.Text = "Dark";
            // 
            // checkBoxLinear
            // 
            this.checkBoxLinear.Location = new System.Drawing.Point(486, 466);
            this.checkBoxLinear.Name = "checkBoxLinear";
            this.checkBoxLinear.Size = new System.Drawing.Size(60, 20);
            this.checkBoxLinear.TabIndex = 7;
            this.checkBoxLinear.Text = "Linear";
            // 
            // checkBoxSmooth
            // 
            this.checkBoxSmooth.Location = new System.Drawing.Point(546, 466);
            this.checkBoxSmooth.Name = "checkBoxSmooth";
            this.checkBoxSmooth.Size = new System.Drawing.Size(70, 20);
            this.checkBoxSmooth.TabIndex = 8;
            this.checkBoxSmooth.Text = "Smooth";
            // 
            // checkBoxBaseline
            // 
            this.checkBoxBaseline.Location = new System.Drawing.Point(616, 466);
            this.checkBoxBaseline.Name = "checkBoxBaseline";
            this.checkBoxBaseline.Size = new System.Drawing.Size(75, 20);
            this.checkBoxBaseline.TabIndex = 9;
            this.checkBoxBaseline.Text = "Baseline";
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(12, 498);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(760, 20);
            this.labelStatus.TabIndex = 10;
            this.labelStatus.Text = "Ready";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 200;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(784, 527);
            this.Controls.Add(this.zedGraphControl1);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.buttonReference);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.textBoxIntegrationTime);
            this.Controls.Add(this.checkBoxDark);
            this.Controls.Add(this.checkBoxLinear);
            this.Controls.Add(this.checkBoxSmooth);
            this.Controls.Add(this.checkBoxBaseline);
            this.Controls.Add(this.labelStatus);
            this.Name = "Form1";
            this.Text = "Gallavio";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ZedGraph.ZedGraphControl zedGraphControl1;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.Button buttonReference;
        private System.Windows.Forms.Button buttonStart;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.TextBox textBoxIntegrationTime;
        private System.Windows.Forms.CheckBox checkBoxDark;
        private System.Windows.Forms.CheckBox checkBoxLinear;
        private System.Windows.Forms.CheckBox checkBoxSmooth;
        private System.Windows.Forms.CheckBox checkBoxBaseline;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Timer timer1;
    }
}
