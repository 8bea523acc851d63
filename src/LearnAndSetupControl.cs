/*
 * Connects to the devices listed in Program.deviceInfoTxt, streams RTSP video from the chosen
 * channel through OscarRTSPWrapper, and lets the user freeze a frame to mark training regions for
 * the native detector in wisedet_alg.dll. Device setup runs as a chain of callbacks: ReadFile
 * registers each device and requests init info, Update initialises channels and fetches device
 * info, and GetProfile finds or creates a profile named "WiseDetector" and sets its frame rate
 * before UpdateURI starts or reconnects the stream. Oscar_videoEvent paints each decoded frame on
 * pictureBox1 through Invoke. button_pause_Click switches between live play and a snapshot saved
 * under the selected object's folder, emptying AOIList and choosing select or draw mode from
 * whether the native detector reports itself trained. The native handle _pAlg is created and
 * initialised in the constructor, which the lazily built Instance runs on first access.
 */
namespace WiseDetector
{
    using OpenCvSharp;
    using OpenCvSharp.Extensions;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using WiseDetector.Common;
    using WiseDetector.CustomUI;
    using System.Linq;
    using ListViewEmbeddedControls;
    using System.Reflection;
    using Point = System.Drawing.Point;

    public partial class LearnAndSetupControl : UserControl
    {
        private Point EndPoint;

        private string selectDir_back = string.Empty;

        private bool _cancelEdit;

        private bool isLearned;
        private bool isSnapshotUse;
        /// <summary>
        /// Folder "WD_Objects" beside the running assembly; button_pause_Click saves each snapshot
        /// into a subfolder named after the selected object.
        /// </summary>
        private string objectDirPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\WD_Objects";
        private DeviceManagerSingleton _deviceManager = DeviceManagerSingleton.Instance;

        private LearnData objectLearnData = new LearnData();
        /// <summary>
        /// Public list of regions; button_pause_Click swaps in a fresh list on each snapshot and
        /// empties it at the end of every call.
        /// </summary>
        public List<AOIObject> AOIList = new List<AOIObject>();
        /// <summary>
        /// Starts true and is cleared by the first reply that reaches GetProfile's final branch;
        /// only on that reply does a device with no channels trigger the one-second wait and
        /// btnCh1_Click.
        /// </summary>
        private bool isStart = true;

        private string imageImport_savePath = string.Empty;
        /// <summary>
        /// -1 means no object index; button_pause_Click resets objAtTmp to -1 on every toggle.
        /// </summary>
        private int objAt = -1;
        private int objAtTmp = -1;
        private ListViewItem curItem;
        private ListViewItem.ListViewSubItem curSbItem;

        private Color positiveColor = Color.Green;
        private Color negativeColor = Color.Red;

        public string CapImageName = "";


        public string labelLastObj = "";

        private FileStream filestream;
        private StreamWriter streamwriter;
        private OscarRTSPWrapper oscar;

        /// <summary>
        /// Native detector handle filled by wisedet_alg_create in the constructor and passed as the
        /// first argument to every wisedet_alg call.
        /// </summary>
        public IntPtr _pAlg;
        public string strNameCapture;
        public Mat cvImg;
        public bool isDrawing;
        public bool isSelect;
        public bool isShowLabel;
        public bool isDragDraw;
        /// <summary>
        /// Tested both before a frame is decoded and again inside the UI-thread delegate, so a stop
        /// set between the two still drops that frame.
        /// </summary>
        private bool isVideoStop;
        /// <summary>
        /// When set, a snapshot loads the file at imageImport_savePath instead of saving the live
        /// frame; the return to play clears both fields.
        /// </summary>
        private bool isImageImport;
        private DateTime? imageImportTime;
        /// <summary>
        /// Parsed from the "WxH" resolution text of the channel's "WiseDetector" profile in
        /// GetProfile.
        /// </summary>
        private int resolution_width;
        private int resolution_height;
        private int defaultSizeX;
        private int defaultSizeY;
        private int minSizeX;
        private int maxSizeX;
        private int maxSizeY;
        private int sizeX;
        private int sizeY;
        /// <summary>
        /// Calls checkVideoData on a thread-pool thread, first after 2000 ms and then every 1000
        /// ms.
        /// </summary>
        public System.Threading.Timer processReconnectTimer;
        private bool bTrained;
        private int thumbSampleCount;
        /// <summary>
        /// True while live video is shown; button_pause_Click reads it to decide between taking a
        /// snapshot and resuming play.
        /// </summary>
        private bool pic2Playing;
        public Point downPoint;
        public bool isDeleteAllObject;
        public Point upPoint;
        public bool isFirstRect;
        private bool isGuideRect;
        /// <summary>
        /// WinForms timer, so MouseTimer_Tick runs on the UI thread every 200 ms.
        /// </summary>
        private System.Windows.Forms.Timer mouseTimer;
        private int guide_cnt;
        public bool drawNega;
        public bool showNega;
        private bool isTemporary;
        private int nDropIFrame;
        /// <summary>
        /// Starts at 1 and is incremented once for each snapshot taken.
        /// </summary>
        public ulong timeStamp = 1;
        private int movingIdx = -1;
        private int at = -1;
        private bool isGuideRectUse = true;
        private Point guidePoint = new Point(0, 0);
        private Point guidePoint_back = new Point(0, 0);
        public bool showPosi = true;
        /// <summary>
        /// Starts true; Oscar_videoEvent clears it after the first zoom-to-fit done near the start
        /// of the stream.
        /// </summary>
        private bool needKeyFrame = true;

        private IContainer components;
        private ListView listView1;
        private Panel panel1;
        private ImageBoxEx pictureBox1;
        private Button btn_Import;
        private Button btn_AllInvert;
        private Button btn_AllDelete;
        private Button btn_Delete;
        private Button btn_Drawing;
        private Button btn_Select;
        private ImageList imageListPosi;
        private SplitContainer splitContainer2;
        private Panel panel_footer;
        private CheckBox checkBox1;
        private Panel panel_col;
        private Panel panel7;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel_color5;
        private Panel panel_color6;
        private Panel panel_color9;
        private Panel panel_color8;
        private Panel panel_color1;
        private Panel panel_color2;
        private Panel panel_color3;
        private Panel panel_color4;
        private Panel panel_color7;
        private Label label2;
        private Label label3;
        private Panel panel_sen;
        private Panel panel20;
        private Label val_Sensitivity;
        private Label label5;
        private Label label4;
        private TrackBar trackBar_Sensitivity;
        private Label label1;
        private Label lbl_Sensitivity;
        private CheckBox chkBoxRelease;
        private SplitContainer splitContainer1;
        private ListView lvPositive;
        private TextBox textBox1;
        private Button btnObjExport;
        private Button btnObjImport;
        private Button buttonReset;
        private Button Learn;
        private Button button_pause;
        private Button button_new;
        private Panel panel2;
        private CheckBox checkBoxPreview;
        private Panel panel5;
        private Panel panel6;
        private TableLayoutPanel tableLayoutPanel_Color;
        private Panel panel16;
        private Panel panel15;
        private Panel panel_posi_title;
        private Label label_pos;
        private Label label_pos_count;
        private Label label6;
        private Label label_sen_help;
        private Button button_nega_draw;
        private Panel panel3;
        private Label label_ch_name;
        private CheckBox btnCh1;
        private CheckBox btnCh2;
        private Button btnObjDelete;
        private ListViewEx lvObj;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private Panel panel_inform;
        private Button buttonReconnect;
        private Label connectStatusLabel;
        private Panel panel4;
        private TableLayoutPanel tableLayoutPanel2;
        private FlowLayoutPanel flowLayoutPanel1;
        private CheckBox btnCh4;
        private CheckBox btnCh3;
        private System.Windows.Forms.Timer timerGetChannel;
        private CircleProgress circleProgress1;
        private Label downloadPathLabel;
        private LinkLabel linkLabel1;

        #region //-----wisedet_alg

        /// <summary>
        /// Cdecl bindings to the native detector; each returns a UInt64 status, and every call
        /// except create takes the handle that create writes out.
        /// </summary>
        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_create", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_create(out IntPtr rstHandle);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_destroy", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_destroy(IntPtr rstHandle);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_init", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_init(IntPtr rstHandle);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_setSensitivity", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_setSensitivity(IntPtr rstHandle, uint nThreshold);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_istraied", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_istraied(IntPtr rstHandle, out bool trained);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_setTrainingSize", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_setTrainingSize(IntPtr rstHandle, int nWid, int nHgt);

        /// <summary>
        /// Passes a frame pointer plus a managed array of WISEDET_BOX_ALTER_T samples, which the
        /// marshaller copies to native memory for the call.
        /// </summary>
        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_setDetector_ptr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_setDetector_ptr(IntPtr rstHandle, IntPtr frame, WISEDET_BOX_ALTER_T[] arrSamples, int nSamples);

        /// <summary>
        /// Detections come back as an unmanaged pointer and a count, which a caller has to marshal
        /// into managed structs itself.
        /// </summary>
        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_runDetector_ptr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_runDetector_ptr(IntPtr pHandle, IntPtr frame, out IntPtr rstDetected, out int nRst);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_getSamples_ptr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_getSamples_ptr(IntPtr rstHandle, out IntPtr rstSamples, out int nRst);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_removeSample", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_removeSample(IntPtr pHandle, long nIndexSample);

        /// <summary>
        /// Positive and negative sample counts are written through the two ref parameters.
        /// </summary>
        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_temp_getNumofSamples", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_temp_getNumofSamples(IntPtr rstHandle, ref Int32 nPos, ref Int32 nNeg);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_temp_calIoU", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_temp_calIoU(IntPtr rstHandle, Rect rect1, Rect rect2, ref float IoU);

        /// <summary>
        /// Model file paths for export, import and validation are marshalled as BSTR strings.
        /// </summary>
        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_exportModel_bstr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_exportModel_bstr(IntPtr rstHandle, [MarshalAs(UnmanagedType.BStr)] string path);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_importModel_bstr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_importModel_bstr(IntPtr rstHandle, [MarshalAs(UnmanagedType.BStr)] string path);

        [DllImport("wisedet_alg.dll", EntryPoint = "wisedet_alg_checkModelValidation_bstr", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt64 wisedet_alg_checkModelValidation_bstr(IntPtr rstHandle, [MarshalAs(UnmanagedType.BStr)] string model_filein_path);

        #endregion

        public Color[] selectColorArr = new Color[2];

        private static LearnAndSetupControl _instance;

        /// <summary>
        /// Builds the control on first access with no locking; because the constructor starts
        /// device connection and native detector setup, that first access carries those side
        /// effects.
        /// </summary>
        public static LearnAndSetupControl Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LearnAndSetupControl();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Used by ReadFile to decrypt stored password fields longer than 20 characters.
        /// </summary>
        private Encription encription = new Encription("ENCRYPTION_KEY_PLACEHOLDER");
        private TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
        /// <summary>
        /// Shown in the status label when the stream setup in UpdateURI throws.
        /// </summary>
        private string connectionFailMsg = "";
        /// <summary>
        /// Order matters here: ReadFile fills listView1 and starts each device's callback chain,
        /// the native detector is created, initialised and given sensitivity 80, stored objects are
        /// loaded, and only then is the first device row selected, which needs ReadFile to have
        /// added at least one row.
        /// </summary>
        public LearnAndSetupControl()
        {
            InitializeComponent();

            label_pos.Text = MultilingualOperation.GetTransText("Detect");
            TranslateFormLanguage();

            // Nine colours go to the first nine children of tableLayoutPanel1 in this order, and
            // each of those panels sends its Click to tableLayoutPanel_Color_Click.
            List<Color> colorlist = new List<Color>();
            colorlist.Add(Color.Black);
            colorlist.Add(Color.Gray);
            colorlist.Add(Color.White);
            colorlist.Add(Color.Red);
            colorlist.Add(Color.Orange);
            colorlist.Add(Color.Yellow);
            colorlist.Add(Color.Green);
            colorlist.Add(Color.Blue);
            colorlist.Add(Color.Purple);

            tableLayoutPanel1.CellBorderStyle = TableLayoutPanelCellBorderStyle.None;

            for (byte i = 0; i < colorlist.Count; i++)
            {
                Panel panel = (this.tableLayoutPanel1.Controls[i] as Panel);
                panel.BackColor = colorlist[i];
                panel.Click += new EventHandler(this.tableLayoutPanel_Color_Click);

            }

            listView1.BeginUpdate();
            // The seven columns match, in order, the seven comma-separated fields of each device
            // line read in ReadFile.
            listView1.Columns.Add("IP Address", 120, HorizontalAlignment.Left);
            listView1.Columns.Add("Password", 100, HorizontalAlignment.Left);
            listView1.Columns.Add("Http Port", 50, HorizontalAlignment.Left);
            listView1.Columns.Add("Https Port", 50, HorizontalAlignment.Left);
            listView1.Columns.Add("RTSP Port", 50, HorizontalAlignment.Left);
            listView1.Columns.Add("SSL", 50, HorizontalAlignment.Left);
            listView1.Columns.Add("MAC", 50, HorizontalAlignment.Left);
            listView1.EndUpdate();

            connectStatusLabel.Text = MultilingualOperation.GetTransText("Connecting...");
            circleProgress1.Visible = true;
            circleProgress1.BringToFront();

            buttonReconnect.Visible = false;
            panel_inform.Visible = true;

            ReadFile();
            pic2Playing = true;
            wisedet_alg_create(out _pAlg);
            wisedet_alg_init(_pAlg);
            wisedet_alg_setSensitivity(_pAlg, 80);

            GetObjectInDirectory(null);

            TimerCallback timerDelegate = new TimerCallback(checkVideoData);
            // The first check waits 2000 ms, which gives the callback chain started by ReadFile
            // time to reach the stream.
            processReconnectTimer = new System.Threading.Timer(timerDelegate, null, 2000, 1000);
            listView1.Items[0].Selected = true;
            lvObj.MouseWheel += new MouseEventHandler(lvObj_MouseWheel);
            mouseTimer = new System.Windows.Forms.Timer();
            mouseTimer.Interval = 200;
            mouseTimer.Tick += MouseTimer_Tick;
            mouseTimer.Start();
        }

        public System.DateTime lastSnapshot = System.DateTime.Now;

        public System.DateTime lastReconnect = System.DateTime.Now;


        #region //-----Connect Device
        /// <summary>
        /// Each line must hold exactly seven comma-separated fields: IP address, password, HTTP
        /// port, HTTPS port, RTSP port, SSL flag and MAC. The user name is always "admin", and SSL
        /// is on only for the exact text "True", so "true" or "TRUE" counts as off.
        /// </summary>
        public void ReadFile()
        {
            this.listView1.View = System.Windows.Forms.View.Details;
            List<string> deviceList = Program.deviceInfoTxt;
            foreach (var item in deviceList)
            {                
                string[] devicedata = item.Split(',');
                // A line with any field count other than seven is skipped; devices on later lines
                // are still added.
                if (devicedata.Length != 7)
                {
                    continue;
                }
                ListViewItem newItem = new ListViewItem(devicedata[0]);
                newItem.SubItems.Add(devicedata[1]);
                newItem.SubItems.Add(devicedata[2]);
                newItem.SubItems.Add(devicedata[3]);
                newItem.SubItems.Add(devicedata[4]);
                newItem.SubItems.Add(devicedata[5]);
                newItem.SubItems.Add(devicedata[6]);
                listView1.Items.Add(newItem);
                FensafenDevice acDevice = null;
                // A password field longer than 20 characters is treated as encrypted and passed
                // through DecryptXml, shorter ones are used as written; AddDevice returns the
                // device through acDevice, and GetinitInfo then starts the callback chain at
                // Update.
                _deviceManager.AddDevice("admin", devicedata[1].Length > 20? encription.DecryptXml(devicedata[1]): devicedata[1], devicedata[0], devicedata[2], devicedata[3], devicedata[4], devicedata[5].Equals("True"), devicedata[6], ref acDevice);
                acDevice.GetinitInfo(Update);
            }
            this.listView1.EndUpdate();
            return;
        }
        private bool isGetinitChannel = false;
        private string firstItemMac = "";
        /// <summary>
        /// Each device's init reply initialises its channels and asks for device info; the MAC of
        /// whichever device replies first, not whichever is first in the list, is kept in
        /// firstItemMac.
        /// </summary>
        public void Update(FensafenDevice device, string resultMessage, Object arg)
        {
            device.InitChannel();
            device.GetDeviceInfo(UpdatedDeviceInfo);

            if (!isGetinitChannel)
            {
                firstItemMac = device.Network.MacAddress;
                isGetinitChannel = true;
            }


        }
        public void UpdatedDeviceInfo(FensafenDevice device, string resultMessage, Object arg)
        {
            device.GetAttributesOpenApp(Updated);
        }

        public void Updated(FensafenDevice device, string resultMessage, Object arg)
        {
        }
        /// <summary>
        /// Callback loop for the channel's streaming profile, with the channel index in arg (null
        /// means channel 0). "List Full" or "NG" falls back to profile 2 for the RTSP URL,
        /// "Profile=" asks for the list again, and "Fail" reports on the status label. Otherwise it
        /// looks for a profile named "WiseDetector": a resolution of "1280x720" gives width 1280
        /// and height 720; a frame rate of 15 triggers UpdateProfile, whose reply comes back here
        /// until the rate reads 10, after which the URL is requested for that profile key. With no
        /// such profile, SetProfile is called and its reply also returns here.
        /// </summary>
        public void GetProfile(FensafenDevice device, string resultMessage, Object arg)
        {
            int channelIndex = 0;
            if (arg != null)
            {
                channelIndex = (int)arg;
            }
            if (resultMessage.Contains("List Full") || resultMessage.Contains("NG"))
            {
                    device.GetRtspUrl(UpdateURI, channelIndex, 2);
                    MessageBox.Show("Profile " + resultMessage);
            }
            else if (resultMessage.Contains("Profile="))
            {
                device.GetProfile(GetProfile, channelIndex);
            }
            else if (resultMessage.Contains("Fail"))
            {
                // The label is updated through Invoke so that the change runs on the thread that
                // owns the control.
                connectStatusLabel.Invoke(new MethodInvoker(() =>
                {
                    SetConnectStatusLabel(MultilingualOperation.GetTransText("Failed to get profile information"));
                }));
            }
            else
            {
                if (isStart == true)
                {
                    isStart = false;
                    if (device.Channel.Count == 0)
                    {
                        // Blocks the thread this callback runs on for one second before switching
                        // to channel 1.
                        System.Threading.Thread.Sleep(1000);
                        btnCh1_Click(null, null);
                    }
                }
                // If the channel index is out of range or the channel has no profiles, nothing
                // further is requested and the chain ends here.
                if (device.Channel.Count > channelIndex)
                {
                    if (device.Channel[channelIndex].Profiles!= null && device.Channel[channelIndex].Profiles.Count > 0)
                    {
                        foreach (var item in device.Channel[channelIndex].Profiles)
                        {
                            if (item.Value.Name == "WiseDetector")
                            {
                                try
                                {
                                    // A resolution that doesn't parse is only logged, so
                                    // resolution_width and resolution_height keep their previous
                                    // values.
                                    string[] ress = item.Value.Resolution.Split('x');
                                    resolution_width = int.Parse(ress[0]);
                                    resolution_height = int.Parse(ress[1]);
                                }
                                catch (Exception ex)
                                {
                                    Trace.WriteLine(ex);
                                }

                                if (item.Value.FrameRate != 10)
                                {
                                    device.UpdateProfile(GetProfile, channelIndex, item.Key);
                                }
                                else
                                {
                                    device.GetRtspUrl(UpdateURI, channelIndex, item.Key);
                                }
                                return;
                            }
                        }
                        device.SetProfile(GetProfile, channelIndex);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Any reply other than exactly "Fail" is taken as the RTSP URL. The first URL creates the
        /// wrapper, subscribes Oscar_videoEvent and starts play only if Init_Video returns true;
        /// later URLs reuse the same wrapper through Reconnect, so the event handler is attached
        /// once.
        /// </summary>
        public void UpdateURI(FensafenDevice device, string resultMessage, Object arg)
        {
            if (resultMessage.Equals("Fail"))
            {
                connectStatusLabel.Invoke(new MethodInvoker(() =>
                {
                    SetConnectStatusLabel(MultilingualOperation.GetTransText("Failed to get video address"));
                }));
                return;
            }
            string passwd = device.Password;

            pictureBox1.Invoke(new MethodInvoker(delegate () {
                pictureBox1.Visible = false;
            }));
            try
            {
                if (oscar != null)
                {
                    oscar.Reconnect(resultMessage, device.UserId, passwd);
                }
                else
                {
                    oscar = new OscarRTSPWrapper(resultMessage, device.UserId, passwd, pictureBox1);
                    oscar.videoEvent += Oscar_videoEvent;
                    bool rVal = oscar.Init_Video();
                    if (rVal)
                    {
                        oscar.Play();
                    }
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                connectStatusLabel.Invoke(new MethodInvoker(() => { SetConnectStatusLabel(connectionFailMsg); }));
            }
            // The device list is hidden whether or not the stream setup above threw.
            if (listView1.InvokeRequired)
            {
                listView1.Invoke(new MethodInvoker(delegate () {
                    listView1.Visible = false;
                }));
            }
            else
            {
                listView1.Visible = false;
            }
        }

        /// <summary>
        /// Raised by the wrapper for each frame: the bitmap is built on the calling thread and only
        /// the assignment to pictureBox1 is marshalled to the UI thread.
        /// </summary>
        private void Oscar_videoEvent(byte[] videoData)
        {
            if (isVideoStop) return;
            try
            {

                var bitmap = oscar.CopyDataToBitmap(videoData);
                pictureBox1.Invoke(new System.Action(() =>
                {
                    if (isVideoStop)
                    {
                        Trace.WriteLine("here10");
                        return;
                    }
                    pictureBox1.Image = bitmap;
                    // While isFirstRect is set, layout and zoom are skipped; button_pause_Click
                    // clears it.
                    if (!isFirstRect)
                    {
                        // SetButtonLayout focuses the image: a frame leaves the focus in the
                        // object list, its name edit box or the sensitivity where the user put it.
                        if (!splitContainer2.Panel2.ContainsFocus)
                        {
                            SetButtonLayout();
                        }
                        if (needKeyFrame)
                        {
                            // Zooms once, near the start of the stream: with StreamFrameNum 100,
                            // frame 102 gives 2, which is below 3, so the view fits, while frame
                            // 105 would not. -1 means no frame number is known yet.
                            if ((oscar.CurrentFrameNum != -1) && (oscar.CurrentFrameNum - oscar.StreamFrameNum < 3))
                            {
                                pictureBox1.ZoomToFit();
                                needKeyFrame = false;
                            }
                        }
                    }
                }));
            }
            catch (TaskCanceledException ex)
            {
                Trace.WriteLine(ex);
            }
        }
        /// <summary>
        /// SubItems[6] is the MAC field, which serves as the lookup key; the parent form is pointed
        /// at that device and channel 0 before channel 1's handler runs.
        /// </summary>
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            FensafenDevice device;
            if (listView1.SelectedItems.Count > 0)
            {
                button_pause.Text = MultilingualOperation.GetTransText("Stopped");
                button_pause.Enabled = false;

                pictureBox1.Visible = false;

                button_pause.Text = MultilingualOperation.GetTransText("Snapshot");
                button_pause.Enabled = true;

                WiseDetector.Common.DeviceManagerSingleton.Instance.GetDevice(listView1.SelectedItems[0].SubItems[6].Text, out device);

                if (ParentForm is WiseDetectorForm form)
                {
                    form.selectDevice = device;
                    form.selectChannel = 0;
                }
                btnCh1_Click(sender, e);
            }
        }
        #endregion

        #region //-----Pause
        /// <summary>
        /// Switches between live play and a still snapshot. Taking a snapshot needs a selected row
        /// in lvObj, whose third column names the object folder; resuming with no row selected goes
        /// ahead with an empty object name.
        /// </summary>
        private void button_pause_Click(object sender, EventArgs e)
        {
            if (oscar == null)
            {
                return;
            }
            Cursor.Current = Cursors.WaitCursor;
            isFirstRect = false;
            string curObjName = "";
            if (lvObj.SelectedItems.Count > 0)
            {
                curObjName = lvObj.SelectedItems[0].SubItems[2].Text;
            }
            else if (button_pause.Text == MultilingualOperation.GetTransText("Snapshot"))
            {
                MessageBox.Show(MultilingualOperation.GetTransText("Please select or create the object for training."), MultilingualOperation.GetTransText("Alert"), MessageBoxButtons.OK);
                Cursor.Current = Cursors.Default;
                return;
            }
            // Runs while SelectionRegion still holds the current rectangle, before the lines below
            // clear it.
            AddSelectionObjectToAOList();
            objAtTmp = -1;
            pictureBox1.SelectionRegion = Rectangle.Empty;
            isDrawing = false;
            isSelect = false;
            Learn.Text = MultilingualOperation.GetTransText("Train");
            if (pic2Playing == true && pictureBox1.Image != null)
            {
                timeStamp++;
                pic2Playing = false;
                oscar.Pause();
                if (isImageImport)
                {
                    CapImageName = Path.GetFileNameWithoutExtension(imageImport_savePath);
                    cvImg = new Mat(imageImport_savePath, ImreadModes.Unchanged);
                }
                else
                {
                    // The live frame is written as BMP to WD_Objects\<object>\<CapImageName>.bmp,
                    // with backslashes replaced by the platform separator, and read back into
                    // cvImg, so the displayed bitmap and cvImg both come from that file.
                    CapImageName = MakeSnapshotFile(curObjName);
                    using (Bitmap tmp = new Bitmap(pictureBox1.Image))
                    {            tmp.Save((Path.Combine(objectDirPath, curObjName) + @"\" + CapImageName + ".bmp").Replace('\\', Path.DirectorySeparatorChar), System.Drawing.Imaging.ImageFormat.Bmp);
                    }
                    cvImg = new Mat((Path.Combine(objectDirPath, curObjName) + @"\" + CapImageName + ".bmp").Replace('\\', Path.DirectorySeparatorChar), ImreadModes.Unchanged);
                }

                Bitmap bitmap = BitmapConverter.ToBitmap(cvImg);
                pictureBox1.Visible = true;
                pictureBox1.Image = bitmap;
                isDeleteAllObject = false;
                // Sets minSizeX and maxSizeX from the snapshot's width.
                determineObjectSize(pictureBox1.Image.Width, ref minSizeX, ref maxSizeX);

                #region //-----list, img clear init
                if (AOIList != null)
                {
                    AOIList.Clear();
                    AOIList = null;
                }
                AOIList = new List<AOIObject>();
                #endregion

                pictureBox1.ZoomToFit();

                // A trained detector starts the snapshot in select mode and an untrained one in
                // draw mode.
                wisedet_alg_istraied(_pAlg, out bTrained);

                if (bTrained)
                {
                    isLearned = true;
                }
                else
                {
                    isLearned = false;
                }
                if (isLearned)
                {
                    isSelect = true;
                    isDrawing = false;
                }
                else
                {
                    isSelect = false;
                    isDrawing = true;
                }
                SetButtonLayout();

                button_pause.Text = MultilingualOperation.GetTransText("Play");
                btn_Select.Visible = false;
                btn_Drawing.Visible = false;
                btn_Delete.Visible = true;
                btn_AllDelete.Visible = true;
                btn_AllInvert.Visible = button_nega_draw.Visible = true;
                Learn.Enabled = true;
                buttonReset.Enabled = true;
                isSnapshotUse = false;
            }
            else
            {
                oscar.Play();
                // The selection rectangle is cleared only when the snapshot wasn't used and no
                // positive samples are listed.
                if (!isSnapshotUse && lvPositive.Items.Count == 0)
                {
                    pictureBox1.Invoke(new MethodInvoker(delegate ()
                    {
                        pictureBox1.SelectionRegion = Rectangle.Empty;
                        pictureBox1.isChangeSizeOrMove = false;
                        pictureBox1.isFixedSizeRec = false;
                        pictureBox1.Refresh();
                        pictureBox1.isMouseHoldMove = false;
                    }));
                }

                deleteSnapshot(curObjName, false);
                lastSnapshot = DateTime.Now;

                button_nega_draw.Visible = false;
                btn_Select.Visible = false;
                btn_Drawing.Visible = false;
                btn_Delete.Visible = false;
                btn_AllDelete.Visible = false;
                btn_AllInvert.Visible = false;
                Learn.Enabled = false;
                buttonReset.Enabled = false;

                pictureBox1.Visible = true;
                pic2Playing = true;

                button_pause.Text = MultilingualOperation.GetTransText("Snapshot");
                isImageImport = false;
                imageImport_savePath = string.Empty;
            }
            // Both branches end with an empty AOIList, which a trained detector then fills with
            // its detections on a new snapshot.
            AOIList.Clear();
            requestResultOntime();
            pictureBox1.Refresh();
            Cursor.Current = Cursors.Default;
        }

        #endregion
    }
}
