/*
 * Shows a borderless training-progress dialog on a thread of its own and drives it through static
 * fields. SplashShow starts the thread, and callers then set Total_val, Current_val and bitmap.
 * The thread polls these every 100 ms and refreshes the bar, picture and counter label.
 * SplashClose raises the flag that ends the loop and force-closes the form.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WiseDetector.CustomUI
{
    public class LearnProgressDialog : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;
        private Label label1;
        private ProgressBar progressBar1;
        private Label label2;
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// This stays set until CloseForce runs, so OnClosing cancels any other close request.
        /// </summary>
        private bool cannotClose = true; //Dialog can not be closed


        public static string name = string.Empty;
        public static Bitmap bitmap;

        public static float Total_val = 0;
        public static float Current_val = 0;
        /// <summary>
        /// SplashClose writes this on the caller's thread, and the polling loop reads it as its
        /// stop signal.
        /// </summary>
        private static bool isCloseCall = false;
        /// <summary>
        /// Holds Current_val as of the last poll. The controls refresh only when Current_val
        /// differs from it, so a new bitmap alone appears only with the next change of Current_val.
        /// </summary>
        private static float Current_val_back = 0;

        public static void SplashShow()
        {
            // The main window becomes the parent only if its handle belongs to a control of this
            // process. Otherwise parent is null and the dialog centres on screen.
            Control parent = Control.FromHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
            isCloseCall = false;
            System.Threading.Thread _thread = new System.Threading.Thread(ThreadShowWait);
            _thread.Start(new object[] { parent });

        }

        private static void ThreadShowWait(Object obj)
        {
            object[] arr = obj as object[];
            LearnProgressDialog _sp = new LearnProgressDialog();


            if (arr != null)
            {
                Control parent = arr[0] as Control;
                if (parent != null)
                {
                    _sp.StartPosition = FormStartPosition.Manual;
                    _sp.Location = new Point(parent.Location.X + (parent.Width - _sp.Width) / 2, parent.Location.Y + (parent.Height - _sp.Height) / 2);
                }
                else
                {
                    _sp.StartPosition = FormStartPosition.CenterScreen;
                }
                _sp.label2.Text = String.Format("({0}/{1})", Current_val, Total_val);
                // The form is shown without Application.Run, so the DoEvents call inside the loop
                // is what pumps its messages on this thread.
                _sp.Show();
                _sp.BringToFront();

                _sp.label1.Text = MultilingualOperation.GetTransText("Training...");

                while (isCloseCall == false)
                {
                    try
                    {
                        if (Current_val_back != Current_val)
                        {
                            // Percent of Total_val, e.g. 3 of 10 gives 30.
                            _sp.progressBar1.Value = (int)((Current_val / Total_val) * 100);
                            _sp.progressBar1.Update();

                            _sp.pictureBox1.Image = bitmap;
                            _sp.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
                            _sp.pictureBox1.Refresh();

                            _sp.label2.Text = String.Format("({0}/{1})", Current_val, Total_val);
                        }
                        Current_val_back = Current_val;
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(100);

                    }
                    catch (Exception ex)
                    {
                        // The value that failed is recorded, so the loop goes on sleeping and
                        // pumping events until the value changes again.
                        Current_val_back = Current_val;
                    }
                }
                //Ending after thread has done his task.
                try
                {
                    if (_sp != null)
                    {
                        _sp.CloseForce();
                    }
                }
                catch (Exception ex)
                {

                }

            }
        }

        /// <summary>
        /// Only sets the flag; the dialog closes on its own thread within one poll, while formFront
        /// is brought forward here.
        /// </summary>
        public static void SplashClose(Form formFront)
        {
            isCloseCall = true;

            formFront.BringToFront();
        }

        public LearnProgressDialog()
        {
            InitializeComponent();


        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (cannotClose)
            {
                e.Cancel = true;
            }
            else
            {
                // Clearing the shared values here lets the next SplashShow start from zero.
                bitmap = null;
                name = string.Empty;
                Total_val = 0;
                Current_val = 0;
                base.OnClosing(e);
            }
        }
        public void CloseForce()
        {
            cannotClose = false;
            this.Close();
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
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureBox1.Location = new System.Drawing.Point(140, 43);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(170, 100);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(140, 146);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(170, 34);
            this.label1.TabIndex = 1;
            this.label1.Text = "Training...";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(75, 187);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(300, 6);
            this.progressBar1.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(175, 196);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 30);
            this.label2.TabIndex = 3;
            this.label2.Text = "(1/10)";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LearnProgressDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(450, 250);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LearnProgressDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "LearnProgressDialog";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
