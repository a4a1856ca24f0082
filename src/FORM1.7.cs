/*
 * Adds Form1's serial-command handlers for a USB adapter. Each handler opens serialPort1 only if
 * it is closed, calls clear_buffers, and writes a seven-character command string. Most handlers
 * then read one reply line or byte into form2's textBox4 or this form's textBox2. CAN streaming is
 * passed to backgroundWorker2, which polls the shared data_lines list until form2 sets
 * clicked_to_stop or changes stream_can_data. Several handlers first set the pins of an MCP2221
 * USB bridge through set_mcp2221_io, and those pin values come from the shared fields serial_rcv,
 * sent_in, sent_out and output_table_type. When a call throws, most handlers close the port and
 * show a message box whose title is an error code.
 */
using mcp2221_dll_m;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;



namespace TorbeZa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Starts a CAN capture, but only when DALRIREL_Device is 1 and device_type is V4, V5 or
        /// V6. It prints the reply to XCANSTR, then the filter text saved by set_filter_ID if
        /// filtered is 1, then sets listen_CAN and listen_only and starts backgroundWorker2. Any
        /// other device or type returns with no message.
        /// </summary>
        public void stream_can()
        {
            if (DALRIREL_Device == 1)
            {
                if (device_type == "V4" || device_type == "V5" || device_type == "V6")
                {
                    try
                    {
                        string can_info = "";
                        // The port is reused if it is already open. Opening it applies a
                        // 16384-byte read buffer, a 3000 ms read timeout, a 2000 ms write timeout,
                        // and the baud_rate and new_port values; every handler below repeats the
                        // same block.
                        if (!serialPort1.IsOpen)
                        {
                            serialPort1.ReadBufferSize = 16384;
                            serialPort1.ReadTimeout = 3000;
                            serialPort1.WriteTimeout = 2000;
                            serialPort1.BaudRate = baud_rate;
                            serialPort1.PortName = new_port;
                            serialPort1.Open();
                            while (!serialPort1.IsOpen) { }
                        }
                        clear_buffers();
                        serialPort1.Write("XCANSTR");
                        // ReadLine blocks for up to the 3000 ms ReadTimeout. A TimeoutException
                        // goes to the catch, which shows E71 before the worker has started.
                        can_info = serialPort1.ReadLine();
                        form2.textBox4.AppendText(can_info);
                        
                        // filtered_ID holds the reply line that set_filter_ID read after it sent
                        // the four ID bytes.
                        if (filtered == 1)
                        {
                            form2.textBox4.AppendText(filtered_ID);
                        }

                        form2.textBox4.AppendText("\r\n\r\n");
                        // form2.merc decides whether form2's my_timer runs during the stream: the
                        // timer is on only when merc is 0.
                        if (form2.merc == 0)
                        {
                            form2.my_timer.Enabled = true;
                        }
                        else
                        {
                            form2.my_timer.Enabled = false;
                        }
                        // Both flags are set before the worker starts, so they are already 1 when
                        // the worker's first loop pass runs.
                        listen_CAN = 1; listen_only = 1;

                        // RunWorkerAsync throws InvalidOperationException if backgroundWorker2 is
                        // still busy from an earlier stream. That exception also lands in the
                        // catch, which closes the port.
                        backgroundWorker2.RunWorkerAsync();
                    }
                    catch (Exception ex)
                    {
                        // Closing the port here means the next command reopens it with the
                        // settings above.
                        if (serialPort1.IsOpen) { serialPort1.Close(); }
                        MessageBox.Show(ex.Message, "E71", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a four-byte CAN ID filter to V4 or V5 devices; V6 and other types are skipped. If
        /// form2.textBox17 is not empty, it also sends an XCANFLR setting built from numericUpDown2
        /// and that box's hex text, and appends the reply.
        /// </summary>
        public void set_filter_ID()
        {
            if (DALRIREL_Device == 1)
            {
                if ((device_type == "V4") || (device_type == "V5"))
                {
                    try
                    {
                        // A single one-byte buffer is reused, so the ID goes out as four separate
                        // one-byte writes in the order ID_H1, ID_H2, ID_L1, ID_L2.
                        byte[] buffer = new byte[1];
                        byte id_1 = form2.ID_H1;
                        byte id_2 = form2.ID_H2;
                        byte id_3 = form2.ID_L1;
                        byte id_4 = form2.ID_L2;

                        if (!serialPort1.IsOpen)
                        {
                            serialPort1.ReadBufferSize = 16384;
                            serialPort1.ReadTimeout = 3000;
                            serialPort1.WriteTimeout = 2000;
                            serialPort1.BaudRate = baud_rate;
                            serialPort1.PortName = new_port;
                            serialPort1.Open();
                            while (!serialPort1.IsOpen) { }
                        }
                        clear_buffers();
                        serialPort1.Write("XFLTRID");

                        // The ID bytes are sent only if the reply to XFLTRID contains "Ready". If
                        // it does not, filtered_ID keeps its previous value and the method moves
                        // on to the textBox17 step.
                        if (serialPort1.ReadLine().Contains("Ready"))
                        {
                            buffer[0] = id_1;
                            serialPort1.Write(buffer, 0, 1);
                            buffer[0] = id_2;
                            serialPort1.Write(buffer, 0, 1);
                            buffer[0] = id_3;
                            serialPort1.Write(buffer, 0, 1);
                            buffer[0] = id_4;
                            serialPort1.Write(buffer, 0, 1);
                            // The line stored here is the text stream_can appends when filtered is
                            // 1.
                            filtered_ID = serialPort1.ReadLine();
                        }

                        if (form2.textBox17.Text != "")
                        {
                            serialPort1.Write("XCANFLR");
                            if (serialPort1.ReadLine().Contains("Ready"))
                            {
                                // Casting a decimal above 255 or below 0 to byte throws
                                // OverflowException, so an out-of-range control value ends up in
                                // the E72 catch.
                                buffer[0] = (byte)(form2.numericUpDown2.Value);
                                serialPort1.Write(buffer, 0, 1);
                                // The text is parsed as bare hex: "1F" gives 31 and "FF" gives
                                // 255. Text such as "0x1F", "100" or non-hex characters makes
                                // byte.Parse throw, and the catch closes the port.
                                buffer[0] = byte.Parse(form2.textBox17.Text, System.Globalization.NumberStyles.AllowHexSpecifier);
                                serialPort1.Write(buffer, 0, 1);
                                form2.textBox4.AppendText(serialPort1.ReadLine());
                                form2.textBox4.AppendText(".\r\n\r\n");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (serialPort1.IsOpen) { serialPort1.Close(); }
                        MessageBox.Show(ex.Message, "E72", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Sends XEXTEND and reads no reply. There is no device or device_type check here, unlike
        /// stream_can and set_filter_ID.
        /// </summary>
        public void extended_CAN()
        {
            try
            {
                if (!serialPort1.IsOpen)
                {
                    serialPort1.ReadBufferSize = 16384;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) { }
                }
                clear_buffers();
                serialPort1.Write("XEXTEND");
            }

            catch (Exception ex)
            {
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E76", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The counterpart of extended_CAN: it sends XNOEXTN, also reads no reply, and reports
        /// failures as E77.
        /// </summary>
        public void standard_CAN()
        {
            try
            {
                if (!serialPort1.IsOpen)
                {
                    serialPort1.ReadBufferSize = 16384;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) { }
                }
                clear_buffers();
                serialPort1.Write("XNOEXTN");
            }

            catch (Exception ex)
            {
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E77", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Shows the CAN window and prints the current bus speed. This runs only when
        /// DALRIREL_Device is nonzero and serial_num appears in can_enabled_list; otherwise the
        /// click does nothing.
        /// </summary>
        private void toolStripButton6_Click_1(object sender, EventArgs e)
        {
            if ((DALRIREL_Device != 0) && (can_enabled_list.Contains(serial_num)))
            {
                // A modeless form that was closed is disposed and cannot be shown again, so a new
                // CAN instance replaces it. Every other method here then works on that new form2.
                if (form2.IsDisposed)
                {
                    form2 = new CAN();
                }
                form2.Show();
                form2.textBox4.Clear();

                try
                {
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.ReadBufferSize = 16384;
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.BaudRate = baud_rate;
                        serialPort1.PortName = new_port;
                        serialPort1.Open();
                        while (!serialPort1.IsOpen) { }
                    }
                    clear_buffers();
                    serialPort1.Write("XGETKPS");
                    string tbx = serialPort1.ReadLine();
                    // ReadLine drops the line ending, so the reply sits between fixed text; for
                    // example, a reply of 500 shows "CAN bus speed is currently set to 500 kps".
                    form2.textBox4.Text = "CAN bus speed is currently set to " + tbx + " kps\n";
                }
                catch (Exception ex)
                {
                    if (serialPort1.IsOpen) { serialPort1.Close(); }
                    MessageBox.Show(ex.Message, "E93", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Clears textBox4 and sends the bus-speed command matching form2.comboBox2, then shows the
        /// reply line in place of the old text.
        /// </summary>
        public void set_can_kps()
        {
            try
            {
                form2.textBox4.Clear();
                if (!serialPort1.IsOpen)
                {
                    serialPort1.ReadBufferSize = 16384;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) { }
                }
                clear_buffers();
                // Index 0 sends XKPS500 and index 1 sends XKPS250. Any other index, including -1
                // when nothing is selected, sends nothing, so the ReadLine below waits 3000 ms and
                // times out into the E79 catch.
                if (form2.comboBox2.SelectedIndex == 0) { serialPort1.Write("XKPS500"); }
                if (form2.comboBox2.SelectedIndex == 1) { serialPort1.Write("XKPS250"); }

                form2.textBox4.Text = serialPort1.ReadLine();
            }
            catch (Exception ex)
            {
                // Written before the port is closed and the message box is shown, so the text
                // stays in the box after any failure here.
                form2.textBox4.Text = "Function may not be available in this firmware version\r\n";
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E79", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Sends XFUELPR and replaces textBox4's text with the single reply line; a missing reply
        /// times out into E80.
        /// </summary>
        public void fuel_pressure()
        {
            try
            {
                if (!serialPort1.IsOpen)
                {
                    serialPort1.ReadBufferSize = 16384;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) { }
                }
                clear_buffers();
                serialPort1.Write("XFUELPR");
                form2.textBox4.Text = serialPort1.ReadLine();
            }

            catch (Exception ex)
            {
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E80", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        /// <summary>
        /// Runs on a worker thread and busy-polls data_lines for growth. Each time the count rises
        /// it shows only the newest line, so lines added between two checks are skipped. For
        /// example, if the count goes from 10 to 13 between checks, only data_lines[12] is appended
        /// and data_lines_count_old becomes 13.
        /// </summary>
        private void backgroundWorker2_DoWork(object sender, DoWorkEventArgs e)
        {
            // Both loop conditions are fields of form2, read again on every pass. The loop exits
            // when clicked_to_stop is no longer 0 or stream_can_data is no longer 1.
            while ((form2.clicked_to_stop == 0) && (form2.stream_can_data == 1))
            {
                if (data_lines.Count > data_lines_count_old)
                {
                    // The text box belongs to the UI thread, so the line is handed to it there.
                    string newest = data_lines[data_lines.Count - 1] + "\r\n";
                    form2.textBox4.BeginInvoke(new MethodInvoker(delegate { form2.textBox4.AppendText(newest); }));
                    // The old count is updated after the append is queued, so the next pass
                    // compares against the count this pass saw.
                    data_lines_count_old = data_lines.Count;
                }
            }
            backgroundWorker2.CancelAsync();
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns. "Session ended" appears only if the stop
        /// came through clicked_to_stop, which is reset to 0 so the next stream's loop can run. If
        /// the loop ended because stream_can_data changed, nothing is printed.
        /// </summary>
        private void backgroundWorker2_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (form2.clicked_to_stop == 1)
            {
                form2.textBox4.AppendText("\r\nSession ended\r\n\r\n");
                form2.clicked_to_stop = 0;
            }
        }

        /// <summary>
        /// Only acts when DALRIREL_Device is 1. It finds the model position with
        /// check_model_version, then either shows the DIP-switch text or sends XRESIST or XNOREST
        /// to match checkBox6 and appends the reply. For any other device value it unticks
        /// checkBox6.
        /// </summary>
        public void termination_resistor()
        {
            try
            {
                if (DALRIREL_Device == 1)
                {
                    form2.textBox4.Clear();
                    check_model_version();
                    // serial_number_position is an index into ser_list, so this test compares
                    // where serial_num sits in that list, not the serial number itself.
                    if (serial_number_position < 82)
                    {
                        form2.textBox4.Text = "Feature not available on this model. Use yhe DIP switches to enable the resistor\r\n";
                    }
                    else
                    {
                        if (!serialPort1.IsOpen)
                        {
                            serialPort1.ReadBufferSize = 16384;
                            serialPort1.ReadTimeout = 3000;
                            serialPort1.WriteTimeout = 2000;
                            serialPort1.BaudRate = baud_rate;
                            serialPort1.PortName = new_port;
                            serialPort1.Open();
                            while (!serialPort1.IsOpen) { };

                        }
                        clear_buffers();
                        if (form2.checkBox6.Checked == true) { serialPort1.Write("XRESIST"); }
                        else { serialPort1.Write("XNOREST"); }
                        form2.textBox4.AppendText(serialPort1.ReadLine() + "\r\n");
                    }
                }
                else
                {
                    form2.checkBox6.Checked = false;
                }
            }
            catch (Exception ex)
            {
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E82", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Calls get_serial, then searches ser_list from index 0 for serial_num. On the first match
        /// it stores the index and ends the loop by setting i to list_length. With no match,
        /// serial_number_position keeps its earlier value. For example, a match at index 85 sets
        /// the position to 85, which passes termination_resistor's test against 82.
        /// </summary>
        public void check_model_version()
        {
            get_serial();
            for (int i = 0; i < list_length; i++)
            {
                if (ser_list[i] == serial_num)
                {
                    serial_number_position = i;
                    i = list_length;
                }
            }
        }

        /// <summary>
        /// Needs firmware 6 or later; lower values show a message and return before any pin or port
        /// work. Sets serial_rcv to 1, applies the bridge pins, sends XINNOVA and shows the reply
        /// byte in textBox2.
        /// </summary>
        public void innovate_enable()
        {
            if (firmware < 6)
            {
                MessageBox.Show("Function not be available in\r\n this harware or firmware version");
                return;
            }
            try
            {
                // serial_rcv must be set before set_mcp2221_io, because that method reads it to
                // choose GP2's value and GP3's direction.
                serial_rcv = 1;
                set_mcp2221_io();

                if (!serialPort1.IsOpen)
                {
                    serialPort1.ReadBufferSize = 16384;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) { }
                }
                clear_buffers();
                serialPort1.Write("XINNOVA");
                // ReadByte returns the byte as an int, so a reply byte of 0x41 shows as "65". If
                // no byte arrives within 3000 ms, the read throws TimeoutException and E86 is
                // shown.
                textBox2.Text = serialPort1.ReadByte().ToString() + "\r\n";
            }
            catch (Exception ex)
            {
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E86", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Same steps as innovate_enable, except serial_rcv is set to 0, the command is XNOINNO and
        /// the error code is E87.
        /// </summary>
        public void innovate_disable()
        {
            if (firmware < 6)
            {
                MessageBox.Show("Function not be available in\r\n this harware or firmware version");
                return;
            }
            try
            {
                serial_rcv = 0;
                set_mcp2221_io();
                if (!serialPort1.IsOpen)
                {
                    serialPort1.ReadBufferSize = 16384;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) { }
                }
                clear_buffers();
                serialPort1.Write("XNOINNO");
                textBox2.Text = serialPort1.ReadByte().ToString() + "\r\n";
            }
            catch (Exception ex)
            {
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E87", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Same steps as innovate_enable, with serial_rcv set to 1, the command XAEMAFR and the
        /// error code E89.
        /// </summary>
        public void aem_enable()
        {
            if (firmware < 6)
            {
                MessageBox.Show("Function not be available in\r\n this harware or firmware version");
                return;
            }
            try
            {
                serial_rcv = 1;
                set_mcp2221_io();
                if (!serialPort1.IsOpen)
                {
                    serialPort1.ReadBufferSize = 16384;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) { }
                }
                clear_buffers();
                serialPort1.Write("XAEMAFR");
                textBox2.Text = serialPort1.ReadByte().ToString() + "\r\n";
            }
            catch (Exception ex)
            {
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E89", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Same steps as aem_enable, with serial_rcv set to 0, the command XNONAEM and the error
        /// code E91.
        /// </summary>
        public void aem_disable()
        {
            if (firmware < 6)
            {
                MessageBox.Show("Function not be available in\r\n this harware or firmware version");
                return;
            }
            try
            {
                serial_rcv = 0;
                set_mcp2221_io();
                if (!serialPort1.IsOpen)
                {
                    serialPort1.ReadBufferSize = 16384;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!serialPort1.IsOpen) { }
                }
                clear_buffers();
                serialPort1.Write("XNONAEM");
                textBox2.Text = serialPort1.ReadByte().ToString() + "\r\n";
            }
            catch (Exception ex)
            {
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E91", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void toolStripComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tuning Mode (index 4) is no module mode: it opens the wideband input controls, and
            // tuning keeps a table read from putting the module's mode back in the box.
            if (toolStripComboBox1.SelectedIndex == 4)
            {
                tuning = 1;
                // A closed Tuning form is disposed, so a new one is created before Show, the same
                // way form2 is handled.
                if (form3.IsDisposed)
                {
                    form3 = new Tuning();
                }
                form3.Show();
            }
            else
            {
                // Any index other than 4 clears tuning, so tuning is 1 only while index 4 is
                // selected.
                tuning = 0;
            }
        }

        /// <summary>
        /// Sets serial_rcv to 1 and reapplies the bridge pins without sending any serial command.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            serial_rcv = 1;
            set_mcp2221_io();
        }
        /// <summary>
        /// Sets serial_rcv to 0 and reapplies the bridge pins without sending any serial command.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            serial_rcv = 0;
            set_mcp2221_io();
        }

        /// <summary>
        /// Opens the first MCP2221 bridge that matches the given VID and PID, then writes pin
        /// directions, pin values and pin settings, and closes the handle. Status text goes to
        /// textBox2, which is cleared first.
        /// </summary>
        private void set_mcp2221_io()
        {
            try
            {
                textBox2.Clear();
                uint vidPID1 = 0x4D8; //define VID and PID numbers to be used
                uint vidPID2 = 0x0DD; //define VID and PID numbers to be used
                uint count = 0;

                //Get the number of connected devices
                MCP2221.M_Mcp2221_GetConnectedDevices(vidPID1, vidPID2, ref count);
                // With no bridge connected, the method ends here and textBox2 is left empty.
                if (count > 0)
                {
                    IntPtr mcp_1 = new IntPtr();
                    mcp_1 = MCP2221.M_Mcp2221_OpenByIndex(vidPID1, vidPID2, 0);    //access the first connected device using its index starting at 0
                    // If opening fails, the method returns here, so it makes no pin calls and no
                    // Close call.
                    if (MCP2221.M_Mcp2221_GetLastError() != MCP2221.M_E_NO_ERR)
                    {
                        textBox2.AppendText("Failed to open USB connection to bridge device\r\n");
                        return;
                    }
                    //Set GPIO direction
                    byte[] gpioValues = new byte[4];

                    byte[] gpioDirection = new byte[4];

                    // designationGPIOs stays zero-filled and is passed unchanged to
                    // SetGpioSettings.
                    byte[] designationGPIOs = new byte[4]; //array used for available values of the gpioDesignations

                    // GP0 to GP2 get direction value 0 in every case; only GP3's direction depends
                    // on serial_rcv.
                    gpioDirection[0] = 0;
                    gpioDirection[1] = 0;
                    gpioDirection[2] = 0;
                    // With serial_rcv 1, GP2's value is 0 and GP3's direction is 1. With
                    // serial_rcv 0, GP2's value is 1 and GP3's direction is 0.
                    if (serial_rcv == 1)
                    {
                        gpioValues[2] = 0; //used to drive GP2 low to pull D- to GND
                        gpioDirection[3] = 1;

                    }
                    else
                    {
                        gpioValues[2] = 1;
                        gpioDirection[3] = 0;
                    }

                    // GP0's value is the inverse of sent_in: 0 when sent_in is 1, and 1 for any
                    // other value.
                    if (sent_in == 1) { gpioValues[0] = 0; }
                    else { gpioValues[0] = 1; }

                    // GP1 is 1 when sent_out or output_table_type is 1, and 0 when both are 0. For
                    // other values, such as sent_out 2 with output_table_type 0, neither branch
                    // runs and GP1 keeps the array's default of 0.
                    if ((sent_out == 1) || (output_table_type == 1))
                    { gpioValues[1] = 1; }
                    if ((sent_out == 0) && (output_table_type == 0))
                    { gpioValues[1] = 0; }

                    gpioValues[3] = 0;

                    // Values are written only if the direction write succeeds. Either failure
                    // appends its own message, and the method still goes on to the settings step.
                    if (MCP2221.M_Mcp2221_SetGpioDirection(mcp_1, gpioDirection) != MCP2221.M_E_NO_ERR)
                    {
                        textBox2.AppendText("Error2 GPIO\r\n");
                    }
                    else
                    {
                        if (MCP2221.M_Mcp2221_SetGpioValues(mcp_1, gpioValues) != MCP2221.M_E_NO_ERR)
                        {
                            textBox2.AppendText("Error3 GPIO\r\n");
                        }
                        else { textBox2.AppendText("IO functions set\r\n"); }
                    }
                    // The settings call always gets GP2 value 1, GP3 direction 0 and GP3 value 0,
                    // whatever serial_rcv is. GP0 and GP1 keep the values computed above.
                    gpioValues[2] = 1;
                    gpioDirection[3] = 0;
                    gpioValues[3] = 0;

                    if (MCP2221.M_Mcp2221_SetGpioSettings(mcp_1, 0x00, designationGPIOs, gpioDirection, gpioValues) != MCP2221.M_E_NO_ERR)
                    {
                        textBox2.AppendText("Error1 GPIO\r\n");
                    }
                    // Close runs whatever the pin calls returned. An exception thrown between
                    // opening and this line skips it and goes straight to E88.
                    MCP2221.M_Mcp2221_Close(mcp_1);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "E88", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Fits the main form to the primary screen's working area, which excludes the taskbar. For
        /// example, a 1920x1040 working area at (0,0) gives a 1920x1040 form at (0,0).
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Rectangle workingRectangle = Screen.PrimaryScreen.WorkingArea;
            this.Size = new Size(workingRectangle.Width, workingRectangle.Height);
            this.Location = new Point(workingRectangle.X, workingRectangle.Y);
        }
        /// <summary>
        /// Ticking checkBox3 on a V4 or V5 device sends XTRIMS1, prepares form2 for a scan
        /// (clear_dtc 0, OBD 0, scan 1), sets ftrims to 1 and calls establish_comm. Unticking it,
        /// or ticking it on any other device type, calls end_CAN and sets ftrims to 0.
        /// </summary>
        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if ((checkBox3.Checked == true) && ((device_type == "V4") || (device_type == "V5")))
                {
                    // Setting checkBox4.Checked to false raises checkBox4's own handler, which
                    // takes its else branch and runs end_CAN and ftrims = 0. Control then returns
                    // here, and ftrims ends up as 1.
                    if (checkBox4.Checked == true) { checkBox4.Checked = false; }
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.ReadBufferSize = 16384;
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.BaudRate = baud_rate;
                        serialPort1.PortName = new_port;
                        serialPort1.Open();
                        while (!serialPort1.IsOpen) { }
                    }
                    clear_buffers();
                    serialPort1.Write("XTRIMS1");
                    textBox2.AppendText(serialPort1.ReadLine() + "\r\n");
                    form2.clear_dtc = 0;
                    form2.OBD = 0;
                    form2.scan = 1;
                    ftrims = 1;
                    establish_comm();
                }
                else
                {
                    end_CAN();
                    ftrims = 0;
                }
            }
            catch (Exception ex)
            {
                // Unticking here re-enters this handler through its else branch, so end_CAN runs
                // before the E90 message is shown.
                checkBox3.Checked = false;
                MessageBox.Show(ex.Message, "E90", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Sets a tooltip with the sample count for a clicked cell in column 2. count is indexed by
        /// the current row, so it needs an entry for every grid row; an index past its end throws.
        /// </summary>
        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (dataGridView1.CurrentCell.ColumnIndex == 2)
            {
                toolTip2.SetToolTip(dataGridView1, count[dataGridView1.CurrentCell.RowIndex] + " samples");
            }
        }

        private void dataGridView1_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Leaving any cell turns toolTip2 off.
            toolTip2.Active = false;
        }

        private void label18_Click(object sender, EventArgs e)
        {
            // Setting Value outside trackBar2's Minimum to Maximum range throws
            // ArgumentOutOfRangeException, and the same applies to label19's 500.
            trackBar2.Value = 1000;
        }

        private void label19_Click(object sender, EventArgs e)
        {
            trackBar2.Value = 500;
        }

        /// <summary>
        /// Mirror of checkBox3's handler: it sends XTRIMS2, sets ftrims to 2, unticks checkBox3
        /// (which runs checkBox3's else branch) and reports errors as E92.
        /// </summary>
        private void checkBox4_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if ((checkBox4.Checked == true) && ((device_type == "V4") || (device_type == "V5")))
                {
                    if (checkBox3.Checked == true) { checkBox3.Checked = false; }
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.ReadBufferSize = 16384;
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.BaudRate = baud_rate;
                        serialPort1.PortName = new_port;
                        serialPort1.Open();
                        while (!serialPort1.IsOpen) { }
                    }
                    clear_buffers();
                    serialPort1.Write("XTRIMS2");
                    textBox2.AppendText(serialPort1.ReadLine() + "\r\n");
                    form2.clear_dtc = 0;
                    form2.OBD = 0;
                    form2.scan = 1;
                    ftrims = 2;
                    establish_comm();
                }
                else
                {
                    end_CAN();
                    ftrims = 0;
                }
            }
            catch (Exception ex)
            {
                checkBox4.Checked = false;
                MessageBox.Show(ex.Message, "E92", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Disposes the designer components container only on an explicit dispose and only if it
        /// exists, then lets the base Form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
