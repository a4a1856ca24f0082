/*
 * Serial-port and grid handling for a lookup-table editor and its attached module. The grid has
 * 101 rows. Column 0 holds whole-number frequency or millivolt values and column 1 holds
 * grams/sec. Values come from built-in arrays, the clipboard or typed edits, and are then checked
 * for range and ascending order, with failing cells tinted. Device routines open serialPort1, send
 * a short ASCII command, read newline-ended replies and close the port. firmware_update checks the
 * module, sends it to its bootloader and hands the port to an external Java tool that bootload
 * runs on the file button27_Click copied into the startup folder.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;


namespace TorbeZa
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sends XRXFLAG on new_port and writes the four reply lines, each behind its register
        /// label, into textBox4 on form2. The port is opened here if needed and closed at the end,
        /// so each report is a self-contained exchange.
        /// </summary>
        public void can_status_report()
        {
            try
            {
                if (!serialPort1.IsOpen)//make sure the port is open next
                {
                    // These settings are applied only when the port is closed. A port that is
                    // already open keeps whatever buffer size, timeouts, baud rate and port name
                    // it was opened with.
                    serialPort1.ReadBufferSize = 16384;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = new_port;
                    serialPort1.Open();
                    while (!(serialPort1.IsOpen == true));
                }

                clear_buffers();
                // Send XRXFLAG once
                serialPort1.Write("XRXFLAG");
                // Expect back.
                form2.textBox4.AppendText("CAN interrupt code register = " + serialPort1.ReadLine() +"\r\n");
                // The reply is read as four lines in this fixed order, one per label. If any line
                // does not arrive within the 3000 ms ReadTimeout, a TimeoutException jumps to the
                // catch, and the labelled lines already appended stay in the box.
                form2.textBox4.AppendText("CAN interrupt flag register = " + serialPort1.ReadLine() + "\r\n");
                form2.textBox4.AppendText("CAN C1RXOVF1 register = " + serialPort1.ReadLine() + "\r\n");
                form2.textBox4.AppendText("CAN Error Count Register = " + serialPort1.ReadLine() + "\r\n");
                
                // Closing after the report means the next caller reopens the port and re-applies
                // its own settings.
                serialPort1.Close();
            }
            catch (Exception ex)
            {
                // On any failure the port is released, so a later Open on the same name does not
                // fail because this handle still holds it.
                if (serialPort1.IsOpen) { serialPort1.Close(); }
                MessageBox.Show(ex.Message, "E95", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }



        /// <summary>
        /// Blanks columns 0, 1 and 2 of every table row. The grid must already contain at least 101
        /// rows, because Rows[i] throws for an index past the last row.
        /// </summary>
        private void clear_data()
        {

            // Indices 0 to 100 inclusive, which is the full 101-row table used throughout this
            // form.
            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[1].Value = null;
                dataGridView1.Rows[i].Cells[0].Value = null;

                dataGridView1.Rows[i].Cells[2].Value = null;
 
            }
        }



        /// <summary>
        /// Copies the selected grid cells to the clipboard in the grid's own clipboard format. Any
        /// failure from the clipboard is reported as E2 rather than thrown.
        /// </summary>
        private void CopyToClipboard()
        {
            //Copy data to clipboard
            try
            {
                DataObject dataObj = dataGridView1.GetClipboardContent();
                // GetClipboardContent gives null when there is nothing to copy, for example with
                // no cells selected, so the clipboard is left untouched in that case.
                if (dataObj != null)
                    Clipboard.SetDataObject(dataObj);
            }
            catch (Exception error)
            {
                System.Windows.Forms.MessageBox.Show("Copy operation failed. " + error.Message, "E2", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        /// <summary>
        /// Loads a built-in table into the grid: column 1 from the flow array and column 0 from the
        /// frequency array. Both arrays must hold at least 101 entries. The four loaders below
        /// follow the same steps with their own arrays.
        /// </summary>
        private void paste_table_LS3()
        {
            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[1].Value = ls3_maf_lut_flow[i];
            }

            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[0].Value = ls3_maf_lut_hz[i];
            }

            // When column 0 currently carries the "Millivolts" header, a table-type change routine
            // is called after the frequency values are written. Which routine runs depends on
            // comboBox3.
            if (dataGridView1.Columns[0].HeaderText == "Millivolts")
            {
                // Index 0 or 1 calls the input routine and index 2 the output routine. With index
                // 3 neither is called and the header stays as it was.
                if (comboBox3.SelectedIndex < 2)
                {
                    change_input_maf_type();
                }
                if (comboBox3.SelectedIndex == 2)
                {
                    change_output_maf_type();
                }
            }
            // This loader appends to textBox2, while the other loaders replace its text, so
            // earlier messages stay above this line.
            textBox2.AppendText("Table populated with GM LS3 factory values");
            // Only this loader and the LT1 loader set textBox6. The ZL1, LM7 and LS1 loaders leave
            // its value as it was.
            textBox6.Text = "4";
        }


        /// <summary>
        /// Same steps as paste_table_LS3, using the lt1 arrays. It replaces textBox2's text instead
        /// of appending.
        /// </summary>
        private void paste_table_LT1()
        {
            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[1].Value = lt1_maf_lut_flow[i];
            }

            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[0].Value = lt1_maf_lut_hz[i];
            }

            if (dataGridView1.Columns[0].HeaderText == "Millivolts")
            {
                if (comboBox3.SelectedIndex < 2)
                {
                    change_input_maf_type();
                }
                if (comboBox3.SelectedIndex == 2)
                {
                    change_output_maf_type();
                }
            }
            textBox2.Text = "Table populated with GM LT1 factory values";
            textBox6.Text = "4";

        }


        /// <summary>
        /// Same steps as paste_table_LS3, using the zl1 arrays. It does not touch textBox6.
        /// </summary>
        private void paste_table_ZL1()
        {
            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[1].Value = zl1_maf_lut_flow[i];
            }

            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[0].Value = zl1_maf_lut_hz[i];
            }

            if (dataGridView1.Columns[0].HeaderText == "Millivolts")
            {
                if (comboBox3.SelectedIndex < 2)
                {
                    change_input_maf_type();
                }
                if (comboBox3.SelectedIndex == 2)
                {
                    change_output_maf_type();
                }
            }
            textBox2.Text = "Table populated with GM ZL1 factory values";
        }


        /// <summary>
        /// Same steps as paste_table_LS3, using the GM_LM7 arrays. It does not touch textBox6.
        /// </summary>
        private void paste_table_LM7()
        {
            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[1].Value = GM_LM7_maf_lut_flow[i];
            }

            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[0].Value = GM_LM7_maf_lut_hz[i];
            }

            if (dataGridView1.Columns[0].HeaderText == "Millivolts")
            {
                if (comboBox3.SelectedIndex < 2)
                {
                    change_input_maf_type();
                }
                if (comboBox3.SelectedIndex == 2)
                {
                    change_output_maf_type();
                }
            }
            textBox2.Text = "Table populated with GM LM7 factory values";
        }


        /// <summary>
        /// Same steps as paste_table_LS3, using the GM_LS1 arrays. It does not touch textBox6.
        /// </summary>
        private void paste_table_LS1()
        {
            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[1].Value = GM_LS1_maf_lut_flow[i];
            }

            for (int i = 0; i < 101; i++)
            {
                dataGridView1.Rows[i].Cells[0].Value = GM_LS1_maf_lut_hz[i];
            }

            if (dataGridView1.Columns[0].HeaderText == "Millivolts")
            {
                if (comboBox3.SelectedIndex < 2)
                {
                    change_input_maf_type();
                }
                if (comboBox3.SelectedIndex == 2)
                {
                    change_output_maf_type();
                }
            }
            textBox2.Text = "Table populated with GM LS1 factory values";
        }


        /// <summary>
        /// Pastes clipboard text into one grid column, starting at the top selected row. Column 1
        /// takes doubles. Any other current column writes into column 0, using whole numbers or
        /// scaled decimals depending on input_table_type, output_table_type and comboBox3. Each
        /// branch pastes, may fill the remaining rows, warns about zeros and reports a count in
        /// textBox2. A value that fails to parse throws, and the catch shows E3 before any row is
        /// written.
        /// </summary>
        private void PasteClipboard()
        {
            try
            {
                textBox2.Clear();
                // Clipboard.GetText returns an empty string when the clipboard holds no text,
                // which leads to the "No data" message at the end.
                string s = Clipboard.GetText();

                if (s != "")
                {
                    // Splitting on "\n" alone leaves a trailing "\r" on each line of Windows text.
                    // The Convert parsers accept it as trailing white space. Parsing uses the
                    // current culture's number format.
                    string[] lines = s.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    if (lines.Length == 1)
                    {
                        // With only one line, the text is split again on whitespace, so values
                        // separated by spaces or tabs on a single row still paste as several
                        // cells. Empty entries, such as the line break that ends a cell copied
                        // from a spreadsheet, are dropped here too.
                        lines = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    }


                    // The branch depends only on the current cell's column. Column 1 is the only
                    // column parsed as double.
                    if (dataGridView1.CurrentCell.ColumnIndex == 1)
                    {
                        // Every line is converted before any cell changes, so one bad entry aborts
                        // the whole paste with nothing written.
                        Double[] dconv = Array.ConvertAll(lines, Convert.ToDouble);

                        int index = 0;
                        int cell_count = 0;
                        int sel_cells = 0;
                        if (dataGridView1.SelectedCells.Count > 1)
                        {
                            // The paste starts at the top row of the selection, whichever way it
                            // was dragged. For example, with rows 5 to 9 selected, the paste
                            // starts at row 5.
                            sel_cells = dataGridView1.SelectedCells.Cast<DataGridViewCell>().Min(cell => cell.RowIndex);
                        }
                        else
                        {
                            // With a single selected cell, the paste starts at the current cell's
                            // row.
                            sel_cells = dataGridView1.CurrentCell.RowIndex;
                        }


                        // One value with several cells selected fills that value into as many
                        // consecutive rows as there are selected cells. For example, 12.5 with
                        // rows 5 to 9 selected writes 12.5 into rows 5, 6, 7, 8 and 9.
                        if (lines.Length == 1 && dataGridView1.SelectedCells.Count > 1)
                        {
                            for (int rowNumber = sel_cells; rowNumber < (sel_cells + dataGridView1.SelectedCells.Count); rowNumber++)
                            {
                                dataGridView1.Rows[rowNumber].Cells[1].Value = dconv[0];
                                cell_count++;
                            }
                        }
                        else
                        {
                            // Otherwise values go down one per row and stop after row 100. Three
                            // values pasted at row 99 fill rows 99 and 100, and the third value is
                            // dropped.
                            for (int rowNumber = sel_cells; rowNumber < (sel_cells + lines.Length) && rowNumber < 101; rowNumber++)
                            {
                                dataGridView1.Rows[rowNumber].Cells[1].Value = dconv[index];
                                index++;
                                cell_count++;
                            }
                        }


                        // The fill runs only when the paste began at row 0 and held fewer than 101
                        // values. After 60 values, rows 60 to 100 all take the 60th value.
                        // cell_count does not include these filled rows.
                        if (sel_cells == 0 && (sel_cells + lines.Length < 101))
                        {
                            for (int rowNumber = lines.Length + (sel_cells); rowNumber < 101; rowNumber++)
                            {
                                dataGridView1.Rows[rowNumber].Cells[1].Value = dconv[lines.Length - 1];
                                index++;
                            }
                            System.Windows.Forms.MessageBox.Show("Number of cells written was less than the full table length.\r\nRemaining cells have been filled with the last pasted value.");
                        }


                        // Row 0 is skipped, so a zero there raises no warning. Setting i to 101
                        // ends the loop after the first hit, so at most one warning appears.
                        for (int i = 1; i < 101; i++)
                        {
                            if (dataGridView1.Rows[i].Cells[1].Value == null || dataGridView1.Rows[i].Cells[1].Value.ToString() == "0")
                            {
                                i = 101;
                                System.Windows.Forms.MessageBox.Show("Warning: Some cells have a '0' value.\r\nIgnore this message if this is correct?");
                            }
                        }

                        // Refreshes the cell being edited so it shows the newly assigned value.
                        dataGridView1.RefreshEdit();
                        // Reports the rows written directly from the clipboard, not those added by
                        // the fill step.
                        textBox2.AppendText(cell_count.ToString() + " of 101 cells have been pasted with new values");
                    }


                    else
                    {
                        // Column 0 is pasted as integers when the active table type is 1. Index 0
                        // or 1 checks the input type, index 2 checks the output type, and index 3
                        // requires both to be 1. The single | operators evaluate all three tests.
                        if ((input_table_type == 1 && comboBox3.SelectedIndex < 2) | (output_table_type == 1 && comboBox3.SelectedIndex == 2) | (output_table_type == 1 && input_table_type == 1 && comboBox3.SelectedIndex == 3))
                        {
                            // Convert.ToInt32 rejects text with a decimal point, so "1200.5"
                            // throws and the paste reports E3.
                            int[] iconv = Array.ConvertAll(lines, Convert.ToInt32);

                            int index = 0;
                            int cell_count = 0;
                            int sel_cells = 0;
                            if (dataGridView1.SelectedCells.Count > 1)
                            {
                                sel_cells = dataGridView1.SelectedCells.Cast<DataGridViewCell>().Min(cell => cell.RowIndex);
                            }
                            else
                            {
                                sel_cells = dataGridView1.CurrentCell.RowIndex;
                            }


                            // Same single-value fill, start row and row-100 limit as the column 1
                            // branch, but writing column 0.
                            if (lines.Length == 1 && dataGridView1.SelectedCells.Count > 1)
                            {
                                for (int rowNumber = sel_cells; rowNumber < (sel_cells + dataGridView1.SelectedCells.Count); rowNumber++)
                                {
                                    dataGridView1.Rows[rowNumber].Cells[0].Value = iconv[0];
                                    cell_count++;
                                }
                            }
                            else
                            {
                                for (int rowNumber = sel_cells; rowNumber < (sel_cells + lines.Length) && rowNumber < 101; rowNumber++)
                                {
                                    dataGridView1.Rows[rowNumber].Cells[0].Value = iconv[index];
                                    index++;
                                    cell_count++;
                                }
                            }


                            // Same fill rule as the column 1 branch: only for a paste starting at
                            // row 0 with fewer than 101 values.
                            if (sel_cells == 0 && (sel_cells + lines.Length < 101))
                            {
                                for (int rowNumber = lines.Length + (sel_cells); rowNumber < 101; rowNumber++)
                                {
                                    dataGridView1.Rows[rowNumber].Cells[0].Value = iconv[lines.Length - 1];
                                    index++;
                                }
                                System.Windows.Forms.MessageBox.Show("Number of cells written was less than the full table length.\r\nRemaining cells have been filled with the last pasted value.");
                            }


                            // Same zero warning as the column 1 branch, applied to column 0 from
                            // row 1 onward.
                            for (int i = 1; i < 101; i++)
                            {
                                if (dataGridView1.Rows[i].Cells[0].Value == null || dataGridView1.Rows[i].Cells[0].Value.ToString() == "0")
                                {
                                    i = 101;
                                    System.Windows.Forms.MessageBox.Show("Warning: Some cells have a '0' value.\r\nIgnore this message if this is correct?");
                                } //Warning that you might be including a '0' value
                            }

                            dataGridView1.RefreshEdit();
                            textBox2.AppendText(cell_count.ToString() + " of 101 cells have been pasted with new values");

                        }
                        
                        
                        // Type 2 tables use the same index rules with type 2. Values are parsed as
                        // decimal and stored as whole numbers. If neither type condition holds,
                        // nothing is pasted and no message appears.
                        if ((input_table_type == 2 && comboBox3.SelectedIndex < 2) | (output_table_type == 2 && comboBox3.SelectedIndex == 2) 
                            | (output_table_type == 2 && input_table_type == 2 && comboBox3.SelectedIndex == 3))
                            {
                            // Decimal parsing accepts both "750" and "0.75", so the scaling step
                            // below decides how each value is stored.
                            Decimal[] dconv = Array.ConvertAll(lines, Convert.ToDecimal);

                            int index = 0;
                            int cell_count = 0;
                            int sel_cells = 0;
                            if (dataGridView1.SelectedCells.Count > 1)
                            {
                                sel_cells = dataGridView1.SelectedCells.Cast<DataGridViewCell>().Min(cell => cell.RowIndex);
                            }
                            else
                            {
                                sel_cells = dataGridView1.CurrentCell.RowIndex;
                            }

                            if (lines.Length == 1 && dataGridView1.SelectedCells.Count > 1)
                            {
                                for (int rowNumber = sel_cells; rowNumber < (sel_cells + dataGridView1.SelectedCells.Count); rowNumber++)
                                {
                                    // Whether to scale is decided from the first pasted value's
                                    // text only. If it contains '.', the value is multiplied by
                                    // 1000 and truncated to int. For example, 0.75 becomes 750 and
                                    // 1.2345 becomes 1234.
                                    if (dconv[0].ToString().Contains("."))
                                    {
                                        dataGridView1.Rows[rowNumber].Cells[0].Value = (int)(dconv[0] * 1000);
                                    }
                                    else
                                    {
                                        dataGridView1.Rows[rowNumber].Cells[0].Value = (int)dconv[0];
                                    }
                                    cell_count++;
                                }
                            }
                            else
                            {
                                for (int rowNumber = sel_cells; rowNumber < (sel_cells + lines.Length) && rowNumber < 101; rowNumber++)
                                {
                                    // The test again looks at dconv[0], so the whole paste is
                                    // either scaled or left unscaled as one. Pasting "0.5" and
                                    // "4.2" gives 500 and 4200.
                                    if (dconv[0].ToString().Contains("."))
                                    {
                                        dataGridView1.Rows[rowNumber].Cells[0].Value = (int)(dconv[index] * 1000);
                                    }
                                    else
                                    {
                                        dataGridView1.Rows[rowNumber].Cells[0].Value = (int)dconv[index];
                                    }
                                    index++;
                                    cell_count++;
                                }
                            }


                            // The remaining rows take the last pasted value, scaled by the same
                            // dconv[0] rule.
                            if (sel_cells == 0 && (sel_cells + lines.Length < 101))
                            {
                                for (int rowNumber = lines.Length + (sel_cells); rowNumber < 101; rowNumber++)
                                {
                                    if (dconv[0].ToString().Contains("."))
                                    {
                                        dataGridView1.Rows[rowNumber].Cells[0].Value = (int)(dconv[lines.Length - 1] * 1000);
                                    }
                                    else
                                    {
                                        dataGridView1.Rows[rowNumber].Cells[0].Value = (int)dconv[lines.Length - 1];
                                    }

                                    index++;
                                }
                                System.Windows.Forms.MessageBox.Show("Number of cells written was less than the full table length.\r\nRemaining cells have been filled with the last pasted value.");
                            }


                            // Zero warning for column 0, checked after any scaling. A value such
                            // as 0.0004 scales to 0.4, truncates to 0 and triggers it.
                            for (int i = 1; i < 101; i++)
                            {
                                if (dataGridView1.Rows[i].Cells[0].Value == null || dataGridView1.Rows[i].Cells[0].Value.ToString() == "0")
                                {
                                    i = 101;
                                    System.Windows.Forms.MessageBox.Show("Warning: Some cells have a '0' value.\r\nIgnore this message if this is correct?");
                                } //Warning that you might be including a '0' value
                            }

                            dataGridView1.RefreshEdit();
                            textBox2.AppendText(cell_count.ToString() + " of 101 cells have been pasted with new values");
                        }
                    }
                }

                else
                {
                    // Reached only for empty clipboard text. Non-empty text that is all line
                    // breaks is split into no lines and does not reach here.
                    System.Windows.Forms.MessageBox.Show("No data was copied to the clipboard");
                }
            }

            
            catch (Exception error)
            {
                // Parse failures, grid index errors and a missing current cell all end here, and
                // nothing after the failing step runs.
                System.Windows.Forms.MessageBox.Show("Paste operation failed. \nDid you Paste to the correct column?\n" + error.Message, "E3", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }


        }


        /// <summary>
        /// Checks value ranges and tints offending cells HotPink. If a column has no offenders, its
        /// rows are restored to the white and lavender stripes. high_value_count is a form field
        /// that check_sorting reads afterwards.
        /// </summary>
        private void check_values()
        {
            try
            {

                // The column 0 range check runs only for input table type 2. For any other type,
                // high_value_count is not reset here and keeps its previous value.
                if (input_table_type == 2)
                {
                    high_value_count = 0;
                    int mv_value;

                    // The limit is 9000 when comboBox3 index is 2 and 5000 otherwise. For example,
                    // with index 0 a cell holding 5200 is tinted and counted.
                    if (comboBox3.SelectedIndex == 2)
                    {
                        mv_value = 9000;
                    }
                    else
                    {
                        mv_value = 5000;
                    }

                    // Convert.ToInt32 turns an empty (null) cell into 0, so blank cells never
                    // exceed the limit.
                    for (int i = 0; i < 101; i++)
                    {
                        if ((Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value)) > mv_value)
                        {
                            dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.HotPink;
                            high_value_count++;
                        }
                    }


                    // One message covers all offending cells; the tinting shows which ones they
                    // are.
                    if (high_value_count > 0)
                    {
                        System.Windows.Forms.MessageBox.Show("mV values for this table must be between 0 and " + mv_value, "Value Range Exceeded");
                    }

                    if (high_value_count == 0)
                    {
                        // Stripes are reset only when no cell is out of range, so HotPink marks
                        // stay visible until the values are corrected. Even rows become White and
                        // odd rows Lavender.
                        for (int i = 0; i < 100; i += 2)
                        {
                            dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.White;
                            dataGridView1.Rows[i + 1].Cells[0].Style.BackColor = Color.Lavender;
                            // Row 100 has no partner in the pair loop, so it is set to White
                            // separately.
                            dataGridView1.Rows[100].Cells[0].Style.BackColor = Color.White;
                        }
                    }
                }




                // The grams/sec check runs for every table type. It uses a local count, so column
                // 1 results do not affect high_value_count or check_sorting.
                int high_value_count_0 = 0;
                int vary_high_value;
                vary_high_value = 3276;

                for (int i = 0; i < 101; i++)
                {
                    // Any value above 3276 is flagged. A value of exactly 3276 passes.
                    if ((Convert.ToDouble(dataGridView1.Rows[i].Cells[1].Value)) > vary_high_value)
                    {
                        dataGridView1.Rows[i].Cells[1].Style.BackColor = Color.HotPink;
                        high_value_count_0++;
                    }
                }

                if (high_value_count_0 > 0)
                {
                    System.Windows.Forms.MessageBox.Show("grams/sec values  0 and 3276", "Value Range Exceeded");
                }

                if (high_value_count_0 == 0)
                {
                    for (int i = 0; i < 100; i += 2)
                    {
                        dataGridView1.Rows[i].Cells[1].Style.BackColor = Color.White;
                        dataGridView1.Rows[i + 1].Cells[1].Style.BackColor = Color.Lavender;
                        dataGridView1.Rows[100].Cells[1].Style.BackColor = Color.White;
                    }
                }


            }
            catch (Exception error)
            {
                // A cell value that cannot be converted, such as text, throws here. Any checks not
                // yet run are skipped.
                System.Windows.Forms.MessageBox.Show(error.Message, "Range Check Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }


        /// <summary>
        /// Flags cells that break ascending order by tinting them Aqua and counting them in the
        /// not_sorted field. It runs only when the last column 0 range check found no out-of-range
        /// cells.
        /// </summary>
        private void check_sorting()
        {
            if (high_value_count == 0)
            {
                try
                {

                    textBox2.Clear();
                    // The count is reset and textBox2 cleared on each run, so results reflect only
                    // this pass.
                    not_sorted = 0;

                    for (int i = 1; i < 100; i++)
                    {
                        // Rows 1 to 99 are each compared with both neighbours. For values 10, 30,
                        // 20, 40 in rows 0 to 3, row 1 is flagged because its next value drops,
                        // and row 2 because its previous value is larger. Equal neighbours pass.
                        if (((Convert.ToDouble(dataGridView1.Rows[i + 1].Cells[1].Value)) - (Convert.ToDouble(dataGridView1.Rows[i].Cells[1].Value))) < 0 | (Convert.ToDouble(dataGridView1.Rows[i - 1].Cells[1].Value)) > Convert.ToDouble(dataGridView1.Rows[i].Cells[1].Value))
                        {
                            not_sorted++;
                            dataGridView1.Rows[i].Cells[1].Style.BackColor = Color.Aqua;
                        }
                    }

                    // Column 1 stripes are restored only when it had no flags. Otherwise the Aqua
                    // marks stay.
                    if (not_sorted == 0)
                    {
                        for (int i = 0; i < 100; i += 2)
                        {
                            dataGridView1.Rows[i].Cells[1].Style.BackColor = Color.White;
                            dataGridView1.Rows[i + 1].Cells[1].Style.BackColor = Color.Lavender;
                            dataGridView1.Rows[100].Cells[1].Style.BackColor = Color.White;
                        }
                    }

                    // Records the column 1 count so that flags added by the column 0 pass can be
                    // told apart.
                    int initial_not_sorted_count = not_sorted;

                    // Column 0 is checked only when the active table matches type 2 under the same
                    // comboBox3 rules used by PasteClipboard.
                    if ((input_table_type == 2 && comboBox3.SelectedIndex < 2) | (output_table_type == 2 && comboBox3.SelectedIndex == 2) 
                        | (input_table_type == 2 && output_table_type == 2 && comboBox3.SelectedIndex == 3))
                    {
                        for (int i = 1; i < 100; i++)
                        {
                            if (((Convert.ToInt32(dataGridView1.Rows[i + 1].Cells[0].Value)) - (Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value))) < 0 | (Convert.ToInt32(dataGridView1.Rows[i - 1].Cells[0].Value)) > Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value))
                            {
                                not_sorted++;
                                dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.Aqua;
                            }

                        }

                        // Column 0 stripes are restored only if its own pass added no flags,
                        // whatever column 1 found.
                        if (not_sorted == initial_not_sorted_count)
                        {
                            for (int i = 0; i < 100; i += 2)
                            {
                                dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.White;
                                dataGridView1.Rows[i + 1].Cells[0].Style.BackColor = Color.Lavender;
                                dataGridView1.Rows[100].Cells[0].Style.BackColor = Color.White;
                            }
                        }
                    }


                    // The same column 0 order check for type 1 tables. A given selection matches
                    // at most one of the two blocks.
                    if ((input_table_type == 1 && comboBox3.SelectedIndex < 2) | (output_table_type == 1 && comboBox3.SelectedIndex == 2) |
                        (input_table_type == 1 && output_table_type == 1 && comboBox3.SelectedIndex == 3))
                    {
                        for (int i = 1; i < 100; i++)
                        {
                            if (((Convert.ToInt32(dataGridView1.Rows[i + 1].Cells[0].Value)) - (Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value))) < 0 | (Convert.ToInt32(dataGridView1.Rows[i - 1].Cells[0].Value)) > Convert.ToInt32(dataGridView1.Rows[i].Cells[0].Value))
                            {
                                not_sorted++;
                                dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.Aqua;
                            }

                        }

                        if (not_sorted == initial_not_sorted_count)
                        {
                            for (int i = 0; i < 100; i += 2)
                            {
                                dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.White;
                                dataGridView1.Rows[i + 1].Cells[0].Style.BackColor = Color.Lavender;
                                dataGridView1.Rows[100].Cells[0].Style.BackColor = Color.White;
                            }
                        }
                    }

                    // A single message covers flags from both columns.
                    if (not_sorted > 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Some cell values are not in ascending order", "ERROR");
                    }
                }
                catch (Exception error)
                {
                    System.Windows.Forms.MessageBox.Show(error.Message, "Sort Check Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

            }
        }





        /// <summary>
        /// Validates a grid edit before it is committed. Setting e.Cancel keeps the user in the
        /// cell. The !e.Cancel guards make sure only the first problem in one edit produces a
        /// message.
        /// </summary>
        private void dataGridView1_CellValidating_1(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                // The new-row placeholder is skipped so that leaving it empty does not raise the
                // empty-cell message.
                if (dataGridView1.Rows[e.RowIndex].IsNewRow) { return; }
                // Columns are told apart by header text, so renaming a header changes which rule
                // applies.
                string column_head = dataGridView1.Columns[e.ColumnIndex].HeaderText;

                // This reads the text being typed, so an edit that leaves the cell empty is
                // cancelled.
                if (e.FormattedValue.ToString() == "")
                {
                    System.Windows.Forms.MessageBox.Show("Cell must not be empty");
                    e.Cancel = true;
                }

                // In the grams/sec column, only a comma cancels the edit. A '.' or any other
                // non-digit character is not rejected by this handler.
                if (column_head.Equals("grams/sec"))
                {
                    for (int i = 0; i < e.FormattedValue.ToString().Length; i++)
                    {
                        // XOR with '0' maps the characters '0' to '9' to 0 to 9 and every other
                        // character above 9. For example, '5' gives 5, while ',' gives 28 and
                        // enters the inner checks.
                        if ((e.FormattedValue.ToString()[i] ^ '0') > 9)
                        {
                            // If the cell was already cancelled as empty, or an earlier comma was
                            // seen, no second message is shown.
                            if (e.FormattedValue.ToString()[i].Equals(','))
                            {
                                if (!e.Cancel)
                                {
                                    System.Windows.Forms.MessageBox.Show("For air mass, enter only numbers and 1 decimal symbol '.'");
                                }

                                e.Cancel = true;
                            }
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < e.FormattedValue.ToString().Length; i++)
                    {
                        // The same XOR digit test as the grams/sec branch, applied to the text
                        // being typed.
                        if ((e.FormattedValue.ToString()[i] ^ '0') > 9)
                        {

                            // In frequency or millivolt columns, both ',' and '.' cancel the edit,
                            // each with its own message.
                            if (e.FormattedValue.ToString()[i].Equals(','))
                            {
                                if (!e.Cancel)
                                {
                                    System.Windows.Forms.MessageBox.Show("Only numbers allowed. Remove the ',' character");
                                }
                                e.Cancel = true;
                            }
                            // A value like "12.5" is rejected here, which keeps this column to
                            // whole numbers.
                            if (e.FormattedValue.ToString()[i].Equals('.'))
                            {
                                if (!e.Cancel)
                                {
                                    System.Windows.Forms.MessageBox.Show(e.FormattedValue.ToString() + "\r\nEnter only whole numbers with no decimal symbol '.' for frequency or millivolt values");
                                }
                                e.Cancel = true;
                            }

                        }

                    }
                }
            }
            catch (Exception error)
            {
                System.Windows.Forms.MessageBox.Show(error.Message, "E4", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }

        /// <summary>
        /// Clears any error text on the row once editing of a cell ends.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            dataGridView1.Rows[e.RowIndex].ErrorText = String.Empty;
        }



        /// <summary>
        /// Lets the user pick a firmware file and copies it into the startup folder as TRPMAF.bl2,
        /// the fixed name that bootload looks for. button26 is enabled only after the copy
        /// succeeds.
        /// </summary>
        private void button27_Click(object sender, EventArgs e)
        {
            OpenFileDialog code_file_name = new OpenFileDialog();
            code_file_name.InitialDirectory = "c:\\";
            code_file_name.Filter = "DALRIREL|*.dalrirel";                     //filter for DALRIREL files
            code_file_name.FilterIndex = 2;
            code_file_name.RestoreDirectory = true;

           // The target path matches the one bootload rebuilds, so the two methods must agree on
           // this file name.
           string startup_path = Application.StartupPath;
            string rm_firmware = @"\TRPMAF.bl2";
            string up_firmware = startup_path + rm_firmware;


            if(code_file_name.ShowDialog() == DialogResult.OK)
            {
                textBox5.Text = code_file_name.FileName;                                                                                                               
                string hex_file_name = code_file_name.FileName;
                // The full chosen path is kept in firmware_version, and firmware_update checks its
                // version tags.
                firmware_version = hex_file_name;

                try
                {
                    // Overwrite is on, so choosing a file again replaces an earlier copy. If the
                    // copy fails, E94 is shown and button26 stays as it was.
                    File.Copy(hex_file_name, up_firmware, true);          
                    button26.Enabled = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "E94", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Checks that the connected module's serial number is in ser_list and, in manual mode,
        /// that the chosen file's version tag suits the module. It then asks the module to enter
        /// its bootloader and runs bootload. Without a port or a confirmed device it only writes a
        /// message.
        /// </summary>
        private void firmware_update()
        {
            // new_port must be non-empty and DALRIREL_Device must be 1 from an earlier
            // check_if_DALRIREL_Device call.
            if (new_port == "" | DALRIREL_Device == 0)
            {
                textBox1.Text = textBox2.Text = "No serial ports were found or the device was disconnected \r\n";

            }

            else
            {
                int i = 0;
                int select_version = 1;

                try
                {
                    textBox1.Clear();
                    // serial_num is read after get_serial runs, and the serial number check below
                    // compares against it.
                    get_serial();
                    textBox1.Clear();
                    
                    
                    
                    // The port is opened only if closed, with this method's timeouts. Any open
                    // port keeps its earlier settings.
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.ReadTimeout = 3000;
                        serialPort1.WriteTimeout = 2000;
                        serialPort1.BaudRate = baud_rate;                        
                        serialPort1.PortName = new_port;
                        serialPort1.Open();
                        while (!(serialPort1.IsOpen == true));
                        textBox1.AppendText("Connected on " + new_port + "\r\n");
                    }

                    // Looks up serial_num in the first list_length entries of ser_list. On a
                    // match, jj is set to list_length to stop the loop and i records that a match
                    // was found.
                    string new_serial_num = serial_num;
                    for (int jj = 0; jj < list_length; jj++)
                        {
                        if (ser_list[jj] == new_serial_num)
                        {
                            jj = list_length;
                            i = 1;

                            clear_buffers();

                            // The version check applies only in manual mode. In other modes any
                            // file goes straight to the bootloader request.
                            if (manual == 1)
                            {
                                // serial_number_position selects the required tag. Below 55 a file
                                // tagged V2 to V5 is rejected. For example, position 58 falls in
                                // the 55 to 60 range, and a file named TRPMAF_v3 is refused with a
                                // message asking for V2. The tags are searched in the whole path,
                                // folders included.
                                if (serial_number_position < 55)
                                {
                                    if (firmware_version.Contains("V2") | firmware_version.Contains("v2") | firmware_version.Contains("V3") | firmware_version.Contains("v3")
                                        | firmware_version.Contains("V4") | firmware_version.Contains("v4") | firmware_version.Contains("V5") | firmware_version.Contains("v5"))
                                    {
                                        textBox1.Text = "Selected file does not match module version\r\n\nUse a TRPMAF_V1.dalrirel file\r\n";
                                        select_version = 0;
                                    }
                                }
                                if (serial_number_position > 54 && serial_number_position < 61)
                                {
                                    if (firmware_version.Contains("V1") | firmware_version.Contains("v1") | firmware_version.Contains("V3") | firmware_version.Contains("v3")
                                        | firmware_version.Contains("V4") | firmware_version.Contains("v4") | firmware_version.Contains("V5") | firmware_version.Contains("v5"))
                                    {
                                        textBox1.Text = "Selected file does not match module version\r\n\nUse a TRPMAF_V2.dalrirel file\r\n";
                                        select_version = 0;
                                    }

                                }
                                if (serial_number_position > 60 && serial_number_position < 74)
                                {
                                    if (firmware_version.Contains("V1") | firmware_version.Contains("v1") | firmware_version.Contains("V2") | firmware_version.Contains("v2")
                                        | firmware_version.Contains("V4") | firmware_version.Contains("v4") | firmware_version.Contains("V5") | firmware_version.Contains("v5"))
                                    {
                                        textBox1.Text = "Selected file does not match module version\r\n\nUse a TRPMAF_V3.dalrirel file\r\n";
                                        select_version = 0;
                                    }
                                }
                                if (serial_number_position > 73 && serial_number_position < 83)
                                {
                                    // For every module, a file name containing any other version
                                    // tag is rejected, but a file with no version tag passes.
                                    if (firmware_version.Contains("V1") | firmware_version.Contains("v1") | firmware_version.Contains("V2") | firmware_version.Contains("v2") 
                                        | firmware_version.Contains("V3") | firmware_version.Contains("v3") | firmware_version.Contains("V5") | firmware_version.Contains("v5"))
                                    {
                                        textBox1.Text = "Selected file does not match module version\r\n\nUse a TRPMAF_V4.dalrirel file\r\n";
                                        select_version = 0;
                                    }
                                }

                                if (serial_number_position > 82)
                                {
                                    if (firmware_version.Contains("V1") | firmware_version.Contains("v1") | firmware_version.Contains("V2") | firmware_version.Contains("v2") 
                                        | firmware_version.Contains("V3") | firmware_version.Contains("v3") | firmware_version.Contains("V4") | firmware_version.Contains("v4"))
                                    {
                                        textBox1.Text = "Selected file does not match module version\r\n\nUse a TRPMAF_V5.dalrirel file\r\n";
                                        select_version = 0;
                                    }
                                }

                            }


                            // select_version stays 1 unless a tag check rejected the file.
                            if (select_version == 1)
                            {
                                // XGOBOOT asks the module to enter its bootloader. The loop spins
                                // until any byte arrives or ReadTimeout has passed, and only the
                                // exact reply "Ready3" continues.
                                serialPort1.Write("XGOBOOT");
                                // The wait starts from the time of the request. If no byte arrives
                                // before ReadTimeout, the ReadLine below then waits its own
                                // timeout and throws TimeoutException into the catch.
                                DateTime boot_request = DateTime.Now;
                                do { } while (serialPort1.BytesToRead == 0 && (DateTime.Now - boot_request).TotalMilliseconds < serialPort1.ReadTimeout);
                                if (serialPort1.ReadLine()=="Ready3") 
                                {
                                    clear_buffers();
                                    // The port is closed before bootload, because the external
                                    // tool opens the same COM port by name and a Windows serial
                                    // port can be held by only one process at a time.
                                    serialPort1.Close();
                                    bootload();
                                    // label17 is cleared once the update attempt has run.
                                    label17.Text = "";

                                }
                                select_version = 0;
                        
                        
                        
                                }
                            }


                        }
                    // No serial number matched, so the port is closed and the device is reported
                    // as invalid.
                    if (i == 0)
                    {
                        textBox1.Clear();
                        serialPort1.Close();
                        label17.Text = "Invalid Device ID";
                        
                    }

                    select_version = 0;
                }
                catch(Exception error)
                {
                    // Any failure, including a bootloader reply that times out, closes the port
                    // and shows E5.
                    serialPort1.Close();
                    System.Windows.Forms.MessageBox.Show(error.Message, "E5", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                                    
                select_version = 0;
            }
        }

        /// <summary>
        /// Runs the external Java tool up to three times to write TRPMAF.bl2 from the startup
        /// folder to the module on new_port at baud_rate. On success it renames the file to
        /// serial_num plus ".trpmaf" and reads the firmware version back from the module.
        /// </summary>
        private void bootload()
        {
            textBox1.Clear();
            textBox5.Clear();
            string baud = baud_rate.ToString();
            int i = 0;
            bool successful = false;
            string startup_path = Application.StartupPath;
            string rm_firmware = @"\TRPMAF.bl2";
            string up_firmware = startup_path + rm_firmware;

            // The jar path is wrapped in quotes and followed by a space, so a startup folder
            // containing spaces stays a single argument.
            string rm = "\\ezbl_tools.jar";
            string exeDirectory2 = startup_path + rm;
            exeDirectory2 = "\"" + exeDirectory2 + "\"";
            exeDirectory2 = exeDirectory2 + " ";

            string driver1 = "-com=" + new_port + " ";
            string driver2 = "-baud=" + baud + " ";
            // With new_port "COM4" and baud_rate 115200, the arguments become "-communicator
            // -com=COM4 -baud=115200 -timeout=2000 -artifact=TRPMAF.bl2" after the quoted jar
            // path.
            string string2 = "-communicator " + driver1 + driver2 + "-timeout=2000 -artifact=TRPMAF.bl2";



            // Without the copied file nothing runs, so button27_Click must have succeeded since
            // the last successful update.
            if (File.Exists(up_firmware))
            {
                textBox5.Text = "Updating device firmware ";
                // i counts attempts, including ones that throw, so at most three runs happen. The
                // loop stops as soon as one succeeds.
                while (i < 3 && !successful)
                {
                    try
                    {
                        textBox1.Clear();
                        i++;

                        // Redirecting output requires UseShellExecute to be false. CreateNoWindow
                        // hides the console window of the tool.
                        ProcessStartInfo info = new ProcessStartInfo("java.exe ", "-jar " + exeDirectory2 + string2)
                        {
                            CreateNoWindow = true,
                            UseShellExecute = false,
                            RedirectStandardError = true,
                            RedirectStandardOutput = true
                        };
                        Process process = Process.Start(info);



                        // Both output streams are read while the tool runs, so it never waits on a
                        // full pipe. Success is judged from the text the tool printed.
                        var error_reader = process.StandardError.ReadToEndAsync();
                        string output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                        string error = error_reader.Result;
                        int exitCode = process.ExitCode;
                        textBox1.AppendText(output);
                        textBox1.AppendText("\r\n" + error);
                        process.Close();


                        // Success means the fourth line of textBox1, standard output followed by
                        // the error text, equals "Firmware update complete " ignoring case. If the
                        // tool prints lines in a different order, the run counts as failed.
                        if (String.Compare(textBox1.Lines[3], "Firmware update complete ", true) == 0)
                        {
                            textBox5.Text = "Update complete ";
                            successful = true;
                            // File.Move throws if the destination already exists, so an earlier
                            // copy for this serial number is deleted first. Both paths are
                            // relative to the current directory.
                            if (File.Exists(serial_num + ".trpmaf"))
                            {
                                File.Delete(serial_num + ".trpmaf");
                            }
                            if (File.Exists(up_firmware))
                            {
                                File.Move(up_firmware, serial_num + ".trpmaf");
                            }


                            // In manual mode the update button is disabled again, so a new file
                            // must be chosen before another run.
                            if (manual == 1)
                            {
                                button26.Enabled = false;
                            }
                            // Pauses one second before asking the module for its version.
                            Thread.Sleep(1000);
                            get_firmware_version();
                        }

                        else if (i < 3)
                        {
                            // Another attempt follows, and this status stays until that attempt
                            // finishes.
                            textBox5.Text = ".....retrying";
                        }

                        else
                        {
                            textBox5.Text = "Update failed";
                        }



                    }
                    catch (Exception error)
                    {
                        // The exception is shown, and the loop then moves on to the next attempt
                        // if fewer than three have run.
                        System.Windows.Forms.MessageBox.Show("update process error. " + error.Message, "E6", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }



                }
            }
            else
            {
                // Shown when TRPMAF.bl2 is missing from the startup folder.
                textBox5.Text = "no file or incorrect file selected";
            }
        }





        /// <summary>
        /// Probes test_port with XTRPDEV. A reply of TRPDEVICE or TRPMULTI marks a device and
        /// queries its table types, firmware version and faults. Any other reply, or a timeout,
        /// adds the port to ignore_list and sets DALRIREL_Device to 0. The port is closed on every
        /// path.
        /// </summary>
        private void check_if_DALRIREL_Device()
        {
            // startup is set to 1 before the probe, whatever its outcome.
            startup = 1;
            try
            {
                if (!serialPort1.IsOpen)                                    //make sure the port is open next
                {
                    // A 2000 ms read timeout limits how long a silent port can delay the scan.
                    serialPort1.ReadTimeout = 2000;
                    serialPort1.WriteTimeout = 2000;
                    serialPort1.BaudRate = baud_rate;
                    serialPort1.PortName = test_port;
                    serialPort1.Open();
                    while (!(serialPort1.IsOpen == true)) ;
                    textBox2.AppendText("Connecting on " + test_port + "\r\n");
                    textBox1.AppendText("Connecting on " + test_port + "\r\n");
                    
                }

                if (serialPort1.IsOpen)
                {
                    clear_buffers();
                    serialPort1.Write("XTRPDEV");
                    // ReadLine waits for a full newline-ended reply. A port that answers with no
                    // newline within 2000 ms ends in the TimeoutException handler.
                    string ret = serialPort1.ReadLine();

                    // The two string tests cannot both be true, so the XOR behaves as "either
                    // reply".
                    if ((ret == "TRPDEVICE") ^ ret=="TRPMULTI")
                    {
                        DALRIREL_Device = 1;
                        clear_buffers();
                        textBox2.AppendText("A DALRIREL device was found \r\n");
                        textBox1.AppendText("A DALRIREL device was found \r\n");
                        
                        // TRPDEVICE gets an extra notice about missing features, while TRPMULTI
                        // does not.
                        if (ret == "TRPDEVICE")
                        {
                            textBox2.AppendText("*Some app features may not be available in this device version\r\n");
                            textBox1.AppendText("*Some app features may not be available in this device version\r\n");
                        }



                        // actual is set to 0 before the queries that follow.
                        actual = 0;
                        // These queries run while the port is still open from the probe. The port
                        // is closed only after fault_report returns.
                        check_input_MAF_type();
                        check_output_MAF_type();
                        get_firmware_version();
                        fault_report();
                        if (serialPort1.IsOpen)
                        {
                            serialPort1.Close();
                        }
                    }


                    else
                    {
                        // The port is skipped for the rest of the session because ignore_list is
                        // never cleared in this code.
                        ignore_list.Add(test_port);
                        DALRIREL_Device = 0;
                        textBox2.AppendText("Not a DALRIREL Mx2 device \r\n");
                        textBox2.AppendText("Port added to ignore list for current session \r\n");
                        textBox1.AppendText("Not a DALRIREL Mx2 device \r\n");
                        textBox1.AppendText("Port added to ignore list for current session \r\n");
                        if (serialPort1.IsOpen)
                        {
                            serialPort1.Close();
                        }
                    }
                }
            }
            catch (TimeoutException)
            {
                // A timeout is treated the same as a wrong reply: the port is closed, ignored and
                // marked as not a device.
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                }
                ignore_list.Add(test_port);
                DALRIREL_Device = 0;
                textBox1.AppendText("No response from device or not a DALRIREL device\r\n");
                textBox1.AppendText("Port added to ignore list for current session \r\n");
                textBox2.AppendText("No response from device or not a DALRIREL device\r\n");
                textBox2.AppendText("Port added to ignore list for current session \r\n");
                
            }
            catch (Exception error)
            {
                // Other errors close the port and show E7, but DALRIREL_Device and ignore_list are
                // left unchanged.
                if (serialPort1.IsOpen)
                {
                    serialPort1.Close();
                }
                System.Windows.Forms.MessageBox.Show(error.Message, "E7", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
