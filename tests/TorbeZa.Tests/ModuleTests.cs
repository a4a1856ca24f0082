/*
 * Drives the program's module features end to end against the Python module script. Each test
 * starts a Module before the App, and the nested using blocks dispose them in reverse, so the app
 * closes before the script is killed. Tests set controls and click them by name, pump or tick the
 * app, then assert on the log text, on grid cells and on what the module logged. Where a test
 * needs several module setups, such as a different firmware, it starts a fresh Module in a second
 * block.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TorbeZa.Tests
{
    /// <summary>The module jobs, run from the program's start against the module stand-in.</summary>
    public class ModuleTests
    {
        /// <summary>
        /// Column 1 holds the g/s flow and column 0 the Hz or millivolt axis.
        /// </summary>
        static double flow(App app, int row)
        {
            return Convert.ToDouble(app.grid.Rows[row].Cells[1].Value);
        }

        [Fact]
        public void start_finds_the_module_and_reads_the_primary_table()
        {
            // The script is already running when the app starts, so the startup scan can find it
            // on Module.link.
            using (Module module = new Module())
            using (App app = App.connected())
            {
                Assert.Equal(Module.link, app.get<string>("new_port"));
                Assert.Equal("Device ID number is 11223344", app.text("label17"));
                string log = app.text("textBox2");
                Assert.Contains("Device firmware version is 12", log);
                Assert.Contains("Device hardware version is 1", log);
                // The script's ID is the one that SupportTests' registration check refuses.
                Assert.Contains("11223344 is not a valid unit ID number", log);
                Assert.Contains("Current Mode is Dual MAF Add", log);
                Assert.Equal(1500.0, Convert.ToDouble(app.grid.Rows[10].Cells[0].Value));
                Assert.Equal(15.0, flow(app, 10));
                Assert.Empty(app.messages);
                // This passes only if the table was actually requested from the module, not just
                // shown.
                Assert.True(module.got("XGETCA1"));
            }
        }

        [Fact]
        public void a_silent_port_is_ignored_until_a_rescan()
        {
            // Python opens a pseudo-terminal pair and links its far end to /dev/ttyUSB1, then
            // sleeps 60 s without answering. The app sees a port that never replies.
            using (Process silent = Process.Start("python3", "-c \"import os,time; m,s=os.openpty(); os.symlink(os.ttyname(s),'/dev/ttyUSB1'); time.sleep(60)\""))
            {
                try
                {
                    using (App app = new App())
                    {
                        // This app is built without connecting, so the timer tick runs the scan
                        // that tries the silent port.
                        app.pump(500);
                        app.tick();
                        Assert.Contains("/dev/ttyUSB1", app.get<System.Collections.Generic.List<string>>("ignore_list"));
                        Assert.Contains("No response from device or not a DALRIREL device", app.text("textBox2"));
                        using (Module module = new Module())
                        {
                            // With the module now present, the next tick connects to it and skips
                            // the ignored port.
                            app.tick();
                            Assert.Equal(1, app.form.DALRIREL_Device);
                            // This button clears the ignore list and drops the connection, so the
                            // following tick must rescan and find the module again.
                            app.click("toolStripButton13");
                            Assert.Empty(app.get<System.Collections.Generic.List<string>>("ignore_list"));
                            Assert.Equal(0, app.form.DALRIREL_Device);
                            app.tick();
                            Assert.Equal(1, app.form.DALRIREL_Device);
                        }
                    }
                }
                finally
                {
                    // The finally block removes the process and its link even when an assertion
                    // fails, so later tests do not scan a leftover /dev/ttyUSB1.
                    silent.Kill();
                    File.Delete("/dev/ttyUSB1");
                }
            }
        }

        [Fact]
        public void a_factory_table_programmed_with_mode_and_ignore_below_reads_back()
        {
            using (Module module = new Module())
            using (App app = App.connected())
            {
                app.get<ComboBox>("comboBox2").SelectedIndex = 0;
                // Index 2 is the Dual MAF Subtract mode, as the read-back check near the end
                // asserts.
                app.get<ToolStripComboBox>("toolStripComboBox1").SelectedIndex = 2;
                app.get<ToolStripTextBox>("toolStripTextBox1").Text = "250";
                app.click("toolStripButton20");
                string log = app.text("textBox2");
                Assert.Contains("Device set to Dual MAF Subtract mode", log);
                Assert.Contains("Secondary MAF Ignore Below set to 250 Hz", log);
                Assert.Contains("404 Bytes received by device", log);
                Assert.Contains("Success!", log);
                Assert.DoesNotContain("Verification failed", log);

                app.click("toolStripButton19");
                app.tick();
                string[] hz = app.get<string[]>("ls3_maf_lut_hz");
                string[] lut = app.get<string[]>("ls3_maf_lut_flow");
                // Each of the 101 rows is compared with the arrays the test takes as the factory
                // table. The expected flow is truncated to one decimal, so 12.37 becomes
                // (int)123.7 = 123 and then 12.3. The comparison uses 6 decimal places.
                for (int row = 0; row < 101; row++)
                {
                    Assert.Equal(Convert.ToDouble(hz[row]), Convert.ToDouble(app.grid.Rows[row].Cells[0].Value));
                    Assert.Equal((int)(Convert.ToDouble(lut[row]) * 10) / 10.0, flow(app, row), 6);
                }
                Assert.Equal("Dual MAF Subtract", app.get<ToolStripComboBox>("toolStripComboBox1").Text);
                Assert.Equal("250", app.get<ToolStripTextBox>("toolStripTextBox1").Text);

                // A g/s value below zero does not read back; only column 1 differs.
                app.grid.Rows[0].Cells[1].Value = -1.0;
                app.click("toolStripButton20");
                log = app.text("textBox2");
                Assert.Contains("Verification failed", log);
                Assert.DoesNotContain("Success!", log);
            }
        }

        [Fact]
        public void a_cut_table_reply_ends_in_an_error()
        {
            // The option makes the script cut its table reply short, so the startup read is
            // expected to fail.
            using (Module module = new Module("--table-bytes 300"))
            using (App app = App.connected())
            {
                Assert.True(app.said("E13"));
                // The error path leaves the serial port closed.
                Assert.False(app.form.serialPort1.IsOpen);
            }
        }

        [Fact]
        public void copy_to_all_programs_all_three_tables()
        {
            using (Module module = new Module())
            using (App app = App.connected())
            {
                app.get<ComboBox>("comboBox3").SelectedIndex = 3;
                // comboBox2 index 4 is the copy-to-all choice. The module must receive XNEWCA4,
                // and the Output table is then verified too.
                app.get<ComboBox>("comboBox2").SelectedIndex = 4;
                app.click("toolStripButton20");
                string log = app.text("textBox2");
                Assert.True(module.got("XNEWCA4"));
                Assert.Contains("Primary, Secondary and Output tables loaded with identical values", log);
                Assert.Contains("Verifying Output", log);
                Assert.DoesNotContain("Verification failed", log);

                // Switching tables reads back each of the other tables. Both must show the same
                // row 90 flow as the programmed one.
                app.get<ComboBox>("comboBox3").SelectedIndex = 1;
                Assert.Equal(428.5, flow(app, 90));
                app.get<ComboBox>("comboBox3").SelectedIndex = 2;
                Assert.Equal(428.5, flow(app, 90));
            }
        }

        [Fact]
        public void programming_is_refused_without_a_valid_request()
        {
            // No Module is running and the app never connects, so programming must be refused
            // before any port traffic.
            using (App app = new App())
            {
                app.click("toolStripButton20");
                Assert.True(app.said("No Mx2 device connected or device is busy streaming data"));
            }
            using (Module module = new Module())
            using (App app = App.connected())
            {
                // A decimal fails the Ignore Below check. Only whole numbers are accepted, as 250
                // is in the factory-table test.
                app.get<ToolStripTextBox>("toolStripTextBox1").Text = "12.5";
                app.click("toolStripButton20");
                Assert.Contains("'Ignore Below' box must contain only a numeric value", app.text("textBox2"));
                // Index 4 is Tuning Mode, which can be selected but not programmed.
                app.get<ToolStripComboBox>("toolStripComboBox1").SelectedIndex = 4;
                app.click("toolStripButton20");
                Assert.Contains("Tuning Mode is not a valid mode", app.text("textBox2"));
                // The substring match covers every XNEWCA variant. This also makes the assertion
                // wait the full 1.5 s.
                Assert.False(module.got("XNEWCA"));
            }
        }

        [Fact]
        public void scaling_by_duct_size_and_by_factor()
        {
            using (Module module = new Module())
            using (App app = App.connected())
            {
                double before = flow(app, 50);
                app.get<TextBox>("textBox6").Text = "4";
                app.get<TextBox>("textBox7").Text = "5";
                app.click("button2");
                // Scaling from a 4 to a 5 duct multiplies flow by the area ratio 5²/4² = 25/16.
                // For example, 100 g/s becomes 156.25.
                Assert.Equal(before * 25 / 16, flow(app, 50), 6);
                Assert.Contains("Table g/sec flow values have been scaled", app.text("textBox2"));

                app.get<TextBox>("textBox7").Text = "five";
                app.click("button2");
                Assert.Contains("Enter a numeric decimal value for the new intake diameter", app.text("textBox2"));
                Assert.True(app.said("E29"));

                // The value is re-read because the failed diameter attempt above must not be
                // counted in the factor check.
                before = flow(app, 50);
                app.get<TextBox>("textBox3").Text = "0.5";
                app.click("button1");
                Assert.Equal(before / 2, flow(app, 50), 6);
                app.get<TextBox>("textBox3").Text = "1";
                app.click("button1");
                // A factor of exactly 1 is refused as having no effect.
                Assert.Contains("Factor must be greater or less than '1'", app.text("textBox2"));
                app.get<TextBox>("textBox3").Text = "x";
                app.click("button1");
                Assert.Contains("Enter a numeric decimal value for the multiplication factor", app.text("textBox2"));
                Assert.True(app.said("E36"));
                // Neither refused factor changed the table, so it still holds the halved value.
                Assert.Equal(before / 2, flow(app, 50), 6);
            }
        }

        [Fact]
        public void header_double_click_switches_types_and_dual_output_follows()
        {
            using (Module module = new Module())
            using (App app = App.connected())
            {
                // OnColumnHeaderMouseDoubleClick is protected, so reflection raises the same path
                // a real double-click on the grid header takes.
                MethodInfo double_click = typeof(DataGridView).GetMethod("OnColumnHeaderMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
                // Column 0 with row -1 is the header cell. The inner MouseEventArgs reports two
                // clicks of the left button.
                DataGridViewCellMouseEventArgs header = new DataGridViewCellMouseEventArgs(0, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0));
                double_click.Invoke(app.grid, new object[] { header });
                app.pump();
                Assert.True(module.got("XTYPTWO"));
                Assert.Equal("Millivolts", app.grid.Columns[0].HeaderText);
                Assert.Contains("voltage based input tables", app.text("textBox2"));
                Assert.Contains("Device operating mode was changed", app.text("textBox2"));

                // comboBox3 index 2 is the output table. Double-clicking there switches the output
                // type (XOUTTWO) instead of the input type.
                app.get<ComboBox>("comboBox3").SelectedIndex = 2;
                double_click.Invoke(app.grid, new object[] { header });
                app.pump();
                Assert.True(module.got("XOUTTWO"));
                CheckBox dual = app.get<CheckBox>("checkBox1");
                Assert.True(dual.Visible && dual.Enabled);
                Assert.False(dual.Checked);

                dual.Checked = true;
                app.pump();
                Assert.Contains("Dual voltage outputs enabled", app.text("textBox2"));
                // This button reads the settings back from the module. The checkbox must stay
                // checked, showing the dual-output state was stored on the device.
                app.click("toolStripButton11");
                Assert.Contains("Dual or Extended Range voltage outputs enabled", app.text("textBox2"));
                Assert.True(dual.Checked);
                Assert.Empty(app.messages);
            }
        }

        [Fact]
        public void faults_are_decoded_and_cleared()
        {
            using (Module module = new Module())
            using (App app = App.connected())
            {
                ToolStripSplitButton faults = app.get<ToolStripSplitButton>("toolStripSplitButton3");
                app.click("toolStripSplitButton3");
                string log = app.text("textBox2");
                Assert.Contains("DTC code 34", log);
                Assert.Contains("Primary MAF voltage input low", log);
                Assert.Contains("Lost Primary MAF frequency signal", log);
                // The module reports only some of the faults, and unreported ones must not be
                // decoded into the log.
                Assert.DoesNotContain("Secondary MAF voltage input high", log);
                Assert.Equal(Color.Red, faults.BackColor);

                app.click("toolStripMenuItem2");
                log = app.text("textBox2");
                Assert.Contains("Stored faults cleared", log);
                Assert.Contains("There are no stored faults", log);
                Assert.Equal(Color.Lime, faults.BackColor);

                // The port may still be open, for example after a CAN session.
                app.form.serialPort1.Open();
                app.click("toolStripMenuItem2");
                Assert.Equal(2, module.count("XCLRFLT"));
                Assert.Contains("Stored faults cleared", app.text("textBox2"));
            }
        }

        [Fact]
        public void actual_or_calculated_hz_id_and_firmware()
        {
            using (Module module = new Module())
            using (App app = App.connected())
            {
                // The label toggles the display, and the first click switches to actual Hz.
                app.click("label6");
                Assert.Equal("Showing actual Hz", app.text("textBox2"));
                app.click("label6");
                Assert.Equal("Showing calculated Hz", app.text("textBox2"));

                app.get<TabControl>("tabControl1").SelectedIndex = 1;
                app.click("button7");
                string id = app.text("textBox4");
                // The generated ID is expected to have exactly eight characters and to be mirrored
                // into label17 at once.
                Assert.Equal(8, id.Length);
                Assert.Equal(id, app.text("label17"));
                app.click("toolStripButton12");
                // Reading the ID back from the module shows the newly written value, which the
                // registration check still rejects.
                Assert.Equal("Device ID number is " + id, app.text("label17"));
                Assert.Contains(id + " is not a valid unit ID number", app.text("textBox1"));

                app.click("toolStripButton15");
                Assert.Contains("Device firmware version is 12", app.text("textBox1"));
            }
        }

        [Fact]
        public void bridge_io_and_stopping_the_module_stream()
        {
            using (Module module = new Module())
            using (App app = App.connected())
            {
                app.get<TabControl>("tabControl1").SelectedIndex = 1;
                app.click("button3");
                // Equal rather than Contains: the log must hold exactly this one line after each
                // button.
                Assert.Equal("IO functions set\r\n", app.text("textBox2"));
                app.click("button4");
                Assert.Equal("IO functions set\r\n", app.text("textBox2"));

                app.click("button17");
                Assert.True(module.got("XSTPSTR"));
                // Stopping the stream must also reset the app's startup field to 0.
                Assert.Equal(0, app.get<int>("startup"));
                Assert.Empty(app.messages);
            }
        }

        [Fact]
        public void wideband_inputs_from_the_tuning_form()
        {
            using (Module module = new Module())
            using (App app = App.connected())
            {
                app.get<ToolStripComboBox>("toolStripComboBox1").SelectedIndex = 4;
                app.pump();
                // form3 is a private static field of Form1, reached by reflection because the
                // tuning form is not reachable through a named control.
                Form tuning = (Form)typeof(Form1).GetField("form3", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.True(tuning.Visible);
                app.click("toolStripButton11");
                // Reading settings back while the tuning form is open must keep Tuning Mode
                // selected.
                Assert.Equal("Tuning Mode", app.get<ToolStripComboBox>("toolStripComboBox1").Text);
                CheckBox innovate = (CheckBox)tuning.Controls["checkBox1"];
                CheckBox aem = (CheckBox)tuning.Controls["checkBox2"];
                innovate.Checked = true;
                // Each wideband checkbox writes its own code to the log: 1 for checkBox1, 2 for
                // checkBox2, and 0 when either is cleared.
                Assert.Equal("1\r\n", app.text("textBox2"));
                innovate.Checked = false;
                Assert.Equal("0\r\n", app.text("textBox2"));
                aem.Checked = true;
                Assert.Equal("2\r\n", app.text("textBox2"));
                aem.Checked = false;
                Assert.Equal("0\r\n", app.text("textBox2"));
                Assert.True(module.got("XNONAEM"));
            }
            // A module reporting firmware 5 must get a refusal message, and the XINNOVA command
            // must never be sent.
            using (Module module = new Module("--firmware 5"))
            using (App app = App.connected())
            {
                app.get<ToolStripComboBox>("toolStripComboBox1").SelectedIndex = 4;
                app.pump();
                Form tuning = (Form)typeof(Form1).GetField("form3", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                ((CheckBox)tuning.Controls["checkBox1"]).Checked = true;
                // The longer pump gives the checkbox handler time to query the module and show its
                // message.
                app.pump(200);
                Assert.True(app.said("Function not be available"));
                Assert.False(module.got("XINNOVA"));
            }
        }
    }
}
