/*
 * Tests firmware updating, the support e-mails and the help buttons against the module script and
 * the server scripts started by stubs/env.sh. Those scripts share files under /tmp/mx2-vendor: the
 * served firmware under site/Downloads and each received mail as a numbered .eml file under mail.
 * Tests set up the image and kept-firmware files in the program folder, drive the app, then check
 * the files, the module log and the app's text. Flashing tests bypass the registration check with
 * flash_behind_the_registration_check, and auto-update tests install DownloadContext so the
 * asynchronous download can finish inside one click.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TorbeZa.Tests
{
    /// <summary>
    /// Firmware update, the support mails and help, against the module stand-in, the bootloader
    /// communicator stand-in and the vendor server stand-ins that stubs/env.sh starts.
    /// </summary>
    public class SupportTests
    {
        const string vendor = "/tmp/mx2-vendor";
        static readonly string firmware_file = Path.Combine(vendor, "site", "Downloads", "TRPMAF_V1.dalrirel");
        static readonly string program_folder = Application.StartupPath;
        /// <summary>
        /// The app copies the chosen firmware here before flashing. Tests write or delete it to
        /// control what gets flashed, and check afterwards whether it was removed.
        /// </summary>
        static readonly string image = Path.Combine(program_folder, "TRPMAF.bl2");

        /// <summary>
        /// Opens the second tab and pumps, because the update and ID controls live there.
        /// </summary>
        static App connected()
        {
            App app = App.connected();
            app.get<TabControl>("tabControl1").SelectedIndex = 1;
            app.pump();
            return app;
        }

        /// <summary>What firmware_update does once the unit ID is found in ser_list.</summary>
        static void flash_behind_the_registration_check(App app)
        {
            // The module must reply "Ready3" to XGOBOOT before bootload is called. The port is
            // closed again before that call.
            app.form.serialPort1.PortName = Module.link;
            app.form.serialPort1.Open();
            app.form.serialPort1.Write("XGOBOOT");
            Assert.Equal("Ready3", app.form.serialPort1.ReadLine());
            app.form.serialPort1.Close();
            app.call("bootload");
            app.pump();
        }

        /// <summary>
        /// Mails are numbered in arrival order, so with 3 files present the next is 4.eml. It keeps
        /// pumping UI messages while waiting, then pauses 200 ms after the file appears before
        /// reading it.
        /// </summary>
        static string[] new_mail(int before, int timeout_ms = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            string file = Path.Combine(vendor, "mail", (before + 1) + ".eml");
            while (!File.Exists(file) && watch.ElapsedMilliseconds < timeout_ms)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(File.Exists(file), "no mail reached the SMTP stand-in");
            System.Threading.Thread.Sleep(200);
            return File.ReadAllLines(file);
        }

        static int mail_count()
        {
            return Directory.GetFiles(Path.Combine(vendor, "mail"), "*.eml").Length;
        }

        /// <summary>The base64 body of the MIME part that names the attachment.</summary>
        static byte[] attachment(string[] mail, string name)
        {
            // Matches both the unquoted and the quoted form of the file name parameter.
            int part = Array.FindIndex(mail, line => line.Contains("name=" + name) || line.Contains("name=\"" + name + "\""));
            Assert.True(part >= 0, "no attachment " + name);
            // The part body starts after the first blank line following that header. It runs until
            // the next blank line or a MIME boundary line starting with "--", and the lines are
            // joined before base64 decoding.
            int start = Array.FindIndex(mail, part, line => line == "") + 1;
            string data = string.Concat(mail.Skip(start).TakeWhile(line => line != "" && !line.StartsWith("--")));
            return Convert.FromBase64String(data);
        }

        [Fact]
        public void manual_update_refuses_an_unregistered_unit()
        {
            File.Delete(image);
            using (Module module = new Module())
            using (App app = connected())
            {
                app.click("toolStripButton7");
                Assert.True(app.get<Button>("button27").Visible);
                app.file = firmware_file;
                app.click("button27");
                Assert.Equal(firmware_file, app.text("textBox5"));
                // Choosing a file copies it byte for byte to the image path.
                Assert.Equal(File.ReadAllBytes(firmware_file), File.ReadAllBytes(image));
                Assert.True(app.get<Button>("button26").Enabled);
                app.click("button26");
                Assert.Equal("Invalid Device ID", app.text("label17"));
                // The refusal happens before any boot command is sent.
                Assert.False(module.got("XGOBOOT"));
            }
        }

        [Fact]
        public void flashing_sends_the_image_keeps_it_and_reads_the_version_again()
        {
            File.Copy(firmware_file, image, true);
            // The kept copy is named after the unit ID. Deleting it first means the later
            // comparison proves this flash wrote it.
            File.Delete(Path.Combine(program_folder, "11223344.trpmaf"));
            using (Module module = new Module())
            using (App app = connected())
            {
                flash_behind_the_registration_check(app);
                // The expected text ends with a space.
                Assert.Equal("Update complete ", app.text("textBox5"));
                Assert.True(module.got("boot image 30008 of 30008 bytes"));
                Assert.Equal(File.ReadAllBytes(firmware_file), File.ReadAllBytes("11223344.trpmaf"));
                // After a successful flash the image file is removed and its bytes kept under the
                // unit ID.
                Assert.False(File.Exists(image));
                Assert.Contains("Device firmware version is 13", app.text("textBox1"));
            }
            // A larger image: the communicator's progress is more than a pipe holds.
            byte[] large = new byte[256 * 1024];
            // A fixed seed makes the random payload the same on every run. The first seven bytes
            // are set by hand, and with byte 6 set to 14 the module is then expected to report
            // version 14.
            new Random(1).NextBytes(large);
            System.Text.Encoding.ASCII.GetBytes("TRPMAF").CopyTo(large, 0);
            large[6] = 14;
            File.WriteAllBytes(image, large);
            using (Module module = new Module())
            using (App app = connected())
            {
                flash_behind_the_registration_check(app);
                Assert.Equal("Update complete ", app.text("textBox5"));
                Assert.Contains("Device firmware version is 14", app.text("textBox1"));
            }
        }

        [Fact]
        public void a_failed_transfer_is_retried_then_reported()
        {
            using (Module module = new Module("--boot-failures 1"))
            using (App app = connected())
            {
                File.Copy(firmware_file, image, true);
                flash_behind_the_registration_check(app);
                // One injected failure leads to one retry, so the script logs two transfer
                // attempts.
                Assert.Equal(2, module.count("boot image"));
                Assert.Equal("Update complete ", app.text("textBox5"));
            }
            using (Module module = new Module("--boot-failures 9"))
            using (App app = connected())
            {
                File.Copy(firmware_file, image, true);
                flash_behind_the_registration_check(app);
                // With more failures than retries, the app stops after three attempts, reports
                // failure and keeps the image.
                Assert.Equal(3, module.count("boot image"));
                Assert.Equal("Update failed", app.text("textBox5"));
                Assert.Contains("Firmware update failed", app.text("textBox1"));
                Assert.True(File.Exists(image));
            }
        }

        /// <summary>
        /// Under Mono, WebClient.DownloadFileAsync moves on only through the thread's
        /// synchronization context, which auto_update's wait on IsBusy holds. During the click
        /// this context runs those steps at once, and posts the completion to the UI thread, as
        /// .NET does.
        /// </summary>
        sealed class DownloadContext : System.Threading.SynchronizationContext
        {
            readonly System.Threading.SynchronizationContext ui;

            public DownloadContext(System.Threading.SynchronizationContext ui)
            {
                this.ui = ui;
            }

            /// <summary>
            /// Only completion events go to the UI context. Every other post runs inline on the
            /// posting thread, so the download advances while the click handler is still waiting.
            /// </summary>
            public override void Post(System.Threading.SendOrPostCallback callback, object state)
            {
                if (state is System.ComponentModel.AsyncCompletedEventArgs)
                {
                    ui.Post(callback, state);
                }
                else
                {
                    callback(state);
                }
            }
        }

        static void update(App app)
        {
            // The current UI context is saved so it can be restored straight after the click. The
            // pump afterwards then runs the posted completion on the real UI context.
            System.Threading.SynchronizationContext ui = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(new DownloadContext(ui));
            app.click("toolStriptoolStripButton11", false);
            System.Threading.SynchronizationContext.SetSynchronizationContext(ui);
            app.pump(500);
        }

        [Fact]
        public void auto_update_downloads_the_units_file_and_checks_it()
        {
            string kept = Path.Combine(program_folder, "11223344.trpmaf");
            File.Delete(kept);
            File.Delete(image);
            byte[] served = File.ReadAllBytes(firmware_file);
            using (Module module = new Module())
            using (App app = connected())
            {
                try
                {
                    update(app);
                    Assert.Equal(served, File.ReadAllBytes(image));
                    // The download was accepted and handed to firmware_update, whose
                    // registration check refuses the unit (and clears textBox1).
                    Assert.Equal("Invalid Device ID", app.text("label17"));

                    // With a kept file matching the download, the app asks before reinstalling.
                    // Answering No cancels the update and removes the image.
                    File.WriteAllBytes(kept, served);
                    app.answer = DialogResult.No;
                    update(app);
                    Assert.True(app.said("The most recent firmware has already been installed"));
                    Assert.Contains("Firmware update cancelled", app.text("textBox2"));
                    Assert.False(File.Exists(image));

                    // A 1000-byte file of zeros must be refused after download, before any boot
                    // command reaches the module.
                    File.WriteAllBytes(firmware_file, new byte[1000]);
                    update(app);
                    Assert.Contains("1000 bytes downloaded.", app.text("textBox1"));
                    Assert.Contains("File not available, incomplete download, or bad file", app.text("textBox1"));
                    Assert.False(module.got("XGOBOOT"));
                }
                finally
                {
                    // Restores the served firmware even on failure, because other tests flash the
                    // same file.
                    File.WriteAllBytes(firmware_file, served);
                }
            }
        }

        [Fact]
        public void send_calibration_mails_the_three_tables_and_view_cal_opens_them()
        {
            File.Delete(Path.Combine(Path.GetTempPath(), "Mx2.trpcal"));
            using (Module module = new Module())
            using (App app = connected())
            {
                int before = mail_count();
                app.click("toolStripMenuItem1");
                string[] mail = new_mail(before);
                Assert.Contains("Subject: Mx2 Settings file", mail);
                Assert.Contains("From Device ID 11223344", mail);
                Assert.Contains("Mode is Dual Add", mail);
                Assert.Contains("Frequency inputs", mail);
                string calibration = Path.Combine(Path.GetTempPath(), "mailed.trpcal");
                File.WriteAllBytes(calibration, attachment(mail, "Mx2.trpcal"));
                string[] values = File.ReadAllLines(calibration);
                // The attachment must hold two lines plus six blocks of 101, which is 608 lines.
                Assert.Equal(2 + 6 * 101, values.Length);
                Assert.True(module.got("XGETCA3"));
                // The app writes its sent confirmation after the mail arrives, so it pumps before
                // checking.
                app.pump(300);
                Assert.Contains("Device settings sent to DALRIREL", app.text("textBox2"));

                app.get<TabControl>("tabControl1").SelectedIndex = 0;
                app.pump();
                app.file = calibration;
                // Viewing a file turns the button into a cancel button and shows the file's tables
                // instead of the module's. Switching comboBox3 then shows another table from the
                // same file.
                app.click("button12");
                Assert.Equal("Cancel View", app.text("button12"));
                Assert.Equal(255.0, Convert.ToDouble(app.grid.Rows[50].Cells[1].Value));
                Assert.Equal(7500, Convert.ToInt32(app.grid.Rows[50].Cells[0].Value));
                app.get<ComboBox>("comboBox3").SelectedIndex = 1;
                app.pump();
                Assert.Equal(204.0, Convert.ToDouble(app.grid.Rows[50].Cells[1].Value));
            }
        }

        [Fact]
        public void send_log_mails_the_chosen_log()
        {
            string log = Path.Combine(Path.GetTempPath(), "support.trplog");
            // Writes a small seven-line log, and the mailed attachment must match it byte for
            // byte.
            File.WriteAllLines(log, new[] { "Mx2", "1", "0", "11223344", "0", "1", "DATA" });
            using (Module module = new Module())
            using (App app = connected())
            {
                int before = mail_count();
                app.file = log;
                app.click("toolStripMenuItem3");
                string[] mail = new_mail(before);
                Assert.Contains("Subject: Mx2 log file", mail);
                Assert.Contains("From Device ID 11223344", mail);
                Assert.Equal(File.ReadAllBytes(log), attachment(mail, "support.trplog"));
                app.pump(500);
                Assert.True(app.said("File Sent"));
            }
        }

        [Fact]
        public void help_finds_the_manual_next_to_the_program()
        {
            string manual = Path.Combine(program_folder, "Mx2.pdf");
            File.Delete(manual);
            using (App app = new App())
            {
                app.click("toolStripButton21");
                Assert.True(app.said("File not found"));

                // The manual ships in the program's folder.
                File.Copy(Path.Combine(Module.top, "src", "Mx2.pdf"), manual);
                try
                {
                    // Clearing messages first means the said checks below see only this second
                    // click.
                    app.messages.Clear();
                    app.get<TabControl>("tabControl1").SelectedIndex = 1;
                    app.click("toolStripButton16");
                    Assert.False(app.said("File not found"));
                    // Mono runs a document only if it is executable, so it refuses to open it.
                    Assert.True(app.messages.Count == 0 || app.said("E16: Access denied"), string.Join("|", app.messages));
                }
                finally
                {
                    File.Delete(manual);
                }
            }
        }
    }
}
