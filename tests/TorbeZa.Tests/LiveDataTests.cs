/*
 * Tests start the program through connected(), which deletes temp_log so no frame from an earlier
 * test is left, and then gives the chart its areas. Streaming and recording start with toolbar
 * clicks, and App.receive takes in the Module's frame. Form1's decoded fields, the recording file
 * and the grid are then compared with the first frame the Module sends. Save and open dialogs are
 * answered through App.file, Yes/No boxes through App.answer, and the program's messages are
 * checked with App.said.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace TorbeZa.Tests
{
    /// <summary>
    /// Stream, record, save and play back, against the module stand-in. Under Mono each of these
    /// ends at the first chart call the runtime does not implement (E21, E25), which stops the
    /// stream or playback: the tests check the frame the program took in before that.
    /// </summary>
    public class LiveDataTests
    {
        /// <summary>
        /// The recording file in the temp folder. Recording writes frames here; saving takes the
        /// file away and closing without saving deletes it, as the tests check.
        /// </summary>
        static readonly string temp_log = Path.Combine(Path.GetTempPath(), "Log.trplog");

        static App connected()
        {
            // File.Delete does nothing when the file is absent.
            File.Delete(temp_log);
            App app = App.connected();
            app.give_chart_its_areas();
            return app;
        }

        /// <summary>The stand-in's first frame for its default tables: primary 4500 Hz.</summary>
        static void assert_first_frame(App app)
        {
            // Each field is one decoded value of that frame. flow is compared to six decimal
            // places, and a counter of 1 means exactly one frame was taken in.
            Assert.Equal(5930, app.get<int>("output"));
            Assert.Equal(4500, app.get<int>("prim"));
            Assert.Equal(4050, app.get<int>("sec"));
            Assert.Equal(30, app.get<int>("grid_row"));
            Assert.Equal(96, app.get<int>("lambda"));
            Assert.Equal(164.4, app.get<double>("flow"), 6);
            Assert.Equal(1, app.get<int>("counter"));
        }

        [Fact]
        public void stream_decodes_the_module_frames()
        {
            using (Module module = new Module())
            using (App app = connected())
            {
                // toolStripButton8 starts the stream with XSNDSTR, and stream stays 1 until the
                // chart error stops it.
                app.click("toolStripButton8");
                Assert.True(module.got("XSNDSTR"));
                Assert.Equal(1, app.get<int>("stream"));
                // Clearing the chart ends at Mono's Points.Clear.
                Assert.True(app.said("E89"));
                // A line other than the frame marker brings no frame.
                app.form.process_incoming_data("Fuel trims bank 1");
                // process_incoming_data is called directly with a text line, which leaves counter
                // at 0.
                app.pump();
                Assert.Equal(0, app.get<int>("counter"));
                // The first frame is decoded and counted in label10. Then the unimplemented chart
                // call (E21) stops the stream, which sends XSTPSTR and sets stream to 0.
                app.receive();
                assert_first_frame(app);
                Assert.Equal("1", app.text("label10"));
                Assert.True(app.said("E21"));
                Assert.True(module.got("XSTPSTR"));
                Assert.Equal(0, app.get<int>("stream"));

                // The automatic clear of a long session starts the peak search over too.
                app.set("t2", 70000);
                // toolStripButton14 clears the chart, which also resets t2.
                app.click("toolStripButton14");
                Assert.Equal(0, app.get<int>("t2"));
            }
        }

        [Fact]
        public void stream_stops_on_request_and_after_three_silent_ticks()
        {
            using (Module module = new Module())
            using (App app = connected())
            {
                // toolStripButton9 stops the stream at once with one XSTPSTR.
                app.click("toolStripButton8");
                app.click("toolStripButton9");
                Assert.Equal(1, module.count("XSTPSTR"));
                Assert.Equal(0, app.get<int>("stream"));

                // There is no receive() here, so no frame arrives. Two silent ticks leave stream
                // at 1, and the third ends it with a message and a second XSTPSTR.
                app.click("toolStripButton8");
                app.tick();
                app.tick();
                Assert.Equal(1, app.get<int>("stream"));
                app.tick();
                Assert.True(app.said("No Data received or connection lost"));
                Assert.Equal(0, app.get<int>("stream"));
                Assert.Equal(2, module.count("XSTPSTR"));
            }
        }

        [Fact]
        public void record_then_save_the_log_with_its_settings_header()
        {
            string saved = Path.Combine(Path.GetTempPath(), "recorded.trplog");
            File.Delete(saved);
            using (Module module = new Module())
            using (App app = connected())
            {
                // Recording sets record to 1, and the frame from receive is written to temp_log:
                // DATA plus thirteen values, 14 lines.
                app.click("toolStripButton10");
                Assert.Equal(1, app.get<int>("record"));
                app.receive();
                string[] frame = File.ReadAllLines(temp_log);
                Assert.Equal(14, frame.Length);
                Assert.Equal("DATA", frame[0]);
                // Each value is one byte. Output is 23*256+42 = 5930, primary 17*256+148 = 4500
                // and secondary 15*256+210 = 4050. Grid row 30 and lambda 96 follow, and 6*256+108
                // = 1644 gives flow 164.4: the numbers assert_first_frame expects.
                Assert.Equal("23,42,17,148,15,210,30,96,6,108,0,0,0", string.Join(",", frame, 1, 13));

                // The save dialog picks saved. The file starts with six header lines (Mx2, 1, 0,
                // the device ID 11223344, 0 and 1), so with the 14 frame lines it is 20 long, and
                // temp_log is gone afterwards.
                app.file = saved;
                app.click("toolStripButton2");
                string[] lines = File.ReadAllLines(saved);
                Assert.Equal("Mx2,1,0,11223344,0,1,DATA", string.Join(",", lines, 0, 7));
                Assert.Equal(20, lines.Length);
                Assert.Contains("log file saved to " + saved, app.text("textBox2"));
                Assert.False(File.Exists(temp_log));
            }
        }

        [Fact]
        public void play_the_current_recording_and_a_saved_file()
        {
            string saved = Path.Combine(Path.GetTempPath(), "saved.trplog");
            using (Module module = new Module())
            using (App app = connected())
            {
                app.click("toolStripButton10");
                app.receive();
                // A hand-made header followed by the recorded frame. Its fourth and fifth lines
                // come back below as the device ID and the 120 Hz threshold below which the
                // secondary is ignored.
                File.WriteAllLines(saved, new[] { "Mx2", "2", "3", "11223344", "120", "2" });
                File.AppendAllLines(saved, File.ReadAllLines(temp_log));

                // counter is reset before each playback, so assert_first_frame's count of 1 covers
                // only the played frame.
                app.set("counter", 0);
                // toolStripSplitButton1 plays the current recording. The pump gives playback time
                // to decode the frame before the chart error E25 ends it.
                app.click("toolStripSplitButton1");
                app.pump(1000);
                assert_first_frame(app);
                Assert.True(app.said("E25"));
                Assert.Equal("End of log file or palyback stopped \r\n", app.text("textBox2"));
                // The frame was recorded with fuel trims off, so it adds no trim.
                Assert.Null(app.grid.Rows[30].Cells[2].Value);

                app.set("counter", 0);
                app.file = saved;
                // No pump after this click: textBox2 is read while it still shows the file's
                // header, which the end-of-playback text replaces later.
                app.click("playFromSavedFileToolStripMenuItem", false);
                string header = app.text("textBox2");
                Assert.Contains("Mode is Dual Average", header);
                Assert.Contains("Voltage input", header);
                Assert.Contains("Voltage output", header);
                Assert.Contains("Device ID = 11223344", header);
                Assert.Contains("Ignore Secondary below 120 Hz", header);
                app.pump(1000);
                assert_first_frame(app);

                // Saving the played log over itself, or over another log, keeps it. (The
                // dialog's own overwrite question would block the test's message-box closer.)
                app.get<SaveFileDialog>("saveFileDialog1").OverwritePrompt = false;
                app.file = saved;
                app.click("toolStripButton2");
                // Saving the played file onto itself raises no E34 and reports the save. Saving it
                // onto another log copies it line for line and leaves the source in place.
                Assert.False(app.said("E34"));
                Assert.Contains("log file saved to " + saved, app.text("textBox2"));
                string other = Path.Combine(Path.GetTempPath(), "other.trplog");
                File.WriteAllText(other, "");
                app.file = other;
                app.click("toolStripButton2");
                Assert.True(File.Exists(saved));
                Assert.Equal(File.ReadAllLines(saved), File.ReadAllLines(other));

                // A log cut off inside a frame stops playback with an error, shown by the UI
                // thread.
                Control.CheckForIllegalCrossThreadCalls = true;
                try
                {
                    // The frame holds only two values after DATA.
                    File.WriteAllLines(saved, new[] { "DATA", "23", "42" });
                    app.file = saved;
                    app.click("playFromSavedFileToolStripMenuItem");
                    app.pump(500);
                    Assert.True(app.said("E24"));
                    // The error stops playback, so play is 0.
                    Assert.Equal(0, app.get<int>("play"));
                }
                finally
                {
                    Control.CheckForIllegalCrossThreadCalls = false;
                }

                // A first line of LOG is refused as a bad file. app.file is still saved, so the
                // dialog opens the same path.
                File.WriteAllLines(saved, new[] { "LOG", "1" });
                app.click("playFromSavedFileToolStripMenuItem");
                Assert.True(app.said("Bad file"));
                Assert.Equal(0, app.get<int>("play"));
            }
        }

        [Fact]
        public void pause_and_playback_speed()
        {
            using (Module module = new Module())
            using (App app = connected())
            {
                // label18 and label19 set playback_delay to 0 and 500 ms. The test leaves it at
                // 500, so playback is still running when pause is clicked below.
                app.click("label18");
                Assert.Equal(0, app.get<int>("playback_delay"));
                app.click("label19");
                Assert.Equal(500, app.get<int>("playback_delay"));

                app.click("toolStripButton10");
                app.receive();
                app.click("toolStripSplitButton1", false);
                Assert.Equal(1, app.get<int>("play"));
                // Pause turns the button to Resume and sets pause to 1. Once playback has ended
                // within the 300 ms pump, the text is back to Pause and play is 0.
                app.click("toolStripButton1", false);
                Assert.Equal("Resume", app.text("toolStripButton1"));
                Assert.Equal(1, app.get<int>("pause"));
                app.pump(300);
                Assert.Equal("Pause", app.text("toolStripButton1"));
                Assert.Equal(0, app.get<int>("play"));
            }
        }

        [Fact]
        public void fuel_trims_fill_their_column_while_logging_is_on()
        {
            using (Module module = new Module())
            using (App app = connected())
            {
                // Fuel-trim logging is for V4 and V5 units, which the stand-in's ID is not.
                app.form.device_type = "V4";
                // checkBox3 sends XTRIMS1 and sets ftrims at once.
                app.get<CheckBox>("checkBox3").Checked = true;
                app.pump();
                Assert.True(module.got("XTRIMS1"));
                Assert.Equal(1, app.get<int>("ftrims"));
                app.click("toolStripButton8");
                app.receive();
                // The trim goes in column 2 of the row named by the frame's grid_row, 30, and
                // checkBox3 is left unchecked afterwards.
                Assert.Equal(-5.08, Convert.ToDouble(app.grid.Rows[30].Cells[2].Value), 2);
                Assert.False(app.get<CheckBox>("checkBox3").Checked);
            }
            // Out of closed loop the trims are large: the user is told, and they are not logged.
            using (Module module = new Module("--fuel-trim 520"))
            using (App app = connected())
            {
                // With --fuel-trim 520 the Module reports trims large enough that the program
                // warns and leaves column 2 empty.
                app.form.device_type = "V4";
                app.get<CheckBox>("checkBox3").Checked = true;
                app.pump();
                app.click("toolStripButton8");
                app.receive();
                Assert.True(app.said("Fuel trims will not be logged"));
                Assert.Null(app.grid.Rows[30].Cells[2].Value);
            }
        }

        [Fact]
        public void closing_waits_for_the_stream_and_offers_to_save_the_log()
        {
            using (Module module = new Module())
            using (App app = connected())
            {
                // Closing during a stream is refused: the form stays visible with a message.
                // receive then lets the chart error end the stream, which sends XSTPSTR.
                app.click("toolStripButton8");
                app.form.Close();
                app.pump();
                Assert.True(app.form.Visible);
                Assert.Equal("Stopping data streaming before exiting", app.text("textBox2"));
                app.receive();
                Assert.Equal(0, app.get<int>("stream"));
                Assert.True(module.got("XSTPSTR"));
            }
            using (Module module = new Module())
            using (App app = connected())
            {
                app.click("toolStripButton10");
                app.receive();
                Assert.True(File.Exists(temp_log));
                // Answering No to the save question on close deletes temp_log and lets the form
                // close.
                app.answer = DialogResult.No;
                app.form.Close();
                app.pump();
                Assert.True(app.said("Save the current log file?"));
                Assert.False(File.Exists(temp_log));
                Assert.False(app.form.Visible);
            }
        }
    }
}
