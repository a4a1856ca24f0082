/*
 * Shows two check boxes, each tied to one wideband input on Form1.form1. Ticking a box calls that
 * input's enable method, and unticking calls its disable method.
 */
using System;
using System.Windows.Forms;

namespace TorbeZa
{
    /// <summary>
    /// Tuning Mode: turns the module's wideband inputs on and off.
    /// </summary>
    public class Tuning : Form
    {
        private CheckBox checkBox1;
        private CheckBox checkBox2;

        public Tuning()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CheckedChanged also fires when Checked is set from code, so each change calls
        /// innovate_enable or innovate_disable.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox1.Checked)
            {
                Form1.form1.innovate_enable();
            }
            else
            {
                Form1.form1.innovate_disable();
            }
        }

        /// <summary>
        /// Same pattern as checkBox1, but it drives aem_enable and aem_disable.
        /// </summary>
        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox2.Checked)
            {
                Form1.form1.aem_enable();
            }
            else
            {
                Form1.form1.aem_disable();
            }
        }

        private void InitializeComponent()
        {
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            //
            // checkBox1
            //
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(12, 12);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "Innovate wideband input";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            //
            // checkBox2
            //
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(12, 40);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.TabIndex = 1;
            this.checkBox2.Text = "AEM wideband input";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            //
            // Tuning
            //
            this.ClientSize = new System.Drawing.Size(260, 76);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.checkBox2);
            this.Name = "Tuning";
            this.Text = "Tuning Mode";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
