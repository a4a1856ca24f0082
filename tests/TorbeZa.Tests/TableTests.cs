/*
 * Drives the main window's flow table grid through the App test harness with no module attached.
 * Each test builds an App in a using block so it is disposed at the end, works controls by name
 * (combo boxes, tool strip buttons, grid cells, the clipboard) and then checks cell values, cell
 * colours, the textBox2 log and the collected messages. Most tests first select index 0 in
 * comboBox2 so the grid holds known factory values, and set DALRIREL_Device to 1 before clicking
 * toolStripButton20 so programming goes on to its range and order checks.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace TorbeZa.Tests
{
    /// <summary>The main window and the table jobs that need no module.</summary>
    public class TableTests
    {
        [Fact]
        public void starts_with_an_empty_table_and_reports_no_module()
        {
            using (App app = new App())
            {
                // The grid holds 101 rows, 0 to 100, which the other tests address directly.
                Assert.Equal(101, app.grid.Rows.Count);
                Assert.Equal("Primary", app.text("comboBox3"));
                // After app.tick() the test accepts either log message, so it passes on machines
                // with or without serial ports.
                app.tick();
                Assert.Equal(0, app.form.DALRIREL_Device);
                string log = app.text("textBox2");
                Assert.True(log.Contains("No valid serial ports were found") || log.Contains("not a DALRIREL"), log);
            }
        }

        [Fact]
        public void factory_tables_fill_the_grid()
        {
            using (App app = new App())
            {
                ComboBox tables = app.get<ComboBox>("comboBox2");
                // The order must match comboBox2's items: index i is checked against the arrays
                // named from names[i].
                string[] names = { "ls3", "lt1", "zl1", "GM_LM7", "GM_LS1" };
                for (int i = 0; i < names.Length; i++)
                {
                    tables.SelectedIndex = i;
                    string[] hz = app.get<string[]>(names[i] + "_maf_lut_hz");
                    string[] flow = app.get<string[]>(names[i] + "_maf_lut_flow");
                    // Rows 0, 37 and 100 sample the first, a middle and the last point.
                    foreach (int row in new[] { 0, 37, 100 })
                    {
                        Assert.Equal(hz[row], app.grid.Rows[row].Cells[0].Value.ToString());
                        Assert.Equal(flow[row], app.grid.Rows[row].Cells[1].Value.ToString());
                    }
                }
                // After the loop the last selection, index 4 (GM_LS1), is what the log reports.
                Assert.Equal("Table populated with GM LS1 factory values", app.text("textBox2"));
            }
        }

        [Fact]
        public void copy_clear_and_paste_a_column()
        {
            using (App app = new App())
            {
                app.get<ComboBox>("comboBox2").SelectedIndex = 0;
                DataGridView grid = app.grid;
                grid.ClearSelection();
                for (int row = 0; row < 101; row++)
                {
                    grid.Rows[row].Cells[1].Selected = true;
                }
                // toolStripButton3 copies the selected flow column and toolStripButton5 clears it,
                // so row 50 reads null while the copy stays on the clipboard for the paste.
                app.click("toolStripButton3");
                app.click("toolStripButton5");
                Assert.Null(grid.Rows[50].Cells[1].Value);

                // Pasting from row 0 down restores the copied values as doubles, for example 1.92
                // at row 5 and 1034.54 at row 100.
                grid.CurrentCell = grid.Rows[0].Cells[1];
                app.click("toolStripButton4");
                Assert.Equal(1.92, (double)grid.Rows[5].Cells[1].Value);
                Assert.Equal(1034.54, (double)grid.Rows[100].Cells[1].Value);
                Assert.Contains("101 of 101 cells have been pasted", app.text("textBox2"));
                Assert.Empty(app.messages);
            }
        }

        [Fact]
        public void paste_fills_to_the_end_warns_of_zeros_and_refuses_text()
        {
            using (App app = new App())
            {
                DataGridView grid = app.grid;
                grid.CurrentCell = grid.Rows[0].Cells[1];
                // Three values pasted at row 0 leave rows 3 to 100 at the last value, 7.25, and a
                // leading 0 raises no zero warning.
                Clipboard.SetText("0\n2.5\n7.25");
                app.click("toolStripButton4");
                Assert.Equal(7.25, (double)grid.Rows[100].Cells[1].Value);
                Assert.Equal(2.5, (double)grid.Rows[1].Cells[1].Value);
                Assert.True(app.said("Remaining cells have been filled with the last pasted value"));
                Assert.False(app.said("Some cells have a '0' value"));

                app.messages.Clear();
                // A 0 in a later position, row 1 here, does raise the zero warning.
                Clipboard.SetText("5\n0\n9");
                app.click("toolStripButton4");
                Assert.True(app.said("Some cells have a '0' value"));

                app.messages.Clear();
                // A non-numeric line fails the whole paste with E3, so row 0 keeps the 5 from the
                // previous paste.
                Clipboard.SetText("12\nabc");
                app.click("toolStripButton4");
                Assert.True(app.said("E3: Paste operation failed"));
                Assert.Equal(5.0, (double)grid.Rows[0].Cells[1].Value);

                // A cell copied from a spreadsheet ends with a line break.
                app.messages.Clear();
                grid.CurrentCell = grid.Rows[40].Cells[1];
                // The trailing CRLF is not read as an extra value, so only row 40 changes and no
                // E3 appears.
                Clipboard.SetText("12.5\r\n");
                app.click("toolStripButton4");
                Assert.Equal(12.5, (double)grid.Rows[40].Cells[1].Value);
                Assert.False(app.said("E3"));

                // Rows selected from the top down take the values from their top row on.
                grid.CurrentCell = grid.Rows[10].Cells[1];
                // The current cell, row 10, plus rows 11 to 14 make five cells for five values.
                // Row 9 keeps the 9 that the "5\n0\n9" paste filled down from row 2, so nothing
                // lands above the selection.
                for (int row = 11; row < 15; row++)
                {
                    grid.Rows[row].Cells[1].Selected = true;
                }
                Clipboard.SetText("1\n2\n3\n4\n5");
                app.click("toolStripButton4");
                Assert.Equal(1.0, (double)grid.Rows[10].Cells[1].Value);
                Assert.Equal(5.0, (double)grid.Rows[14].Cells[1].Value);
                Assert.Equal(9.0, (double)grid.Rows[9].Cells[1].Value);
            }
        }

        /// <summary>
        /// Commits the typed text by moving the current cell to the next row, so row must be at
        /// most 99, then calls app.pump() before the caller checks messages.
        /// </summary>
        static void type(App app, int row, int column, string text)
        {
            DataGridView grid = app.grid;
            grid.CurrentCell = grid.Rows[row].Cells[column];
            grid.BeginEdit(false);
            grid.EditingControl.Text = text;
            grid.CurrentCell = grid.Rows[row + 1].Cells[column];
            app.pump();
        }

        [Fact]
        public void typed_values_are_checked_as_they_are_typed()
        {
            using (App app = new App())
            {
                app.get<ComboBox>("comboBox2").SelectedIndex = 0;
                // Clearing row 5 first shows that typing into an empty cell raises no "must not be
                // empty" message.
                app.grid.Rows[5].Cells[1].Value = null;
                type(app, 5, 1, "12.5");
                Assert.False(app.said("Cell must not be empty"));
                Assert.Equal("12.5", app.grid.Rows[5].Cells[1].Value.ToString());

                string hz = app.grid.Rows[5].Cells[0].Value.ToString();
                // Column 0 takes whole numbers only: 1.5 is refused with a message and the cell
                // keeps its earlier hz value.
                type(app, 5, 0, "1.5");
                Assert.True(app.said("Enter only whole numbers"));
                Assert.Equal(hz, app.grid.Rows[5].Cells[0].Value.ToString());
            }
        }

        [Fact]
        public void programming_refuses_values_out_of_range()
        {
            using (App app = new App())
            {
                app.get<ComboBox>("comboBox2").SelectedIndex = 0;
                DataGridView grid = app.grid;
                // 3300 is above the 3276 g/s limit named in the message.
                grid.Rows[100].Cells[1].Value = 3300.0;
                app.form.DALRIREL_Device = 1;
                app.click("toolStripButton20");
                Assert.True(app.said("grams/sec values  0 and 3276"));

                // Voltage tables: 5000 mV for the inputs, 9000 mV for the output table.
                app.set("input_table_type", 2);
                app.set("output_table_type", 2);
                for (int row = 0; row < 101; row++)
                {
                    // Column 0 rises 50 mV per row, reaching 5000 at row 100, and column 1 rises
                    // by 1.0, so both stay ascending and in range until row 60 is set to 6000,
                    // above the 5000 input limit.
                    grid.Rows[row].Cells[0].Value = row * 50;
                    grid.Rows[row].Cells[1].Value = row * 1.0;
                }
                grid.Rows[60].Cells[0].Value = 6000;
                app.messages.Clear();
                app.click("toolStripButton20");
                Assert.True(app.said("mV values for this table must be between 0 and 5000"));
                Assert.Equal(Color.HotPink, grid.Rows[60].Cells[0].Style.BackColor);

                // DALRIREL_Device is set to 0 while comboBox3 moves to index 2 and then set back
                // to 1. After that the 9000 mV limit applies: row 60's 6000 passes and row 80's
                // 9500 fails.
                app.form.DALRIREL_Device = 0;
                app.get<ComboBox>("comboBox3").SelectedIndex = 2;
                app.form.DALRIREL_Device = 1;
                grid.Rows[80].Cells[0].Value = 9500;
                app.messages.Clear();
                app.click("toolStripButton20");
                Assert.True(app.said("mV values for this table must be between 0 and 9000"));
                Assert.Equal(Color.HotPink, grid.Rows[80].Cells[0].Style.BackColor);
            }
        }

        [Fact]
        public void programming_marks_rows_out_of_order()
        {
            using (App app = new App())
            {
                app.get<ComboBox>("comboBox2").SelectedIndex = 0;
                DataGridView grid = app.grid;
                // The flow of 5.0 at row 30 and the hz of 100 at row 70 break the ascending order
                // of the factory values. Both cells are marked Aqua while row 50 is left unmarked.
                grid.Rows[30].Cells[1].Value = 5.0;
                grid.Rows[70].Cells[0].Value = 100;
                app.form.DALRIREL_Device = 1;
                app.click("toolStripButton20");
                Assert.True(app.said("Some cell values are not in ascending order"));
                Assert.Equal(Color.Aqua, grid.Rows[30].Cells[1].Style.BackColor);
                Assert.Equal(Color.Aqua, grid.Rows[70].Cells[0].Style.BackColor);
                Assert.NotEqual(Color.Aqua, grid.Rows[50].Cells[1].Style.BackColor);
                Assert.DoesNotContain("No serial ports were found", app.text("textBox2"));
            }
        }
    }
}
