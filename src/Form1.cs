/*
 * Finds a device on the serial ports, fills a 101-row data grid, and supervises CAN communication
 * that runs through the CAN form. The constructor builds the grid and publishes this instance and
 * the Tuning and CAN forms through static fields, so the forms can reach each other. One timer
 * tick does all the periodic work in a fixed order. It first retries a CAN connection and switches
 * between standard and extended IDs, then runs watchdogs that end a serial or CAN stream once
 * no_data climbs. Last, it scans the serial ports, probes them until a device answers and starts a
 * calibration read. Most state lives in int fields used as 0/1 flags or counters, so a flag set in
 * one handler changes what later ticks do.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Threading;


namespace TorbeZa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// These static references are set in the constructor so that the three forms can reach one
        /// another through the class rather than through passed instances.
        /// </summary>
        internal static Tuning form3;
        internal static Form1 form1;
        internal static CAN form2;
        /// <summary>
        /// new_port holds the port where a device was found, or an empty string after a failed
        /// probe. test_port holds the candidate port that check_ignore_list and
        /// check_if_DALRIREL_Device examine.
        /// </summary>
        string new_port = "";
        string test_port = "";
        List<string> ignore_list = new List<string>();
        List<string> port_list = new List<string>();
        int verify = 0;
        int error = 0;
        /// <summary>
        /// ports_length_old holds the port count from the last scan. The timer rescans only when
        /// that count changes or startup is 0. Swapping one port for another keeps the count the
        /// same and so does not cause a rescan.
        /// </summary>
        int ports_length_old;
        int startup = 0;
        /// <summary>
        /// stream is set to 1 while serial data is streaming. Each timer tick then raises no_data,
        /// and three ticks in a row without a reset stop the stream.
        /// </summary>
        int stream = 0;
        int Box = 0;
        int row = 0;
        /// <summary>
        /// This is set to 0 before every port scan and to 1 by check_if_DALRIREL_Device when a
        /// probed port answers. The scan loop stops probing once it is 1.
        /// </summary>
        public int DALRIREL_Device = 0;
        /// <summary>
        /// check_ignore_list sets this for the current test_port. Any value other than 0 makes the
        /// scan skip probing that port.
        /// </summary>
        int ignore = 0;
        int record = 0;
        string record_path = "";
        int t = 0;
        string[] device_settings = new string[6];
        int off_Hz = 0;
        /// <summary>
        /// play and pause block the port rescan while either is non-zero, so playback is not
        /// interrupted by the controls being reset.
        /// </summary>
        int play = 0;
        string play_path = "";
        string line = "";
        DateTime zero = DateTime.Now;
        DateTime current = DateTime.Now;
        int new_mode = 0;
        int input_table_type = 1;
        int output_table_type = 1;
        string fileName = "";
        int grid_row = 0;
        int mode = 0;
        int file_saved = 0;
        string[] settings_file = new string[0];
        string log_file = "";
        int first_read = 0;
        int baud_rate = 115200;
        /// <summary>
        /// Marked volatile so that a thread such as a BackgroundWorker reads the latest value
        /// written on the UI thread, not a cached copy.
        /// </summary>
        volatile int playback_delay = 0;
        System.Drawing.Color color_old;
        /// <summary>
        /// point6 starts at (0, 0). point7 uses the parameterless DataPoint constructor.
        /// </summary>
        DataPoint point6 = new DataPoint(0.0d, 0.0d);
        DataPoint point7 = new DataPoint();
        TimeSpan elapsed;
        int counter = 0;
        int value = 0;
        double dt = 0;
        double newtime = 0;
        int play_from_file = 0;
        uint line_count = 0;
        uint line_count_previous = 0;
        int pause = 0;
        int file_played = 0;
        int MAF = 0;
        int firmware = 0;
        int not_sorted = 0;
        double diam_new = 0.0;
        double diam_old = 0.0;
        int manual = 0;
        long file_size = 0;
        int serial_number_position = 0;
        string firmware_version = "";
        string file_save_path = "";
        int send_dalrirel = 0;
        int view_file = 0;
        int no_file = 0;
        uint serial_binary = 0;
        string serial = "";
        byte serial_binary_L0 = 0;
        byte serial_binary_L1 = 0;
        byte serial_binary_H0 = 0;
        byte serial_binary_H1 = 0;
        /// <summary>
        /// Eight bytes, the largest data payload of a classic CAN frame.
        /// </summary>
        public byte[] CAN_data = new byte[8];
        public List<string> received_CAN_data = new List<string>();
        public List<List<string>> received_data_lists = new List<List<string>>();
        /// <summary>
        /// Used in the no-data messages as a number of seconds. It is put back to 3 after a
        /// filtered CAN stream times out.
        /// </summary>
        public int data_timeout = 3;
        int stop = 0;
        int high_value_count = 0;
        int actual = 0;
        double flow = 0;
        double flow_max = 0;
        double flow_new = 0;
        int t2 = 0;
        int mode_changed = 0;
        int dual_out = 0;
        int checkchanged = 0;
        int first_run = 0;
        int hardware = 0;
        int scaled = 0;
        int index3 = 0;
        int wideband_setup = 0;
        int tuning = 0;
        double maf_adjust = 0;
        /// <summary>
        /// maf_factor and maf_adder are public so the other forms can read or set them directly.
        /// </summary>
        public double maf_factor = 0;
        public double maf_adder = 0;
        public double AFR_desired = 0.0;
        int output_offset = 0;
        /// <summary>
        /// These address bytes and num_bytes are public fields that the CAN or Tuning forms can
        /// set.
        /// </summary>
        public byte address_H1 = 0;
        public byte address_L1 = 0;
        public byte address_H2 = 0;
        public byte address_L2 = 0;
        public byte num_bytes = 0;
        public string incoming = "";
        /// <summary>
        /// listen_CAN is 1 while CAN traffic is being awaited, and the timer's CAN block runs only
        /// then. listen_only set to 1 turns that block off, so retry and timeout handling do not
        /// run.
        /// </summary>
        public int listen_CAN = 0;
        /// <summary>
        /// can_com is 0 until CAN communication has been seen. It chooses between the retry path
        /// and the resend path when the CAN timeout fires.
        /// </summary>
        public int can_com = 0;
        /// <summary>
        /// If full_reset or throttle_reset is 1 when the CAN timeout fires, the timer reports that
        /// the process did not complete. It then skips both the no-activity path and the resend
        /// path.
        /// </summary>
        public int full_reset = 0;
        public string maf_data = "";
        /// <summary>
        /// can_timer counts timer ticks while listen_CAN is 1. It is set to 0 on each ID switch and
        /// when the timeout fires.
        /// </summary>
        public int can_timer = 0;
        public int throttle_reset = 0;
        public int vin = 0;
        public int vin_index = 0;
        /// <summary>
        /// Forty string slots, indexed through vin_index.
        /// </summary>
        public string[] vin_data = new string[40];
        public int listen_only = 0;
        public int filtered = 0;
        int pid_list = 0;
        public string data_line = "";
        public int data_count = 0;
        public List<string> can_IDs = new List<string>();
        public string can_ID = "";
        public List<string> data_lines = new List<string>();
        public int b = 0;
        public int c = 0;
        public List<string> dtc_pending_list = new List<string>();
        public List<string> dtc_current_list = new List<string>();
        public List<string> dtc_permanent_list = new List<string>();
        public string device_type = "";
        private string filtered_ID = "";
        int new_vin = 0;
        public int show_changed = 0;
        int data_length = 0;
        int total_bytes = 0;
        public int total_frames = 0;
        public List<string> can_data_zero = new List<string>();
        /// <summary>
        /// extended_changed counts switches between standard and extended CAN IDs. Once it reaches
        /// 5 no further switch happens, and can_timer can then climb until the timeout fires.
        /// </summary>
        int extended_changed = 0;
        int received = 0;
        /// <summary>
        /// retries counts establish_comm attempts before the first ID switch. It is cleared on
        /// every port rescan and whenever the CAN attempt ends with no activity.
        /// </summary>
        int retries = 0;
        public int dtc_decode = 0;
        /// <summary>
        /// A fixed 13-byte buffer, separate from the 8-byte CAN_data payload.
        /// </summary>
        byte[] new_data = new byte[13];
        int frame_type = 0;
        int the_int = 0;
        /// <summary>
        /// no_data is raised by the serial-stream watchdog and by the CAN-stream watchdog on each
        /// tick, and by both when both are active. It is reset to 0 when the serial watchdog fires
        /// and on every port rescan.
        /// </summary>
        public int no_data = 0;
        int disconnected = 0;
        public int data_lines_count_old = 0;
        public int worker_cancelled = 0;
        int serial_rcv = 0;
        int sent_in = 0;
        int sent_out = 0;
        int data_is_can = 0;
        int output = 0;
        int prim = 0;
        int sec = 0;
        int lambda = 0;
        double ft_ave = 0;
        int x = 0;
        double[] trims = new double[100];
        int[] count = new int[100];
        /// <summary>
        /// ftrims greater than 0 makes a CAN timeout with no activity also clear checkBox3 and
        /// checkBox4 and write the message to textBox2.
        /// </summary>
        int ftrims = 0;
        /// <summary>
        /// send_retry limits how often the timer resends through form2.custom2 after a CAN timeout.
        /// Values 0 to 3 allow a resend, and 4 ends CAN.
        /// </summary>
        public int send_retry = 0;
        /// <summary>
        /// Starts as eight zeros, the same width as each entry in ser_list and can_enabled_list.
        /// </summary>
        string serial_num = "00000000";
        string[] ser_list = { "51665027", "97435422", "24695102", "91196210", "48719740", "68908157", "22642116", "42901208", "12541192", "37824202",
        "48782341", "57673666", "21459574", "92732056", "85853861", "33225471", "91469837",
        "93449686", "65022342", "75955222", "36294476", "10602382", "95912923", "31219746",
        "82798432", "91838801", "21452817", "26337788", "48453648", "89864522", "78564227",
        "52296289", "22837595", "69367328", "98363996", "88843657", "33444383", "64963982",
        "94554942", "33566788", "86982367", "26873447", "53447245", "79544422",
        "32886264", "68874636", "95825383", "41715736", "26982356", "87594601",
        "30571919", "16842231", "34871738", "69655105", "75675066", "21637089", "15099457",
        "93499692", "90226846", "24010924", "69159609", "84061335", "43715898", "64767107",
        "78207486", "99960176", "61108239", "27541960", "55129917", "71192024", "86022709",
        "55129917", "42858166", "43334112", "55796940", "13302857", "68940959", "22956933",
        "23780178", "61774567", "75314417", "57611336", "86381701", "51856903","80527797","86689019",
            "30908704", "85430844", "89504726", "73496814", "38299499", "45560226"};
        int list_length = 92;
        string[] can_enabled_list = { "71192024", "86022709", "55796940", "13302857", "68940959", "22956933",
        "23780178", "61774567", "75314417", "57611336", "86381701", "51856903", "80527797", "86689019",
            "30908704", "85430844", "89504726", "73496814", "38299499", "45560226"};
        /// <summary>
        /// Each flow table is stored as numeric strings and paired with the Hz table of the same
        /// prefix.
        /// </summary>
        string[] ls3_maf_lut_flow = { "0", "0.77", "1.06", "1.34", "1.63", "1.92", "2.2", "2.57", "3.00", "3.52", "4.11", "4.77", "5.56", "6.47", "7.5", "8.69", "10.01",
            "11.51", "13.16", "14.97", "16.98", "19.18", "21.55", "24.11", "26.84", "29.75", "32.86", "36.16", "39.64", "43.35", "47.28", "51.49", "56.12",
            "61.1", "66.41", "72.03", "77.87", "84.01", "90.43", "97.14", "104.18", "111.57", "119.28", "127.3", "135.65", "144.46", "153.84", "163.65",
            "173.89", "184.56", "195.66", "207.18", "219.12", "231.48", "244.27", "257.48", "271.47", "286.12", "301.34", "317.14", "333.52", "350.48",
            "368.02", "385.56", "403.1", "420.64", "438.18", "455.72", "473.26", "490.8", "508.34", "525.88", "543.42", "560.96", "578.5", "596.04",
            "613.58", "631.12", "648.66", "666.2", "683.74", "701.28", "718.82", "736.36", "753.9", "771.44", "788.98", "806.52", "824.06", "841.6",
            "859.14", "876.68", "894.22", "911.76", "929.3", "946.84", "964.38", "981.92", "999.46", "1017", "1034.54"};
        /// <summary>
        /// Runs from 0 to 15000 in steps of 150, which gives 15000 / 150 + 1 = 101 entries, the
        /// same as the 101 grid rows created in the constructor.
        /// </summary>
        string[] ls3_maf_lut_hz = { "0", "150", "300", "450", "600", "750", "900", "1050", "1200", "1350", "1500", "1650", "1800", "1950", "2100", "2250", "2400",
            "2550", "2700", "2850", "3000", "3150", "3300", "3450", "3600", "3750", "3900", "4050", "4200", "4350", "4500", "4650", "4800", "4950", "5100",
            "5250", "5400", "5550", "5700", "5850", "6000", "6150", "6300", "6450", "6600", "6750", "6900", "7050", "7200", "7350", "7500", "7650", "7800",
            "7950", "8100", "8250", "8400", "8550", "8700", "8850", "9000", "9150", "9300", "9450", "9600", "9750", "9900", "10050", "10200", "10350",
            "10500", "10650", "10800", "10950", "11100", "11250", "11400", "11550", "11700", "11850", "12000", "12150", "12300", "12450", "12600",
            "12750", "12900", "13050", "13200", "13350", "13500", "13650", "13800", "13950", "14100", "14250", "14400", "14550", "14700", "14850", "15000"};
        string[] lt1_maf_lut_flow = { "0.23", "1.93", "2.01", "2.10", "2.20", "2.30", "2.40", "2.50", "2.62", "2.75", "2.86", "2.99", "3.12", "3.28", "3.40", "3.54",
            "3.70", "3.88", "4.24", "4.40", "4.55", "4.71", "4.89", "5.10", "5.35", "5.54", "5.75", "5.99", "6.26", "6.80", "7.04", "7.28", "7.50", "7.78",
            "8.10", "8.50", "9.12", "9.89", "10.55", "11.44", "12.33", "13.10", "13.93", "15.00", "15.94", "17.10", "18.28", "19.39", "20.51", "21.97",
            "23.33", "24.82", "25.99", "27.97", "29.75", "31.25", "32.82", "34.72", "36.70", "38.37", "40.15", "42.33", "44.32", "46.55", "51.02", "53.88",
            "55.57", "57.64", "60.79", "63.43", "66.39", "69.21", "72.37", "75.37", "78.73", "85.47", "92.56", "96.05", "100.10", "108.07", "116.45",
            "125.26", "134.49", "143.97", "148.24", "154.36", "165.28", "176.74", "188.78", "201.27", "214.28", "227.79", "241.64", "256.55", "272.20",
            "288.62", "305.63", "323.33", "341.35", "359.72", "1149.94"};
        string[] lt1_maf_lut_hz = { "0", "750", "785", "821", "860", "900", "933", "969", "1008", "1050", "1083", "1119", "1158", "1200", "1232", "1266", "1305",
            "1350", "1433", "1467", "1500", "1532", "1566", "1605", "1650", "1683", "1718", "1757", "1800", "1883", "1917", "1950", "1980", "2015", "2054",
            "2100", "2169", "2250", "2316", "2400", "2483", "2550", "2618", "2700", "2769", "2850", "2930", "3000", "3068", "3150", "3224", "3300", "3357",
            "3450", "3533", "3600", "3669", "3750", "3833", "3900", "3969", "4050", "4122", "4200", "4350", "4446", "4500", "4562", "4650", "4722", "4800",
            "4872", "4950", "5022", "5100", "5250", "5400", "5471", "5550", "5700", "5850", "6000", "6150", "6300", "6363", "6450", "6600", "6750", "6900",
            "7050", "7200", "7350", "7500", "7650", "7800", "7950", "8100", "8250", "8400", "8550", "15000"};
        string[] zl1_maf_lut_flow = { "0.16", "2.83", "2.92", "3.02", "3.13", "3.26", "3.37", "3.49", "3.64", "3.81", "3.94", "4.10", "4.28", "4.47", "4.64", "4.82",
            "5.03", "5.26", "5.45", "5.66", "5.90", "6.17", "6.67", "6.93", "7.19", "7.45", "7.74", "8.06", "8.40", "8.69", "9.02", "9.80", "10.52", "11.37",
            "12.17", "13.12", "13.99", "15.05", "16.03", "17.14", "18.33", "19.40", "20.59", "21.96", "23.24", "24.82", "26.23", "27.96", "29.46", "31.35",
            "33.11", "34.93", "36.77", "38.74", "40.66", "42.80", "44.83", "47.10", "51.65", "54.15", "56.44", "59.22", "61.61", "64.05", "67.45", "70.41",
            "73.72", "80.41", "87.27", "94.44", "101.96", "110.03", "118.54", "127.52", "136.96", "146.87", "157.23", "168.39", "180.28", "192.82",
            "205.91", "219.48", "233.60", "248.15", "302.41", "369.90", "439.54", "510.71", "582.95", "655.95", "729.72", "804.19", "879.17", "954.48",
            "1030.09", "1106.01", "1182.06", "1258.38", "1334.77", "1411.28", "1487.79"};
        string[] zl1_maf_lut_hz = { "0", "1050", "1085", "1121", "1158", "1200", "1233", "1268", "1307", "1350", "1383", "1419", "1458", "1500", "1533", "1569",
            "1608", "1650", "1683", "1719", "1758", "1800", "1877", "1914", "1950", "1985", "2021", "2060", "2100", "2133", "2169", "2250", "2321", "2400",
            "2471", "2550", "2619", "2700", "2772", "2850", "2931", "3000", "3072", "3150", "3219", "3300", "3369", "3450", "3518", "3600", "3675", "3750",
            "3824", "3900", "3972", "4050", "4122", "4200", "4350", "4430", "4500", "4583", "4650", "4715", "4800", "4872", "4950", "5100", "5250", "5400",
            "5550", "5700", "5850", "6000", "6150", "6300", "6450", "6600", "6750", "6900", "7050", "7200", "7350", "7500", "7932", "8416", "8885", "9345",
            "9798", "10245", "10688", "11128", "11565", "11999", "12431", "12862", "13291", "13719", "14146", "14573", "15000"};
        /// <summary>
        /// The last entries repeat 453.6, so the flow value stays flat across the top Hz
        /// breakpoints of the matching Hz table.
        /// </summary>
        string[] GM_LM7_maf_lut_flow = { "0", "1.5", "1.8", "2.2", "2.5", "2.9", "3.4", "3.9", "4.5", "5.1", "5.7", "6.4", "7.2", "8", "8.9", "9.8", "10.9",
            "11.9", "13.1", "14.3", "15.7", "17.1", "18.7", "20.3", "22.1", "23.9", "25.9", "27.9", "30.1", "32.3", "34.7", "37.1", "39.7", "42.5", "45.4",
            "48.4", "51.6", "55", "58.4", "62.1", "65.8", "69.7", "73.8", "78", "82.4", "87", "91.8", "96.7", "101.8", "107", "112.4", "118", "123.8",
            "129.7", "135.8", "142.1", "148.6", "155.2", "162.1", "169.1", "176.4", "183.9", "191.7", "199.8", "208", "216.6", "225.4", "234.5", "243.8",
            "253.4", "263.2", "273.2", "283.5", "294.1", "305", "316.3", "327.9", "339.9", "352.3", "365.1", "378.4", "392.2", "406.7", "421.7", "437.3",
            "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6", "453.6"};
        /// <summary>
        /// Starts at 0, then runs from 1500 to 13875 in steps of 125. That gives 1 + (13875 - 1500)
        /// / 125 + 1 = 101 entries.
        /// </summary>
        string[] GM_LM7_maf_lut_hz = { "0", "1500", "1625", "1750", "1875", "2000", "2125", "2250", "2375", "2500", "2625", "2750", "2875", "3000", "3125",
            "3250", "3375", "3500", "3625", "3750", "3875", "4000", "4125", "4250", "4375", "4500", "4625", "4750", "4875", "5000", "5125", "5250", "5375",
            "5500", "5625", "5750", "5875", "6000", "6125", "6250", "6375", "6500", "6625", "6750", "6875", "7000", "7125", "7250", "7375", "7500", "7625",
            "7750", "7875", "8000", "8125", "8250", "8375", "8500", "8625", "8750", "8875", "9000", "9125", "9250", "9375", "9500", "9625", "9750", "9875",
            "10000", "10125", "10250", "10375", "10500", "10625", "10750", "10875", "11000", "11125", "11250", "11375", "11500", "11625", "11750", "11875",
            "12000", "12125", "12250", "12375", "12500", "12625", "12750", "12875", "13000", "13125", "13250", "13375", "13500", "13625", "13750", "13875"};
        /// <summary>
        /// Like the table above, the tail repeats 428.52, so the top breakpoints share one flow
        /// value.
        /// </summary>
        string[] GM_LS1_maf_lut_flow = { "0", "2.46", "2.86", "3.29", "3.77", "4.30", "4.89", "5.54", "6.25", "7.02", "7.87", "8.77", "9.73", "10.73", "11.81",
            "12.98", "14.22", "15.56", "16.99", "18.52", "20.15", "21.90", "23.77", "25.78", "27.90", "30.10", "32.37", "34.71", "37.16", "39.72", "42.38",
            "45.19", "48.13", "51.20", "54.48", "58.02", "61.77", "65.71", "69.85", "74.10", "78.52", "83.10", "87.80", "92.71", "97.81", "103.16",
            "108.77", "114.57", "120.57", "126.76", "133.14", "139.70", "146.39", "153.27", "160.26", "167.52", "174.95", "182.65", "190.59", "198.77",
            "207.20", "215.89", "224.86", "234.11", "243.64", "253.48", "263.63", "274.09", "284.89", "296.03", "307.52", "319.37", "331.59", "344.20",
            "357.20", "370.60", "384.43", "398.68", "413.37", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52",
            "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52", "428.52"};
        string[] GM_LS1_maf_lut_hz = { "0", "1500", "1625", "1750", "1875", "2000", "2125", "2250", "2375", "2500", "2625", "2750", "2875", "3000", "3125",
            "3250", "3375", "3500", "3625", "3750", "3875", "4000", "4125", "4250", "4375", "4500", "4625", "4750", "4875", "5000", "5125", "5250", "5375",
            "5500", "5625", "5750", "5875", "6000", "6125", "6250", "6375", "6500", "6625", "6750", "6875", "7000", "7125", "7250", "7375", "7500", "7625",
            "7750", "7875", "8000", "8125", "8250", "8375", "8500", "8625", "8750", "8875", "9000", "9125", "9250", "9375", "9500", "9625", "9750", "9875",
            "10000", "10125", "10250", "10375", "10500", "10625", "10750", "10875", "11000", "11125", "11250", "11375", "11500", "11625", "11750", "11875",
            "12000", "12125", "12250", "12375", "12500", "12625", "12750", "12875", "13000", "13125", "13250", "13375", "13500", "13625", "13750", "13875"};

        private System.ComponentModel.IContainer components;
        private Label label35;
        private TextBox textBox5;
        private Button button27;
        private Button button26;
        private OpenFileDialog openFileDialog1;
        private TextBox textBox1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private DataGridView dataGridView1;
        private ContextMenuStrip contextMenuStrip1;
        private Label label1;
        private TextBox textBox2;
        private ComboBox comboBox3;
        private Button button7;
        private TextBox textBox4;
        private ToolTip toolTip1;
        private ProgressBar progressBar1;
        private Label label2;
        private ProgressBar progressBar3;
        private ProgressBar progressBar2;
        private Label label8;
        private Label label7;
        private Label label6;
        private Label label4;
        private Label label3;
        private System.Windows.Forms.Timer timer1;
        private Chart chart1;
        private Label label9;
        private SaveFileDialog saveFileDialog1;
        private BackgroundWorker backgroundWorker1;
        private Button button17;
        private Label label10;
        private Label label12;
        private Label label11;
        private Label label15;
        private Label label14;
        private Label label13;
        private TrackBar trackBar2;
        private CheckBox checkBox2;
        private ToolStrip toolStrip2;
        private ToolStripButton toolStripButton8;
        private ToolStripButton toolStripButton10;
        private ToolStripButton toolStripButton9;
        private ToolStripSplitButton toolStripSplitButton1;
        private ToolStripButton toolStripButton14;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton3;
        private ToolStripButton toolStripButton4;
        private ToolStripButton toolStripButton5;
        private Label label16;
        private Label label5;
        private Button button2;
        private TextBox textBox7;
        private TextBox textBox6;
        public LinkLabel linkLabel1;
        public Label label17;
        private ComboBox comboBox2;
        private Button button12;
        private ToolStrip toolStrip3;
        private ToolStripButton toolStriptoolStripButton11;
        private ToolStripButton toolStripButton7;
        private ToolStripButton toolStripButton12;
        public ToolStripButton toolStripButton13;
        private ToolStripButton toolStripButton15;
        private ToolStripButton toolStripButton16;
        private ToolStrip toolStrip4;
        private ToolStripButton toolStripButton11;
        public ToolStripButton toolStripButton19;
        private ToolStripButton toolStripButton20;
        private ToolStripButton toolStripButton21;
        private ToolStripComboBox toolStripComboBox1;
        private ToolStripTextBox toolStripTextBox1;
        private ToolStripMenuItem playFromSavedFileToolStripMenuItem;
        private ToolStripSplitButton toolStripSplitButton2;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem3;
        private Label label19;
        private Label label18;
        private Label label22;
        private Label label21;
        private Label label20;
        private Label label23;
        private Label label25;
        private Button button1;
        private TextBox textBox3;
        private CheckBox checkBox1;
        private ToolStripSplitButton toolStripSplitButton3;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripButton toolStripButton6;
        public System.IO.Ports.SerialPort serialPort1;
        private BackgroundWorker backgroundWorker2;
        private Button button4;
        private Button button3;
        private Label label24;
        private CheckBox checkBox3;
        private ToolTip toolTip2;
        private CheckBox checkBox4;
        private DataGridViewTextBoxColumn Column4;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column5;

        /// <summary>
        /// Wires up the window and publishes the shared form references, then starts the polling
        /// timer.
        /// </summary>
        public Form1()
        {
            // Must run first, because every line below uses controls that it creates.
            InitializeComponent();
            // form1 is assigned before Tuning and CAN are constructed, so the static reference is
            // already set while they are built.
            form1 = this;
            form3 = new Tuning();
            form2 = new CAN();
            // Starting the timer here means the first tick scans the ports right away, since
            // startup is 0.
            timer1.Enabled = true;
            timer1.Start();
            // Adds 101 rows, one for each entry of the 101-entry lookup tables.
            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows.Add();
            }
            // Typed columns make the grid hold int and double cell values instead of text.
            dataGridView1.Columns[1].ValueType = typeof(double);
            dataGridView1.Columns[0].ValueType = typeof(int);
            comboBox3.SelectedIndex = 0;
            toolStripComboBox1.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs every periodic task on the UI thread in a fixed order: CAN connect and timeout
        /// handling, then the serial-stream watchdog, then the CAN-stream watchdog, then port
        /// detection. Because it runs on the UI thread, it can touch form2 controls and
        /// PerformClick without marshalling.
        /// </summary>
        private void timer1_Tick_1(object sender, EventArgs e)
        {
            try
            {
                // The CAN block runs only while a CAN exchange is active and listen_only is off.
                if (listen_CAN == 1 && listen_only == 0)
                {
                    can_timer++;
                    // Retries and ID switches happen only before any CAN traffic is seen, at most
                    // until the fifth switch, and never on the first tick. Example: ticks with
                    // can_timer 2, 3 and 4 call establish_comm as retries 1 to 3. At 5 the ID
                    // switches and can_timer goes back to 0, then the ID switches again on every
                    // second tick.
                    if (can_com == 0 && extended_changed < 5 && can_timer > 1)
                    {
                        if (retries < 3)
                        {
                            establish_comm();
                            retries++;
                            // Each retry is logged in both the CAN form's text box and this form's
                            // textBox2.
                            form2.textBox4.AppendText("\r\nRetry # " + retries.ToString() + "\r\n\r\n");
                            textBox2.AppendText("\r\nRetry # " + retries.ToString() + "\r\n\r\n");
                        }
                        else
                        {
                            form2.textBox4.Clear();
                            textBox2.Clear();
                            // form2.extended shows which ID type was just tried. Standard moves to
                            // extended ID 18DA10F1 with checkBox3 checked, and extended moves back
                            // to standard ID 7E0.
                            if (form2.extended == 0)
                            {
                                form2.textBox4.Text = "\r\nNo response to standard CAN ID\r\nTrying Extended Can ID\r\n\r\n";
                                form2.checkBox3.Checked = true;
                                form2.syncTextBox1.Text = "18DA10F1";
                                textBox2.Text = "\r\nNo response to standard CAN ID\r\nTrying Extended Can ID\r\n\r\n";
                            }
                            else
                            {
                                form2.textBox4.AppendText("\r\nNo response to extended CAN ID\r\nTrying Standard Can ID\r\n\r\n");
                                textBox2.AppendText("\r\nNo response to extended CAN ID\r\nTrying Standard Can ID\r\n\r\n");
                                form2.checkBox3.Checked = false;
                                form2.syncTextBox1.Text = "7E0";
                            }
                            // Setting can_timer to 0 here gives the new ID two more ticks before
                            // the next switch. It also keeps the timeout check below from firing
                            // while switches remain.
                            can_timer = 0;
                            extended_changed++;
                            establish_comm();
                        }
                    }
                    // Ends the CAN exchange after more than 5 ticks, or after more than 2 ticks
                    // when form2.get_dtc is positive. Example: with get_dtc set, the timeout fires
                    // at can_timer 3, right after the second retry.
                    if (can_timer > 5 || (form2.get_dtc > 0 && can_timer > 2))
                    {
                        can_timer = 0;
                        // Clearing listen_CAN makes later ticks skip this whole CAN block until
                        // another handler sets it again.
                        listen_CAN = 0;
                        if (full_reset == 1 || throttle_reset == 1)
                        {
                            form2.textBox4.AppendText("\r\n***Process did not complete. Please retry.***\r\n\r\n");
                        }
                        else
                        {
                            if (can_com == 0)
                            {
                                // retries and extended_changed are cleared only here and on a port
                                // rescan, so the next attempt starts again with three plain
                                // retries.
                                retries = 0;
                                extended_changed = 0;
                                form2.textBox4.AppendText("\r\n***No CAN Bus activity detected***\r\nCheck connections and bus speed settings\r\n\r\n");
                                // The stream is stopped by clicking the CAN form's button, so that
                                // button's own handler does the shutdown. The check on the text
                                // "End Stream" means it only toggles when a stream is actually
                                // running.
                                if (form2.button7.Text == "End Stream")
                                {
                                    form2.button7.PerformClick();
                                }
                                if (ftrims > 0)
                                {
                                    if (checkBox3.Checked)
                                    {
                                        checkBox3.Checked = false;
                                    }
                                    if (checkBox4.Checked)
                                    {
                                        checkBox4.Checked = false;
                                    }
                                    textBox2.AppendText("\r\n***No CAN Bus activity detected***\r\nCheck connections and bus speed settings\r\n\r\n");
                                }
                            }
                            else
                            {
                                // Communication worked but the expected replies did not finish.
                                // Lowering send_complete by one makes custom2 repeat the last step
                                // instead of advancing. This happens up to 4 times, while
                                // send_complete is still below max_loops.
                                if (form2.send_complete < form2.max_loops && send_retry < 4)
                                {
                                    form2.send_complete--;
                                    form2.custom2();
                                    send_retry++;
                                }
                                else
                                {
                                    // Once retries run out or all loops are done, send_retry is
                                    // cleared for the next exchange before end_CAN runs.
                                    send_retry = 0;
                                    end_CAN();
                                    form2.textBox4.AppendText("\r\n***CAN Listen timeout due to no activity***\r\n\r\n");
                                }
                            }
                        }
                    }
                }
                // Serial-stream watchdog: after three ticks in a row without no_data being reset,
                // the stream is stopped with the toolStripButton9 click handler and the user is
                // told.
                if (stream == 1)
                {
                    no_data++;

                    if (no_data > 2)
                    {
                        no_data = 0;
                        // stop is set to 1 before the click, so the stop handler can tell this was
                        // a data loss and not a user stop.
                        stop = 1;
                        toolStripButton9.PerformClick();
                        MessageBox.Show("No Data received or connection lost");
                    }
                }
                // CAN-stream watchdog: it needs a running CAN stream with communication already
                // established. It allows one more tick than the serial watchdog, firing on the
                // fourth.
                if (form2.stream_can_data == 1 && listen_CAN == 1 && can_com == 1)
                {
                    no_data++;
                    if (no_data > 3)
                    {
                        // The CAN form's timer is stopped and usb_disconnect is set before
                        // stopping, so the CAN form stops polling a stream that has gone silent.
                        form2.my_timer.Enabled = false;
                        form2.usb_disconnect = 1;
                        if (filtered == 1)
                        {
                            form2.textBox4.AppendText("\r\nNo Data received for this CAN ID, or data stream was interrupted for more than " + data_timeout.ToString() + " seconds\r\n\r\n");
                            // An active Mercury_marine.form4 stream is stopped by clicking its
                            // button1 in both branches, so that form does its own shutdown.
                            if (Mercury_marine.form4.streaming == 1)
                            {
                                Mercury_marine.form4.button1.PerformClick();
                            }
                            data_timeout = 3;
                        }
                        else
                        {
                            form2.textBox4.AppendText("\r\nNo data detected or data stream was interrupted for more than " + data_timeout.ToString() + " seconds\r\n\r\n");
                            if (Mercury_marine.form4.streaming == 1)
                            {
                                Mercury_marine.form4.button1.PerformClick();
                            }
                        }
                        // stop_stream_CAN ends the stream first, and can_status_report is called
                        // after it.
                        form2.stop_stream_CAN();
                        can_status_report();
                    }
                }
                // Polls the port list on every tick. A rescan happens only when the count differs
                // from the last scan or startup is 0.
                string[] ports = System.IO.Ports.SerialPort.GetPortNames();
                if (ports.Length != ports_length_old || startup == 0)
                {
                    // The rescan is put off during playback or pause, so the reset below does not
                    // clear data being shown.
                    if (play == 0 && pause == 0)
                    {

                        // Every rescan first resets the UI and the connection flags, then probes
                        // the ports again from scratch.
                        comboBox2.SelectedIndex = 5;
                        textBox2.BackColor = Color.White;
                        textBox1.Clear();
                        textBox2.Clear();
                        stop = 0;
                        no_data = 0;
                        checkBox1.Enabled = false;
                        checkBox1.Visible = false;
                        DALRIREL_Device = 0;
                        form2.usb_disconnect = 0;
                        retries = 0;
                        // The new count is stored before probing, so a probe that throws does not
                        // cause a rescan of the same count on the next tick.
                        ports_length_old = ports.Length;

                        if (ports.Length != 0)
                        {
                            textBox1.Text = "The following serial port(s) were found.\r\n";
                            textBox2.Text = "The following serial port(s) were found.\r\n";
                            // Ports are listed and probed from the last name to the first.
                            // Example: with COM1 and COM4, COM4 is probed first, and COM1 only if
                            // COM4 does not answer.
                            for (int i = (ports.Length - 1); i >= 0; i--)
                            {
                                textBox1.AppendText(ports[i] + "\r\n");
                                textBox2.AppendText(ports[i] + "\r\n");
                                // check_ignore_list and check_if_DALRIREL_Device both work on
                                // test_port, so it must be set before either is called.
                                test_port = ports[i];
                                check_ignore_list();
                                if (ignore == 0)
                                {
                                    if (DALRIREL_Device == 0)
                                    {
                                        // check_if_DALRIREL_Device sets DALRIREL_Device. The check
                                        // above means probing stops after the first match.
                                        check_if_DALRIREL_Device();
                                        if (DALRIREL_Device == 1)
                                        {
                                            label17.Text = "";
                                            // The port that matched becomes new_port before
                                            // get_serial runs, and get_serial sets the hardware
                                            // value reported on the next line.
                                            new_port = ports[i];
                                            get_serial();
                                            textBox2.AppendText("Device hardware version is " + hardware.ToString() + "\r\n\r\n");
                                            // The loop stops at the first device found, so the
                                            // remaining ports are never probed.
                                            break;
                                        }
                                        else
                                        {
                                            new_port = "";
                                        }
                                    }
                                }
                            }
                            // textBox4 and textBox5 are cleared whether or not a device was found.
                            textBox4.Clear();
                            textBox5.Clear();
                            if (DALRIREL_Device == 1)
                            {
                                // A device reporting type "V6" needs an extra IO setup step.
                                // serial_rcv is cleared before that step.
                                if (device_type == "V6")
                                {
                                    serial_rcv = 0;
                                    set_mcp2221_io();
                                }
                                form2.usb_disconnect = 0;
                                disconnected = 0;
                                textBox2.AppendText("Reading selected calibration table \r\n");
                                // With checkBox2 unchecked, the calibration read starts by
                                // clicking toolStripButton11. The "Reading" message above is
                                // written in both cases.
                                if (checkBox2.Checked == false)
                                {
                                    toolStripButton11.PerformClick();
                                }
                            }
                        }

                        else
                        {
                            // No ports at all: the device controls are hidden, and the grid data
                            // is cleared unless a file is being viewed.
                            label35.Visible = false;
                            textBox5.Visible = false;
                            button27.Visible = false;
                            linkLabel1.Visible = false;
                            button26.Visible = false;
                            checkBox2.Visible = false;
                            textBox4.Clear();
                            textBox5.Clear();
                            comboBox2.SelectedIndex = 5;
                            if (view_file == 0)
                            {
                                clear_data();
                            }
                            textBox2.BackColor = Color.White;
                            textBox2.AppendText("No valid serial ports were found or the device was disconnected \r\n");
                            textBox1.AppendText("No valid serial ports were found or the device was disconnected \r\n");
                            // A recording in progress is stopped through the same toolStripButton9
                            // handler that the stream watchdog uses.
                            if (record == 1 || play == 1)
                            {
                                toolStripButton9.PerformClick();
                            }
                            progressBar1.Value = 0;
                            progressBar2.Value = 0;
                            progressBar3.Value = 0;
                            // DALRIREL_Device and startup are set to 0, so the next tick rescans
                            // even if the port count is still 0.
                            DALRIREL_Device = 0;
                            startup = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the tick disables timer1. CAN timeouts, both watchdogs and port
                // polling all stop until something enables the timer again.
                timer1.Enabled = false;
                MessageBox.Show("Ports update error. " + ex.Message, "E1", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
