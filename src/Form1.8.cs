/*
 * Declares for Form1 a shared random generator and a delegate type for methods that take one
 * received string and return nothing.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Security.AccessControl;
// Use for Chart
using System.Windows.Forms.DataVisualization.Charting;
using System.Runtime.Remoting.Channels;

// MCP2221_dll_UM
using mcp2221_dll_m;

namespace TorbeZa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static, so every Form1 instance draws from this one generator.
        /// </summary>
        static Random random = new Random();

        private delegate void StringArgReturningVoidDelegate(string data_received);
    }
}
