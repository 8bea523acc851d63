namespace WiseDetector
{
    using System.Drawing;
    using System.Windows.Forms;
    using ListViewEmbeddedControls;
    using WiseDetector.CustomUI;

    public partial class LearnAndSetupControl
    {
        private Button NewButton(string text, int x, System.EventHandler click)
        {
            Button button = new Button { Text = text, Location = new Point(x, 8), Size = new Size(95, 32), Visible = false };
            button.Click += click;
            panel_footer.Controls.Add(button);
            return button;
        }

        private CheckBox NewChannelButton(string text, System.EventHandler click)
        {
            CheckBox button = new CheckBox { Text = text, Appearance = Appearance.Button, Size = new Size(40, 28), TextAlign = ContentAlignment.MiddleCenter, Visible = false };
            button.Click += click;
            panel3.Controls.Add(button);
            return button;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel3 = new Panel { Dock = DockStyle.Top, Height = 40 };
            this.label_ch_name = new Label { Text = "CH", AutoSize = false, Size = new Size(40, 28), Location = new Point(0, 8), TextAlign = ContentAlignment.MiddleRight };
            this.panel3.Controls.Add(this.label_ch_name);
            this.btnCh1 = NewChannelButton("1", this.btnCh1_Click);
            this.btnCh2 = NewChannelButton("2", this.btnCh2_Click);
            this.btnCh3 = NewChannelButton("3", this.btnCh3_Click);
            this.btnCh4 = NewChannelButton("4", this.btnCh4_Click);

            this.panel_footer = new Panel { Dock = DockStyle.Bottom, Height = 48 };
            this.button_pause = NewButton("Snapshot", 8, this.button_pause_Click);
            this.button_pause.Visible = true;
            this.btn_Import = NewButton("Import", 108, this.ImageImportButton_Click);
            this.btn_Import.Visible = true;
            this.btn_Drawing = NewButton("Draw", 208, this.btn_Drawing_Click);
            this.btn_Select = NewButton("Select", 308, this.btn_Select_Click);
            this.button_nega_draw = NewButton("Negative", 408, this.button_nega_draw_Click);
            this.btn_AllInvert = NewButton("Invert", 508, this.btn_AllInvert_Click);
            this.btn_Delete = NewButton("Delete", 608, this.btn_Delete_Click);
            this.btn_AllDelete = NewButton("Delete All", 708, this.btn_AllDelete_Click);
            this.Learn = NewButton("Train", 808, this.Learn_Click);
            this.buttonReset = NewButton("Reset", 908, this.buttonReset_Click);
            this.Learn.Visible = this.buttonReset.Visible = true;
            this.Learn.Enabled = this.buttonReset.Enabled = false;

            this.pictureBox1 = new ImageBoxEx { Dock = DockStyle.Fill, BackColor = Color.Black };
            this.pictureBox1.Paint += this.On_Paint;
            this.pictureBox1.MouseDown += this.pictureBox_MouseDown;
            this.pictureBox1.MouseMove += this.pictureBox_MouseMove;
            this.pictureBox1.MouseUp += this.pictureBox_MouseUp;
            this.pictureBox1.Resize += this.pictureBox1_Resize;

            this.connectStatusLabel = new Label { Dock = DockStyle.Top, Height = 90, TextAlign = ContentAlignment.MiddleCenter };
            this.circleProgress1 = new CircleProgress { Dock = DockStyle.Top, Height = 80 };
            this.buttonReconnect = new Button { Text = "Reconnect", Size = new Size(120, 32), Location = new Point(10, 180) };
            this.buttonReconnect.Click += this.buttonReconnect_Click;
            this.downloadPathLabel = new Label { AutoSize = true, Location = new Point(140, 188), Visible = false };
            this.linkLabel1 = new LinkLabel { Text = "DirectX SDK", AutoSize = true, Location = new Point(300, 188), Visible = false };
            this.linkLabel1.LinkClicked += this.linkLabel1_LinkClicked;
            this.panel_inform = new Panel { Dock = DockStyle.Top, Height = 230 };
            this.panel_inform.Controls.AddRange(new Control[] { this.buttonReconnect, this.downloadPathLabel, this.linkLabel1, this.circleProgress1, this.connectStatusLabel });

            this.listView1 = new ListView { Dock = DockStyle.Bottom, Height = 80, FullRowSelect = true, MultiSelect = false };
            this.listView1.SelectedIndexChanged += this.listView1_SelectedIndexChanged;

            this.textBox1 = new TextBox { Visible = false };
            this.textBox1.KeyDown += this.textBox1_KeyDown;
            this.textBox1.Leave += this.textBox1_Leave;
            this.lvObj = new ListViewEx { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, OwnerDraw = true };
            this.lvObj.Columns.Add("", 0);
            this.lvObj.Columns.Add("No", 40);
            this.lvObj.Columns.Add("Name", 170);
            this.lvObj.Columns.Add("", 28);
            this.lvObj.MouseDown += this.lvObj_MouseDown;
            this.lvObj.MouseUp += this.lvObj_MouseUp;
            this.lvObj.DrawColumnHeader += this.lvObj_DrawColumnHeader;
            this.lvObj.DrawItem += this.lvObj_DrawItem;
            this.lvObj.DrawSubItem += this.lvObj_DrawSubItem;
            this.lvObj.SelectedIndexChanged += this.lvObj_SelectedIndexChanged;
            this.lvObj.MouseDoubleClick += this.lvObj_MouseDoubleClick;
            this.lvObj.KeyDown += this.lvObj_KeyDown;
            this.button_new = new Button { Text = "New Object", Location = new Point(4, 4), Size = new Size(90, 28) };
            this.button_new.Click += this.button_new_Click;
            this.btnObjImport = new Button { Text = "Load", Location = new Point(98, 4), Size = new Size(70, 28) };
            this.btnObjImport.Click += this.btnObjImport_Click;
            this.btnObjExport = new Button { Text = "Save", Location = new Point(172, 4), Size = new Size(70, 28) };
            this.btnObjExport.Click += this.btnObjExport_Click;
            this.panel2 = new Panel { Dock = DockStyle.Top, Height = 36 };
            this.panel2.Controls.AddRange(new Control[] { this.button_new, this.btnObjImport, this.btnObjExport });

            this.label_pos = new Label { Text = "Detect", Dock = DockStyle.Top, Height = 22 };
            this.label_pos_count = new Label { Text = "Samples : 0", Dock = DockStyle.Top, Height = 22 };
            this.imageListPosi = new ImageList(this.components) { ImageSize = new Size(64, 64), ColorDepth = ColorDepth.Depth24Bit };
            this.lvPositive = new ListView { Dock = DockStyle.Fill, LargeImageList = this.imageListPosi };
            this.splitContainer1 = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            this.splitContainer1.Panel1.Controls.AddRange(new Control[] { this.textBox1, this.lvObj, this.panel2 });
            this.splitContainer1.Panel2.Controls.AddRange(new Control[] { this.lvPositive, this.label_pos_count, this.label_pos });
            this.textBox1.BringToFront();

            this.lbl_Sensitivity = new Label { Text = "Sensitivity", Dock = DockStyle.Top, Height = 22 };
            this.label1 = new Label { Text = "Sensitivity", AutoSize = true, Location = new Point(4, 4) };
            this.val_Sensitivity = new Label { Text = "80", AutoSize = true, Location = new Point(200, 4) };
            this.trackBar_Sensitivity = new TrackBar { Minimum = 1, Maximum = 100, Value = 80, TickFrequency = 10, Location = new Point(4, 26), Width = 250 };
            this.trackBar_Sensitivity.Scroll += this.trackBar_Sensitivity_Scroll;
            this.label_sen_help = new Label { Location = new Point(4, 76), Size = new Size(260, 80) };
            this.panel_sen = new Panel { Dock = DockStyle.Top, Height = 160, Visible = false };
            this.panel_sen.Controls.AddRange(new Control[] { this.label1, this.val_Sensitivity, this.trackBar_Sensitivity, this.label_sen_help });

            this.label2 = new Label { Text = "Color", AutoSize = true, Location = new Point(4, 4) };
            this.label3 = new Label { Text = "Color", Dock = DockStyle.Top, Height = 22 };
            this.label6 = new Label { Location = new Point(4, 150), Size = new Size(260, 80) };
            this.tableLayoutPanel1 = new TableLayoutPanel { ColumnCount = 3, RowCount = 3, Location = new Point(4, 26), Size = new Size(120, 120) };
            this.panel_color1 = new Panel();
            this.panel_color2 = new Panel();
            this.panel_color3 = new Panel();
            this.panel_color4 = new Panel();
            this.panel_color5 = new Panel();
            this.panel_color6 = new Panel();
            this.panel_color7 = new Panel();
            this.panel_color8 = new Panel();
            this.panel_color9 = new Panel();
            foreach (Panel panel in new[] { panel_color1, panel_color2, panel_color3, panel_color4, panel_color5, panel_color6, panel_color7, panel_color8, panel_color9 })
            {
                panel.Size = new Size(34, 34);
                panel.BorderStyle = BorderStyle.FixedSingle;
                panel.Paint += this.panel_color_Paint;
                this.tableLayoutPanel1.Controls.Add(panel);
            }
            this.panel_col = new Panel { Dock = DockStyle.Top, Height = 240, Visible = false };
            this.panel_col.Controls.AddRange(new Control[] { this.label2, this.tableLayoutPanel1, this.label6 });

            this.splitContainer2 = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel2 };
            this.splitContainer2.Panel1.Controls.AddRange(new Control[] { this.pictureBox1, this.panel_inform, this.listView1 });
            this.splitContainer2.Panel2.Controls.AddRange(new Control[] { this.splitContainer1, this.panel_col, this.panel_sen, this.lbl_Sensitivity, this.label3 });
            this.lbl_Sensitivity.Visible = this.label3.Visible = false;

            this.timerGetChannel = new Timer(this.components) { Interval = 500 };
            this.timerGetChannel.Tick += this.CheckInitChannel;

            this.Controls.AddRange(new Control[] { this.splitContainer2, this.panel_footer, this.panel3 });
            this.Size = new Size(1280, 720);
            this.splitContainer2.SplitterDistance = 960;
        }
    }
}
