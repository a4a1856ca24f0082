/*
 * Each test opens a Module and then the App inside it, so the App is disposed first, and drives
 * the CAN form's buttons, check boxes and text boxes. Replies come in through App.receive, which
 * raises the serial port's data event until the Module falls quiet. Retries and timeouts that wait
 * on timer1 move on only through App.tick, mostly in loops with a fixed limit so that a failure
 * ends in the asserts. Results are read from the CAN form's log box, from Form1 and CAN fields by
 * reflection, and from the commands the Module reports through got and count.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace TorbeZa.Tests
{
    /// <summary>
    /// The CAN tools, through the CAN form, against the module stand-in and its ECU. The stand-in's
    /// unit ID is not in can_enabled_list, so toolStripButton6 does not open the form: each test
    /// begins behind that check, showing Form1.form2 and setting device_type to a CAN unit's.
    /// </summary>
    public class CanTests
    {
        /// <summary>
        /// Gets past the unit-ID check that toolStripButton6 makes. connected() has already run one
        /// tick and asserted that the unit was found; device_type is then set to "V4" and the
        /// static form2 window is shown directly. The pump lets Show's events finish before a test
        /// touches the form's controls.
        /// </summary>
        static App can_tools()
        {
            App app = App.connected();
            app.form.device_type = "V4";
            app.can.Show();
            app.pump();
            return app;
        }

        /// <summary>
        /// The CAN form's log box. Tests that run a second action clear it first, so the later
        /// asserts see only that action's output. Where a test compares it with Assert.Equal, the
        /// handler has left nothing else in the box.
        /// </summary>
        static string log(App app)
        {
            return app.can.textBox4.Text;
        }

        /// <summary>
        /// Uses a plain App and one tick instead of can_tools, so the click goes through the real
        /// check: the unit is found, yet the form stays hidden.
        /// </summary>
        [Fact]
        public void the_registration_check_keeps_the_form_closed()
        {
            using (Module module = new Module())
            using (App app = new App())
            {
                app.tick();
                app.click("toolStripButton6");
                Assert.False(app.can.Visible);
                // No XGETKPS reaches the Module, so the check stops the click before that command
                // is sent.
                Assert.False(module.got("XGETKPS"));
            }
        }

        [Fact]
        public void bus_speed_id_length_and_termination_resistor()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // Setting SelectedIndex raises the change handler at once. Index 1 is 250 kbps,
                // and Assert.Equal shows the log holds only this line, with no line break.
                app.can.comboBox2.SelectedIndex = 1;
                app.pump();
                Assert.Equal("CAN bus speed set to 250 kbps", log(app));

                // CheckedChanged runs inside the Checked setter, so extended and the XEXTEND or
                // XNOEXTN command can be checked without a pump.
                app.can.checkBox3.Checked = true;
                Assert.Equal(1, app.can.extended);
                Assert.True(module.got("XEXTEND"));
                app.can.checkBox3.Checked = false;
                Assert.Equal(0, app.can.extended);
                Assert.True(module.got("XNOEXTN"));

                // At the default serial_number_position the model has no switchable resistor, so
                // the program shows a warning and sends no XRESIST.
                app.can.checkBox6.Checked = true;
                Assert.StartsWith("Feature not available on this model", log(app));
                Assert.False(module.got("XRESIST"));
                // Units from list position 82 on switch the resistor themselves.
                app.set("serial_number_position", 85);
                // Setting false raises CheckedChanged only if the box is still checked. The
                // "disabled" line therefore proves the not-available branch left checkBox6
                // checked. Assert.Equal also shows that each toggle replaces the earlier log text.
                app.can.checkBox6.Checked = false;
                Assert.Equal("Termination resistor disabled\r\n", log(app));
                app.can.checkBox6.Checked = true;
                Assert.Equal("Termination resistor enabled\r\n", log(app));
            }
        }

        [Fact]
        public void fuel_pressure_and_status_report()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // No receive() is needed here: once the click and its one pump are done, the
                // reading is in the log. The anchored pattern means the log holds just this line,
                // with the pressure to one decimal place.
                app.can_click("button11");
                Assert.Matches(@"^Fuel pressure = \d+\.\d psi$", log(app));
                // The status report must show a zero interrupt code and an error count of 0.
                app.can_click("button12");
                Assert.Contains("CAN interrupt code register = 0x00", log(app));
                Assert.Contains("CAN Error Count Register = 0", log(app));
            }
        }

        [Fact]
        public void connect_retries_then_falls_back_to_29_bit_ids()
        {
            // The Module's ECU is started with --ecu-ids 29. The test expects the 11-bit connect
            // to fail and the program to move to 29-bit IDs.
            using (Module module = new Module("--ecu-ids 29"))
            using (App app = can_tools())
            {
                app.can_click("button1");
                // Each tick gives the connect one more step. The loop ends when checkBox3 shows
                // extended IDs are on, or after 8 ticks, so a failed fallback ends in the asserts
                // rather than a hang.
                for (int i = 0; i < 8 && !app.can.checkBox3.Checked; i++)
                {
                    app.tick();
                }
                // Five XTOYCOM sends happen before the switch.
                Assert.Equal(5, module.count("XTOYCOM"));
                Assert.Contains("Trying Extended Can ID", log(app));
                // The 29-bit request ID 18DA10F1 and the reply ID 18DAF110 asserted below differ
                // only in their last two bytes, which are swapped: 10 F1 going out, F1 10 coming
                // back.
                Assert.Equal("18DA10F1", app.can.syncTextBox1.Text);
                Assert.True(module.got("XEXTEND"));
                app.receive();
                Assert.Contains("18DAF110", log(app));
                Assert.Contains("Communication established", log(app));
                // can_com on Form1 is 1 once the reply has arrived.
                Assert.Equal(1, app.get<int>("can_com"));
            }
        }

        [Fact]
        public void connect_gives_up_when_the_bus_is_silent()
        {
            // --ecu-kbps 250 gives the ECU a speed the form is not set to in this test, so the
            // program sees no traffic.
            using (Module module = new Module("--ecu-kbps 250"))
            using (App app = can_tools())
            {
                app.can_click("button1");
                // Ticks while listen_CAN is 1, at most 40 times, giving the program time to run
                // through all its tries before it stops listening.
                for (int i = 0; i < 40 && app.get<int>("listen_CAN") == 1; i++)
                {
                    app.tick();
                }
                Assert.Contains("***No CAN Bus activity detected***", log(app));
                Assert.Equal(0, app.get<int>("can_com"));
                // There are more sends than the five 11-bit tries counted in the fallback test, so
                // the program kept trying past that phase.
                Assert.True(module.count("XTOYCOM") > 5);
            }
        }

        [Fact]
        public void read_the_vin()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // After receive() the VIN is printed whole and listen_CAN is back to 0.
                app.can_click("button2");
                app.receive();
                Assert.Contains("Vehicle VIN is....\r\n1G1YY26U465100001\r\n", log(app));
                Assert.Equal(0, app.get<int>("listen_CAN"));
            }
        }

        [Fact]
        public void read_pending_current_and_permanent_codes()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // One click reads all three lists. C0123 shows that a chassis code is decoded with
                // its C prefix, alongside the P codes.
                app.can_click("button3");
                app.receive();
                string text = log(app);
                Assert.Contains("Pending DTCs\r\nP0171\r\n", text);
                Assert.Contains("Current DTCs\r\nP0300\r\nP0301\r\nC0123\r\n", text);
                Assert.Contains("Permanent DTCs\r\nP0300\r\n", text);
            }
        }

        [Fact]
        public void clear_codes_then_read_them_again()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // 01 04 00 in the TX line is a one-byte OBD-II service 04 request (clear codes)
                // sent to 7E0. The program then reads the codes again.
                app.can_click("button4");
                app.receive();
                string text = log(app);
                Assert.Contains("TX  000007E0   8   01 04 00", text);
                // LastIndexOf picks the read made after the clear. The Assert.True message prints
                // the whole log if that read is missing.
                int last = text.LastIndexOf("Pending DTCs");
                Assert.True(last >= 0, text);
                string after = text.Substring(last);
                Assert.Contains("Pending DTCs\r\nNo codes\r\n", after);
                Assert.Contains("Current DTCs\r\nNo codes\r\n", after);
                // The permanent code survives, since OBD-II permanent codes are not erased by
                // service 04.
                Assert.Contains("Permanent DTCs\r\nP0300\r\n", after);
            }
        }

        [Fact]
        public void one_pid_and_a_scan_of_the_checked_pids()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                CheckedListBox pids = app.can.checkedListBox1;
                // Item 2 is engine speed. button5 reads just the selected PID, sent through
                // XCUSCAN.
                pids.SelectedIndex = 2;
                app.can_click("button5");
                app.receive();
                Assert.Matches(@"Engine speed = \d+ rpm", log(app));
                Assert.True(module.got("XCUSCAN"));
                // Waits for the single read to stop listening, so the scan below starts from idle.
                while (app.get<int>("listen_CAN") == 1)
                {
                    app.tick();
                }

                app.can.textBox4.Clear();
                // Items 1 and 2 checked give the mask 2 + 4 = 6 asserted below; item 1 is coolant
                // temperature.
                pids.SetItemChecked(1, true);
                pids.SetItemChecked(2, true);
                app.can_click("button8");
                // The scan keeps running, so receive is capped at 1500 ms.
                app.receive(300, 1500);
                Assert.True(module.got("PID mask 6"));
                Assert.Contains("Coolant temperature = 90 °C", log(app));
                Assert.Matches(@"Engine speed = \d+ rpm", log(app));
                // Vehicle speed is not checked, so it must not appear.
                Assert.DoesNotContain("Vehicle speed", log(app));
                // A second click on button8 stops the scan.
                app.can_click("button8");
                Assert.True(module.got("XENDCAN"));
                Assert.Equal("Start Scan", app.can.button8.Text);

                // With no PID checked, the click only prints a message. The button keeps its Start
                // Scan text, and Assert.Equal shows nothing else is logged.
                pids.SetItemChecked(1, false);
                pids.SetItemChecked(2, false);
                app.can_click("button8");
                app.receive();
                Assert.Equal("No PIDs are selected for scanning\r\n", log(app));
                Assert.Equal("Start Scan", app.can.button8.Text);
            }
        }

        [Fact]
        public void stream_all_bus_data_then_changed_lines_only()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // The stream's lines reach the text box from the UI thread.
                Control.CheckForIllegalCrossThreadCalls = true;
                // CheckForIllegalCrossThreadCalls is static, so it is set back in finally;
                // otherwise it would stay on for every later test.
                try
                {
                    app.can.button7.PerformClick();
                    app.receive(300, 1000);
                }
                finally
                {
                    Control.CheckForIllegalCrossThreadCalls = false;
                }
                Assert.Contains("RX  ", log(app));
                Assert.Equal("End Stream", app.can.button7.Text);
                // data_lines on Form1 collects each received line, and all three IDs appear in the
                // full stream.
                foreach (string id in new[] { "0C9", "1E9", "3D1" })
                {
                    Assert.Contains(app.form.data_lines, line => line.Contains("RX  " + id));
                }
                // Unfiltered, 3D1 is logged more than once.
                Assert.True(app.form.data_lines.FindAll(line => line.Contains("3D1")).Count > 1);
                app.can.button7.PerformClick();
                // The pump gives the stop time to reach the Module and the form before the asserts
                // run.
                app.pump(300);
                Assert.True(module.got("XENDCAN"));
                Assert.Equal("Start Stream", app.can.button7.Text);
                Assert.Contains("Session ended", log(app));

                // With checkBox4 checked, only lines whose data changed are kept. 3D1 comes once,
                // so its data does not change, while 0C9 changes and repeats. data_lines held
                // several 3D1 lines before and holds exactly one now, so starting the stream
                // empties it.
                app.can.checkBox4.Checked = true;
                app.can.button7.PerformClick();
                app.receive(300, 1000);
                Assert.Single(app.form.data_lines.FindAll(line => line.Contains("3D1")));
                Assert.True(app.form.data_lines.FindAll(line => line.Contains("0C9")).Count > 1);
                app.can.button7.PerformClick();
                app.pump(300);
            }
        }

        [Fact]
        public void stream_filtered_by_id_and_data_byte_and_the_no_data_timeout()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // textBox15 filters by CAN ID: every kept line has 1E9.
                app.can_get<TextBox>("textBox15").Text = "1E9";
                app.can.button7.PerformClick();
                app.receive(300, 1000);
                Assert.Contains("Filtering CAN ID 1E9", log(app));
                Assert.NotEmpty(app.form.data_lines);
                Assert.All(app.form.data_lines, line => Assert.Contains("1E9", line));
                app.can.button7.PerformClick();
                app.pump(300);

                app.can_get<TextBox>("textBox15").Text = "3D1";
                // Byte filter: the byte at index 1 must equal 7D. In 3D1 lines the data starts 12
                // 7D, so byte 0 is 12 and the index counts from 0.
                app.can.numericUpDown2.Value = 1;
                app.can.textBox17.Text = "7D";
                app.can.button7.PerformClick();
                app.receive(300, 1000);
                Assert.Contains("Filtering data byte 1 = 7D", log(app));
                Assert.NotEmpty(app.form.data_lines);
                Assert.All(app.form.data_lines, line => Assert.Contains("3D1  08    12 7D", line));
                app.can.button7.PerformClick();
                app.pump(300);

                // The byte filter is cleared and the ID set to 123, which brings no line.
                app.can.textBox17.Text = "";
                app.can_get<TextBox>("textBox15").Text = "123";
                app.can.button7.PerformClick();
                app.receive();
                // Ticks until stream_can_data drops to 0, at most 5 times. The timeout stops the
                // stream, resets the button text and prints the error count register.
                for (int i = 0; i < 5 && app.can.stream_can_data == 1; i++)
                {
                    app.tick();
                }
                Assert.Contains("No Data received for this CAN ID", log(app));
                Assert.Equal("Start Stream", app.can.button7.Text);
                Assert.Contains("CAN Error Count Register", log(app));
            }
        }

        [Fact]
        public void custom_frame_repeated_with_and_without_listening()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // The frame 02 01 0D is sent three times. The TX lines show it padded with 00 to
                // eight bytes, each send is a separate XCUSCAN, and XENDCAN closes the run.
                app.can_get<TextBox>("textBox1").Text = "02 01 0D";
                app.can_get<NumericUpDown>("numericUpDown1").Value = 3;
                app.can_click("button6");
                app.receive();
                Assert.Equal(3, Regex.Matches(log(app), "TX  000007E0   8   02 01 0D 00 00 00 00 00").Count);
                Assert.Equal(3, module.count("XCUSCAN"));
                Assert.True(module.got("XENDCAN"));

                app.can.textBox4.Clear();
                // With checkBox10 checked the program also listens. Each send brings an RX 7E8
                // line with 03 41 0D; 0x41 (0x01 + 0x40) is the positive reply to service 01, here
                // for PID 0D.
                app.can.checkBox10.Checked = true;
                app.can_click("button6");
                app.receive();
                Assert.Equal(3, Regex.Matches(log(app), "RX  7E8  08    03 41 0D").Count);
            }
        }

        [Fact]
        public void idle_throttle_and_learned_values_resets()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // button9 sends the same service 04 request as the code clear. The 44 in the reply
                // is its positive answer (0x04 + 0x40).
                app.can_click("button9");
                app.receive();
                Assert.Contains("TX  000007E0   8   01 04 00", log(app));
                Assert.Contains("RX  7E8  08    01 44", log(app));

                app.can.textBox4.Clear();
                // button10 works through the Module's XTOYALL command.
                app.can_click("button10");
                app.receive();
                Assert.True(module.got("XTOYALL"));
                Assert.Contains("Learned values reset complete", log(app));
            }
        }

        [Fact]
        public void mercury_marine_view_starts_and_stops()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // button13 opens the static Mercury_marine.form4. Its button1 toggles streaming
                // between 1 and 0, raw lines go to its own textBox1, and stopping sends XENDCAN.
                app.can_click("button13");
                Mercury_marine view = Mercury_marine.form4;
                Assert.True(view.Visible);
                view.button1.PerformClick();
                app.receive(300, 1000);
                Assert.Equal(1, view.streaming);
                Assert.Contains("RX  0C9", view.textBox1.Text);
                view.button1.PerformClick();
                app.pump(300);
                Assert.Equal(0, view.streaming);
                Assert.True(module.got("XENDCAN"));
            }
        }

        [Fact]
        public void fuel_trim_logging_scans_the_trim_pids()
        {
            using (Module module = new Module())
            using (App app = can_tools())
            {
                // This checkBox4 is Form1's, not the CAN form's. Checking it sends XTRIMS2 and
                // starts a scan with mask 8680, which is 8 + 32 + 64 + 128 + 256 + 8192: six bits,
                // one for each of the six PIDs the status line names.
                app.get<CheckBox>("checkBox4").Checked = true;
                app.receive();
                Assert.True(module.got("XTRIMS2"));
                Assert.True(module.got("PID mask 8680"));
                Assert.Contains("Scanning 6 PIDs -Fuel trims", app.text("textBox2"));
                // Unchecking sends XENDCAN inside the setter, with no pump.
                app.get<CheckBox>("checkBox4").Checked = false;
                Assert.True(module.got("XENDCAN"));
            }
        }
    }
}
