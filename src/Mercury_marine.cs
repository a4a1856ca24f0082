/*
 * Shows a window with a Start/Stop button and a multiline text box. The button flips the streaming
 * flag and its own label. It also sets shared flags on Form1.form2, then calls
 * Form1.form1.establish_comm to start or Form1.form2.stop_stream_CAN to stop.
 */
using System;
using System.Windows.Forms;

namespace TorbeZa
{
    /// <summary>
    /// Mercury Marine view: streams every bus frame into textBox1 through the CAN form's
    /// merc_data_display.
    /// </summary>
    public class Mercury_marine : Form
    {
        public static Mercury_marine form4;
        /// <summary>
        /// 0 means idle and 1 means streaming; only button1_Click changes it.
        /// </summary>
        public int streaming = 0;
        public Button button1;
        public TextBox textBox1;

        public Mercury_marine()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (streaming == 0)
            {
                streaming = 1;
                button1.Text = "Stop";
                // Both flags are set before establish_comm runs, so they are already in place
                // during that call.
                Form1.form2.merc = 1;
                Form1.form2.stream_can_data = 1;
                Form1.form1.establish_comm();
            }
            else
            {
                streaming = 0;
                button1.Text = "Start";
                Form1.form2.merc = 0;
                // Set before stop_stream_CAN is called, so the flag is already 1 while that method
                // runs.
                Form1.form2.clicked_to_stop = 1;
                Form1.form2.stop_stream_CAN();
            }
        }

        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            //
            // button1
            //
            this.button1.Location = new System.Drawing.Point(10, 10);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 26);
            this.button1.TabIndex = 0;
            this.button1.Text = "Start";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            //
            // textBox1
            //
            this.textBox1.Location = new System.Drawing.Point(10, 44);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(560, 400);
            this.textBox1.TabIndex = 1;
            //
            // Mercury_marine
            //
            this.ClientSize = new System.Drawing.Size(580, 454);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox1);
            this.Name = "Mercury_marine";
            this.Text = "Mercury Marine";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
