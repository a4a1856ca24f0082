/*
 * Streams, records, saves and replays sensor frames from a serial-attached device, and shows each
 * frame on progress bars, a five-series chart and a grid with one highlighted row. Live lines
 * arrive on the serial event thread in serialPort1_DataReceived and pass through
 * process_incoming_data. From there BeginInvoke hands them to process_live_data on the UI thread,
 * which also appends each frame to a temporary log while recording. save_file puts a six-line
 * settings header in front of that log and copies it to a place the user picks. playback reads a
 * log on backgroundWorker1 and hands each frame to process_data with Invoke. Shared integer flags
 * (stream, record, play, stop, pause, disconnected) tie the handlers together, and many error
 * paths return to idle by clicking toolStripButton9.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.IO.Ports;
using System.IO;
using System.Linq;
using System.Diagnostics;


namespace TorbeZa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Looks for the help document in the application's startup folder and passes its path to
        /// Process.Start; a missing file gives a plain message, and any exception from starting it
        /// is shown under code E16.
        /// </summary>
        private void help()
        {
            string document = Application.StartupPath + "\\Mx2.pdf";
            try
            {
                
                if (File.Exists(document))
                {
                    System.Diagnostics.Process.Start(document);
                }

                else
                {
                    MessageBox.Show("File not found");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "E16", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        
        /// <summary>
        /// Switching to the first tab while the device flag is 1 clicks the clear-chart button,
        /// which resets the series, axes, counters and readouts.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.SelectedIndex == 0 && DALRIREL_Device == 1)
            {
                toolStripButton11.PerformClick();
            }
        }

        

        /// <summary>
        /// Starts live streaming. It resets the per-row trim sums and counts, opens the port if it
        /// is closed and writes XSNDSTR. After that, serialPort1_DataReceived accepts incoming
        /// lines for as long as stream is 1.
        /// </summary>
        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            if (DALRIREL_Device == 1)
            {
                // trims and count hold one running sum and one sample count per grid row; clearing
                // them restarts the averages shown in column 2.
                Array.Clear(trims, 0, trims.Length);
                Array.Clear(count, 0, count.Length);
                textBox2.BackColor = Color.White;

                // stop must be 0 before frames arrive, otherwise process_live_data takes its stop
                // branch and clicks the stop button on the first line.
                stop = 0;

                if (stream == 1)
                {
                    // When stream is already 1, a second start only sets the buttons and returns,
                    // leaving the port and chart as they are.
                    textBox2.Text = "Live data already streaming \r\n";
                    toolStripButton8.Enabled = false;
                    toolStripButton9.Enabled = true;
                    toolStripButton10.Enabled = true;
                    toolStripSplitButton1.Enabled = false;
                    toolStripButton14.Enabled = false;
                    toolStripButton1.Enabled = false;
                    return;
                }

                // An empty port name means there is no port to open, so the handler reports it and
                // returns with stream still 0.
                if (new_port == "" || DALRIREL_Device == 0)
                {
                    textBox1.Text = textBox2.Text = ("No serial ports were found or the device was disconnected \r\n");
                    return;
                }

                toolStripButton8.Enabled = false;
                toolStripButton9.Enabled = true;
                toolStripButton10.Enabled = true;
                toolStripSplitButton1.Enabled = false;
                // The clear-chart handler resets t, t2, the series and the axes, and it re-enables
                // toolbar buttons, so toolStripButton14 is disabled again right after the click.
                toolStripButton14.PerformClick();
                toolStripButton14.Enabled = false;
                progressBar1.Value = 0;
                progressBar2.Value = 0;
                progressBar3.Value = 0;
                // stream becomes 1 before the port is opened, so a failure below reaches the catch
                // with stream set, and that catch clicks the stop button to undo the start.
                stream = 1;
                try
                {
                    t = 0;

                    if (record == 1)
                    {
                        textBox2.AppendText("Recording live data \r\n");
                    }

                    else
                    {
                        textBox2.AppendText("Streaming live data \r\n");
                    }

                    chart1.ChartAreas[0].AxisX.Maximum = 10;
                    chart1.ChartAreas[0].AxisX.Minimum = 0;
                    // zero is the start time from which process_live_data measures the elapsed
                    // seconds shown in label11.
                    zero = DateTime.Now;
                    counter = 0;
                    newtime = 0;
                    t = 1;
                    t2 = 0;

                    // The port settings are applied only while it is closed, since SerialPort
                    // refuses some changes, such as the port name, on an open port.
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.BaudRate = baud_rate;
                        serialPort1.PortName = new_port;
                        serialPort1.Open();
                        while (!serialPort1.IsOpen) ;
                    }

                    serialPort1.ReadTimeout = 3000;
                    clear_buffers();
                    // Once XSNDSTR is written, lines from the device are handled by
                    // serialPort1_DataReceived and process_incoming_data while stream is 1.
                    serialPort1.Write("XSNDSTR");
                }
                catch (Exception ex)
                {
                    // If opening or writing fails, the port is closed, and because stream is
                    // already 1 the stop handler resets the buttons, bars and labels before E18 is
                    // shown.
                    serialPort1.Close();
                    if (record == 1 || play == 1 || stream == 1)
                    {
                        toolStripButton9.PerformClick();
                    }
                    MessageBox.Show("COM error. " + ex.Message, "E18", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Stops whatever is running. Playback is ended through the worker and the play flag.
        /// Streaming ends by writing XSTPSTR and closing the port, and record is cleared along with
        /// it. When nothing is active it only shows a message and re-enables the buttons.
        /// </summary>
        private void toolStripButton9_Click(object sender, EventArgs e)
        {
            try
            {
                if(stream == 0 && play == 0 && record == 0)
                {
                    textBox2.Text = "Data streaming/playback already suspended \r\n";
                }

                // This handler is also reached through PerformClick from many error paths, so it
                // re-enables every toolbar button it controls whichever mode was active.
                toolStripButton8.Enabled = true;
                toolStripButton2.Enabled = true;
                toolStripButton9.Enabled = true;
                toolStripButton10.Enabled = true;
                toolStripSplitButton1.Enabled = true;
                toolStripButton14.Enabled = true;
                toolStripButton2.Enabled = true;

                if (checkBox3.Checked)
                {
                    checkBox3.Checked = false; // prevent recording being written to file while it's paused
                }

                if (checkBox4.Checked)
                {
                    checkBox4.Checked = false; // prevent playback being written to file while it's paused
                }

                // Any pause is cleared and toolStripButton1's caption goes back to Pause.
                if (pause == 1)
                {
                    pause = 0;
                    toolStripButton1.Text = "Pause";
                }

                // Setting play to 0 ends the worker's read loop, whose condition requires play ==
                // 1, on top of the CancelAsync request checked inside that loop.
                if (play == 1)
                {
                    backgroundWorker1.CancelAsync();
                    stop = 1;
                    play = 0;
                    pause = 0;
                    dataGridView1.Rows[row].Cells[1].Style.BackColor = Color.White;
                    textBox2.Text = "Data playback terminated \r\n";
                    progressBar1.Value = 0;
                    progressBar2.Value = 0;
                    progressBar3.Value = 0;
                    label2.Text = "";
                    label3.Text = "";
                    label4.Text = "";
                }

                if (stream == 1)
                {
                    textBox2.Clear();

                    if(new_port == "" || DALRIREL_Device == 0)
                    {
                        textBox1.Text = textBox2.Text = ("No serial ports were found or the device was disconnected \r\n");
                    }

                    else
                    {
                        // XSTPSTR is written only while the device is not marked disconnected and
                        // the port is open, since writing to a closed SerialPort throws.
                        if(disconnected == 0 && serialPort1.IsOpen)
                        {
                            serialPort1.ReadTimeout = 3000;
                            serialPort1.Write("XSTPSTR");
                        }

                        stop = 1;
                        stream = 0;

                        if (record == 1 && Box == 11)
                        {
                            textBox2.Text = "Data streaming suspended \r\n";
                        }

                        // The port is closed even when XSTPSTR could not be written, so the next
                        // start reopens it with fresh settings.
                        serialPort1.Close();

                        progressBar1.Value = 0;
                        progressBar2.Value = 0;
                        progressBar3.Value = 0;
                        record = 0;
                        label2.Text = "";
                        label3.Text = "";
                        label4.Text = "";
                        // The highlighted grid row gets back the colour it had before the frame
                        // handler painted it.
                        dataGridView1.Rows[grid_row].Cells[1].Style.BackColor = color_old;
                    }
                }
            }
           
            catch (Exception ex)
            {
                // If the failure came from the port vanishing, the port is no longer in
                // GetPortNames, so the device flag drops to 0 and toolStripButton8 and
                // toolStripButton10 then do nothing until it is set again.
                bool port_ok = SerialPort.GetPortNames().Any(x => x == new_port);
                if (serialPort1.IsOpen & port_ok)
                {
                    serialPort1.Close();
                }

                if (!port_ok)
                {
                    DALRIREL_Device = 0;
                }

                if (record == 1 || play == 1 || stream == 1)
                {
                    stream = 0;
                }
                progressBar1.Value = 0;
                progressBar2.Value = 0;
                progressBar3.Value = 0;
                label2.Text = "";
                label3.Text = "";
                label4.Text = "";
                MessageBox.Show("Connection lost.\r\n" + ex.Message, "E19", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Runs on the SerialPort event thread. ReadLine blocks until a newline arrives or the 3000
        /// ms ReadTimeout runs out, and each line goes to process_incoming_data. no_data is set to
        /// 0 on every event while streaming or listening for CAN.
        /// </summary>
        private void serialPort1_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if (stream == 1 || listen_CAN == 1)
                {
                    no_data = 0;

                    if(serialPort1.IsOpen)
                    {
                        process_incoming_data(serialPort1.ReadLine());
                    }

                    else // device was disconnected momentarily
                    {
                        no_data = 3; // no_data of 3 signifies that dalrirel device is still detected but temporarily disconnected
                    }
                }
            }
            catch (Exception ex)
            {
                if (stream != 0 && listen_CAN != 0 && form2.stream_can_data != 0)
                {
                    MessageBox.Show(ex.Message, "E20", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Sorts a line by mode. While streaming, a DATA line is followed by exactly 12 raw bytes,
        /// which are copied into new_data[0..11] with ftrims added as byte 12. That gives the same
        /// 13 values that recording writes and playback reads back. While listen_CAN is 1, every
        /// line also goes to get_received_can_data on the UI thread.
        /// </summary>
        public void process_incoming_data(string incoming)
        {
            if (stream == 1)
            {
                if (incoming.Equals("DATA"))
                {
                    Array.Clear(new_data, 0, new_data.Length);

                    while (serialPort1.BytesToRead < 12) ;

                    // The wait before this loop holds until all 12 bytes are buffered, so each
                    // ReadByte finds its byte already there.
                    for (int i = 0; i < 12; i++)
                    {
                        new_data[i] = (byte)serialPort1.ReadByte();
                    }

                    // ftrims is stored with the frame so that process_data can restore it during
                    // playback, where it picks the trim offset.
                    new_data[12] = (byte)ftrims;
                }

                if (incoming.Equals("STOP")) // Mx2 ended streaming
                {
                    stop = 1;
                }

                // This handler runs on the serial port's worker thread. Controls may only be
                // touched on the UI thread, so the rest of the work is marshalled there. It is
                // queued for each new frame, and for any line once stop is set, so that the stop
                // handler runs.
                if (incoming.Equals("DATA") || stop == 1)
                {
                    this.BeginInvoke(new EventHandler(delegate
                    {
                        process_live_data();
                    }));
                }
            }
            
            // CAN listening is checked apart from stream, so one line goes down both paths when
            // both flags are 1.
            if (listen_CAN == 1)
            {
                this.BeginInvoke(new EventHandler(delegate
                {
                    get_received_can_data(incoming);
                }));
            }
        }

        /// <summary>
        /// Decodes the frame in new_data on the UI thread and updates every display; once stop is 1
        /// it clicks the stop button instead. Values are big-endian pairs: bytes 0 and 1 of 0x01,
        /// 0x2C give output 300, and bytes 8 and 9 of 0x00, 0xFA give flow 25.0, since flow is sent
        /// in tenths.
        /// </summary>
        private void process_live_data()
        {
            try
            {
                if (stop == 0)
                {
                    // The temporary log path is set again on every frame, so save_file, the close
                    // handler and toolStripButton10 see the live log even after playback pointed
                    // record_path at another file.
                    record_path = Path.Combine(Path.GetTempPath(), "Log.trplog");
                    if (stream == 1 && disconnected == 0)
                    {
                        output = ((new_data[1]) | (new_data[0] << 8));
                        prim = ((new_data[3]) | (new_data[2] << 8));
                        sec = ((new_data[5]) | (new_data[4] << 8));

                        // The old row gets its colour back before grid_row changes, and the new
                        // row's colour is saved before it is painted Aquamarine. This keeps
                        // color_old holding the row's own colour rather than the highlight.
                        dataGridView1.Rows[grid_row].Cells[1].Style.BackColor = color_old;
                        grid_row = new_data[6];
                        lambda = new_data[7];

                        flow = ((new_data[9]) | (new_data[8] << 8)) / 10.0;

                        double ft_ave_old = ft_ave;
                        // Bytes 10 and 11 form a big-endian raw value. It is scaled by 0.78125,
                        // offset by 400 or 200 depending on ftrims, then halved: raw 1024 with
                        // ftrims 1 gives (800 - 400) / 2 = 200. If ftrims is neither 1 nor 2,
                        // ft_ave keeps its last value.
                        if (ftrims == 1)  // FT stuff
                        {
                            ft_ave = ((((new_data[11]) | (new_data[10] << 8)) * 0.78125) - 400) / 2;
                        }

                        if (ftrims == 2)
                        {
                            ft_ave = ((((new_data[11]) | (new_data[10] << 8)) * 0.78125) - 200) / 2;
                        }

                        //LIVE RECORD DATA
                        if (record == 1)
                        {
                            // Each recorded frame is appended as a DATA line followed by the 12
                            // byte values and ftrims, one per line, and backgroundWorker1_DoWork
                            // reads back exactly this layout. The file is opened in append mode
                            // for each frame, so it grows across a session until something deletes
                            // it.
                            using (StreamWriter sw = new StreamWriter(record_path, true))
                            {
                                sw.WriteLine("DATA");

                                for (int i = 0; i < 12; i++)
                                {
                                    sw.WriteLine((new_data[i]).ToString());
                                }

                                sw.WriteLine(ftrims.ToString());
                            }
                        }

                        // The message is shown once, when the trims leave the logged window.
                        if (ft_ave > 500 && ft_ave_old <= 500)
                        {
                            MessageBox.Show("Fuel system not yet/not currently running in closed loop mode\r\nFuel trims will not be logged");
                        }

                        //FT stuff
                        color_old = dataGridView1.Rows[grid_row].Cells[1].Style.BackColor;

                        // A sample is accumulated only inside the window -100 < ft_ave <= 500. The
                        // per-row average is the running sum divided by the sample count.
                        if (MAF == 1 || MAF == 2)
                        {
                            if (ftrims > 0 && ft_ave > -100 && ft_ave <= 500)
                            {
                                // Example: readings of 200 and then 300 on the same row give sum
                                // 500 and count 2, so column 2 shows 250.
                                trims[grid_row] = trims[grid_row] + ft_ave;
                                count[grid_row] = count[grid_row] + 1;
                                dataGridView1.Rows[grid_row].Cells[2].Value = trims[grid_row] / count[grid_row];
                            }
                        }
                        //FT stuff

                        dataGridView1.Rows[grid_row].Cells[1].Style.BackColor = Color.Aquamarine;

                        // Past row 12 the grid scrolls so the highlighted row sits five rows below
                        // the top: row 20 makes row 15 the first visible row.
                        if (grid_row > 12)
                        {
                            dataGridView1.FirstDisplayedScrollingRowIndex = grid_row - 5;
                        }
                        else
                        {
                            dataGridView1.FirstDisplayedScrollingRowIndex = 0;
                        }

                        //LIVE RECORD DATA

                        current = DateTime.Now;
                        // Elapsed milliseconds are cut down to hundredths of a second: 1234.9 ms
                        // gives ticker 123 and newtime 1.23.
                        elapsed = current - zero;
                        int ticker = (int)(elapsed.TotalMilliseconds / 10);
                        newtime = (double)ticker / 100;
                        label11.Text = newtime.ToString();

                        // The chart's x value comes from the frame counter t, not from the clock.
                        // t starts at 1, so the first point is at 0.1 and the tenth at 1.0.
                        dt = t / 10.0;

                        label2.Text = output.ToString();    
                        progressBar1.Value = output;  
                        counter++;
                        label10.Text = counter.ToString(); ;
                          
                        label3.Text = prim.ToString(); 
                        progressBar2.Value = prim;     
                             
                        label4.Text = sec.ToString();   
                        progressBar3.Value = sec;     


                        // Each frame adds one point to each of the five series, all at the same x
                        // value dt.
                        chart1.Series["g/sec"].Points.AddXY(dt, flow);
                        chart1.Series["Output"].Points.AddXY(dt, output);
                        chart1.Series["Primary"].Points.AddXY(dt, prim);
                        chart1.Series["Secondary"].Points.AddXY(dt, sec);
                        chart1.Series["Lambda"].Points.AddXY(dt, lambda);


                        // Once t reaches 100 (dt 10.0), the fixed 0 to 10 axis is released and the
                        // view follows the newest ten units: t = 150 shows 5 to 15.
                        if (t >= 100)
                        {
                            chart1.ChartAreas[0].AxisX.Minimum = Double.NaN;
                            chart1.ChartAreas[0].AxisX.Maximum = Double.NaN;
                            chart1.ChartAreas[0].AxisX.ScaleView.Zoom(dt - 10, dt);
                            chart1.ChartAreas[0].RecalculateAxesScale();

                        }


                        // FindMaxByValue searches from the given start index. After 100 frames
                        // only about the latest hundred flow points set the top of the secondary
                        // y-axis, at twice the maximum plus 5: a maximum of 40 gives 85.
                        if (t2 > 1 && t2 <= 100)
                        {
                            point6 = chart1.Series["g/sec"].Points.FindMaxByValue("Y1", 0);
                        }

                        if (t2 > 100)
                        {
                            point6 = chart1.Series["g/sec"].Points.FindMaxByValue("Y1", t2 - 100);
                        }


                        if (point6 != null)
                        {
                            flow_max = point6.YValues[0];
                            chart1.ChartAreas[0].AxisY2.Maximum = (flow_max * 2) + 5;
                        }


                        // XRECEVD is written after each handled frame while the port is open. A
                        // closed port instead marks the device disconnected, so the stop handler
                        // skips its own write, and then the chart is cleared.
                        t++;
                        if(serialPort1.IsOpen)
                        {
                            serialPort1.Write("XRECEVD");
                        }

                        else
                        {
                            stop = 1;
                            disconnected = 1;
                            textBox2.Text = "Lost Connection";
                            toolStripButton9.PerformClick();
                            toolStripButton14.PerformClick();
                        }

                        t2++;

                        // Once t passes 65532, clearing the chart restarts it at 1 and empties
                        // every series.
                        if (t > 65532)
                        {
                            toolStripButton14.PerformClick();
                        }

                    }
                   
                }

                else
                {
                    // stop is 1 here, set by a STOP line or by a close request, so the frame is
                    // ignored and the stop handler closes the port.
                    toolStripButton9.PerformClick();
                }
            }
            catch (Exception ex)
            {
                // Any failure during a frame, such as a value outside a progress bar's range,
                // stops the active mode and clears the chart before E21 is shown.
                if(record == 1 || play == 1 || stream == 1)
                {
                    toolStripButton9.PerformClick();
                    toolStripButton14.PerformClick();
                    textBox2.Clear();
                }
                
                MessageBox.Show(ex.Message, "E21", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Closing while streaming or playing back with the device still connected is cancelled and
        /// stop is set. For streaming, the next line that arrives runs the stop handler, and the
        /// user closes again. With the device marked disconnected, the stop handler runs at once
        /// and the close goes ahead.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (stream == 1)
            {
                if(disconnected == 1)
                {
                    toolStripButton9.PerformClick();
                }

                else
                {
                    textBox2.Text = "Stopping data streaming before exiting";
                    stop = 1;
                    e.Cancel = true;
                }
            }

            if (play == 1)
            {
                if(disconnected == 1)
                {
                    toolStripButton9.PerformClick();
                }

                else
                {
                    textBox2.Text = "Stopping data playback before exiting";
                    stop = 1;
                    e.Cancel = true;
                }
            }

            // The save prompt appears only when the temporary log exists, has not been saved, and
            // play_from_file and file_played are 0. No deletes the log; Yes cancels the close and
            // runs save_file.
            if( disconnected == 0 && File.Exists(record_path) && file_saved == 0 && play_from_file == 0 && file_played == 0)
            {
                if (MessageBox.Show("Save the current log file?", "Form Closing", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    File.Delete(record_path);
                }

                else
                {
                    e.Cancel = true;
                    toolStripButton2.PerformClick();
                }
            }
        }

        /// <summary>
        /// Starts a recording. It clears column 2 of rows 0 to 100 and offers to save an earlier
        /// unsaved log before it is replaced. It then sets record to 1 and, if not already
        /// streaming, starts streaming through toolStripButton8, so frames reach the log in
        /// process_live_data.
        /// </summary>
        private void toolStripButton10_Click(object sender, EventArgs e)
        {
            if (DALRIREL_Device == 1)
            {
                textBox2.BackColor = Color.White;

                // Recording is refused during playback: the stop button ends playback, and the
                // recording has to be started again.
                if (play == 1)
                {
                    textBox2.Text = "Stopping data playback before recording \r\n";
                    toolStripButton9.PerformClick();
                    return;
                }

                try
                {
                    for (int i = 0; i < 101; i++)
                    {
                        dataGridView1.Rows[i].Cells[2].Value = null;
                    }

                    stop = 0;

                    // While record is already 1, a further click only clears column 2 and resets
                    // stop.
                    if (record != 1)
                    {
                        textBox2.Clear();

                        if (file_saved == 0 && File.Exists(record_path) && play_from_file == 0)
                        {
                            if (MessageBox.Show("Current log file will be overwritten.\r\nSave the current log file?", "Starting New Recording", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            {
                                File.Delete(record_path);
                            }

                            else
                            {
                                toolStripButton2.PerformClick();
                            }
                        }

                        // file_saved goes back to 0, so the close and new-recording prompts treat
                        // the new log as unsaved.
                        file_saved = 0;
                        record = 1;
                        toolStripButton14.PerformClick();
                        toolStripButton8.Enabled = true;
                        toolStripButton10.Enabled = false;
                        toolStripButton9.Enabled = true;
                        toolStripSplitButton1.Enabled = false;
                        toolStripButton14.Enabled = false;
                        toolStripButton1.Enabled = false;
                        toolStripButton2.Enabled = false;

                        if (stream == 0)
                        {
                            toolStripButton8.PerformClick();
                        }
                    }
                }
               
                catch (Exception ex)
                {
                    // A failure after record was set clears stream first, so the stop handler does
                    // not try the streaming shutdown path.
                    if (record == 1 || play == 1)
                    {                        
                        stream = 0;
                        toolStripButton9.PerformClick();
                    }
                    MessageBox.Show(ex.Message, "E22", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Prepares a playback and starts backgroundWorker1 on the chosen log. With play_from_file
        /// 1 the user picks a file. Otherwise the current record_path is replayed, and if it is
        /// missing, the previous play_path is reused when it still exists.
        /// </summary>
        private void playback()
        {
            stop = 0;
            textBox2.BackColor = Color.White;
            int bad_file = 0;

            toolStripButton14.PerformClick();
            textBox2.Clear();

            // While streaming or recording is active, playback does not start: the stop button is
            // clicked and the method returns, so playback has to be requested again.
            if (record == 1 || stream == 1)
            {
                textBox2.Text = "Stopping streaming or recording prior to playback";
                toolStripButton9.PerformClick();
                return;
            }

            if (play_from_file == 1)
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.InitialDirectory = "c:\\";
                ofd.Filter = "TRPLOG|*.trplog";
                ofd.FilterIndex = 2;
                ofd.InitialDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DALRIREL Mx2 Logs");
                ofd.RestoreDirectory = true;

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    textBox2.Text = ofd.FileName + "\r\n";
                    play_path = ofd.FileName;
                    record_path = play_path; // to allow file to be resaved after playback
                    string[] lines = File.ReadAllLines(play_path);
                    if (!lines[0].Equals("DATA"))
                    {
                        string device_mode = "";
                        string freq_volt_in = "";
                        string freq_volt_out = "";
                        if (lines[0].Equals("Mx2"))
                        {
                            // Mode codes 0 to 3 and table-type codes 1 and 2 are turned into text;
                            // any other code leaves that line blank.
                            if (lines[2].Equals("0"))
                            {
                                device_mode = "Mode is Dual Add";
                            }

                            if (lines[2].Equals("1"))
                            {
                                device_mode = "Mode is Single MAF";
                            }

                            if (lines[2].Equals("2"))
                            {
                                device_mode = "Mode is Dual Subtract";
                            }

                            if (lines[2].Equals("3"))
                            {
                                device_mode = "Mode is Dual Average";
                            }

                            if (lines[1].Equals("1"))
                            {
                                freq_volt_in = "Frequency input";
                            }

                            if (lines[1].Equals("2"))
                            {
                                freq_volt_in = "Voltage input";
                            }

                            if (lines[5].Equals("1"))
                            {
                                freq_volt_out = "Frequency output";
                            }

                            if (lines[5].Equals("2"))
                            {
                                freq_volt_out = "Voltage output";
                            }




                            textBox2.Text = "\r\nDevice settings durng this recording\r\n\r\n";
                            textBox2.AppendText(device_mode + "\r\n");
                            textBox2.AppendText(freq_volt_in + "\r\n");
                            textBox2.AppendText(freq_volt_out + "\r\n");
                            textBox2.AppendText("Device ID = " + lines[3] + "\r\n");
                            textBox2.AppendText("Ignore Secondary below " + lines[4] + " Hz\r\n");
                        }

                        else
                        {
                            MessageBox.Show("Bad file");
                            bad_file = 1;
                        }
                    }
                }

                else
                {
                    bad_file = 1;
                    MessageBox.Show("No file was selected");
                }

            }

            else if (File.Exists(record_path))
            {
                play_path = record_path;
            }

            else if (!File.Exists(play_path))
            {
                textBox2.Text = "No file to play";
                MessageBox.Show("No file is currently loaded\r\nPlease select a saved file\r\nor make a recording");
            }


            // Playback begins only when the file exists and the header check passed; bad_file
            // stays 0 on the paths that skip the dialog.
            if (File.Exists(play_path) && bad_file == 0)
            {
                toolStripButton8.Enabled = false;
                toolStripButton2.Enabled = false;
                toolStripButton9.Enabled = true;
                toolStripButton10.Enabled = false;
                toolStripSplitButton1.Enabled = false;
                toolStripButton14.Enabled = false;
                toolStripButton1.Enabled = true;
                textBox2.AppendText("Playing back logged data \r\n");
                view_file = 1;
                play = 1;
                t = 1;
                t2 = 0;
                flow_max = 0;
                flow_new = 0;
                chart1.ChartAreas[0].AxisX.Maximum = 10;
                chart1.ChartAreas[0].AxisX.Minimum = 0;
                counter = 0;
                // playback_delay is the sleep after each frame in the worker: a slider value of
                // 800 gives 200 ms, so a higher slider value plays faster.
                playback_delay = 1000 - trackBar2.Value;

                // Trim sums and counts restart so that the averages reflect only this file.
                Array.Clear(trims, 0, trims.Length);
                Array.Clear(count, 0, count.Length);
                // Both line counters restart at 0 because the worker compares them on every line
                // it reads.
                line_count = 0;
                line_count_previous = 0;

                Box = 0;

                try
                {
                    // RunWorkerAsync throws while the worker is still busy, and that lands in the
                    // catch that stops playback and shows E23.
                    backgroundWorker1.RunWorkerAsync(play_path);
                }
                catch (Exception ex)
                {
                    if (record == 1 || play == 1)
                    {
                        stream = 0;
                        toolStripButton9.PerformClick();
                    }

                    MessageBox.Show(ex.Message, "E23", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }



        }

        /// <summary>
        /// Returns the chart and live readouts to their idle state and re-enables the start, stop,
        /// record, split and clear buttons. Several start paths click it, so a caller that needs a
        /// button disabled must disable it after the click.
        /// </summary>
        private void toolStripButton14_Click(object sender, EventArgs e) // clear chart
        {
            try
            {
                view_file = 0;
                textBox2.BackColor = Color.White;
                // t starts at 1 and t2 at 0, which puts the first plotted point at x 0.1 and
                // delays the flow-axis scaling until the third frame.
                t = 1;
                t2 = 0;
                chart1.Series["Output"].Points.Clear();
                chart1.Series["Primary"].Points.Clear();
                chart1.Series["Secondary"].Points.Clear();
                chart1.Series["g/sec"].Points.Clear();
                chart1.Series["Lambda"].Points.Clear();

                chart1.Series["Lambda"].Points.AddXY(0, 0); // lambda axis has to start above 0 for it to be displayed
                chart1.ChartAreas["ChartArea1"].AxisX.ScaleView.ZoomReset();
                chart1.ChartAreas["ChartArea1"].AxisX.Maximum = 10;
                chart1.ChartAreas["ChartArea1"].AxisX.Minimum = 0;

                progressBar1.Value = 0;
                progressBar2.Value = 0;
                progressBar3.Value = 0;

                label13.Text = "Out";
                label14.Text = "Prim";
                label15.Text = "Sec";
                label25.Text = "g/sec";
                label12.Text = "0";
                label11.Text = "0";
                label10.Text = "0";
                label24.Text = "Lambda";

                toolStripButton8.Enabled = true;
                toolStripButton9.Enabled = true;
                toolStripButton10.Enabled = true;
                toolStripSplitButton1.Enabled = true;
                toolStripButton14.Enabled = true;
            }
            
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "E89", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Runs save_file, so all file errors are reported there under E34.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            save_file();
        }

        /// <summary>
        /// Writes a six-line settings header and then the current log into a temporary file, copies
        /// that back over record_path, and then copies record_path to the place the user picks.
        /// </summary>
        private void save_file()
        {
            try
            {
                string log_file_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DALRIREL Mx2 Logs");

                if (!Directory.Exists(log_file_path))
                {
                    Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DALRIREL Mx2 Logs"));
                }



                // Without a log at record_path there is nothing to save, so only a message is
                // shown.
                if (File.Exists(record_path))
                {
                    // The serial number comes from get_serial only while the device's port is
                    // still listed; otherwise DISCONNE is stored, and playback later shows it as
                    // the Device ID.
                    if (DALRIREL_Device == 1 && SerialPort.GetPortNames().Contains(new_port))
                    {
                        get_serial();
                    }

                    else
                    {
                        serial_num = "DISCONNE";
                    }

                    string temp_path = string.Empty;
                    temp_path = Path.GetTempFileName();

                    // playback reads this header back by index, so the slots cannot be reordered
                    // without changing playback to match.
                    device_settings[0] = "Mx2";
                    device_settings[1] = input_table_type.ToString();
                    device_settings[2] = mode.ToString();
                    device_settings[3] = serial_num;
                    device_settings[4] = off_Hz.ToString();
                    device_settings[5] = output_table_type.ToString();

                    string[] lines = File.ReadAllLines(record_path);


                    using (StreamWriter sw = new StreamWriter(temp_path, true))
                    {
                        foreach (var newline in device_settings)
                        {
                            sw.WriteLine(newline);
                        }

                        foreach (var newline in lines)
                        {
                            sw.WriteLine(newline);
                        }
                    }

                    // record_path now holds the header plus the frames, and it stays that way even
                    // if the dialog below is cancelled.
                    File.Copy(temp_path, record_path, true);


                    saveFileDialog1.Filter = "trplog files (*.trplog)|*.trplog";
                    saveFileDialog1.FilterIndex = 2;
                    saveFileDialog1.Title = "Save current log File";
                    saveFileDialog1.InitialDirectory = log_file_path;
                    saveFileDialog1.RestoreDirectory = true;

                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        // Both branches overwrite the target, unless it is the log itself. The temp
                        // log is deleted afterwards, so closing no longer prompts; a log opened for
                        // playback stays.
                        if (File.Exists(saveFileDialog1.FileName))
                        {
                            if (Path.GetFullPath(saveFileDialog1.FileName) != Path.GetFullPath(record_path))
                            {
                                File.Copy(record_path, saveFileDialog1.FileName, true);// overwrite existing file
                            }
                        }

                        else // make a new one
                        {
                            // A new target is created first and then overwritten by the copy.
                            File.Create(saveFileDialog1.FileName).Close();
                            File.Copy(record_path, saveFileDialog1.FileName, true);
                        }

                        textBox2.Text = "log file saved to " + saveFileDialog1.FileName + "\r\n";
                        file_saved = 1;

                        if (File.Exists(Path.Combine(Path.GetTempPath(), "Log.trplog")))
                        {
                            File.Delete(Path.Combine(Path.GetTempPath(), "Log.trplog"));
                        }
                    }
                }

                else
                {
                    MessageBox.Show("No unsaved log file has been recorded this session");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "E34", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        /// <summary>
        /// Runs on the worker thread. It reads the log line by line while play is 1. For each DATA
        /// line it parses the next 13 lines as bytes into new_data, runs process_data on the UI
        /// thread and then sleeps playback_delay ms. Header lines and any other lines that are not
        /// DATA are skipped.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            TextReader tr = null;
            try
            {
                Array.Clear(new_data, 0, new_data.Length);
                MethodInvoker updateTheGUI = delegate
                {
                    process_data();
                };

                // e.Argument is the path that playback passed to RunWorkerAsync.
                tr = new StreamReader(e.Argument.ToString());

                //Read and display lines from the file until the end of 
                //the file is reached. 
                while ((line = tr.ReadLine()) != null && play == 1)
                {
                    line_count++;

                    if (line_count > line_count_previous)
                    {
                        line_count_previous = line_count;
                        if (line.Equals("DATA"))
                        {
                            for (int i = 0; i < 13; i++)
                            {
                                // byte.Parse throws on a value outside 0 to 255, or on null when
                                // the file ends mid-frame; either one ends playback through the
                                // catch.
                                new_data[i] = byte.Parse(tr.ReadLine());
                            }

                            // Invoke waits for process_data to finish, so new_data is not refilled
                            // while the UI is still reading it.
                            Invoke(updateTheGUI);

                            System.Threading.Thread.Sleep(playback_delay);

                        }
                    }


                    // A cancel request ends the loop, and the reader is closed after the loop in
                    // both cases.
                    if (backgroundWorker1.CancellationPending)
                    {
                        if (pause != 0)
                        {
                            break;
                        }

                        else
                        {
                            tr.Close();
                            break;
                        }
                    }
                }

                tr.Close();

            }
            catch (Exception ex)
            {
                if (tr != null)
                {
                    tr.Close();
                }
                // The worker thread may not touch controls, so the stop and the message run on
                // the UI thread.
                Invoke(new MethodInvoker(delegate
                {
                    if(record == 1 || play == 1)
                    {
                        stream = 0;
                        toolStripButton9.PerformClick();
                    }
                    MessageBox.Show(ex.Message, "E24", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }));
            }
        }

        /// <summary>
        /// The playback version of process_live_data. It decodes the same 13-byte frame, taking
        /// ftrims back from byte 12, and drives the same grid, bars and chart. It does not touch
        /// the serial port, the clock or the log, and it never checks stop.
        /// </summary>
        private void process_data()
        {
            try
            {
                if (play == 1)
                {
                    // Bytes are combined high byte first, the same order process_live_data uses,
                    // so a recorded frame shows the values it had live.
                    output = ((new_data[0] << 8) | (new_data[1]));
                    prim = ((new_data[2] << 8) | (new_data[3]));
                    sec = ((new_data[4] << 8) | (new_data[5]));

                    dataGridView1.Rows[grid_row].Cells[1].Style.BackColor = color_old;
                    grid_row = new_data[6];
                    lambda = new_data[7];

                    flow = ((new_data[8] << 8) | (new_data[9])) / 10.0;

                    // ftrims is taken from the file here, so frames recorded with trims at 0 add
                    // nothing to the averages.
                    ftrims = new_data[12];
                    if (ftrims == 1)  // FT stuff
                    {
                        ft_ave = ((((new_data[11]) | (new_data[10] << 8)) * 0.78125) - 400) / 2;
                    }

                    if (ftrims == 2)
                    {
                        ft_ave = ((((new_data[11]) | (new_data[10] << 8)) * 0.78125) - 200) / 2;
                    }

                    //FT stuff
                    color_old = dataGridView1.Rows[grid_row].Cells[1].Style.BackColor;

                    // Averages accumulate into the trims and count arrays, which playback cleared,
                    // so column 2 reflects only the replayed file.
                    if (MAF == 1 || MAF == 2)
                    {
                        // The same window as live data, for frames recorded with trims on.
                        if (ftrims > 0 && ft_ave > -100 && ft_ave <= 500)
                        {
                            trims[grid_row] = trims[grid_row] + ft_ave;
                            count[grid_row] = count[grid_row] + 1;
                            dataGridView1.Rows[grid_row].Cells[2].Value = trims[grid_row] / count[grid_row];
                        }
                    }
                    //FT stuff

                    dataGridView1.Rows[grid_row].Cells[1].Style.BackColor = Color.Aquamarine;

                    if (grid_row > 12)
                    {
                        dataGridView1.FirstDisplayedScrollingRowIndex = grid_row - 5;
                    }
                    else
                    {
                        dataGridView1.FirstDisplayedScrollingRowIndex = 0;
                    }

                    label11.Text = dt.ToString();

                    dt = t / 10.0;

                    label2.Text = output.ToString();
                    progressBar1.Value = output;
                    counter++;
                    label10.Text = counter.ToString(); ;

                    label3.Text = prim.ToString();
                    progressBar2.Value = prim;

                    label4.Text = sec.ToString();
                    progressBar3.Value = sec;

                    chart1.Series["g/sec"].Points.AddXY(dt, flow);
                    chart1.Series["Output"].Points.AddXY(dt, output);
                    chart1.Series["Primary"].Points.AddXY(dt, prim);
                    chart1.Series["Secondary"].Points.AddXY(dt, sec);
                    chart1.Series["Lambda"].Points.AddXY(dt, lambda);

                    // The same ten-unit scrolling window and flow-axis scaling as in live data
                    // apply, driven by the t and t2 values reset in playback.
                    if (t >= 100)
                    {
                        chart1.ChartAreas[0].AxisX.Minimum = Double.NaN;
                        chart1.ChartAreas[0].AxisX.Maximum = Double.NaN;
                        chart1.ChartAreas[0].AxisX.ScaleView.Zoom(dt - 10, dt);
                        chart1.ChartAreas[0].RecalculateAxesScale();
                    }


                    if (t2 > 1 && t2 <= 100)
                    {
                        point6 = chart1.Series["g/sec"].Points.FindMaxByValue("Y1", 0);
                    }

                    if (t2 > 100)
                    {
                        point6 = chart1.Series["g/sec"].Points.FindMaxByValue("Y1", t2 - 100);
                    }

                    if (point6 != null)
                    {
                        flow_max = point6.YValues[0];
                        chart1.ChartAreas[0].AxisY2.Maximum = (flow_max * 2) + 5;
                    }

                    t++;
                    t2++;

                    // As in live data, once t passes 65532 the chart is cleared and t restarts at
                    // 1.
                    if (t > 65532)
                    {
                        toolStripButton14.PerformClick();
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure stops playback through the stop button before E25 is shown.
                if (record == 1 || play == 1)
                {
                    stream = 0;
                    toolStripButton9.PerformClick();
                }

                MessageBox.Show(ex.Message, "E25", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


    }
}
