/*
 * Holds the form's event handlers for several jobs: pausing and ending file playback, reading
 * chart values under the mouse, sending short text commands to the serial device, scaling the flow
 * table, downloading and checking firmware, emailing a settings file, and viewing a saved
 * calibration file. All of them share integer flags kept on the form (play, pause, stream, record,
 * DALRIREL_Device, input_table_type, output_table_type, scaled, view_file), and most handlers
 * check these flags before acting. Each serial command follows the same order: open the port with
 * timeouts if it is closed, call clear_buffers, write an X-prefixed command, then read one reply
 * line. A firmware update goes from auto_update to the download, then to DownloadCompleted, then
 * to firmware_update. Table edits work on the 101 rows of dataGridView1 and change only column 1.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.ComponentModel;
using Microsoft.Win32.SafeHandles;
using mcp2221_dll_m;

namespace TorbeZa {
    public partial class Form1 : Form {

        
        // RUN WORKER COMPLETED METHOD FOR BACKGROUND WORKER THAT READS PLAYBACK FILES 
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Runs on the UI thread when the playback worker stops, whether it was cancelled by
            // Pause, reached the end of the file, or was stopped. The pause flag tells these cases
            // apart.
            try {
                // pause is 1 only when toolStripButton1_Click cancelled the worker. Playback state
                // is left alone so that Resume can start the worker again from play_path.
                if (pause == 1) {
                    textBox2.AppendText("Playback paused\r\n");
                }
                else {
                    // On every path other than pause, playback is over: the play flag, the three
                    // progress bars, the live-value labels and the toolbar buttons all go back to
                    // their idle state.
                    textBox2.Clear();
                    play = 0;
                    progressBar1.Value = 0;
                    progressBar2.Value = 0;
                    progressBar3.Value = 0;
                    toolStripButton8.Enabled = true;
                    toolStripButton10.Enabled = true;
                    toolStripButton9.Enabled = false;
                    toolStripSplitButton1.Enabled = true;
                    toolStripButton14.Enabled = true;
                    label2.Text = "";
                    label3.Text = "";
                    label4.Text = "";
                    textBox2.Text = "End of log file or palyback stopped \r\n";
                    // Sets column 1 of row grid_row back to color_old, the colour saved before
                    // that cell was highlighted.
                    dataGridView1.Rows[grid_row].Cells[1].Style.BackColor = color_old;
                    // e.Error holds any exception thrown inside the worker's DoWork. The completed
                    // event carries it here instead of throwing it.
                    if (e.Error != null) {
                        MessageBox.Show(e.Error.Message);
                    }

                }
            }
            catch( System.Exception error) {
                // If the cleanup itself throws while recording or playing, stream is cleared and
                // the stop button's handler runs, so activity halts before the error is shown.
                if (record == 1 || play == 1) {
                    stream = 0;
                    toolStripButton9.PerformClick();
                }
                MessageBox.Show(error.Message, "E26", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Sends the XSTPSTR command and waits for the device to answer with a line that is exactly
        /// "STOP". Lines that do not match are read and thrown away.
        /// </summary>
        private void button17_Click(object sender, EventArgs e) {
            textBox2.BackColor = Color.White;
            try {
                if (!serialPort1.IsOpen) {
                    // Timeouts are in milliseconds. Each ReadLine in the wait loop gives up after
                    // 3 seconds of silence and throws TimeoutException, which ends in the E27
                    // message, so the loop cannot wait forever on a silent port.
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) ;
                }
                // clear_buffers runs between opening the port and writing the command. Every
                // command sender in this file uses that same order.
                clear_buffers();
                serialPort1.Write("XSTPSTR");
                while (serialPort1.ReadLine() != "STOP") ;
                // startup is reset only once STOP has been received. A timeout or any other
                // exception skips this line.
                startup = 0;
            }
            catch( System.Exception error) {
                MessageBox.Show(error.Message, "E27", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        //PLAYBACK FILE METHOOD
        private void toolStripButton1_Click(object sender, EventArgs e) {

            // Acts only while play is 1. The button toggles between Pause and Resume, and its text
            // shows which one a click will do next.
            if (play == 1) {
                if (pause == 0) {
                    pause = 1;
                    toolStripButton1.Text = "Resume";
                    if (backgroundWorker1.IsBusy) {
                        // CancelAsync only asks the worker to stop. The worker must check
                        // CancellationPending itself, and backgroundWorker1_RunWorkerCompleted
                        // then sees pause == 1 and keeps the playback state.
                        backgroundWorker1.CancelAsync();
                        line_count = 0;
                    }
                }
                // Until the paused worker has finished, Resume is not taken.
                else if (!backgroundWorker1.IsBusy) {
                    pause = 0;
                    toolStripButton1.Text = "Pause";
                    textBox2.Text = "Playing file\r\n";
                    // Resume starts a new run of the worker with play_path as its argument. This
                    // is the same entry the handler uses for a fresh playback.
                    backgroundWorker1.RunWorkerAsync(play_path);

                }
            }
        }

        /// <summary>
        /// Moves the chart cursor to the mouse and shows each series' Y value at the cursor's X in
        /// the labels.
        /// </summary>
        private void chart1_MouseMove(object sender, MouseEventArgs e) {
            try {
                // g_sec and lambda start as new, non-null points. If the g/sec series is empty,
                // g_sec keeps this default point, so the null check further down still passes for
                // it.
                DataPoint g_sec = new DataPoint();
                DataPoint lambda = new DataPoint();
                Point coordinates = new Point(e.X, e.Y);
                // All four named series must already hold points. If any is empty, the labels keep
                // whatever they last showed.
                if (chart1.Series["Output"].Points.Count > 0 && chart1.Series["Primary"].Points.Count > 0 &&
                    chart1.Series["Secondary"].Points.Count > 0 && chart1.Series["Lambda"].Points.Count > 0) {
                    chart1.ChartAreas[0].CursorX.SetCursorPixelPosition(coordinates, true);
                    // X is cut to one decimal place by truncating, not rounding. For example, a
                    // cursor at 12.37 gives 123.7, which becomes (int)123 and then 12.3.
                    // FindByValue then needs a point whose X is exactly 12.3.
                    double value = (int)(chart1.ChartAreas[0].CursorX.Position * 10) / 10.0;
                    DataPoint pOutput = chart1.Series["Output"].Points.FindByValue(value, "X");
                    DataPoint pPrimary = chart1.Series["Primary"].Points.FindByValue(value, "X");
                    DataPoint pSecondary = chart1.Series["Secondary"].Points.FindByValue(value, "X");
                    if (chart1.Series["g/sec"].Points.Count > 0) {
                        g_sec = chart1.Series["g/sec"].Points.FindByValue(value, "X");
                    }
                    if (chart1.Series["Lambda"].Points.Count > 0) {
                        lambda = chart1.Series["Lambda"].Points.FindByValue(value, "X");
                    }
                    // FindByValue returns null when no point has that X. A miss in Output, Primary
                    // or Secondary hides all five value labels and blanks the X label.
                    if (pOutput != null && pPrimary != null && pSecondary != null) {
                        label13.Visible = true;
                        label14.Visible = true;
                        label15.Visible = true;
                        label25.Visible = true;
                        label24.Visible = true;
                        label13.Text = pOutput.YValues[0].ToString();
                        label14.Text = pPrimary.YValues[0].ToString();
                        label15.Text = pSecondary.YValues[0].ToString();
                        if (g_sec != null) {
                            label25.Text = g_sec.YValues[0].ToString() + "g/s";
                        }
                        if (lambda != null) {
                            // Lambda is stored times 100. A stored 147 is shown as 1.47λ.
                            label24.Text = (lambda.YValues[0] / 100.00) + "λ";
                        }
                        label12.Text = pOutput.XValue.ToString();
                    }
                    else {
                        label13.Visible = false;
                        label14.Visible = false;
                        label15.Visible = false;
                        label25.Visible = false;
                        label24.Visible = false;
                        label12.Text = "";
                    }
                }
            }
            catch( System.Exception error) {
                MessageBox.Show(error.Message, "E28", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void trackBar2_ValueChanged(object sender, EventArgs e) {
            // Turns the slider into a delay: the higher the slider, the shorter the delay. For
            // example, a slider value of 200 gives a playback_delay of 800.
            playback_delay = 1000 - trackBar2.Value;
        }

        private void button19_Click(object sender, EventArgs e) {
            rescan();
        }

        /// <summary>
        /// Resets the fields used to find the port and device. This only happens when nothing is
        /// streaming, recording or playing.
        /// </summary>
        private void rescan() {
            textBox2.BackColor = Color.White;
            // The three conditions are joined with a bitwise | on bools, so all three are
            // evaluated. The result matches ||.
            if ((stream == 1) | (record == 1) | (play == 1)) {
                textBox2.Text = "Stopping data streaming or playback before resetting ports.\r\n";
                // While something is active, the only action is a click on the stop button.
                // Nothing is reset, so a second rescan is needed once activity has stopped.
                toolStripButton9.PerformClick();
            }
            else {
                // Ports, the ignore list, the old port count and the device flag go back to zero
                // or empty. DALRIREL_Device is then 0 until the device is found again.
                textBox1.Clear();
                textBox2.Clear();
                startup = 0;
                new_port = "";
                test_port = "";
                ignore_list.Clear();
                port_list.Clear();
                ports_length_old = 0;
                ignore = 0;
                first_run = 0;
                DALRIREL_Device = 0;
                first_read = 0;
            }
        }
        
        private void playCurrentRecordingToolStripMenuItem_Click(object sender, EventArgs e) {
            // playback() reads play_from_file: 0 plays the current recording, 1 plays a saved
            // file. file_played is set only on the saved-file path.
            play_from_file = 0;
            playback();
        }
        private void playFromSavedFileToolStripMenuItem_Click(object sender, EventArgs e) {
            play_from_file = 1;
            file_played = 1;
            playback();
        }
        private void toolStripButton3_Click(object sender, EventArgs e) {
            CopyToClipboard();
        }
        private void toolStripButton4_Click(object sender, EventArgs e) {
            // scaled goes back to 0 whenever the table is replaced by a paste or a clear, so the
            // mark for a scaled table does not carry over to new data.
            scaled = 0;
            PasteClipboard();
        }
        private void toolStripButton5_Click(object sender, EventArgs e) {
            scaled = 0;
            clear_data();
        }
        
        private void button_Paint(object sender, PaintEventArgs e) {
            // Always draws around button26's client rectangle, using the Graphics of whatever
            // control raised the event. Each side gets a 5-pixel outset border in
            // ControlLightLight.
            ControlPaint.DrawBorder(e.Graphics, button26.ClientRectangle, SystemColors.ControlLightLight, 5,
            ButtonBorderStyle.Outset, SystemColors.ControlLightLight, 5, ButtonBorderStyle.Outset, SystemColors.ControlLightLight,
            5, ButtonBorderStyle.Outset, SystemColors.ControlLightLight, 5, ButtonBorderStyle.Outset);
        }

        /// <summary>
        /// Switches input_table_type between 1 (frequency, Hz) and 2 (voltage, mV). Any value other
        /// than 2 switches to 2. The matching command is sent, then the device's reply line is
        /// shown.
        /// </summary>
        private void change_input_maf_type() {
            try {
                textBox2.Text = "Switching input MAF type\r\n";
                if (!serialPort1.IsOpen) {
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) ;
                }
                clear_buffers();
                // The form's type, labels and column header change before the reply is read. If
                // ReadLine times out, the catch runs with these already switched.
                if (input_table_type == 2) {
                    serialPort1.Write("XTYPONE");
                    input_table_type = 1;
                    label3.Text = "Hz";
                    label4.Text = "Hz";
                    dataGridView1.Columns[0].HeaderText = "Frequency";

                }
                else {
                    serialPort1.Write("XTYPTWO");
                    input_table_type = 2;
                    label3.Text = "mV";
                    label4.Text = "mV";
                    dataGridView1.Columns[0].HeaderText = "Millivolts";
                }
                textBox2.AppendText(serialPort1.ReadLine() + "\r\n\r\n");
            }
            catch( System.Exception error) {
                // Any exception here, including a read timeout, is shown with the hint about
                // voltage support. The status box is then cleared.
                MessageBox.Show("Voltage based MAF may not be available in this device version.\n" + error.Message, "Switch MAF Type", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBox2.Clear();
            }
        }

        /// <summary>
        /// Same toggle as change_input_maf_type, but for the output table, using XOUTONE and
        /// XOUTTWO. It runs only when DALRIREL_Device is 1; otherwise nothing happens.
        /// </summary>
        private void change_output_maf_type() {
            if (DALRIREL_Device == 1) {
                try {
                    textBox2.Text = "Switching output MAF type\r\n";
                    if (!serialPort1.IsOpen) {
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.BaudRate = baud_rate;
                        serialPort1.PortName = new_port;
                        serialPort1.Open();
                        while (!serialPort1.IsOpen) ;
                    }
                    clear_buffers();
                    if (output_table_type == 2) {
                        serialPort1.Write("XOUTONE");
                        output_table_type = 1;
                        // checkBox1 is enabled and visible only while the output type is 2
                        // (voltage).
                        checkBox1.Enabled = false;
                        checkBox1.Visible = false;
                        label2.Text = "Hz";
                        dataGridView1.Columns[0].HeaderText = "Frequency";
                    }
                    else {
                        serialPort1.Write("XOUTTWO");
                        output_table_type = 2;
                        checkBox1.Enabled = true;
                        checkBox1.Visible = true;
                        label2.Text = "mV";
                        dataGridView1.Columns[0].HeaderText = "Millivolts";
                    }
                    // set_mcp2221_io runs after the command is written and before the reply is
                    // read, so it sees the new output_table_type.
                    set_mcp2221_io();
                    textBox2.AppendText(serialPort1.ReadLine() + "\r\n\r\n");
                }
                catch( System.Exception error) {
                    MessageBox.Show("Voltage based MAF may not be available in this device version.\n" + error.Message, "Switch MAF Type", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    textBox2.Clear();
                }
            }
        }

        private void dataGridView1_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e) {
            // Row numbers in the header start at 1: RowIndex 0 is drawn as "1".
            string rowIdx = (e.RowIndex + 1).ToString();
            DataGridView dg = sender as DataGridView;
            using (SolidBrush brush = new SolidBrush(dg.RowHeadersDefaultCellStyle.ForeColor)) {
                // Far line alignment puts the number at the bottom of the header cell. Center
                // alignment places it in the middle of a box RowHeadersWidth wide.
                StringFormat centerFormat = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far };
                Rectangle headerBounds = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, dg.RowHeadersWidth, e.RowBounds.Height);
                // Draw the centered row number
                e.Graphics.DrawString(rowIdx, this.Font, brush, headerBounds, centerFormat);
            }
        }

        /// <summary>
        /// Scales the flow column by the ratio of the duct cross-sections, which is the square of
        /// the diameter ratio. It applies only to comboBox3 index 0 or 1 with a device connected.
        /// For example, old 3.0 and new 3.5 give 12.25 / 9 ≈ 1.361, so 100 g/s becomes about 136.1.
        /// </summary>
        private void scale_duct_size() {
            if (DALRIREL_Device == 1) {
                if ((comboBox3.SelectedIndex == 0) || (comboBox3.SelectedIndex == 1)) {
                    try {
                        textBox2.Clear();
                        // The multiplication factor box is reset to 1.0, so a factor left over
                        // from scale_by_factor is not applied as well.
                        textBox3.Text = "1.0";
                        int flag = 0;
                        Double test;
                        // The TryParse checks only add messages and set the flag. The Double.Parse
                        // calls after them still run, so a non-numeric entry throws
                        // FormatException and ends in the E29 message.
                        if (Double.TryParse(textBox6.Text, out test) == false) {
                            flag = 1;
                            textBox2.AppendText("Enter a numeric decimal value for the intake diameter associated with the displayed table\r\n");
                        }
                        if (Double.TryParse(textBox7.Text, out test) == false) {
                            flag = 1;
                            textBox2.AppendText("Enter a numeric decimal value for the new intake diameter\r\n");
                        }
                        diam_new = Double.Parse(textBox7.Text);
                        diam_old = Double.Parse(textBox6.Text);
                        if (diam_new == diam_old) {
                            textBox2.AppendText("Old and New intake diameters are the same. No changes were made to the flow values\r\n");
                        }
                        if (flag == 0 && diam_new != diam_old) {
                            Double scaleFactor = (diam_new * diam_new) / (diam_old * diam_old);
                            // Column 1 of all 101 rows is multiplied. The status text, the reset
                            // of both diameter boxes, index3 and scaled are set again on each
                            // pass, so they end with the same values as a single set.
                            for (int t = 0; t < 101; t++) {
                                dataGridView1.Rows[t].Cells[1].Value = Convert.ToDouble(dataGridView1.Rows[t].Cells[1].Value) * scaleFactor;
                                textBox2.Text = "Table g/sec flow values have been scaled\r\nWrite the new values to the Mx2 device\r\n";
                                textBox6.Text = "1.0";
                                textBox7.Text = "1.0";
                                index3 = comboBox3.SelectedIndex;
                                scaled = 1;
                            }
                        }
                    }
                    catch( System.Exception error) {
                        MessageBox.Show(error.Message, "E29", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    // Returning here means the index 2/3 message below is reached only when no
                    // device is connected.
                    return;
                }
            }
            // Index 2 or 3 gets only a message, and the table is not touched. Other indexes get no
            // message at all.
            if ((comboBox3.SelectedIndex == 2) || (comboBox3.SelectedIndex == 3)) {
                textBox2.Text = "Intake duct size scaling only applies to the Primary and Secondary MAF tables\r\n";
            }
        }

        private void button2_Click(object sender, EventArgs e) {
            scale_duct_size();
        }

        /// <summary>
        /// Multiplies the flow column of the Primary or Secondary table by the value in textBox3.
        /// Both diameter boxes are reset to 1.0 first, so only one kind of scaling is pending at a
        /// time.
        /// </summary>
        private void scale_by_factor() {
            if (DALRIREL_Device == 1) {
                if ((comboBox3.SelectedIndex == 0) || (comboBox3.SelectedIndex == 1)) {
                    try {
                        textBox6.Text = "1.0";
                        textBox7.Text = "1.0";
                        textBox2.Clear();
                        int flag = 0;
                        Double test;
                        if (Double.TryParse(textBox3.Text, out test) == false) {
                            flag = 1;
                            textBox2.AppendText("Enter a numeric decimal value for the multiplication factor\r\n");
                        }
                        Double factor = Double.Parse(textBox3.Text);
                        // The unity check truncates factor × 100. A factor of 1.005 gives 100.5,
                        // which becomes 100 and is rejected. A factor of 0.999 gives 99.9, which
                        // becomes 99 and is applied. So every factor from 1.00 up to but not
                        // including 1.01 counts as 1.
                        if (((int)(factor * 100)) == 100) {
                            textBox2.AppendText("Factor must be greater or less than '1' to have any effect.\r\n");
                        }
                        else if (flag == 0)
                        {
                            // Each flow value is multiplied by the factor. For example, 100 g/s
                            // with a factor of 1.1 becomes 110.
                            for (int t = 0; t < 101; t++) {
                                dataGridView1.Rows[t].Cells[1].Value = Convert.ToDouble(dataGridView1.Rows[t].Cells[1].Value) * factor;
                                textBox2.Text = "Table g/sec flow values have been scaled\r\nWrite the new values to the Mx2 device\r\n";
                            }
                            scaled = 1;
                        }
                    }
                    catch(System.Exception error) {
                        MessageBox.Show(error.Message, "E36", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
            // Reached whether or not the device branch ran. For comboBox3 index 2 or 3 it
            // overwrites the status text with the explanation.
            if((comboBox3.SelectedIndex == 2) || (comboBox3.SelectedIndex == 3)) {
                textBox2.Text = "MAF scaling only applies to the Primary and Secondary MAF tables\r\n";
                return;
            }
        }

        /// <summary>
        /// Picks a firmware file from serial_number_position, downloads it to TRPMAF.bl2 in the
        /// working directory, and lets DownloadCompleted decide whether to install it. If textBox5
        /// already holds text, it goes to the manual path instead. It does nothing when
        /// DALRIREL_Device is 0.
        /// </summary>
        public void auto_update() {
            if (DALRIREL_Device != 0) {
                try {
                    // The manual-update controls are hidden first, so only the automatic path is
                    // on screen while the download runs.
                    label35.Visible = false;
                    textBox5.Visible = false;
                    button27.Visible = false;
                    linkLabel1.Visible = false;
                    button26.Visible = false;
                    checkBox2.Visible = false;
                    get_serial();
                    if (textBox5.Text == "") {
                        file_size = 0;
                        string url1 = "https://downloads.mx2-tuning.example/Downloads/";
                        // The file is chosen by ranges: below 55 gives V1, 55–60 gives V2, 61–73
                        // gives V3, 74–82 gives V4, and above 82 gives V5. For example, a position
                        // of 60 fails the V1 test, passes the V2 test and fails the later ones, so
                        // it gets V2.
                        if (serial_number_position < 55) {
                            fileName = "TRPMAF_V1.dalrirel";
                        }
                        if ((serial_number_position > 54) && (serial_number_position < 61)) {
                            fileName = "TRPMAF_V2.dalrirel";
                        }
                        if ((serial_number_position > 60) && (serial_number_position < 74)) {
                            fileName = "TRPMAF_V3.dalrirel";
                        }
                        if ((serial_number_position > 73) && (serial_number_position < 83)) {
                            fileName = "TRPMAF_V4.dalrirel";
                        }
                        if (serial_number_position > 82) {
                            fileName = "TRPMAF_V5.dalrirel";
                        }
                        // firmware_version keeps the chosen file name for later use.
                        firmware_version = fileName;
                        string url;
                        // Sets TLS 1.2 for the whole process through ServicePointManager. This
                        // must happen before the WebClient opens its connection.
                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                        System.Net.WebClient webClient = new System.Net.WebClient();
                        webClient.Headers.Add("User-Agent: Other1");
                        // The completion handler is attached before the download starts, so
                        // DownloadCompleted always runs for this request.
                        webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadCompleted);
                        url = url1 + fileName;
                        textBox1.AppendText("Downloading File " + fileName + "\r\n");
                        webClient.DownloadFileAsync(new Uri(url), "TRPMAF.bl2");
                        while (webClient.IsBusy);
                        webClient.Dispose();
                    }
                    else {
                        manual_update();
                    }
                }
                catch(System.Exception error) {
                    // On any failure the port is closed and the manual-update controls are shown,
                    // so the user can pick a file instead.
                    serialPort1.Close();
                        MessageBox.Show(error.Message, "File Download Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        textBox1.AppendText("Automatic update failed. Manually select the new firmware file and try again.");
                        manual_update();
                }
            }
        }

        /// <summary>
        /// Checks the downloaded file before installing. Files of 25000 bytes or less count as a
        /// failed or bad download and are not installed.
        /// </summary>
        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e) {
            try {
                FileInfo info = new FileInfo("TRPMAF.bl2");
                // e.Error is not examined. If no file was written, FileInfo.Length throws
                // FileNotFoundException, which is caught below.
                file_size = info.Length;
                textBox1.AppendText(file_size + " bytes downloaded.\r\n");
                if (file_size > 25000) {
                    // The download is compared byte for byte with the copy named after serial_num.
                    // If they match, the user chooses whether to install again; otherwise
                    // firmware_update runs at once.
                    if (IsFileIdentical("TRPMAF.bl2", serial_num + ".trpmaf")) {
                        DialogResult result =
                        MessageBox.Show("The most recent firmware has already been installed on this device\r\nClick Yes to re-install or No to skip\r\n",
                        "Same Version", MessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes) {
                            firmware_update();
                        }
                        else if (result == DialogResult.No) {
                            // Choosing No closes the port and deletes the downloaded file, so no
                            // TRPMAF.bl2 is left behind.
                            serialPort1.Close();
                            textBox2.AppendText("Firmware update cancelled\r\n");
                            if (System.IO.File.Exists("TRPMAF.bl2")) {
                                System.IO.File.Delete("TRPMAF.bl2");
                            }
                        }
                    }
                    else {
                        firmware_update();
                    }
                }
                else {
                        textBox1.AppendText("File not available, incomplete download, or bad file");
                }
            }
            catch(System.Exception error) {
                MessageBox.Show(error.Message, "File Verification failed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Returns true only when both files have the same length and the same bytes. The length
        /// check short-circuits, so files of different sizes are never fully read.
        /// </summary>
        private bool IsFileIdentical(string source, string destination) {
            // The existence check uses the name built from serial_num rather than the destination
            // argument. The one caller passes that same name.
            if (System.IO.File.Exists(serial_num + ".trpmaf")) {
                var isTheSame = new FileInfo(source).Length == new FileInfo(destination).Length
                                    && File.ReadAllBytes(source).SequenceEqual(File.ReadAllBytes(destination));
                return isTheSame;
            }
            else {
                return false;
            }
        }

        private void button26_Click(object sender, EventArgs e) {
            // manual is set to 1 before firmware_update, which selects the manual path.
            manual = 1;
            firmware_update();
        }

        /// <summary>
        /// Shows the controls for choosing a firmware file by hand and clears textBox5. Because
        /// auto_update sends the user here whenever textBox5 is non-empty, an empty textBox5 lets
        /// the next auto_update try the download again.
        /// </summary>
        private void manual_update() {
            if (DALRIREL_Device == 1) {
                manual = 1;
                label35.Visible = true;
                textBox5.Clear();
                textBox5.Visible = true;
                button27.Visible = true;
                linkLabel1.Visible = true;
                button26.Visible = true;
                checkBox2.Visible = false;
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // Marks the link as visited, then opens the downloads page in the system's default
            // handler through Process.Start.
            linkLabel1.LinkVisited = true;
            System.Diagnostics.Process.Start("http://downloads.mx2-tuning.example/downloads.html");
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e) {
            textBox2.BackColor = Color.White;
            // Indexes 0 to 4 each paste a stored table. Any other index, such as the 5 set by
            // toolStripButton20_Click, pastes nothing.
            if (comboBox2.SelectedIndex == 0) {
                paste_table_LS3();
            }
            if (comboBox2.SelectedIndex == 1) {
                paste_table_LT1();
            }
            if (comboBox2.SelectedIndex == 2) {
                paste_table_ZL1();
            }
            if (comboBox2.SelectedIndex == 3) {
                paste_table_LM7();
            }
            if (comboBox2.SelectedIndex == 4) {
                paste_table_LS1();
            }
            // scaled is reset for every selection change, including index 5.
            scaled = 0;
        }

        /// <summary>
        /// Builds a temporary settings file and emails it in the background. The first two lines of
        /// the file are the input and output table types, which is the same order button12_Click
        /// reads back from a .trpcal file.
        /// </summary>
        private void send_to_dalrirel() {
            if (DALRIREL_Device == 1) {
                try {
                    get_serial();
                    file_save_path = Path.Combine(Path.GetTempPath(), "Mx2.trpcal");
                    // WriteAllText creates the file, or replaces an older one, in the user's temp
                    // folder.
                    System.IO.File.WriteAllText(file_save_path, input_table_type + "\r\n" + output_table_type + "\r\n");
                    send_dalrirel = 1;
                    textBox2.Clear();
                    textBox2.Text = "Sending Mx2 calibration file to Northwind Tuning Works.\r\n";
                    // Selects comboBox3 indexes 0, 1 and 2 in turn and clicks the read button for
                    // each, with send_dalrirel set to 1. PerformClick runs each read
                    // synchronously, before the task below starts.
                    for (int i = 0; i < 3; i++) {
                        comboBox3.SelectedIndex = i;
                        toolStripButton11.PerformClick();
                    }
                    // send_file runs off the UI thread. The continuation updates textBox2 on the
                    // UI context, and only if send_file finished without throwing.
                    Task task1 = new Task(() => send_file());
                    task1.ContinueWith(t => textBox2.Text = "Device settings sent to DALRIREL\r\n", System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
                    task1.Start();
                    // Reset straight after Start. The reads that needed the flag have already
                    // finished, and send_file does not read it.
                    send_dalrirel = 0;
                    comboBox3.SelectedIndex = 0;
                }
                catch(System.Exception error) {
                    MessageBox.Show("Unable to send. " + error.Message, "E30", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else {
                MessageBox.Show("No Mx2 device connected");
            }
        }

        /// <summary>
        /// Builds a mail describing the device settings, attaches the temporary file, and sends it
        /// over SMTP on port 587 with SSL. On success and on failure alike, the message is disposed
        /// and the temporary file deleted.
        /// </summary>
        private void send_file() {
            MailMessage msg = null;
            try {
                string mod = "";
                string input = "";
                string output = "";
                // Modes 0 to 3 and table types 1 or 2 map to text. Any other value leaves that
                // line of the body empty.
                if (mode == 0) {
                    mod = "Mode is Dual Add";
                }
                if (mode == 1) {
                    mod = "Mode is Single MAF";
                }
                if (mode == 2) {
                    mod = "Mode is Dual Subtract";
                }
                if (mode == 3) {
                    mod = "Mode is Dual Average";
                }
                if (input_table_type == 1) {
                    input = "Frequency inputs";
                }
                if (input_table_type == 2) {
                    input = "Voltage inputs";
                }
                if (output_table_type == 1) {
                    output = "Frequency output";
                }
                if (output_table_type == 2) {
                    output = "Voltage output";
                }
                // Create an Email with Attachment  
                Attachment att = new Attachment(file_save_path);
                MailAddress from = new MailAddress("settings@mx2-tuning.example");
                MailAddress to = new MailAddress("support@mx2-tuning.example");
                msg = new MailMessage(from, to);
                msg.Subject = "Mx2 Settings file";
                // The body carries serial_num and off_Hz, so the receiver can tell which device
                // sent it and what the ignore-below value was.
                msg.Body = "Mx2 Settings file\r\nFrom Device ID " + serial_num + "\r\n" + mod + "\r\n" + input + "\r\n" + output + "\r\nOff Hz = " + off_Hz + "\r\n";
                //Add the Creating Attachment  
                msg.Attachments.Add(att);
                // Send Mail via SMTP  
                SmtpClient client = new SmtpClient("smtp.gmail.com", 587);
                client.UseDefaultCredentials = false;
                client.Credentials = new System.Net.NetworkCredential("<smtp-user>", "<smtp-password>");
                client.EnableSsl = true;
                client.Send(msg);
                // Disposing the message releases the attachment's open file before the delete.
                msg.Dispose();
                if (System.IO.File.Exists(file_save_path)) {
                    System.IO.File.Delete(file_save_path);
                }
            }
            catch(System.Exception error) {
                // Disposing the message releases the attachment, so the temp file can go.
                if (msg != null) {
                    msg.Dispose();
                }
                if (System.IO.File.Exists(file_save_path)) {
                    System.IO.File.Delete(file_save_path);
                }
                MessageBox.Show("Unable to send email." + error.Message, "E31", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // The task fails, so the settings are not reported as sent.
                throw;
            }
        }

        /// <summary>
        /// Toggles between viewing a saved calibration file and the live view. Entering view mode
        /// stops timer1 and turns off the read, write and scaling controls until view mode ends.
        /// </summary>
        private void button12_Click(object sender, EventArgs e) {
            try {
                if (view_file == 0) {
                    timer1.Stop();
                    view_file = 1;
                    button2.Enabled = false;
                    button1.Enabled = false;
                    toolStripButton11.Enabled = false;
                    toolStripSplitButton2.Enabled = false;
                    toolStripButton19.Enabled = false;
                    toolStripButton20.Enabled = false;
                    button12.Text = "Cancel View";
                    OpenFileDialog openFileDialog1 = new OpenFileDialog();
                    openFileDialog1.InitialDirectory = "c:\\";
                    openFileDialog1.Filter = "TRPCAL|*.trpcal";
                    openFileDialog1.FilterIndex = 2;
                    openFileDialog1.RestoreDirectory = true;
                    if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                        string text = System.IO.File.ReadAllText(openFileDialog1.FileName);
                        settings_file = text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

                        input_table_type = Convert.ToInt32(settings_file[0]);
                        output_table_type = Convert.ToInt32(settings_file[1]);
                        if (input_table_type == 2) {
                            textBox2.Text = "Voltage based input tables\r\n";
                            // The column 0 header is changed only when comboBox3 shows an input
                            // table (index below 2) for the input type, or the output table (index
                            // 2) for the output type.
                            if (comboBox3.SelectedIndex < 2) {
                                dataGridView1.Columns[0].HeaderText = "Millivolts";
                                dataGridView1.Columns[0].DefaultCellStyle.Format = "0";
                                dataGridView1.Columns[0].DefaultCellStyle.NullValue = "0";
                                dataGridView1.Columns[0].ValueType = typeof(int);
                            }
                            label3.Text = "mV";
                            label4.Text = "mV";
                        }
                        else {
                            textBox2.Text = "Frequency based input tables\r\n";
                            if (comboBox3.SelectedIndex < 2) {
                                dataGridView1.Columns[0].HeaderText = "Frequency";
                                dataGridView1.Columns[0].DefaultCellStyle.Format = "0";
                                dataGridView1.Columns[0].DefaultCellStyle.NullValue = "0";
                                dataGridView1.Columns[0].ValueType = typeof(int);
                            }
                            label3.Text = "Hz";
                            label4.Text = "Hz";
                        }
                        if (output_table_type == 2) {
                            textBox2.AppendText("Voltage based ouyput table");
                            if (comboBox3.SelectedIndex == 2) {
                                dataGridView1.Columns[0].HeaderText = "Millivolts";
                                dataGridView1.Columns[0].DefaultCellStyle.Format = "0";
                                dataGridView1.Columns[0].DefaultCellStyle.NullValue = "0";
                                dataGridView1.Columns[0].ValueType = typeof(int);
                            }
                            label2.Text = "mV";
                        }
                        else {
                            textBox2.AppendText("Frequency based output table");
                            if (comboBox3.SelectedIndex == 2) {
                                dataGridView1.Columns[0].HeaderText = "Frequency";
                                dataGridView1.Columns[0].DefaultCellStyle.Format = "0";
                                dataGridView1.Columns[0].DefaultCellStyle.NullValue = "0";
                                dataGridView1.Columns[0].ValueType = typeof(int);
                            }
                            label2.Text = "Hz";
                        }
                        // The view is drawn from the lines loaded from the file.
                        refresh_table();
                    }
                    else {
                        // Cancelling the file dialog leaves view mode and turns the controls back
                        // on, the same as a second click.
                        timer1.Start();
                        view_file = 0;
                        button12.Text = "View Cal";
                        textBox2.Clear();
                        button2.Enabled = true;
                        button1.Enabled = true;
                        toolStripButton11.Enabled = true;
                        toolStripSplitButton2.Enabled = true;
                        toolStripButton19.Enabled = true;
                        toolStripButton20.Enabled = true;
                    }
                }
                else {
                    // A click while already viewing returns to the live view and turns back on
                    // every control that entering view mode turned off.
                    timer1.Start();
                    view_file = 0;
                    button12.Text = "View Cal";
                    textBox2.Clear();
                    button2.Enabled = true;
                    button1.Enabled = true;
                    toolStripButton11.Enabled = true;
                    toolStripSplitButton2.Enabled = true;
                    toolStripButton19.Enabled = true;
                    toolStripButton20.Enabled = true;
                }
            }
            catch( System.Exception error) {
                MessageBox.Show(error.Message, "E32", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void refresh_table() {
            try {
                if (MAF == 1) {
                    for (int i = 0; i < 101; i++) {
                        // Flow is stored as tenths, so a line reading 1234 is shown as 123.4. A
                        // file too short for the needed offsets throws an index exception, which
                        // ends in E33.
                        dataGridView1.Rows[i].Cells[1].Value = Convert.ToDouble(settings_file[i + 2]) / 10;
                    }
                    for (int t = 0; t < 101; t++) {
                        dataGridView1.Rows[t].Cells[0].Value = Convert.ToInt32(settings_file[t + 103]);
                    }
                }
                if (MAF == 2) {
                    for (int i = 0; i < 101; i++) {
                        dataGridView1.Rows[i].Cells[1].Value = Convert.ToDouble(settings_file[i + 204]) / 10;
                    }
                    for (int t = 0; t < 101; t++) {
                        dataGridView1.Rows[t].Cells[0].Value = Convert.ToInt32(settings_file[t + 305]);
                    }
                }
                if (MAF == 3) {
                    for (int i = 0; i < 101; i++) {
                        dataGridView1.Rows[i].Cells[1].Value = Convert.ToDouble(settings_file[i + 406]) / 10;
                    }
                    for (int t = 0; t < 101; t++) {
                        dataGridView1.Rows[t].Cells[0].Value = Convert.ToInt32(settings_file[t + 507]);
                    }
                }
            }
            catch( System.Exception error) {
                MessageBox.Show(error.Message, "E33", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void toolStriptoolStripButton11_Click(object sender, EventArgs e) {
            // Like the other toolbar handlers below, this acts only when stream is 0, so device
            // commands do not run while streaming.
            if (stream == 0) {
                auto_update();
            }
        }

        private void toolStripButton7_Click(object sender, EventArgs e) {
            if (stream == 0) {
                manual_update();
            }
        }
        private void toolStripButton13_Click(object sender, EventArgs e) {
            if (stream == 0) {
                rescan();
            }
        }

        private void toolStripButton12_Click(object sender, EventArgs e) {
            if (stream == 0) {
                get_serial();
            }
        }

        private void toolStripButton16_Click(object sender, EventArgs e) {
            help();
        }

        private void toolStripButton15_Click(object sender, EventArgs e) {
            if (stream == 0) {
                get_firmware_version();
            }
        }

        private void toolStripButton19_Click(object sender, EventArgs e) {
            if (stream == 0) {
                rescan();
            }
        }

        private void toolStripButton21_Click(object sender, EventArgs e) {
            help();
        }

        private void toolStripButton11_Click(object sender, EventArgs e) {
            if (stream == 0) {
                read_cal();
            }
        }

        /// <summary>
        /// Writes the table to the device. It requires a connected device, no streaming, and a
        /// toolStripComboBox1 mode below 4.
        /// </summary>
        private void toolStripButton20_Click(object sender, EventArgs e) {
            if ((DALRIREL_Device == 1) && (stream == 0) && (toolStripComboBox1.SelectedIndex < 4)) {
                // "Copy to All" is blocked unless the input and output types match, since one
                // table is then copied to both.
                if (comboBox3.Text == "Copy to All" && input_table_type != output_table_type) {
                    MessageBox.Show("Input and output tables must be of the same type(Frequency or Voltage) in order to Copy to All");
                }
                else {
                    check_values();
                    check_sorting();
                    int result = 0;
                    // The Ignore Below value must be a plain integer. For example, "1,000" or
                    // "12.5" fails TryParse, and the method returns before update_table runs.
                    if (Int32.TryParse(toolStripTextBox1.Text, out result) == false) {
                        textBox2.AppendText("'Ignore Below' box must contain only a numeric value without decimals or commas. \r\n");
                        return;
                    }
                    off_Hz = Convert.ToInt32(toolStripTextBox1.Text);
                    update_table();
                    // Selecting index 5 raises comboBox2_SelectedIndexChanged if the index
                    // changes. That handler pastes nothing for 5 but does reset scaled to 0.
                    comboBox2.SelectedIndex = 5;
                }
            }
            else {
                // Index 4 gets its own message. Any other failed condition shows the generic "not
                // connected or busy" box.
                if (toolStripComboBox1.SelectedIndex == 4) {
                    textBox2.Text = "Tuning Mode is not a valid mode for programming device general operation. Select another mode\r\n";
                }
                else {
                    MessageBox.Show("No Mx2 device connected or device is busy streaming data");
                }
            }
        }
    }
}
