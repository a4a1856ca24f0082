using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorbeZa.Tests
{
    /// <summary>
    /// The program as a user starts it: Form1 shown, with timer1 stopped so each test decides
    /// when the port scan runs (tick()). Message boxes are closed as they appear and their texts
    /// kept in messages; answer picks the button for the next Yes/No boxes.
    /// </summary>
    public sealed class App : IDisposable
    {
        const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        public readonly Form1 form;
        public readonly List<string> messages = new List<string>();
        public DialogResult answer = DialogResult.Yes;
        /// <summary>The file the next open or save dialog picks; null cancels it.</summary>
        public string file = null;
        readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();

        public App()
        {
            // The program runs from its own folder.
            Environment.CurrentDirectory = Application.StartupPath;
            closer.Interval = 50;
            closer.Tick += close_message_boxes;
            closer.Start();
            form = new Form1();
            get<System.Windows.Forms.Timer>("timer1").Enabled = false;
            form.Show();
            pump();
        }

        /// <summary>Starts the program and lets timer1's scan find the module.</summary>
        public static App connected()
        {
            App app = new App();
            app.tick();
            Assert.Equal(1, app.form.DALRIREL_Device);
            return app;
        }

        public T get<T>(string name)
        {
            return (T)typeof(Form1).GetField(name, any).GetValue(form);
        }

        public void set(string name, object value)
        {
            typeof(Form1).GetField(name, any).SetValue(form, value);
        }

        public object call(string name, params object[] args)
        {
            return typeof(Form1).GetMethod(name, any).Invoke(form, args);
        }

        public void click(string name, bool then_pump = true)
        {
            object control = typeof(Form1).GetField(name, any).GetValue(form);
            if (control is ToolStripSplitButton split)
            {
                split.PerformButtonClick();
            }
            else if (control is ToolStripItem item)
            {
                item.PerformClick();
            }
            else if (control is Button button)
            {
                button.PerformClick();
            }
            else
            {
                control.GetType().GetMethod("OnClick", any).Invoke(control, new object[] { EventArgs.Empty });
            }
            if (then_pump)
            {
                pump();
            }
        }

        public string text(string name)
        {
            object control = typeof(Form1).GetField(name, any).GetValue(form);
            return (string)control.GetType().GetProperty("Text").GetValue(control);
        }

        public DataGridView grid
        {
            get { return get<DataGridView>("dataGridView1"); }
        }

        /// <summary>One tick of timer1: the port scan and the stream and CAN timeouts.</summary>
        public void tick()
        {
            call("timer1_Tick_1", this, EventArgs.Empty);
            pump();
        }

        public void pump(int milliseconds = 0)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            while (watch.ElapsedMilliseconds < milliseconds);
            Application.DoEvents();
        }

        /// <summary>
        /// Mono never raises SerialPort.DataReceived on Linux: raise it as the runtime would
        /// while the module has sent bytes that the program takes, until nothing more has come
        /// for quiet_ms or for at most max_ms.
        /// </summary>
        public void receive(int quiet_ms = 300, int max_ms = 8000)
        {
            SerialPort port = form.serialPort1;
            MethodInfo raise = typeof(SerialPort).GetMethod("OnDataReceived", any, null, new Type[] { typeof(SerialDataReceivedEventArgs) }, null);
            ConstructorInfo args = typeof(SerialDataReceivedEventArgs).GetConstructor(any, null, new Type[] { typeof(SerialData) }, null);
            Stopwatch quiet = Stopwatch.StartNew();
            Stopwatch total = Stopwatch.StartNew();
            while (quiet.ElapsedMilliseconds < quiet_ms && total.ElapsedMilliseconds < max_ms)
            {
                int before = port.IsOpen ? port.BytesToRead : 0;
                if (before > 0)
                {
                    raise.Invoke(port, new object[] { args.Invoke(new object[] { SerialData.Chars }) });
                }
                pump();
                if (before > 0 && (!port.IsOpen || port.BytesToRead != before))
                {
                    quiet.Restart();
                }
                // A CAN frame the program has begun is finished first.
                if (total.ElapsedMilliseconds >= max_ms && get<int>("data_count") != 0)
                {
                    max_ms += 100;
                }
            }
        }

        /// <summary>The CAN tools window (Form1.form2).</summary>
        public CAN can
        {
            get { return (CAN)typeof(Form1).GetField("form2", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        public T can_get<T>(string name)
        {
            return (T)typeof(CAN).GetField(name, any).GetValue(can);
        }

        public void can_click(string name)
        {
            can_get<Button>(name).PerformClick();
            pump();
        }

        public bool said(string message)
        {
            return messages.Exists(m => m.Contains(message));
        }

        /// <summary>
        /// Mono's chart control holds no chart areas or series and its axes are missing: put in
        /// what the designer gives the chart on Windows, so the steps before the chart calls
        /// that Mono does not implement (Points.AddXY, Points.Clear) run.
        /// </summary>
        public void give_chart_its_areas()
        {
            Chart chart = get<Chart>("chart1");
            ChartArea area = new ChartArea();
            area.Name = "ChartArea1";
            area.AxisX = new Axis();
            area.AxisY = new Axis();
            area.AxisY2 = new Axis();
            put(chart.ChartAreas, area);
            foreach (string name in new[] { "g/sec", "Output", "Primary", "Secondary", "Lambda" })
            {
                Series series = new Series();
                series.Name = name;
                put(chart.Series, series);
            }
        }

        static void put<T>(Collection<T> collection, T item)
        {
            ((IList<T>)typeof(Collection<T>).GetField("items", any).GetValue(collection)).Add(item);
        }

        void close_message_boxes(object sender, EventArgs e)
        {
            foreach (Form box in new List<Form>(Application.OpenForms.Cast()))
            {
                if (box.GetType().Name == "DialogForm")
                {
                    object dialog = box.GetType().GetField("owner", any).GetValue(box);
                    if (dialog is FileDialog)
                    {
                        if (file == null)
                        {
                            typeof(FileDialog).GetMethod("OnClickCancelButton", any).Invoke(dialog, new object[] { this, EventArgs.Empty });
                        }
                        else
                        {
                            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", any).GetValue(dialog)).Text = file;
                            typeof(FileDialog).GetMethod("OnClickOpenSaveButton", any).Invoke(dialog, new object[] { this, EventArgs.Empty });
                        }
                    }
                    continue;
                }
                if (box.GetType().Name != "MessageBoxForm")
                {
                    continue;
                }
                messages.Add(box.Text + ": " + (string)box.GetType().GetField("msgbox_text", any).GetValue(box));
                Button[] buttons = (Button[])box.GetType().GetField("buttons", any).GetValue(box);
                Button pick = Array.Find(buttons, b => b != null && b.Text.Replace("&", "") == answer.ToString()) ?? Array.Find(buttons, b => b != null);
                pick.PerformClick();
            }
        }

        public void Dispose()
        {
            if (form.serialPort1.IsOpen)
            {
                form.serialPort1.Close();
            }
            form.Dispose();
            foreach (Form other in new List<Form>(Application.OpenForms.Cast()))
            {
                other.Dispose();
            }
            closer.Dispose();
            pump();
        }
    }

    static class OpenForms
    {
        public static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form form in forms)
            {
                yield return form;
            }
        }
    }
}
