/*
 * Form event handlers and serial-port routines that email a chosen log file, switch device modes,
 * read and clear stored faults, and run a CAN session through the attached device. Most device
 * actions follow one pattern: open serialPort1 with baud_rate and new_port if it is closed, call
 * clear_buffers, write a seven-character command, and often read a one-line reply. A CAN session
 * starts when establish_comm sends its command and sets listen_CAN. Received frame tokens are then
 * fed one per call to get_received_can_data, which assembles frames. On the first expected reply
 * it sets can_com and starts whichever request form2 has flagged, such as a PID scan, a stream, a
 * DTC read, a VIN read or a reset. end_CAN clears those shared flags and closes the session.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace TorbeZa
{
	public partial class Form1 : Form
	{
		/// <summary>
		/// Lets the user choose a saved log file and emails it on a worker task. Does nothing while
		/// stream is nonzero.
		/// </summary>
		private void send_log_file()
		{
			if (stream != 0)
			{
				return;
			}

			try
			{
				get_file();
				// get_file sets no_file to 1 when the dialog is cancelled, which ends the action
				// here.
				if (no_file != 0)
				{
					return;
				}

				// The serial number goes into the email body; with no device connected, a fixed
				// label is used instead.
				if (DALRIREL_Device == 1)
				{
					get_serial();
				}
				else
				{
					serial_num = "DISCONNE";
				}

				textBox2.Text = "Sending previously saved log file to Example Tuning Support.\r\n";
				// The continuation runs on the UI thread so the message box has an owner. It
				// appears only when sending succeeded, because email_log_file passes its errors on.
				Task.Factory.StartNew(email_log_file).ContinueWith(delegate (Task t)
				{
					return MessageBox.Show("File Sent");
				}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
			}
			catch (Exception ex)
			{
				_ = MessageBox.Show(ex.Message, "E32", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Attaches log_file to a message, sends it over SMTP on port 587 with SSL, then disposes
		/// the message. It runs on a worker task, so the error box is shown from that thread before
		/// the exception is rethrown.
		/// </summary>
		private void email_log_file()
		{
			MailMessage mailMessage = null;
			try
			{
				// Attachment opens the file, so a bad path throws before the message exists, and
				// mailMessage is still null in the catch.
				var data = new Attachment(log_file);
				var from = new MailAddress("logs@vendor.example");
				var to = new MailAddress("support@vendor.example");
				mailMessage = new MailMessage(from, to)
				{
					Subject = "Mx2 log file",
					Body = "Mx2 log file\r\nFrom Device ID " + serial_num + "\r\n"
				};
				mailMessage.Attachments.Add(data);
				var smtpClient = new SmtpClient("smtp.gmail.com", 587)
				{
					UseDefaultCredentials = false,
					Credentials = new NetworkCredential("<SMTP_USER>", "<SMTP_PASSWORD>"),
					EnableSsl = true
				};
				// Send blocks the worker task until the server accepts the message or throws.
				smtpClient.Send(mailMessage);
				mailMessage.Dispose();
			}
			catch (Exception ex)
			{
				// Disposing the message releases the log file it attached.
				if (mailMessage != null)
				{
					mailMessage.Dispose();
				}
				_ = MessageBox.Show("Unable to send email. Are you using a VPN?\r\n " + ex.Message, "E33", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				throw;
			}
		}

		/// <summary>
		/// The upload runs only when no stream is active.
		/// </summary>
		private void toolStripMenuItem1_Click(object sender, EventArgs e)
		{
			if (stream == 0)
			{
				send_to_dalrirel();
			}
		}

		private void toolStripMenuItem3_Click(object sender, EventArgs e)
		{
			send_log_file();
		}

		/// <summary>
		/// On OK the chosen path goes into log_file; otherwise no_file is set to 1 and the user is
		/// told.
		/// </summary>
		private void get_file()
		{
			var openFileDialog = new OpenFileDialog()
			{
				InitialDirectory = "c:\\",
				Filter = "TRPLOG|*.trplog",
				FilterIndex = 2,
				RestoreDirectory = true
			};
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				log_file = openFileDialog.FileName;
				return;
			}

			no_file = 1;
			_ = MessageBox.Show("No file was selected");
		}

		private void toolStripSplitButton1_ButtonClick(object sender, EventArgs e)
		{
			// play_from_file is cleared before playback starts.
			play_from_file = 0;
			playback();
		}

		/// <summary>
		/// Flips the device between two display commands, using actual to record which one was sent
		/// last. The one-line reply goes to textBox2 and the port is closed. Ignored without a
		/// device or while streaming.
		/// </summary>
		private void label6_Click(object sender, EventArgs e)
		{
			if (DALRIREL_Device != 1 || stream != 0)
			{
				return;
			}

			try
			{
				if (!serialPort1.IsOpen)
				{
					serialPort1.ReadTimeout = 3000;
					serialPort1.WriteTimeout = 2000;
					serialPort1.BaudRate = baud_rate;
					serialPort1.PortName = new_port;
					serialPort1.Open();
					do
					{
					}
					while (!serialPort1.IsOpen);
				}

				clear_buffers();
				// actual 1 sends XCALCHZ and sets actual to 0; actual 0 sends XACTUAL and sets it
				// to 1, so each click sends the other command.
				if (actual == 1)
				{
					serialPort1.Write("XCALCHZ");
					actual = 0;
				}
				else
				{
					serialPort1.Write("XACTUAL");
					actual = 1;
				}

				// ReadLine waits up to the 3000 ms ReadTimeout; a timeout throws into the catch
				// before Close runs.
				textBox2.Text = serialPort1.ReadLine();
				serialPort1.Close();
			}
			catch (Exception ex)
			{
				_ = MessageBox.Show(ex.Message, "E34", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// When the X view of a chart with more than 200 g/sec points changes, the secondary Y axis
		/// is rescaled to the largest g/sec value among 199 positions from the view start. Points
		/// are looked up on a 0.05 X grid.
		/// </summary>
		private void chart1_AxisViewChanged_1(object sender, ViewEventArgs e)
		{
			try
			{
				if (chart1.Series["g/sec"].Points.Count > 200 && e.Axis.AxisName == AxisName.X)
				{
					double num = 0.0;
					// The view start times 20, rounded, gives the first grid index. Example:
					// ViewMinimum 12.3 gives (int)246.5 = 246, so indexes 246 to 444 are scanned,
					// covering X 12.3 to 22.2.
					double num2 = (int)((chart1.ChartAreas[0].AxisX.ScaleView.ViewMinimum * 20.0) + 0.5);
					double num3 = num2 + 199.0;
					int num4 = (int)num2;
					while (num3 > num4)
					{
						// FindByValue needs an exact X match; positions with no point return null
						// and are skipped.
						point7 = chart1.Series["g/sec"].Points.FindByValue(num4 * 0.05, "X");
						if (point7 != null)
						{
							flow_new = point7.YValues[0];
							if (flow_new > num)
							{
								num = flow_new;
							}
						}

						num4++;
					}

					// Twice the peak plus 5; a peak of 40 gives 85, and if no point matched the
					// maximum becomes 5.
					chart1.ChartAreas[0].AxisY2.Maximum = (num * 2.0) + 5.0;
				}
			}
			catch (Exception ex)
			{
				_ = MessageBox.Show(ex.Message, "E35", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			scale_by_factor();
		}

		/// <summary>
		/// A value the grid can't convert in the first column is reset to 1 and the user is told
		/// whole numbers are required. Errors in other columns get no handling here.
		/// </summary>
		private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			if (dataGridView1.CurrentCell.ColumnIndex == 0)
			{
				dataGridView1.CurrentCell.Value = 1;
				dataGridView1.RefreshEdit();
				_ = MessageBox.Show("Enter numeric values without decimals in all Frequency or Voltage cells");
			}
		}

		/// <summary>
		/// RowIndex -1 means the header itself was double-clicked. Only the first column, with a
		/// device connected, changes the MAF type for the table chosen in comboBox3. Index 0
		/// changes the input type and index 2 the output type; any other index changes neither, but
		/// read_cal still runs after the half-second pause.
		/// </summary>
		private void dataGridView1_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			textBox2.BackColor = Color.White;
			if (DALRIREL_Device == 1 && e.RowIndex == -1 && e.ColumnIndex == 0)
			{
				if (comboBox3.SelectedIndex == 0)
				{
					change_input_maf_type();
				}

				if (comboBox3.SelectedIndex == 2)
				{
					change_output_maf_type();
				}

				mode_changed = 1;
				Thread.Sleep(500);
				read_cal();
			}
		}

		/// <summary>
		/// Sends the dual or single output command that matches the check box and shows the reply.
		/// checkchanged blocks re-entry. Unchecking the box in the catch raises this event again;
		/// with checkchanged still 1, that nested call only resets it to 0, so no second command is
		/// sent.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if (DALRIREL_Device == 1 && checkchanged == 0)
			{
				checkchanged = 1;
				// dual_out mirrors the box: 1 when checked, 0 when not.
				dual_out = checkBox1.Checked ? 1 : 0;
				try
				{
					if (!serialPort1.IsOpen)
					{
						serialPort1.ReadTimeout = 3000;
						serialPort1.WriteTimeout = 2000;
						serialPort1.BaudRate = baud_rate;
						serialPort1.PortName = new_port;
						serialPort1.Open();
						do
						{
						}
						while (!serialPort1.IsOpen);
					}

					clear_buffers();
					if (dual_out == 1)
					{
						serialPort1.Write("XTWOOUT");
					}
					else
					{
						serialPort1.Write("XONEOUT");
					}

					textBox2.Clear();
					textBox2.AppendText(serialPort1.ReadLine() + "\r\n\r\n");
					checkchanged = 0;
				}
				catch (Exception ex)
				{
					_ = MessageBox.Show("Dual voltage based outputs may not be available in this device or firmware version.\n" + ex.Message, "Single/Dual Voltage Outputs", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					textBox2.Clear();
					// If the failed command was XONEOUT, the box is already unchecked, so
					// checkchanged stays 1 and the next toggle only resets it.
					if (checkBox1.Checked)
					{
						checkBox1.Checked = false;
						checkchanged = 0;
					}
				}
			}
			else
			{
				checkchanged = 0;
			}
		}

		private void toolStripSplitButton3_ButtonClick(object sender, EventArgs e)
		{
			fault_report();
		}

		/// <summary>
		/// Reads the stored fault code and shows it. The fault button turns green for zero and red
		/// otherwise, and one line is listed for each known set bit. Bits 2, 4, 8, 16, 32 and 64
		/// are decoded; bit 1 and higher bits have no message. Example: reply "36" is 32 plus 4, so
		/// it lists primary input high and lost primary frequency, and the button turns red.
		/// </summary>
		private void fault_report()
		{
			var s = "";
			if (DALRIREL_Device != 1)
			{
				return;
			}

			try
			{
				// first_run 1 means an earlier report ran, so its text is cleared. clear_faults
				// sets first_run to 0 so its own output stays above the new report.
				if (first_run == 1)
				{
					textBox2.Clear();
				}

				if (!serialPort1.IsOpen)
				{
					serialPort1.ReadTimeout = 3000;
					serialPort1.WriteTimeout = 2000;
					serialPort1.BaudRate = baud_rate;
					serialPort1.PortName = new_port;
					serialPort1.Open();
					do
					{
					}
					while (!serialPort1.IsOpen);
				}

				clear_buffers();
				serialPort1.Write("XFAULTS");
				s = serialPort1.ReadLine();
				textBox2.AppendText("\r\nDTC code " + s + "\r\n");
				// int.Parse throws on a non-numeric reply, which goes to the catch after the "DTC
				// code" line has already been shown.
				int num = int.Parse(s);
				serialPort1.Close();
				if (num == 0)
				{
					textBox2.AppendText("There are no stored faults\r\n");
					toolStripSplitButton3.BackColor = Color.Lime;
					toolStripSplitButton3.BackgroundImage = Properties.Resources.Green_Square;
					toolStripSplitButton3.ForeColor = Color.Black;
				}
				else
				{
					toolStripSplitButton3.BackColor = Color.Red;
					toolStripSplitButton3.BackgroundImage = Properties.Resources.Red_Square;
					toolStripSplitButton3.ForeColor = Color.White;
				}

				if ((num & 2) == 2)
				{
					textBox2.AppendText("Primary MAF voltage input low\r\n");
				}

				if ((num & 4) == 4)
				{
					textBox2.AppendText("Primary MAF voltage input high\r\n");
				}

				if ((num & 8) == 8)
				{
					textBox2.AppendText("Secondary MAF voltage input low\r\n");
				}

				if ((num & 16) == 16)
				{
					textBox2.AppendText("Secondary MAF voltage input high\r\n");
				}

				if ((num & 32) == 32)
				{
					textBox2.AppendText("Lost Primary MAF frequency signal\r\n");
				}

				if ((num & 64) == 64)
				{
					textBox2.AppendText("Lost Secondary MAF frequency signal\r\n");
				}

				textBox2.AppendText("\r\n");
				first_run = 1;
			}
			catch (Exception ex)
			{
				_ = MessageBox.Show("Feature may not be available in this firmware version\r\n" + ex.Message, "Stored faults report", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				if (serialPort1.IsOpen)
				{
					serialPort1.Close();
				}
			}
		}

		private void toolStripMenuItem2_Click(object sender, EventArgs e)
		{
			clear_faults();
		}

		/// <summary>
		/// Sends the clear command and shows the reply, then sets the fault button green. After 500
		/// ms it reruns fault_report with first_run 0, so the fresh report is appended rather than
		/// replacing the text. The port is left open for fault_report, which closes it.
		/// </summary>
		private void clear_faults()
		{
			if (DALRIREL_Device != 1)
			{
				return;
			}

			try
			{
				textBox2.Clear();
				if (!serialPort1.IsOpen)
				{
					serialPort1.ReadTimeout = 3000;
					serialPort1.WriteTimeout = 2000;
					serialPort1.BaudRate = baud_rate;
					serialPort1.PortName = new_port;
					serialPort1.Open();
					do
					{
					}
					while (!serialPort1.IsOpen);
				}

				clear_buffers();
				serialPort1.Write("XCLRFLT");
				textBox2.AppendText(serialPort1.ReadLine() + "\r\n");
				toolStripSplitButton3.BackColor = Color.Lime;
				toolStripSplitButton3.BackgroundImage = Properties.Resources.Green_Square;
				toolStripSplitButton3.ForeColor = Color.Black;

				textBox2.AppendText("Checking for current faults\r\n");
				first_run = 0;
				Thread.Sleep(500);
				fault_report();
			}
			catch (Exception ex)
			{
				if (serialPort1.IsOpen)
				{
					serialPort1.Close();
				}

				_ = MessageBox.Show(ex.Message, "E37", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Configures and opens the port the same way as the handlers. Buffers are cleared only
		/// when this call opened the port.
		/// </summary>
		private void open_port()
		{
			if (!serialPort1.IsOpen)
			{
				serialPort1.ReadTimeout = 3000;
				serialPort1.WriteTimeout = 2000;
				serialPort1.BaudRate = baud_rate;
				serialPort1.PortName = new_port;
				serialPort1.Open();
				do
				{
				}
				while (!serialPort1.IsOpen);
				clear_buffers();
			}
		}

		public void send_Maf_factors()
		{
		}

		/// <summary>
		/// Works only for V4 or V5 devices. Resets the frame counters and session flags, sends the
		/// CAN start command and sets listen_CAN, without reading a reply. The ECU answer arrives
		/// later through get_received_can_data, which sets can_com.
		/// </summary>
		public void establish_comm()
		{
			if (DALRIREL_Device != 1)
			{
				return;
			}

			if (!(device_type == "V4") && !(device_type == "V5"))
			{
				return;
			}

			try
			{
				can_com = 0;
				listen_CAN = 0;
				listen_only = 0;
				data_count = 0;
				total_frames = 0;
				b = 0;
				c = 0;
				form2.textBox4.AppendText("Establishing communication with ECU\r\nReceiving....\r\n");
				textBox2.AppendText("Establishing communication with ECU\r\nReceiving....\r\n");
				if (!serialPort1.IsOpen)
				{
					// ReadBufferSize can only be changed while the port is closed, so it is set
					// before Open.
					serialPort1.ReadBufferSize = 16384;
					serialPort1.ReadTimeout = 3000;
					serialPort1.WriteTimeout = 2000;
					serialPort1.BaudRate = baud_rate;
					serialPort1.PortName = new_port;
					serialPort1.Open();
					do
					{
					}
					while (!serialPort1.IsOpen);
				}

				clear_buffers();
				serialPort1.Write("XTOYCOM");
				can_timer = 0;
				listen_CAN = 1;
			}
			catch (Exception ex)
			{
				if (serialPort1.IsOpen)
				{
					serialPort1.Close();
				}

				_ = MessageBox.Show(ex.Message, "E56", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Parses hex text such as "1A" to 26. On bad text TryParse leaves 0, so unreadable tokens
		/// count as zero. The result goes through the shared field the_int, which each call
		/// overwrites.
		/// </summary>
		private int hex_string_to_int(string h)
		{
			_ = int.TryParse(h, NumberStyles.AllowHexSpecifier, CultureInfo.CurrentCulture, out the_int);
			return the_int;
		}

		/// <summary>
		/// Takes one token of a received frame per call, with data_count counting tokens. Token 0
		/// must be "RX  " unless scan_decode is 1, token 1 is the CAN ID, token 2 is the hex data
		/// length, and later tokens are data bytes added to received_CAN_data. When data_count
		/// reaches data_length + 3 the frame is processed and the per-frame state is reset.
		/// Example: length "08" completes after 11 tokens.
		/// </summary>
		public void get_received_can_data(string in_data)
		{
			try
			{
				if (data_count < 11)
				{
					if (form2.scan_decode == 0 && data_count == 0)
					{
						if (!in_data.Equals("RX  "))
						{
							// Set to -1 so the increment below brings it back to 0 and the next
							// token is checked again as a frame start.
							data_count = -1;
						}
						else
						{
							data_line = "\r\n" + in_data;
						}
					}

					if (form2.scan_decode == 0 && data_count == 1)
					{
						can_ID = in_data;
						data_line = data_line + in_data + "  ";
					}

					if (data_count == 2)
					{
						if (form2.scan_decode == 0)
						{
							data_line = data_line + in_data + "    ";
						}

						data_length = hex_string_to_int(in_data);
					}

					// b counts data bytes taken from this frame and c indexes received_CAN_data;
					// both rise together.
					if (b < data_length && data_count > 2)
					{
						received_CAN_data.Add(in_data);
						if (form2.scan_decode == 0)
						{
							data_line = data_line + in_data + " ";
						}

						// vin 2 means a VIN reply is being collected. vin_data[1], read as hex,
						// gives the count, and collection ends at that count plus 4 bytes.
						// Example: "14" is 20, so convert_vin runs at the 24th byte.
						if (vin == 2)
						{
							vin_data[vin_index] = received_CAN_data[c];
							vin_index++;
							if (vin_index > 1 && vin_index >= Convert.ToInt32(vin_data[1], 16) + 4)
							{
								form2.convert_vin();
								vin = 0;
								new_vin = 1;
							}
						}

						b++;
						c++;
					}

					data_count++;
				}

				if (data_count == data_length + 3)
				{
					received = 1;
					send_retry = 0;
					// The high nibble of the first byte gives the ISO-TP frame type: 0 single, 1
					// first, 2 consecutive.
					frame_type = hex_string_to_int(received_CAN_data[0]) >> 4;
					// A first frame carries a 12-bit length and 6 payload bytes; each later frame
					// carries 7. Example: 21 bytes gives (21-6)/7 = 2, then 3 frames; 21 > 20 adds
					// one, so 4 frames including this one.
					if (frame_type == 1 && total_frames == 0)
					{
						total_bytes = ((hex_string_to_int(received_CAN_data[0]) & 0xF) << 8) | hex_string_to_int(received_CAN_data[1]);
						total_frames = (total_bytes - 6) / 7;
						var num = (total_frames * 7) + 6;
						total_frames++;
						if (total_bytes > num)
						{
							total_frames++;
						}
					}

					// DTC bytes go to the list chosen by form2.get_dtc: 1 pending, 2 current, 0
					// permanent. A single frame contributes total_bytes - 2 bytes from index 3,
					// and a first frame contributes indexes 4 to 7.
					if (dtc_decode == 1)
					{
						if (frame_type == 0)
						{
							total_bytes = hex_string_to_int(received_CAN_data[0]);
							if (total_bytes > 0)
							{
								var num = 0;
								while (num < total_bytes - 2)
								{
									if (form2.get_dtc == 1)
									{
										dtc_pending_list.Add(received_CAN_data[3 + num]);
									}

									if (form2.get_dtc == 2)
									{
										dtc_current_list.Add(received_CAN_data[3 + num]);
									}

									if (form2.get_dtc == 0)
									{
										dtc_permanent_list.Add(received_CAN_data[3 + num]);
									}

									num++;
								}
							}
						}
						else if (frame_type == 1)
						{
							for (var i = 4; i < 8; i++)
							{
								if (form2.get_dtc == 1)
								{
									dtc_pending_list.Add(received_CAN_data[i]);
								}

								if (form2.get_dtc == 2)
								{
									dtc_current_list.Add(received_CAN_data[i]);
								}

								if (form2.get_dtc == 0)
								{
									dtc_permanent_list.Add(received_CAN_data[i]);
								}
							}
						}
						else if (frame_type == 2)
						{
							// Consecutive frames contribute indexes 1 to 7, capped so each list
							// stops at total_bytes - 2 entries.
							for (var j = 1; j < 8; j++)
							{
								if (form2.get_dtc == 1 && dtc_pending_list.Count < total_bytes - 2)
								{
									dtc_pending_list.Add(received_CAN_data[j]);
								}

								if (form2.get_dtc == 2 && dtc_current_list.Count < total_bytes - 2)
								{
									dtc_current_list.Add(received_CAN_data[j]);
								}

								if (form2.get_dtc == 0 && dtc_permanent_list.Count < total_bytes - 2)
								{
									dtc_permanent_list.Add(received_CAN_data[j]);
								}
							}
						}
					}

					// When streaming, each frame line is added to data_lines; with checkBox4
					// checked, only lines not already present are added. On the filtered path, the
					// first byte values are also gathered, and a copy of the byte list is kept
					// because received_CAN_data is cleared below.
					if (form2.stream_can_data == 1 && can_com == 1)
					{
						if (filtered == 0)
						{
							if (form2.merc == 1)
							{
								form2.merc_data_display();
							}
							else if (!form2.checkBox4.Checked)
							{
								if (show_changed == 1)
								{
									can_IDs.Add(can_ID);
								}

								data_lines.Add(data_line);
							}
							else if (!data_lines.Contains(data_line))
							{
								if (show_changed == 1)
								{
									can_IDs.Add(can_ID);
								}

								data_lines.Add(data_line);
							}
						}
						else if (form2.merc == 1)
						{
							form2.merc_data_display();
						}
						else if (!form2.checkBox4.Checked)
						{
							data_lines.Add(data_line);
						}
						else if (!data_lines.Contains(data_line))
						{
							if (!can_data_zero.Contains(received_CAN_data[0]))
							{
								can_data_zero.Add(received_CAN_data[0]);
							}

							data_lines.Add(data_line);
							received_data_lists.Add(received_CAN_data.ToList());
						}
					}

					if (form2.scan_decode == 0 && form2.stream_can_data == 0)
					{
						form2.textBox4.AppendText(data_line + "\r\n");
					}

					if (new_vin == 1)
					{
						form2.textBox4.AppendText("Vehicle VIN is....\r\n");
						form2.textBox4.AppendText(form2.vin_string + "\r\n");
						new_vin = 0;
						listen_CAN = 0;
					}

					if (form2.OBD == 1 || form2.scan_decode == 1)
					{
						form2.decode_data();
					}

					// pid_scan sets listen_only, so frames during a scan are not taken as session
					// replies.
					if (listen_only == 0)
					{
						if (can_com == 1)
						{
							if (full_reset == 1 && received_CAN_data[0].Equals("02") && received_CAN_data[1].Equals("7B") && received_CAN_data[2].Equals("02"))
							{
								form2.textBox4.AppendText("Learned values reset complete\r\n\r\n");
								full_reset = 0;
							}

							if (throttle_reset == 1 && received_CAN_data[0].Equals("01") && received_CAN_data[1].Equals("44"))
							{
								form2.textBox4.AppendText("Idle/throttle learn reset complete\r\n\r\n");
								throttle_reset = 0;
							}
						}
						else if ((received_CAN_data[0].Equals("01") && received_CAN_data[1].Equals("7E")) || (received_CAN_data[0].Equals("03") && received_CAN_data[1].Equals("7F")) || form2.stream_can_data == 1)
						{
							can_com = 1;
							received = 0;
							extended_changed = 0;
							retries = 0;
							listen_CAN = 0;
							form2.textBox4.AppendText("Communication established\r\n\r\n");
							textBox2.AppendText("Communication established\r\n\r\n");
							if (form2.scan == 1)
							{
								if (ftrims == 0)
								{
									form2.scan_decode = 1;
								}

								pid_scan();
							}

							if (form2.stream_can_data == 1)
							{
								if (filtered == 1)
								{
									set_filter_ID();
								}

								stream_can();
							}

							if (form2.clear_dtc_toy == 1)
							{
								form2.clear_dtc_toy = 0;
								form2.custom();
							}

							if (vin == 1 || form2.PID > 0 || throttle_reset == 1 || form2.get_dtc == 1 || form2.clear_dtc == 1 || form2.custom_frame)
							{
								if (form2.PID > 0)
								{
									form2.OBD = 1;
								}

								if (form2.get_dtc == 1)
								{
									dtc_decode = 1;
									dtc_pending_list.Clear();
									dtc_current_list.Clear();
									dtc_permanent_list.Clear();
								}

								if (vin == 1)
								{
									// vin moves from 1 to 2 so the bytes of the coming reply are
									// collected into vin_data.
									vin = 2;
								}

								form2.custom();
							}

							if (full_reset == 1)
							{
								toyota_reset_all();
							}
						}
						else if (extended_changed == 1)
						{
							form2.textBox4.AppendText("Did not receive the expected response from the ECU\r\n");
							textBox2.AppendText("Did not receive the expected response from the ECU\r\n");
						}
					}

					// Per-frame state is reset so the next token starts a new frame. total_frames
					// counts the frames still expected in a multi-frame reply.
					can_timer = 0;
					data_length = 0;
					data_line = "";
					b = 0;
					c = 0;
					data_count = 0;
					received_CAN_data.Clear();
					if (total_frames > 0)
					{
						can_timer = 0;
						total_frames--;
					}

					// DTC decoding runs once all loops are sent and the permanent list holds
					// total_bytes - 2 entries.
					if (form2.send_complete == form2.max_loops && dtc_decode == 1 && dtc_permanent_list.Count == total_bytes - 2)
					{
						dtc_decode = 0;
						form2.decode_dtc();
					}

					if (form2.send_complete == form2.max_loops && form2.clear_dtc == 1)
					{
						form2.clear_dtc = 0;
						form2.get_all_DTC();
					}

					// When a whole reply has arrived and loops remain, the DTC request moves from
					// pending (1) to current (2) to permanent (0), and custom2 sends the next
					// request. The check for 2 comes first so a value just set to 2 is not moved
					// again in the same pass.
					if (form2.send_complete < form2.max_loops && total_frames == 0 && received == 1)
					{
						if (form2.get_dtc == 2)
						{
							listen_CAN = 0;
							form2.get_dtc = 0;
							send_retry = 0;
							form2.textBox4.AppendText("\r\nPermanent DTC Data\r\n");
						}

						if (form2.get_dtc == 1)
						{
							listen_CAN = 0;
							form2.get_dtc = 2;
							send_retry = 0;
							form2.textBox4.AppendText("\r\nCurrent DTC Data\r\n");
						}

						received = 0;
						form2.custom2();
					}
				}
			}
			catch (Exception ex)
			{
				// With no session yet, an error is reported as no bus activity, and the stream is
				// stopped when button7 reads "End Stream".
				if (serialPort1.IsOpen)
				{
					listen_CAN = 0;
					if (can_com == 0)
					{
						form2.textBox4.AppendText("\r\n***No CAN Bus activity detected***\r\nCheck connections and bus speed setting\r\n\r\n");
						if (form2.button7.Text == "End Stream")
						{
							form2.button7.PerformClick();
						}

						retries = 0;
						extended_changed = 0;
					}

					can_com = 0;
					serialPort1.Close();
				}

				_ = MessageBox.Show(ex.Message, "E57", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Works only for V4 or V5 devices. Without a session it restarts one; can_com stays 0
		/// until the ECU answers, so the reset command is not sent in that call. After the
		/// handshake, get_received_can_data calls this again while full_reset is 1, and it reports
		/// completion when the matching reply arrives.
		/// </summary>
		public void toyota_reset_all()
		{
			if (DALRIREL_Device != 1)
			{
				return;
			}

			if (!(device_type == "V4") && !(device_type == "V5"))
			{
				return;
			}

			try
			{
				if (can_com == 0)
				{
					end_CAN();
					establish_comm();
				}

				if (can_com == 1)
				{
					form2.textBox4.AppendText("Requesting Learned Values Reset\r\nReceiving....\r\n");
					clear_buffers();
					serialPort1.Write("XTOYALL");
					listen_CAN = 1;
				}
			}
			catch (Exception ex)
			{
				if (serialPort1.IsOpen)
				{
					listen_CAN = 0;
					can_com = 0;
					serialPort1.Close();
				}

				_ = MessageBox.Show(ex.Message, "E58", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Acts only when can_com is 1. It stops form2's timer, clears every request and session
		/// flag, then sends the end command; with no session it does nothing.
		/// </summary>
		public void end_CAN()
		{
			try
			{
				if (can_com == 1)
				{
					form2.my_timer.Enabled = false;
					full_reset = 0;
					throttle_reset = 0;
					form2.clear_dtc = 0;
					form2.get_dtc = 0;
					form2.PID = 0;
					listen_CAN = 0;
					listen_only = 0;
					total_frames = 0;
					filtered = 0;
					pid_list = 0;
					data_count = 0;
					vin = 0;
					b = 0;
					c = 0;
					form2.scan = 0;
					form2.scan_decode = 0;
					form2.stream_can_data = 0;
					form2.custom_frame = false;
					form2.OBD = 0;
					ft_ave = 0.0;
					can_com = 0;
					if (!serialPort1.IsOpen)
					{
						serialPort1.ReadBufferSize = 16384;
						serialPort1.ReadTimeout = 3000;
						serialPort1.WriteTimeout = 2000;
						serialPort1.BaudRate = baud_rate;
						serialPort1.PortName = new_port;
						serialPort1.Open();
						do
						{
						}
						while (!serialPort1.IsOpen);
					}

					clear_buffers();
					serialPort1.Write("XENDCAN");
					textBox2.AppendText("CAN bus connection closed\r\n");
				}
			}
			catch (Exception ex)
			{
				if (serialPort1.IsOpen)
				{
					listen_CAN = 0;
					serialPort1.Close();
					can_com = 0;
				}

				_ = MessageBox.Show("Possible disconnect\r\n" + ex.Message, "E59", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Works for V4, V5 or V6 devices. Sends the scan command, then on "Ready" sends pid_list,
		/// high byte first. Fuel trims use a fixed mask. Example: 8680 is sent as 0x21 then 0xE8.
		/// </summary>
		public void pid_scan()
		{
			var array = new byte[1];
			var text = "";
			if (DALRIREL_Device != 1)
			{
				return;
			}

			if (!(device_type == "V4") && !(device_type == "V5") && !(device_type == "V6"))
			{
				return;
			}

			try
			{
				if (ftrims > 0)
				{
					pid_list = 8680;
				}
				else
				{
					get_pid_list();
				}

				if (pid_list > 0)
				{
					throttle_reset = 0;
					full_reset = 0;
					listen_CAN = 0;
					clear_buffers();
					if (!serialPort1.IsOpen)
					{
						serialPort1.ReadBufferSize = 16384;
						serialPort1.ReadTimeout = 3000;
						serialPort1.WriteTimeout = 2000;
						serialPort1.BaudRate = baud_rate;
						serialPort1.PortName = new_port;
						serialPort1.Open();
						do
						{
						}
						while (!serialPort1.IsOpen);
					}

					serialPort1.Write("XPIDSCN");
					text = serialPort1.ReadLine();
					if (text == "Ready")
					{
						var b = pid_list >> 8;
						var b2 = pid_list & 0xFF;
						array[0] = (byte) b;
						serialPort1.Write(array, 0, 1);
						array[0] = (byte) b2;
						serialPort1.Write(array, 0, 1);
						text = serialPort1.ReadLine();
						form2.textBox4.AppendText(text + "\r\n");
						if (ftrims > 0)
						{
							textBox2.AppendText(text + " -Fuel trims\r\n");
						}
						else
						{
							textBox2.AppendText(text + "\r\n");
						}

						// Later frames are only listened to, not taken as session replies;
						// listen_CAN is set only for non-fuel-trim scans.
						listen_only = 1;
						if (ftrims == 0)
						{
							listen_CAN = 1;
						}
					}
				}
				else
				{
					form2.textBox4.Text = "No PIDs are selected for scanning\r\n";
					if (ftrims == 0)
					{
						form2.button8.PerformClick();
					}
				}
			}
			catch (Exception ex)
			{
				if (serialPort1.IsOpen)
				{
					can_com = 0;
					listen_CAN = 0;
					pid_list = 0;
					serialPort1.Close();
					form2.textBox4.Text = "Scanning terminated\r\n";
				}

				_ = MessageBox.Show(ex.Message, "E74", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Sets bit i for each checked item i; two checked items, 0 and 3, give 9. Bits are only
		/// added here; end_CAN and the pid_scan catch set pid_list back to 0.
		/// </summary>
		private void get_pid_list()
		{
			for (var i = 0; i < form2.checkedListBox1.Items.Count; i++)
			{
				if (form2.checkedListBox1.GetItemChecked(i))
				{
					pid_list |= 1 << i;
				}
			}
		}

		/// <summary>
		/// Sends a user-built frame. After "Ready" it writes the four address bytes, num_bytes,
		/// then that many bytes from CAN_data, echoing a TX line in hex, with the count in decimal.
		/// After the one-line acknowledgement it listens for a reply for a non-custom frame or when
		/// checkBox10 is checked. Otherwise it sends the next loop after 100 ms, or ends the
		/// session once send_complete reaches max_loops. Any reply other than "Ready" sends nothing
		/// more.
		/// </summary>
		public void custom_CAN()
		{
			try
			{
				var array = new byte[1];
				var num = 0;
				listen_CAN = 0;
				total_frames = 0;
				can_timer = 0;
				form2.single = 0;
				if (!serialPort1.IsOpen)
				{
					serialPort1.ReadBufferSize = 16384;
					serialPort1.ReadTimeout = 3000;
					serialPort1.WriteTimeout = 2000;
					serialPort1.BaudRate = baud_rate;
					serialPort1.PortName = new_port;
					serialPort1.Open();
					do
					{
					}
					while (!serialPort1.IsOpen);
				}

				clear_buffers();
				serialPort1.Write("XCUSCAN");
				if (serialPort1.ReadLine() == "Ready")
				{
					array[0] = address_H1;
					serialPort1.Write(array, 0, 1);
					var text = "\r\nTX  " + address_H1.ToString("X2");
					array[0] = address_H2;
					serialPort1.Write(array, 0, 1);
					text += address_H2.ToString("X2");
					array[0] = address_L1;
					serialPort1.Write(array, 0, 1);
					text += address_L1.ToString("X2");
					array[0] = address_L2;
					serialPort1.Write(array, 0, 1);
					text = text + address_L2.ToString("X2") + "   ";
					array[0] = num_bytes;
					serialPort1.Write(array, 0, 1);
					text = text + num_bytes.ToString() + "   ";
					num = 0;
					while (num < num_bytes)
					{
						array[0] = CAN_data[num];
						serialPort1.Write(array, 0, 1);
						text = text + CAN_data[num].ToString("X2") + " ";
						num++;
					}

					form2.textBox4.AppendText(text + "\r\n");
					_ = serialPort1.ReadLine();
					if (!form2.custom_frame || form2.checkBox10.Checked)
					{
						listen_CAN = 1;
					}
					else if (form2.send_complete < form2.max_loops)
					{
						Thread.Sleep(100);
						form2.custom2();
					}
					else
					{
						form2.custom_frame = false;
						end_CAN();
					}
				}
			}
			catch (Exception ex)
			{
				// The port is closed first; end_CAN reopens it only to send the end command when
				// can_com is 1.
				if (serialPort1.IsOpen)
				{
					serialPort1.Close();
				}

				end_CAN();
				_ = MessageBox.Show(ex.Message, "E60", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}
	}
}
