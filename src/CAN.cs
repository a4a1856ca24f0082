using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TorbeZa
{
    /// <summary>
    /// CAN tools. Requests to the car's ECU go out through the Mx2 module: each button sets the
    /// flags Form1's receive code reads, then calls form1.establish_comm(), and Form1 sends the
    /// request once the ECU has answered.
    /// </summary>
    public partial class CAN : Form
    {
        public int get_dtc = 0;
        public int scan_decode = 0;
        public int stream_can_data = 0;
        public int send_complete = 0;
        public int max_loops = 0;
        public int OBD = 0;
        public int scan = 0;
        public int clear_dtc = 0;
        public int clear_dtc_toy = 0;
        public int PID = 0;
        public int merc = 0;
        public int clicked_to_stop = 0;
        public int usb_disconnect = 0;
        public int extended = 0;
        public int single = 0;
        public bool custom_frame = false;
        public byte ID_H1 = 0;
        public byte ID_H2 = 0;
        public byte ID_L1 = 0;
        public byte ID_L2 = 0;
        public string vin_string = "";

        public CAN()
        {
            InitializeComponent();
            Mercury_marine.form4 = new Mercury_marine();
        }

        /// <summary>
        /// Starts a new request: the loop count goes back to 0 before the first frame is sent.
        /// </summary>
        public void custom()
        {
            send_complete = 0;
            custom2();
        }

        /// <summary>
        /// Sends one request frame. The request ID comes from syncTextBox1 as 32 bits, high byte
        /// first, and the 8 data bytes from textBox1, padded with 00. While trouble codes are
        /// being read, get_dtc picks the mode instead: 1 pending (07), 2 current (03), 0
        /// permanent (0A).
        /// </summary>
        public void custom2()
        {
            try
            {
                send_complete++;
                uint id = Convert.ToUInt32(syncTextBox1.Text, 16);
                Form1.form1.address_H1 = (byte)(id >> 24);
                Form1.form1.address_H2 = (byte)(id >> 16);
                Form1.form1.address_L1 = (byte)(id >> 8);
                Form1.form1.address_L2 = (byte)id;

                string[] frame = textBox1.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (Form1.form1.dtc_decode == 1)
                {
                    if (get_dtc == 1) { frame = new string[] { "01", "07" }; }
                    if (get_dtc == 2) { frame = new string[] { "01", "03" }; }
                    if (get_dtc == 0) { frame = new string[] { "01", "0A" }; }
                }

                Array.Clear(Form1.form1.CAN_data, 0, Form1.form1.CAN_data.Length);
                for (int i = 0; i < frame.Length && i < 8; i++)
                {
                    Form1.form1.CAN_data[i] = Convert.ToByte(frame[i], 16);
                }
                Form1.form1.num_bytes = 8;
                Form1.form1.custom_CAN();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "E61", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Builds vin_string from the bytes Form1 collected in vin_data. The first frame carries
        /// 5 framing bytes (length and 49 02 01) and every later frame starts with its sequence
        /// byte, at indexes 8, 16 and so on.
        /// </summary>
        public void convert_vin()
        {
            try
            {
                vin_string = "";
                for (int i = 5; i < Form1.form1.vin_index && vin_string.Length < 17; i++)
                {
                    if (i % 8 != 0)
                    {
                        vin_string += (char)Convert.ToByte(Form1.form1.vin_data[i], 16);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "E62", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Shows a Mode 01 answer (41 PID A B ..) from Form1.received_CAN_data with the SAE J1979
        /// scaling of each PID the scan list offers. Other frames are passed over.
        /// </summary>
        public void decode_data()
        {
            try
            {
                List<string> data = Form1.form1.received_CAN_data;
                if (data.Count < 4 || data[1] != "41")
                {
                    return;
                }
                int a = Convert.ToInt32(data[3], 16);
                int b = (data.Count > 4) ? Convert.ToInt32(data[4], 16) : 0;
                string name;
                double value;
                string unit;
                switch (Convert.ToInt32(data[2], 16))
                {
                    case 0x04: name = "Engine load"; value = a * 100.0 / 255; unit = "%"; break;
                    case 0x05: name = "Coolant temperature"; value = a - 40; unit = "°C"; break;
                    case 0x06: name = "Short term fuel trim B1"; value = (a - 128) * 100.0 / 128; unit = "%"; break;
                    case 0x07: name = "Long term fuel trim B1"; value = (a - 128) * 100.0 / 128; unit = "%"; break;
                    case 0x08: name = "Short term fuel trim B2"; value = (a - 128) * 100.0 / 128; unit = "%"; break;
                    case 0x09: name = "Long term fuel trim B2"; value = (a - 128) * 100.0 / 128; unit = "%"; break;
                    case 0x0B: name = "Manifold pressure"; value = a; unit = "kPa"; break;
                    case 0x0C: name = "Engine speed"; value = ((a * 256) + b) / 4.0; unit = "rpm"; break;
                    case 0x0D: name = "Vehicle speed"; value = a; unit = "km/h"; break;
                    case 0x0E: name = "Timing advance"; value = (a / 2.0) - 64; unit = "°"; break;
                    case 0x0F: name = "Intake air temperature"; value = a - 40; unit = "°C"; break;
                    case 0x10: name = "MAF air flow"; value = ((a * 256) + b) / 100.0; unit = "g/s"; break;
                    case 0x11: name = "Throttle position"; value = a * 100.0 / 255; unit = "%"; break;
                    case 0x44: name = "Commanded lambda"; value = ((a * 256) + b) * 2.0 / 65536; unit = "λ"; break;
                    default: return;
                }
                textBox4.AppendText(name + " = " + value.ToString("0.##") + " " + unit + "\r\n");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "E63", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Shows the pending, current and permanent trouble codes Form1 collected as hex byte
        /// pairs. The two top bits of the first byte give the letter (P, C, B, U), the rest the
        /// digits, so 03 00 is P0300 and C1 23 is U0123.
        /// </summary>
        public void decode_dtc()
        {
            textBox4.AppendText("\r\nPending DTCs\r\n" + dtc_codes(Form1.form1.dtc_pending_list));
            textBox4.AppendText("\r\nCurrent DTCs\r\n" + dtc_codes(Form1.form1.dtc_current_list));
            textBox4.AppendText("\r\nPermanent DTCs\r\n" + dtc_codes(Form1.form1.dtc_permanent_list));
        }

        private string dtc_codes(List<string> dtc_list)
        {
            string codes = "";
            for (int i = 0; i + 1 < dtc_list.Count; i += 2)
            {
                // 00 00 pads the last frame and is no code.
                if (dtc_list[i] == "00" && dtc_list[i + 1] == "00")
                {
                    continue;
                }
                int first = Convert.ToInt32(dtc_list[i], 16);
                codes += "PCBU"[first >> 6] + ((first >> 4) & 3).ToString() + (first & 0xF).ToString("X") + dtc_list[i + 1] + "\r\n";
            }
            if (codes == "")
            {
                codes = "No codes\r\n";
            }
            return codes;
        }

        /// <summary>
        /// Reads all trouble codes again after they were cleared.
        /// </summary>
        public void get_all_DTC()
        {
            get_dtc = 1;
            Form1.form1.dtc_decode = 1;
            Form1.form1.dtc_pending_list.Clear();
            Form1.form1.dtc_current_list.Clear();
            Form1.form1.dtc_permanent_list.Clear();
            max_loops = 3;
            textBox4.AppendText("\r\nPending DTC Data\r\n");
            custom();
        }

        public void merc_data_display()
        {
            Mercury_marine.form4.textBox1.AppendText(Form1.form1.data_line + "\r\n");
        }

        public void stop_stream_CAN()
        {
            stream_can_data = 0;
            button7.Text = "Start Stream";
            Form1.form1.end_CAN();
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            Form1.form1.set_can_kps();
        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox3.Checked)
            {
                extended = 1;
                Form1.form1.extended_CAN();
            }
            else
            {
                extended = 0;
                Form1.form1.standard_CAN();
            }
        }

        private void checkBox6_CheckedChanged(object sender, EventArgs e)
        {
            Form1.form1.termination_resistor();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Form1.form1.establish_comm();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Form1.form1.vin = 1;
            Form1.form1.vin_index = 0;
            textBox1.Text = "02 09 02";
            max_loops = 1;
            Form1.form1.establish_comm();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            get_dtc = 1;
            max_loops = 3;
            textBox4.AppendText("Pending DTC Data\r\n");
            Form1.form1.establish_comm();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            clear_dtc = 1;
            textBox1.Text = "01 04";
            max_loops = 1;
            Form1.form1.establish_comm();
        }

        private void button5_Click(object sender, EventArgs e)
        {
            if (checkedListBox1.SelectedItem == null)
            {
                return;
            }
            PID = Convert.ToInt32(checkedListBox1.SelectedItem.ToString().Substring(0, 2), 16);
            textBox1.Text = "02 01 " + PID.ToString("X2");
            max_loops = 1;
            Form1.form1.establish_comm();
        }

        private void button6_Click(object sender, EventArgs e)
        {
            custom_frame = true;
            max_loops = (int)numericUpDown1.Value;
            Form1.form1.establish_comm();
        }

        private void button7_Click(object sender, EventArgs e)
        {
            try
            {
                if (button7.Text == "Start Stream")
                {
                    // An empty filter ID box streams every frame on the bus.
                    Form1.form1.filtered = 0;
                    if (textBox15.Text != "")
                    {
                        uint id = Convert.ToUInt32(textBox15.Text, 16);
                        ID_H1 = (byte)(id >> 24);
                        ID_H2 = (byte)(id >> 16);
                        ID_L1 = (byte)(id >> 8);
                        ID_L2 = (byte)id;
                        Form1.form1.filtered = 1;
                    }
                    Form1.form1.data_lines.Clear();
                    Form1.form1.data_lines_count_old = 0;
                    stream_can_data = 1;
                    button7.Text = "End Stream";
                    Form1.form1.establish_comm();
                }
                else
                {
                    clicked_to_stop = 1;
                    stop_stream_CAN();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "E64", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void button8_Click(object sender, EventArgs e)
        {
            if (button8.Text == "Start Scan")
            {
                button8.Text = "Stop Scan";
                scan = 1;
                Form1.form1.establish_comm();
            }
            else
            {
                button8.Text = "Start Scan";
                Form1.form1.end_CAN();
            }
        }

        private void button9_Click(object sender, EventArgs e)
        {
            Form1.form1.throttle_reset = 1;
            textBox1.Text = "01 04";
            max_loops = 1;
            Form1.form1.establish_comm();
        }

        private void button10_Click(object sender, EventArgs e)
        {
            Form1.form1.full_reset = 1;
            Form1.form1.toyota_reset_all();
        }

        private void button11_Click(object sender, EventArgs e)
        {
            Form1.form1.fuel_pressure();
        }

        private void button12_Click(object sender, EventArgs e)
        {
            Form1.form1.can_status_report();
        }

        private void button13_Click(object sender, EventArgs e)
        {
            if (Mercury_marine.form4.IsDisposed)
            {
                Mercury_marine.form4 = new Mercury_marine();
            }
            Mercury_marine.form4.Show();
        }
    }
}
