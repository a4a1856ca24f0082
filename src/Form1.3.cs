/*
 * Talks to a calibration device over serialPort1 by sending seven-character ASCII commands and
 * reading binary or line replies. update_table sets the operating mode, the secondary ignore-below
 * value and one calibration table. It writes the table through send_data, then sets verify to 1
 * and calls read_cal, so receive_data compares the device's copy with the grid instead of loading
 * it. With verify at 0, read_cal and receive_data fill dataGridView1 and read the trailing mode
 * and type bytes. The methods share the open port, verify, error, MAF, off_Hz and the table-type
 * fields, and comboBox3 chooses the table. Serial-number helpers pack digits into nibbles and map
 * a device ID to a hardware revision.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace TorbeZa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Asks the device for its input table type with XMAFTYP and stores the single reply byte
        /// in input_table_type. Elsewhere in this file 1 means frequency (Hz) and any other value
        /// means millivolts. The port is opened here only if it is closed, and it is not closed
        /// afterwards, so the next command reuses the connection.
        /// </summary>
        private void check_input_MAF_type()
        {
            try
            {
                if (serialPort1.IsOpen == false)
                {
                    // These timeouts and settings are applied only when the port is being opened;
                    // an already open port keeps whatever timeouts it had.
                    serialPort1.ReadTimeout = 2000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = test_port;
                    serialPort1.Open();
                    // Spins until the port reports open before any command is written.
                    do { } while (serialPort1.IsOpen != true);
                }

                // Stale bytes are thrown away so the single ReadByte below returns the reply to
                // this command and not leftover data.
                clear_buffers();
                serialPort1.Write("XMAFTYP");
                // ReadByte returns 0 to 255; if nothing arrives within ReadTimeout it throws
                // TimeoutException, and input_table_type keeps its previous value.
                input_table_type = serialPort1.ReadByte();

            }
            catch (Exception exc)
            {
                // Any failure, a timeout included, is reported as a firmware that may lack the
                // command; nothing is rethrown.
                MessageBox.Show("Feature may not be available in this firmware version\r\n" + exc.Message, "Check MAF Type(Volts/Hz)",
                     MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// Same exchange as check_input_MAF_type, but XOUTTYP fills output_table_type, which
        /// governs the table selected at comboBox3 index 2.
        /// </summary>
        private void check_output_MAF_type()
        {
            try
            {
                if (serialPort1.IsOpen == false)
                {
                    serialPort1.ReadTimeout = 2000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = test_port;
                    serialPort1.Open();
                    do { } while (serialPort1.IsOpen != true);
                }

                clear_buffers();
                serialPort1.Write("XOUTTYP");
                output_table_type = serialPort1.ReadByte();

            }
            catch (Exception exc)
            {
                MessageBox.Show("Feature may not be available in this firmware version\r\n" + exc.Message, "Check MAF Type(Volts/Hz)",
                     MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Runs only when DALRIREL_Device is 1. The one-byte firmware number it reads later gates
        /// the dual-output byte in receive_data, which needs firmware above 11.
        /// </summary>
        private void get_firmware_version()
        {
            if (DALRIREL_Device == 1)
            {
                try
                {
                    if (serialPort1.IsOpen == false)
                    {
                        serialPort1.ReadTimeout = 2000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.BaudRate = baud_rate;
                        serialPort1.PortName = test_port;
                        serialPort1.Open();
                        do { } while (serialPort1.IsOpen != true);
                    }

                    clear_buffers();
                    serialPort1.Write("XFIRMWR");
                    firmware = serialPort1.ReadByte();
                    textBox2.AppendText("Device firmware version is " + firmware + "\r\n");
                    textBox1.AppendText("Device firmware version is " + firmware + "\r\n");
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Feature may not be available in this firmware version\r\n" + exc.Message, "Check Firmware Version",
                         MessageBoxButtons.OK, MessageBoxIcon.Information);

                }
            }
        }

        /// <summary>
        /// Sets ignore to 1 when test_port appears in ignore_list and to 0 otherwise. The result is
        /// left in the field for the caller.
        /// </summary>
        private void check_ignore_list()
        {
            if (ignore_list.Contains(test_port) == true)
            {
                ignore = 1;
                return;
            }
            ignore = 0;
        }

        /// <summary>
        /// Programs the device and does nothing at all unless a device is flagged and both
        /// not_sorted and high_value_count are zero or below. The steps run in a fixed order: mode
        /// (XMAFMOD/Ready6), ignore-below value (XOFFHZZ/Ready7), table select (XNEWCA1 to 4), data
        /// from send_data, the device's "done" line, then read-back verification. A missing Ready6
        /// or Ready7 only skips that step, but a missing Ready or done ends with a "Data transfer
        /// failed" message.
        /// </summary>
        private void update_table()
        {
            if (DALRIREL_Device != 0 && not_sorted <= 0 && high_value_count <= 0)
            {
                textBox2.BackColor = System.Drawing.Color.White;
                // Programming is refused while streaming, recording or playback is active. The
                // method clicks toolStripButton9 and returns, so the user has to start programming
                // again.
                if (stream == 1 || record == 1 || play == 1)
                {
                    textBox2.Text = "Stopping data streaming or playback before programming device.\r\n";
                    toolStripButton9.PerformClick();
                    return;
                }

                byte[] tx_byte = new byte[1];
                byte upper_byte = 0;
                byte lower_byte = 0;
                byte[] wr_byte = new byte[1];

                // An empty new_port means no device port is known, so the method stops before
                // touching serialPort1.
                if (new_port == "")
                {
                    textBox1.Text = textBox2.Text =
                        "No serial ports were found or the device was disconnected \r\n";
                    return;
                }

                try
                {
                    textBox2.Clear();
                    if (serialPort1.IsOpen == false)
                    {
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.PortName = new_port;
                        serialPort1.Open();
                        do { } while (serialPort1.IsOpen != true);
                        textBox2.AppendText("Connecting on " + new_port + "\r\n");
                    }

                    clear_buffers();
                    // XMAFMOD makes the device answer with the line Ready6 before it accepts the
                    // mode byte.
                    serialPort1.Write("XMAFMOD");

                    if (serialPort1.ReadLine() == "Ready6")
                    {
                         clear_buffers();
                        // The mode index is sent as one byte: 0 add, 1 single, 2 subtract, 3
                        // average. With no selection the index is -1, and the unchecked cast sends
                        // 255.
                        tx_byte[0] = (byte)toolStripComboBox1.SelectedIndex;
                        serialPort1.Write(tx_byte, 0, 1);
                        // This waits for the echo for at most ReadTimeout; without it, ReadByte
                        // times out into E10.
                        DateTime mode_request = DateTime.Now;
                        do { }while (serialPort1.BytesToRead == 0 && (DateTime.Now - mode_request).TotalMilliseconds < serialPort1.ReadTimeout);
                        // The device echoes the mode it accepted. new_mode, not the combo box,
                        // then picks the message here and the ignore-below wording further down.
                        new_mode = serialPort1.ReadByte();

                        if (new_mode == 0) { textBox2.AppendText("Device set to Dual MAF Add mode \r\n"); }
                        if (new_mode == 1) { textBox2.AppendText("Device set to Single MAF mode \r\n"); }
                        if (new_mode == 2) { textBox2.AppendText("Device set to Dual MAF Subtract mode \r\n"); }
                        if (new_mode == 3) { textBox2.AppendText("Device set to Dual MAF Average mode \r\n"); }
                    }

                    clear_buffers();
                    serialPort1.Write("XOFFHZZ");

                    if (serialPort1.ReadLine() == "Ready7")
                    {
                        clear_buffers();
                        // off_Hz goes out as two bytes, low byte first. For example, 1500 is
                        // 0x05DC, so 0xDC is sent and then 0x05. Bits above 16 are lost.
                        upper_byte = (byte)(off_Hz >> 8);
                        lower_byte = (byte)(off_Hz & 0xFF);
                        wr_byte[0] = lower_byte;
                        serialPort1.Write(wr_byte, 0, 1);
                        wr_byte[0] = upper_byte;
                        serialPort1.Write(wr_byte, 0, 1);
                        DateTime offset_request = DateTime.Now;
                        // Waits up to ReadTimeout for both echo bytes; if fewer arrive, the
                        // ReadByte calls below block and then time out into E10.
                        do { } while (serialPort1.BytesToRead < 2 && (DateTime.Now - offset_request).TotalMilliseconds < serialPort1.ReadTimeout);
                        lower_byte = (byte)serialPort1.ReadByte();
                        upper_byte = (byte)serialPort1.ReadByte();
                        // off_Hz is rebuilt from the echo, so it now holds what the device stored:
                        // 0xDC then 0x05 gives 1500 again.
                        off_Hz = (upper_byte << 8 | lower_byte);
                        // In single MAF mode the secondary threshold has no effect, so only a note
                        // is printed. Otherwise the unit follows input_table_type: 1 means Hz,
                        // anything else mV.
                        if (new_mode == 1)
                        {
                            textBox2.AppendText("Secondary MAF Ignore Below Hz/mV not used \r\n");
                        }
                        else
                        {
                            if (input_table_type == 1)
                            {
                                textBox2.AppendText("Secondary MAF Ignore Below set to " + off_Hz + " Hz\r\n");
                            }
                            else
                            {
                                textBox2.AppendText("Secondary MAF Ignore Below set to " + off_Hz + " mV\r\n");
                            }
                        }
                    }

                    // The selection text picks the table command. If the text matches none of the
                    // four, nothing is written, and the ReadLine below waits for ReadTimeout and
                    // throws into E10.
                    if (comboBox3.Text == "Primary")
                    {
                        serialPort1.Write("XNEWCA1");
                    }
                    if (comboBox3.Text == "Secondary")
                    {
                        serialPort1.Write("XNEWCA2");
                    }
                    if (comboBox3.Text == "Output")
                    {
                        serialPort1.Write("XNEWCA3");
                    }
                    if (comboBox3.Text == "Copy to All")
                    {
                        serialPort1.Write("XNEWCA4");
                    }


                    // Any reply line containing Ready is accepted here, unlike the exact Ready6
                    // and Ready7 checks above.
                    if (serialPort1.ReadLine().Contains("Ready" ) == true)
                    {
                        clear_buffers();
                        textBox2.AppendText("Downloading new data to device \r\n");
                        // send_data writes the 101 output values and, when the table type allows,
                        // the 101 input values, then reports the byte count the device
                        // acknowledged.
                        send_data();

                        // The device sends the line done after storing the table; anything else is
                        // reported as failure 1.
                        if (serialPort1.ReadLine() == "done")
                        {
                            // verify is set before read_cal so receive_data compares instead of
                            // loading. It also keeps read_cal from clearing textBox2, which
                            // preserves this log.
                            verify = 1;
                            clear_buffers();

                            if (comboBox3.Text == "Primary") { textBox2.AppendText("New primary MAF table loaded \r\n"); }
                            if (comboBox3.Text == "Secondary") { textBox2.AppendText("New secondary MAF table loaded \r\n"); }
                            if (comboBox3.Text == "Output") { textBox2.AppendText("New Output Signal calibration table loaded \r\n"); }
                            if (comboBox3.Text == "Copy to All") { textBox2.AppendText("Primary, Secondary and Output tables loaded with identical values \r\n"); }
                            // Index 3 is Copy to All, for which read_cal prints its own per-table
                            // Verifying lines.
                            if (comboBox3.SelectedIndex != 3)
                            {
                                textBox2.AppendText("Verifying \r\n");
                            }
                            // read_cal reopens the port if needed, reads back the selected table
                            // or tables, and leaves error at the mismatch count from receive_data.
                            read_cal();
                            // error stays 0 only if every compared value matched and no read
                            // failed.
                            if (error == 0)
                            {
                                textBox2.AppendText("Success! \r\n");
                                textBox2.ForeColor = Color.Black;
                            }


                            serialPort1.Close();
                            verify = 0;
                        }
                        else
                        {
                            clear_buffers();
                            textBox2.BackColor = System.Drawing.Color.LightPink;
                            textBox2.AppendText("Data transfer failed-1 \r\n");
                        }
                    }
                    else
                    {
                        clear_buffers();
                        textBox2.BackColor = System.Drawing.Color.LightPink;
                        textBox2.AppendText("Data transfer failed-2 \r\n");
                    }
                }

                catch (Exception exception)
                {
                    // On any exception the shared flags are reset, so a later read_cal starts in
                    // load mode with no carried error count.
                    error = 0;
                    verify = 0;
                    clear_buffers();

                    MessageBox.Show("No response from device or communication error. " +
                        exception.Message, "E10", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    serialPort1.Close();
                }
               
            }
        }

        /// <summary>
        /// Discards both the receive and transmit buffers. It is called before each command so that
        /// the next read lines up with the reply to that command.
        /// </summary>
        private void clear_buffers()
        {
            serialPort1.DiscardInBuffer();
            serialPort1.DiscardOutBuffer();
        }

        /// <summary>
        /// Sends the grid to the device as 16-bit values, low byte first. Column 1 is multiplied by
        /// 10 and truncated, so 12.34 becomes 123 and goes out as 0x7B, 0x00. Column 0 follows as
        /// whole numbers only when the table type fits the selected table. The device then answers
        /// with a two-byte count, and 404 means both columns arrived. Errors are shown as E11 and
        /// not rethrown, so update_table still goes on to wait for done.
        /// </summary>
        private void send_data()
        {
            byte upper_byte = 0;
            byte lower_byte = 0;
            byte[] tx_byte = new byte[1];

            try
            {
                for (int i = 0; i < 101; i++)
                {
                    Int32 temp = (Int32)(Convert.ToDouble(dataGridView1.Rows[i].Cells[1].Value) * 10);
                    upper_byte = (byte)(temp >> 8);
                    lower_byte = (byte)(temp & 0xFF);

                    tx_byte[0] = lower_byte;

                    serialPort1.Write(tx_byte, 0, 1);
                    tx_byte[0] = upper_byte;

                    serialPort1.Write(tx_byte, 0, 1);
                }

                // Primary and Secondary (index below 2) follow input_table_type, Output (index 2)
                // follows output_table_type, and Copy to All (index 3) needs both types equal.
                // When no branch applies, only the 202 bytes of column 1 are sent.
                if ((input_table_type == 1 && comboBox3.SelectedIndex < 2)
                    || (output_table_type == 1 && comboBox3.SelectedIndex == 2)
                    || (output_table_type == 1 && input_table_type == 1 && comboBox3.SelectedIndex == 3))

                {
                    // Sends column 0 as unscaled integers in the same low-first byte order as
                    // column 1.
                    for (int i = 0; i < 101; i++)
                    {
                        Int32 temp = System.Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value);
                        upper_byte = (byte)(temp >> 8);
                        lower_byte = (byte)(temp & 0xFF);

                        tx_byte[0] = lower_byte;

                        serialPort1.Write(tx_byte, 0, 1);
                        tx_byte[0] = upper_byte;

                        serialPort1.Write(tx_byte, 0, 1);
                    }
                }

                // Same block for table type 2. A type cannot be both 1 and 2, so at most one of
                // the two column-0 blocks runs.
                if ((input_table_type == 2 && comboBox3.SelectedIndex < 2)
                    || (output_table_type == 2 && comboBox3.SelectedIndex == 2)
                    || (output_table_type == 2 && input_table_type == 2 && comboBox3.SelectedIndex == 3))

                {
                    for (int i = 0; i < 101; i++)
                    {
                        Int32 temp = System.Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value);
                        upper_byte = (byte)(temp >> 8);
                        lower_byte = (byte)(temp & 0xFF);

                        tx_byte[0] = lower_byte;

                        serialPort1.Write(tx_byte, 0, 1);
                        tx_byte[0] = upper_byte;

                        serialPort1.Write(tx_byte, 0, 1);
                    }
                }

                DateTime count_request = DateTime.Now;
                // Waits for the device's byte count, which arrives high byte first, the opposite
                // order from the table bytes sent above.
                do { } while (serialPort1.BytesToRead == 0 && (DateTime.Now - count_request).TotalMilliseconds < serialPort1.ReadTimeout);
                var byte_received = serialPort1.ReadByte();
                Int32 byte_received2 = serialPort1.ReadByte();
                // For example, 0x01 then 0x94 gives 404, which is 101 rows times 2 bytes times 2
                // columns.
                Int32 byte_received3 = byte_received << 8 | byte_received2;
                textBox2.AppendText(byte_received3 + " Bytes received by device \r\n");
                // A wrong count only adds a message here; the done/verify sequence in update_table
                // still decides the final result.
                if (byte_received3 != 404) { textBox2.AppendText("Table not updated due to data transfer error\r\n"); }
            }
            catch (Exception exc)
            {
                // Clears buffers after a failed transfer so leftover bytes are not taken as the
                // device's later replies.
                clear_buffers();
                MessageBox.Show("Error transferring data. " + exc.Message, "E11",
                     MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
        }

        /// <summary>
        /// Reads the table chosen in comboBox3 from the device through receive_data. Whether it
        /// loads the grid or compares against it depends on verify as set by the caller, except for
        /// Copy to All. Copy to All always compares all three tables in turn and then resets the
        /// scale boxes. Streaming, a missing port or a missing device all stop it before any
        /// command is sent, and it closes the port when done.
        /// </summary>
        private void read_cal()
        {
            if (DALRIREL_Device == 1)
            {
                textBox2.BackColor = System.Drawing.Color.White;
                if (stream == 1 || record == 1 || play == 1)
                {
                    textBox2.Text = "Stopping data streaming or playback before reading device settings.\r\n";
                    toolStripButton9.PerformClick();
                    return;
                }
                if (new_port == "")
                {
                    textBox1.Text = textBox2.Text =
                        "No serial ports were found or the device was disconnected \r\n";
                    return;
                }

                try
                {
                    // The log is cleared only for a plain read after the first one, and not while
                    // a mode-change notice is due to be printed by receive_data.
                    if ((verify == 0) && first_read == 1 && mode_changed == 0)
                    {

                        textBox2.Clear();
                    }

                    if (serialPort1.IsOpen == false)
                    {
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.BaudRate = baud_rate;
                        serialPort1.PortName = new_port;
                        serialPort1.Open();
                        do { } while (serialPort1.IsOpen != true);
                    }

                    // first_read is set after the clear check, so the very first read keeps
                    // whatever textBox2 already holds.
                    first_read = 1;
                    clear_buffers();

                    // Each single-table branch issues its command and leaves receive_data to wait
                    // for the full reply.
                    if (comboBox3.Text == "Primary")
                    {
                        serialPort1.Write("XGETCA1");
                        receive_data();
                    }
                    if (comboBox3.Text == "Secondary")
                    {
                        serialPort1.Write("XGETCA2");
                        receive_data();
                    }

                    if (comboBox3.Text == "Output")
                    {
                        serialPort1.Write("XGETCA3");
                        receive_data();
                    }


                    // Copy to All has no single table to load, so each of the three tables is only
                    // compared against the grid.
                    if (comboBox3.Text == "Copy to All")
                    {
                        clear_buffers();
                        textBox2.AppendText("Verifying Primary\r\n");
                        serialPort1.Write("XGETCA1");
                        // MAF names the table in any failure message. verify is set again before
                        // each read because receive_data resets it to 0 when it finishes.
                        MAF = 1;
                        verify = 1;
                        receive_data();

                        clear_buffers();
                        textBox2.AppendText("Verifying Secondary\r\n");
                        serialPort1.Write("XGETCA2");
                        MAF = 2;
                        verify = 1;
                        receive_data();

                        clear_buffers();
                        textBox2.AppendText("Verifying Output\r\n");
                        serialPort1.Write("XGETCA3");
                        MAF = 3;
                        verify = 1;
                        receive_data();
                        clear_buffers();
                        // After Copy to All, the scaled flag is cleared and the three scale boxes
                        // go back to 1.0.
                        scaled = 0;
                        textBox3.Text = "1.0"; textBox6.Text = "1.0";
                        textBox7.Text = "1.0";
                    }

                    // The port is closed after every read, so each later command opens it again.
                    serialPort1.Close();
                }

                catch (Exception exc)
                {
                    // receive_data catches its own errors, so this handles failures in the open
                    // and write steps here.
                    clear_buffers();
                    serialPort1.Close();
                    MessageBox.Show("No response from device or communications error. " + exc.Message, "E12",
                         MessageBoxButtons.OK, MessageBoxIcon.Information);

                }
            }
            else
            {
                MessageBox.Show("No Mx2 device connected");
            }
        }

        /// <summary>
        /// Parses the device's table reply. First come 101 big-endian values of column 1, scaled by
        /// 10. Then, when the table type matches as in send_data, 101 unscaled values of column 0.
        /// With verify at 1, each value is compared with the grid and mismatches are counted in
        /// error and logged. With verify at 0, values go into the grid, or into file_save_path when
        /// send_dalrirel is 1, and then the trailer is read: mode, ignore-below value, and the
        /// optional input type, output type and dual-output bytes.
        /// </summary>
        private void receive_data()
        {
            double temp;
            Int32 upper_byte = 0;
            Int32 lower_byte = 0;
            Int32 recvd = 0;
            Int32 highlight = 0;
            // error is reset at the start of every call, so it only counts mismatches from this
            // read.
            error = 0;

            try
            {
                if (verify == 0)
                {
                    if (comboBox3.Text == "Primary") { textBox2.AppendText("Receiving current Primary MAF calibration from device \r\n"); }
                    if (comboBox3.Text == "Secondary") { textBox2.AppendText("Receiving current Secondary MAF calibration from device \r\n"); }
                    if (comboBox3.Text == "Output") { textBox2.AppendText("Receiving current Output Signal calibration from device \r\n"); }
                }
                // Block until at least 405 bytes have arrived: 101 two-byte output values make
                // 202, 101 two-byte input values make another 202, and one more byte is the mode.
                // A device that has sent less when ReadTimeout has passed ends the read in E13.
                DateTime table_request = DateTime.Now;
                do { } while (serialPort1.BytesToRead < 405 && (DateTime.Now - table_request).TotalMilliseconds < serialPort1.ReadTimeout);
                if (serialPort1.BytesToRead < 405) { throw new TimeoutException(); }
                // Each pass reads one table of 202 or 404 bytes. The trailer read afterwards is at
                // most six bytes (mode, two offset bytes, input type, output type, dual flag), so
                // more than six waiting bytes means table data remains.
                while (serialPort1.BytesToRead > 6)
                {
                    

                    for (int i = 0; i < 101; i++)
                    {
                        upper_byte = serialPort1.ReadByte();
                        lower_byte = serialPort1.ReadByte();
                        // Table values come high byte first: 0x04 then 0xD2 gives 1234, which is
                        // shown as 123.4.
                        recvd = upper_byte << 8 | lower_byte;

                        if (verify == 1)
                        {
                            // The expected value is scaled and truncated exactly as send_data
                            // does, so a value that was sent correctly compares equal.
                            if (recvd != (Int32)(Convert.ToDouble(dataGridView1.Rows[i].Cells[1].Value) * 10))
                            {
                                error++;

                                // highlight is local to this call, so the header and colour are
                                // set once per read, on the first mismatch only.
                                if (error > 0 && highlight == 0)
                                {
                                    highlight = 1;
                                    // A mismatch in column 1 colours the log light yellow;
                                    // mismatches in column 0 use light pink.
                                    textBox2.BackColor = System.Drawing.Color.LightYellow;
                                    if (comboBox3.SelectedIndex == 3)
                                    {
                                        if (MAF == 1) { textBox2.AppendText("Primary MAF table "); }
                                        if (MAF == 2) { textBox2.AppendText("Secondary MAF table "); }
                                        if (MAF == 3) { textBox2.AppendText("Output MAF table "); }
                                    }
                                    textBox2.AppendText("Verification failed! \r\n");
                                    textBox2.ForeColor = System.Drawing.Color.Black;
                                }
                                textBox2.AppendText("Error row " + i + "\r\n");
                                textBox2.AppendText(recvd.ToString() + "  " +
                                        ((Int32)(Convert.ToDouble(dataGridView1.Rows[i].Cells[1].Value) * 10)).ToString() + "\r\n");
                            }
                        }

                        else
                        {
                            // When send_dalrirel is 1, raw values are appended to file_save_path
                            // one per line, unscaled, instead of being shown in the grid.
                            if (send_dalrirel == 1)
                            {
                                File.AppendAllText(file_save_path, recvd + "\r\n");
                            }
                            else
                            {
                               
                                temp = recvd;
                                
                                // Dividing by 10 undoes the scaling that send_data applied, so
                                // 1234 becomes 123.4.
                                temp = temp / 10;
                                dataGridView1.Rows[i].Cells[1].Value = temp;
                            }
                        }
                    }

                    // This condition matches send_data, so column 0 is read only when the device
                    // sent it.
                    if ((input_table_type == 1 && comboBox3.SelectedIndex < 2) || (output_table_type == 1 && comboBox3.SelectedIndex == 2)
                        || (output_table_type == 1 && input_table_type == 1 && comboBox3.SelectedIndex == 3))
                    {

                        // error keeps the column 1 count, so a mismatch in either column stops
                        // update_table from reporting "Success!".
                        for (int i = 0; i < 101; i++)
                        {
                            upper_byte = serialPort1.ReadByte();
                            lower_byte = serialPort1.ReadByte();
                            recvd = upper_byte << 8 | lower_byte;

                            if (verify == 1)
                            {

                                // Column 0 is compared unscaled, since send_data sent it unscaled.
                                if (recvd != System.Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value))
                                {
                                    error++;

                                    if (error > 0 && highlight == 0)
                                    {
                                        highlight = 1;
                                        textBox2.BackColor = System.Drawing.Color.LightPink;
                                        if (comboBox3.SelectedIndex == 3)
                                        {
                                            if (MAF == 1) { textBox2.AppendText("Primary MAF table "); }
                                            if (MAF == 2) { textBox2.AppendText("Secondary MAF table "); }
                                            if (MAF == 3) { textBox2.AppendText("Output MAF table "); }
                                        }
                                        textBox2.AppendText("Verification failed! \r\n");
                                        textBox2.ForeColor = System.Drawing.Color.Black;
                                    }

                                    textBox2.AppendText("Error row " + i + "\r\n");
                                    textBox2.AppendText(recvd.ToString() + "  " 
                                        + dataGridView1.Rows[i].Cells[0].Value.ToString() + "\r\n");
                                }
                            }
                            else
                            {
                                // temp is a double, so a value such as 1234 is written to the file
                                // as 1234 with no decimal part.
                                temp = recvd;
                                if (send_dalrirel == 1)
                                {
                                    File.AppendAllText(file_save_path, temp + "\r\n");
                                }
                                else
                                {
                                    dataGridView1.Rows[i].Cells[0].Value = temp;
                                }
                            }
                        }
                    }

                    // Same block for table type 2; at most one of the two column-0 blocks runs in
                    // a call.
                    if ((input_table_type == 2 && comboBox3.SelectedIndex < 2)
                        || (output_table_type == 2 && comboBox3.SelectedIndex == 2)
                        || (output_table_type == 2 && input_table_type == 2 && comboBox3.SelectedIndex == 3))
                    {
                        for (int i = 0; i < 101; i++)
                        {
                            upper_byte = serialPort1.ReadByte();
                            lower_byte = serialPort1.ReadByte();
                            recvd = upper_byte << 8 | lower_byte;

                            if (verify == 1)
                            {

                                if (recvd != Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value))
                                {
                                    error++;

                                    if (error > 0 && highlight == 0)
                                    {
                                        highlight = 1;
                                        textBox2.BackColor = System.Drawing.Color.LightPink;
                                        if (comboBox3.SelectedIndex == 3)
                                        {
                                            if (MAF == 1) { textBox2.AppendText("Primary MAF table "); }
                                            if (MAF == 2) { textBox2.AppendText("Secondary MAF table "); }
                                            if (MAF == 3) { textBox2.AppendText("Output MAF table "); }
                                        }
                                        textBox2.AppendText("Verification failed! \r\n");
                                        textBox2.ForeColor = System.Drawing.Color.Black;
                                    }

                                    textBox2.AppendText("Error row " + i + "\r\n");
                                    textBox2.AppendText(recvd.ToString() + "  " 
                                        + Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value).ToString() + "\r\n");
                                }
                            }
                            else
                            {
                                if (send_dalrirel == 1)
                                {
                                    File.AppendAllText(file_save_path, recvd + "\r\n");
                                }
                                else
                                {
                                    temp = recvd;
                                    dataGridView1.Rows[i].Cells[0].Value = temp;
                                    
                                }
                            }
                        }
                    }
                }

                // The trailer is read only when loading; in compare mode the leftover bytes are
                // never read here.
                if (verify == 0)
                {
                    textBox2.BackColor = System.Drawing.Color.White;
                    mode = serialPort1.ReadByte();
                    // A device mode that differs from the displayed one updates the combo box and
                    // highlights it yellow, unless tuning is nonzero.
                    if (mode != toolStripComboBox1.SelectedIndex && tuning == 0)
                    {
                        toolStripComboBox1.BackColor = Color.Yellow;
                        toolStripComboBox1.SelectedIndex = mode;
                        textBox2.AppendText("Displayed Mode changed to match current calibration \r\n");

                    }
                    else
                    {
                        toolStripComboBox1.BackColor = Color.White;
                    }

                    textBox2.AppendText("Current Mode is " + toolStripComboBox1.Text + "\r\n");

                    // Unlike the table values, the ignore-below value comes low byte first,
                    // matching what update_table sends.
                    lower_byte = serialPort1.ReadByte();
                    upper_byte = serialPort1.ReadByte();
                    off_Hz = upper_byte << 8 | lower_byte;
                    

                    // The type bytes are read only if they have arrived, so input_table_type keeps
                    // its old value when the device sends none.
                    if (serialPort1.BytesToRead > 0)
                    {

                        input_table_type = serialPort1.ReadByte();
                 
                        if (input_table_type == 1)
                        {
                            textBox2.AppendText("Device is currrently loaded with frequency based input tables \r\n");
                            // The header and format of column 0 change only when an input table is
                            // selected; labels 3 and 4 change either way.
                            if (comboBox3.SelectedIndex < 2)
                            {
                                dataGridView1.Columns[0].HeaderText = "Frequency";
                                dataGridView1.Columns[0].DefaultCellStyle.Format = "0";
                                dataGridView1.Columns[0].DefaultCellStyle.NullValue = "0";
                                dataGridView1.Columns[0].ValueType = typeof(Int32);
                            }
                            label3.Text = "Hz"; label4.Text = "Hz";
                        }
                        else
                        {
                            textBox2.AppendText("Device is currrently loaded with voltage based input tables \r\n");
                            if (comboBox3.SelectedIndex < 2)
                            {
                                dataGridView1.Columns[0].HeaderText = "Millivolts";
                                dataGridView1.Columns[0].DefaultCellStyle.Format = "0";
                                dataGridView1.Columns[0].DefaultCellStyle.NullValue = "0";
                                dataGridView1.Columns[0].ValueType = typeof(Int32);
                            }
                            label3.Text = "mV"; label4.Text = "mV";
                        }
                    }

                    if (serialPort1.BytesToRead > 0)
                    {
                        output_table_type = serialPort1.ReadByte();
                        if (output_table_type == 1)
                        {
                            textBox2.AppendText("Device is currrently loaded with a frequency based output table \r\n");
                            // checkBox1 is hidden and disabled for a frequency output table and
                            // shown again for a voltage output table.
                            checkBox1.Enabled = false;
                            checkBox1.Visible = false;
                            if (comboBox3.SelectedIndex == 2)
                            {
                                dataGridView1.Columns[0].HeaderText = "Frequency";
                                dataGridView1.Columns[0].DefaultCellStyle.Format = "0";
                                dataGridView1.Columns[0].DefaultCellStyle.NullValue = "0";
                                dataGridView1.Columns[0].ValueType = typeof(Int32);
                            }
                            label2.Text = "Hz";
                        }
                        else
                        {
                            textBox2.AppendText("Device is currrently loaded with a voltage based output table \r\n");
                            // The dual-output byte is read only when one is waiting and firmware
                            // is above 11.
                            if (serialPort1.BytesToRead > 0 && firmware > 11)
                            {
                                // checkchanged is 1 only while this code sets checkBox1.Checked.
                                checkchanged = 1;
                                dual_out = serialPort1.ReadByte();
                                if(dual_out == 1)
                                {
                                    textBox2.AppendText("Dual or Extended Range voltage outputs enabled\r\n");
                                    checkBox1.Checked = true;
                                }
                                else
                                {
                                    checkBox1.Checked = false;
                                }
                                checkchanged = 0;
                            }

                            checkBox1.Enabled = true;
                            checkBox1.Visible = true;

                            if (comboBox3.SelectedIndex == 2)
                            {
                                dataGridView1.Columns[0].HeaderText = "Millivolts";
                                dataGridView1.Columns[0].DefaultCellStyle.Format = "0";
                                dataGridView1.Columns[0].DefaultCellStyle.NullValue = "0";
                                dataGridView1.Columns[0].ValueType = typeof(Int32);
                            }
                            label2.Text = "mV";
                        }
                    }

                    // In single MAF mode the toolstrip value shows 0 instead of the stored off_Hz.
                    if (mode == 1)
                    {
                        toolStripTextBox1.Text = "0";
                        textBox2.AppendText("Secondary MAF Ignore Below value not used in Single MAF mode \r\n");
                    }
                    else
                    {
                        toolStripTextBox1.Text = off_Hz.ToString();
                        if (input_table_type == 1)
                        {
                              textBox2.AppendText("Current Ignore Secondary Below value is " + off_Hz + " Hz\r\n");
                        }
                        else
                        {
                              textBox2.AppendText("Current Ignore Secondary Below value is " + off_Hz + " mV\r\n");
                        }
                    }

                    textBox2.AppendText("Currently programmed MAF tables displayed \r\n");
                    // The mode-change notice is printed once and then cleared, so the next read
                    // does not repeat it.
                    if (mode_changed == 1)
                    {
                        textBox2.AppendText("\r\n**Device operating mode was changed. Program new tables to device**\r\n");
                        mode_changed = 0;
                    }

                    clear_buffers();
                }

                // Reached only when the read succeeds, so every caller has to set verify again
                // before it wants another comparison.
                verify = 0;
            }

            catch (Exception exc)
            {
                verify = 0;
                // A read that failed is not a verified table.
                error++;
                clear_buffers();
                serialPort1.Close();
                MessageBox.Show( exc.Message, "E13",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }

        /// <summary>
        /// Responds to a new table selection. It clears column 2, sets comboBox2 to index 5 and
        /// resizes the layout for the chosen table. For Primary and Secondary it shows the scaling
        /// controls and resets them to 1.0; for Output and Copy to All the grid is narrowed and
        /// Column5 hidden. It then reads the table from the device, or refreshes the table from a
        /// file when view_file is 1.
        /// </summary>
        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[2].Value = null;
            }

            comboBox2.SelectedIndex = 5;

            

            if (comboBox3.Text == "Copy to All")
            {
                
                Column5.Visible = false;
                comboBox3.Size = new System.Drawing.Size(121, 24);
                comboBox2.Size = new System.Drawing.Size(232, 23);
                toolStrip1.Size = new System.Drawing.Size(232, 25);
                dataGridView1.Width = 232;
                textBox2.BackColor = System.Drawing.Color.White;
                label1.BackColor = System.Drawing.Color.LightCyan;
                // The type mismatch only triggers a warning; the Copy to All selection stays.
                if (input_table_type != output_table_type) { MessageBox.Show("Input and Output table types must be the same in order to write the same values to all tables. Both must be frequency based or both voltage based"); }

                if (scaled == 1)
                {
                    MessageBox.Show("Scaling can only be applied to Input tables. Select either a Primary or Secondary Input table for programming.");
                    // Going back to index3 raises this handler again for that selection.
                    comboBox3.SelectedIndex = index3;
                }

            }

            if (comboBox3.Text == "Primary")
            {
                textBox3.Visible = true;
                textBox6.Visible = true;
                textBox7.Visible = true;
                label5.Visible = true;
                label16.Visible = true;
                button2.Visible = true;
                button1.Visible = true;
                textBox3.Text = "1.0";
                textBox6.Text = "1.0";
                textBox7.Text = "1.0";
                comboBox3.Size = new System.Drawing.Size(188, 24);
                comboBox2.Size = new System.Drawing.Size(295, 23);
                toolStrip1.Size = new System.Drawing.Size(295, 25);
                dataGridView1.Width = 295;
                Column5.Visible = true;
                MAF = 1;
                label1.BackColor = System.Drawing.Color.LightGray;
            }

            if (comboBox3.Text == "Secondary")
            {
                textBox3.Visible = true;
                textBox6.Visible = true;
                textBox7.Visible = true;
                label5.Visible = true;
                label16.Visible = true;
                button2.Visible = true;
                button1.Visible = true;
                textBox3.Text = "1.0";
                textBox6.Text = "1.0";
                textBox7.Text = "1.0";
                comboBox3.Size = new System.Drawing.Size(188, 24);
                comboBox2.Size = new System.Drawing.Size(295, 23);
                toolStrip1.Size = new System.Drawing.Size(295, 25);
                dataGridView1.Width = 295;
                Column5.Visible = true;
                MAF = 2;
                label1.BackColor = System.Drawing.Color.Orange;
            }

            if (comboBox3.Text == "Output")
            {
                textBox6.Visible = false;
                textBox7.Visible = false;
                textBox3.Visible = false;
                label5.Visible = false;
                label16.Visible = false;
                button2.Visible = false;
                button1.Visible = false;
                Column5.Visible = false;
                comboBox3.Size = new System.Drawing.Size(121, 24);
                comboBox2.Size = new System.Drawing.Size(232, 23);
                toolStrip1.Size = new System.Drawing.Size(232, 25);
                dataGridView1.Width = 232;
                MAF = 3;
                label1.BackColor = System.Drawing.Color.White;
            }
            

            // Index 3 is excluded, so Copy to All never triggers a read; the other tables are read
            // only when a device is present and no file mode or stream is active.
            if (DALRIREL_Device == 1 && send_dalrirel == 0 && view_file == 0 && comboBox3.SelectedIndex < 3 && stream == 0)

            {
                read_cal();
            }

            if (view_file == 1)
            {
                refresh_table();
            }
        }

        /// <summary>
        /// The serial number is generated and then written straight to the device.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            generate_serial_number();
            write_serial();
        }


        /// <summary>
        /// Random.Next excludes its upper bound, so serial ranges from 11111111 to 99999998 and
        /// always has eight digits. Each digit becomes one nibble, first digit highest: "12345678"
        /// gives 0x12345678. That value is split into L0 = 0x78, L1 = 0x56, H0 = 0x34 and H1 =
        /// 0x12.
        /// </summary>
        private void generate_serial_number()
        {
            serial_binary = 0;
            serial = Convert.ToString(random.Next(11111111, 99999999));
            textBox4.Text = serial;
            UInt32[] temp = new UInt32[8];
            for (int i = 0; i < 8; i++)
            {
                temp[i] = UInt32.Parse(serial.Substring(i, 1));
                serial_binary |= temp[i] << ((7 - i) * 4);
            }
            serial_binary_L0 = (byte)(serial_binary & 0xFF);
            serial_binary_L1 = (byte)((serial_binary >> 8) & 0xFF);
            serial_binary_H0 = (byte)((serial_binary >> 16) & 0xFF);
            serial_binary_H1 = (byte)((serial_binary >> 24) & 0xFF);
        }

        /// <summary>
        /// Writes the serial number in textBox4 to the device. It sends XWRSERI, waits for Ready4,
        /// writes the text as a line, and shows the line the device sends back in label17. It sends
        /// the text, not the packed serial bytes.
        /// </summary>
        private void write_serial()
        {
            textBox1.Clear();
            if (new_port == "" || DALRIREL_Device == 0)
            {
                textBox1.Text = textBox2.Text =
                    "No serial ports were found or the device was disconnected \r\n";
                return;
            }

            try
            {

                if (serialPort1.IsOpen == false)
                {
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    textBox1.AppendText("Connecting on " + new_port + "\r\n");
                }

                clear_buffers();
                serialPort1.Write("XWRSERI");

                // The command has already been sent at this point; the empty check only decides
                // whether the number follows.
                if (textBox4.Text != "")
                {
                    if (serialPort1.ReadLine() == "Ready4")
                    {
                        clear_buffers();
                        textBox1.AppendText("Writing new serial number \r\n");
                        serialPort1.WriteLine(textBox4.Text);
                        textBox1.AppendText("Reading new serial number \r\n");
                        label17.Text = serialPort1.ReadLine();
                        clear_buffers();
                    }
                }
                else
                {
                    textBox1.Clear();
                    textBox1.AppendText("No serial number entered \r\n");
                }

                serialPort1.Close();
            }

            catch (Exception exc)
            {
                serialPort1.Close();
                MessageBox.Show( exc.Message, "E14",
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Reads the device ID line with XGETSER and looks it up in the first list_length entries
        /// of ser_list. The index where it is found chooses hardware and device_type. An ID that is
        /// not in the list is reported as invalid.
        /// </summary>
        private void get_serial()
        {
            if (DALRIREL_Device == 1)
            {
                Int32 temp2 = 0;
                textBox1.Clear();
                if (new_port == "" || DALRIREL_Device == 0)
                {
                    textBox1.Text = textBox2.Text =
                        "No serial ports were found or the device was disconnected \r\n";
                    return;
                }

                try
                {
                    if (serialPort1.IsOpen == false)
                    {
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.BaudRate = baud_rate;
                        serialPort1.PortName = new_port;
                        serialPort1.Open();
                        do { } while (serialPort1.IsOpen != true);
                    }


                    textBox4.Clear();
                    textBox5.Clear();
                    clear_buffers();

                    textBox1.AppendText("Requesting serial number \r\n");
                    serialPort1.Write("XGETSER");
                    serial_num = serialPort1.ReadLine();
                    clear_buffers();
                    serialPort1.Close();
                    label17.Visible = true;
                    label17.Text = "Device ID number is " + serial_num;
                    textBox2.AppendText("Device ID number is " + serial_num + "\r\n");

                    // The search stops at the first match; if none matches, serial_number_position
                    // keeps whatever value it had before.
                    for (int i = 0; i < list_length; i++)
                    {
                        if (ser_list[i] == serial_num)
                        {
                            temp2 = 1;
                            serial_number_position = i;
                            break;
                        }
                    }
                    // Position ranges map to revisions: 0 to 54 is V1, 55 to 60 is V2, 61 to 73 is
                    // V3, 74 to 82 is V4, and 83 or more is V5. For example, position 60 gives
                    // hardware 2.
                    if (serial_number_position < 55)
                    {
                        hardware = 1;
                        device_type = "V1";
                    }
                    if (serial_number_position > 54 && serial_number_position < 61)
                    {
                        hardware = 2;
                        device_type = "V2";
                    }
                    if (serial_number_position > 60 && serial_number_position < 74)
                    {
                        hardware = 3;
                        device_type = "V3";
                    }
                    if (serial_number_position > 73 && serial_number_position < 83)
                    {
                        hardware = 4;
                        device_type = "V4";
                    }
                    if (serial_number_position > 82)
                    {
                        hardware = 5;
                        device_type = "V5";
                    }

                    if (temp2 == 0)
                    {
                        textBox2.AppendText("\r\n" + serial_num + " is not a valid unit ID number\r\nIs this a DALRIREL Mx2 device?\r\n");
                        textBox1.AppendText("\r\n" + serial_num + " is not a valid unit ID number\r\nIs this a DALRIREL Mx2 device?\r\n");
                    }
                }
                
                catch (Exception exc)
                {
                    // The port is closed only if it is open, so an exception raised while opening
                    // it falls straight through to the message.
                    if (serialPort1.IsOpen == true) { serialPort1.Close(); }
                    MessageBox.Show( exc.Message, "E15",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                } 
            }
            else
            {
                MessageBox.Show("No Mx2 device connected");
            }
        }
    }

    
}
