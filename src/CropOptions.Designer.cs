namespace Cropper
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class CropOptions : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.MaskedTextBox tbxWidth;
        private System.Windows.Forms.MaskedTextBox tbxHeight;
        private System.Windows.Forms.CheckBox chkScale;
        private System.Windows.Forms.CheckBox chkMixedOrientation;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.MaskedTextBox tbxQuality;
        private System.Windows.Forms.CheckBox chkResetOutput;
        private System.Windows.Forms.CheckBox chkRightClickSave;
        private System.Windows.Forms.CheckBox chkWarnOverwrite;

        private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TextBox tbxFileSuffix;
        private System.Windows.Forms.TextBox tbxFilePrefix;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;


        private Size _size;

        private int _quality;

        private bool _fScale;

        private bool _fFullPictureForMixed;

        private bool _fResetOutput;

        private bool _fRightClickSave;

        private bool _fWarnOverwrite;

        private string _strFilePrefix;

        private string _strFileSuffix;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );      
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            button1 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            tbxWidth = new System.Windows.Forms.MaskedTextBox();
            tbxHeight = new System.Windows.Forms.MaskedTextBox();
            chkScale = new System.Windows.Forms.CheckBox();
            chkMixedOrientation = new System.Windows.Forms.CheckBox();
            label3 = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            tbxQuality = new System.Windows.Forms.MaskedTextBox();
            chkResetOutput = new System.Windows.Forms.CheckBox();
            chkRightClickSave = new System.Windows.Forms.CheckBox();
            chkWarnOverwrite = new System.Windows.Forms.CheckBox();
            helpProvider1 = new System.Windows.Forms.HelpProvider();
            groupBox2 = new System.Windows.Forms.GroupBox();
            groupBox3 = new System.Windows.Forms.GroupBox();
            groupBox4 = new System.Windows.Forms.GroupBox();
            tbxFileSuffix = new System.Windows.Forms.TextBox();
            tbxFilePrefix = new System.Windows.Forms.TextBox();
            label5 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(9, 21);
            label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(38, 13);
            label1.TabIndex = 0;
            label1.Text = "&Width:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(131, 21);
            label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(41, 13);
            label2.TabIndex = 2;
            label2.Text = "&Height:";
            // 
            // button1
            // 
            button1.AutoSize = true;
            button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            button1.Location = new System.Drawing.Point(7, 285);
            button1.Margin = new System.Windows.Forms.Padding(2);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(56, 23);
            button1.TabIndex = 0;
            button1.Text = "Okay";
            button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            button2.AutoSize = true;
            button2.CausesValidation = false;
            button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            button2.Location = new System.Drawing.Point(67, 285);
            button2.Margin = new System.Windows.Forms.Padding(2);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(56, 23);
            button2.TabIndex = 1;
            button2.Text = "Cancel";
            button2.UseVisualStyleBackColor = true;
            // 
            // tbxWidth
            // 
            tbxWidth.Location = new System.Drawing.Point(51, 18);
            tbxWidth.Margin = new System.Windows.Forms.Padding(2);
            tbxWidth.Mask = "99999";
            tbxWidth.Name = "tbxWidth";
            tbxWidth.PromptChar = ' ';
            tbxWidth.Size = new System.Drawing.Size(46, 20);
            tbxWidth.TabIndex = 1;
            // 
            // tbxHeight
            // 
            tbxHeight.Location = new System.Drawing.Point(176, 18);
            tbxHeight.Margin = new System.Windows.Forms.Padding(2);
            tbxHeight.Mask = "99999";
            tbxHeight.Name = "tbxHeight";
            tbxHeight.PromptChar = ' ';
            tbxHeight.Size = new System.Drawing.Size(46, 20);
            tbxHeight.TabIndex = 3;
            // 
            // chkScale
            // 
            chkScale.AutoSize = true;
            chkScale.Location = new System.Drawing.Point(188, 129);
            chkScale.Margin = new System.Windows.Forms.Padding(2);
            chkScale.Name = "chkScale";
            chkScale.Size = new System.Drawing.Size(116, 17);
            chkScale.TabIndex = 4;
            chkScale.Text = "Scale to target size";
            chkScale.UseVisualStyleBackColor = true;
            // 
            // chkMixedOrientation
            // 
            chkMixedOrientation.AutoSize = true;
            chkMixedOrientation.Location = new System.Drawing.Point(5, 18);
            chkMixedOrientation.Margin = new System.Windows.Forms.Padding(2);
            chkMixedOrientation.Name = "chkMixedOrientation";
            chkMixedOrientation.Size = new System.Drawing.Size(212, 17);
            chkMixedOrientation.TabIndex = 0;
            chkMixedOrientation.Text = "Mixed orientation includes entire picture";
            chkMixedOrientation.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(5, 130);
            label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(72, 13);
            label3.TabIndex = 2;
            label3.Text = "JPEG &Quality:";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(tbxHeight);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(tbxWidth);
            groupBox1.Location = new System.Drawing.Point(5, 18);
            groupBox1.Margin = new System.Windows.Forms.Padding(2);
            groupBox1.Name = "groupBox1";
            groupBox1.Padding = new System.Windows.Forms.Padding(2);
            groupBox1.Size = new System.Drawing.Size(299, 49);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "Output Size";
            // 
            // tbxQuality
            // 
            tbxQuality.Location = new System.Drawing.Point(81, 127);
            tbxQuality.Margin = new System.Windows.Forms.Padding(2);
            tbxQuality.Mask = "999";
            tbxQuality.Name = "tbxQuality";
            tbxQuality.PromptChar = ' ';
            tbxQuality.Size = new System.Drawing.Size(30, 20);
            tbxQuality.TabIndex = 3;
            tbxQuality.Validating += new System.ComponentModel.CancelEventHandler(tbxQuality_Validating);
            // 
            // chkResetOutput
            // 
            chkResetOutput.AutoSize = true;
            chkResetOutput.Location = new System.Drawing.Point(5, 39);
            chkResetOutput.Margin = new System.Windows.Forms.Padding(2);
            chkResetOutput.Name = "chkResetOutput";
            chkResetOutput.Size = new System.Drawing.Size(229, 17);
            chkResetOutput.TabIndex = 1;
            chkResetOutput.Text = "Prompt for new output when input changes";
            chkResetOutput.UseVisualStyleBackColor = true;
            // 
            // chkRightClickSave
            // 
            chkRightClickSave.AutoSize = true;
            chkRightClickSave.Location = new System.Drawing.Point(5, 60);
            chkRightClickSave.Margin = new System.Windows.Forms.Padding(2);
            chkRightClickSave.Name = "chkRightClickSave";
            chkRightClickSave.Size = new System.Drawing.Size(180, 17);
            chkRightClickSave.TabIndex = 2;
            chkRightClickSave.Text = "Right-click saves cropped image";
            chkRightClickSave.UseVisualStyleBackColor = true;
            // 
            // chkWarnOverwrite
            // 
            chkWarnOverwrite.AutoSize = true;
            chkWarnOverwrite.Location = new System.Drawing.Point(5, 81);
            chkWarnOverwrite.Margin = new System.Windows.Forms.Padding(2);
            chkWarnOverwrite.Name = "chkWarnOverwrite";
            chkWarnOverwrite.Size = new System.Drawing.Size(164, 17);
            chkWarnOverwrite.TabIndex = 3;
            chkWarnOverwrite.Text = "Warn before overwriting a file";
            chkWarnOverwrite.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(chkWarnOverwrite);
            groupBox2.Controls.Add(chkMixedOrientation);
            groupBox2.Controls.Add(chkRightClickSave);
            groupBox2.Controls.Add(chkResetOutput);
            groupBox2.Location = new System.Drawing.Point(9, 170);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(312, 110);
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "&User Interface";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(groupBox4);
            groupBox3.Controls.Add(chkScale);
            groupBox3.Controls.Add(tbxQuality);
            groupBox3.Controls.Add(groupBox1);
            groupBox3.Controls.Add(label3);
            groupBox3.Location = new System.Drawing.Point(9, 13);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(312, 151);
            groupBox3.TabIndex = 2;
            groupBox3.TabStop = false;
            groupBox3.Text = "File Saving";
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(tbxFileSuffix);
            groupBox4.Controls.Add(tbxFilePrefix);
            groupBox4.Controls.Add(label5);
            groupBox4.Controls.Add(label4);
            groupBox4.Location = new System.Drawing.Point(7, 73);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new System.Drawing.Size(297, 46);
            groupBox4.TabIndex = 1;
            groupBox4.TabStop = false;
            groupBox4.Text = "File Name";
            // 
            // tbxFileSuffix
            // 
            tbxFileSuffix.Location = new System.Drawing.Point(174, 17);
            tbxFileSuffix.Name = "tbxFileSuffix";
            tbxFileSuffix.Size = new System.Drawing.Size(61, 20);
            tbxFileSuffix.TabIndex = 3;
            // 
            // tbxFilePrefix
            // 
            tbxFilePrefix.Location = new System.Drawing.Point(49, 17);
            tbxFilePrefix.Name = "tbxFilePrefix";
            tbxFilePrefix.Size = new System.Drawing.Size(61, 20);
            tbxFilePrefix.TabIndex = 1;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(129, 20);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(36, 13);
            label5.TabIndex = 2;
            label5.Text = "&Suffix:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(7, 20);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(36, 13);
            label4.TabIndex = 0;
            label4.Text = "&Prefix:";
            // 
            // CropOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(335, 315);
            this.ControlBox = false;
            this.Controls.Add(button2);
            this.Controls.Add(button1);
            this.Controls.Add(groupBox2);
            this.Controls.Add(groupBox3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CropOptions";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Drag-n-Crop Options";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CropOptions_FormClosing);
            this.Load += new System.EventHandler(this.CropOptions_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion



        public Size SizeInput
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public int Quality
        {
            get
            {
                return _quality;
            }
            set
            {
                _quality = value;
            }
        }

        public bool FScale
        {
            get
            {
                return _fScale;
            }
            set
            {
                _fScale = value;
            }
        }

        public bool FFullPictureForMixed
        {
            get
            {
                return _fFullPictureForMixed;
            }
            set
            {
                _fFullPictureForMixed = value;
            }
        }

        public bool FResetOutput
        {
            get
            {
                return _fResetOutput;
            }
            set
            {
                _fResetOutput = value;
            }
        }

        public bool FRightClickSave
        {
            get
            {
                return _fRightClickSave;
            }
            set
            {
                _fRightClickSave = value;
            }
        }

        public bool FWarnOverwrite
        {
            get
            {
                return _fWarnOverwrite;
            }
            set
            {
                _fWarnOverwrite = value;
            }
        }

        public string StrFilePrefix
        {
            get
            {
                return _strFilePrefix;
            }
            set
            {
                _strFilePrefix = value;
            }
        }

        public string StrFileSuffix
        {
            get
            {
                return _strFileSuffix;
            }
            set
            {
                _strFileSuffix = value;
            }
        }
        public CropOptions()
            : this(default(Size), 100, false, true, false, false, true, "", "")
        {
            
        }
        public CropOptions(Size sizeInit, int quality, bool fScale, bool fFullPictureForMixed, bool fResetOutput, bool fRightClickSave, bool fWarnOverwrite, 
                           string strFilePrefix, string strFileSuffix)
        {
            InitializeComponent();
            SizeInput = sizeInit;
            Quality = quality;
            FScale = fScale;
            FFullPictureForMixed = fFullPictureForMixed;
            FResetOutput = fResetOutput;
            FRightClickSave = fRightClickSave;
            FWarnOverwrite = fWarnOverwrite;
            StrFilePrefix = strFilePrefix;
            StrFileSuffix = strFileSuffix;

            // resize this form
            int right, bottom;
            right = bottom = 0;
            foreach (Control c in this.Controls)
            {
                if (c.Right > right)
                    right = c.Right;
                if (c.Bottom > bottom)
                    bottom = c.Bottom;
            }
            right += 5;
            bottom += 5;
            this.Width = Math.Max(this.Width, right);
            this.Height = Math.Max(this.Height, bottom);
        }

        private void CropOptions_Load(object sender, EventArgs e)
        {
            tbxWidth.Text = SizeInput.Width.ToString();
            tbxHeight.Text = SizeInput.Height.ToString();
            tbxQuality.Text = Quality.ToString();
            chkScale.Checked = FScale;
            chkMixedOrientation.Checked = FFullPictureForMixed;
            chkResetOutput.Checked = FResetOutput;
            chkRightClickSave.Checked = FRightClickSave;
            chkWarnOverwrite.Checked = FWarnOverwrite;
            tbxFilePrefix.Text = StrFilePrefix;
            tbxFileSuffix.Text = StrFileSuffix;


        }

        private void CropOptions_FormClosing(object sender, FormClosingEventArgs e)
        {
            int width, height;
            if (int.TryParse(tbxWidth.Text, out width) && int.TryParse(tbxHeight.Text, out height))
                SizeInput = new Size(width, height);
            int quality;
            if (_FQualityValidate(tbxQuality, out quality))
                Quality = quality;
            FScale = chkScale.Checked;
            FFullPictureForMixed = chkMixedOrientation.Checked;
            FResetOutput = chkResetOutput.Checked;
            FRightClickSave = chkRightClickSave.Checked;
            FWarnOverwrite = chkWarnOverwrite.Checked;
            StrFilePrefix = tbxFilePrefix.Text;
            StrFileSuffix = tbxFileSuffix.Text;

        }

        private bool _FQualityValidate(MaskedTextBox mtbxQuality)
        {
            int quality;
            return _FQualityValidate(mtbxQuality, out quality);
        }
        /// <summary>
        /// _FQualityValidate - Used by tbxQuality.Validating and when the form closes
        /// </summary>
        /// <param name="mtbxQuality">the quality MaskedTextBox to validate</param>
        /// <param name="quality">receives the int quality value</param>
        /// <returns>true if the value is a number between 0 and 100</returns>
        private bool _FQualityValidate(MaskedTextBox mtbxQuality, out int quality)
        {
            quality = 0;
            try
            {
                quality = int.Parse(mtbxQuality.Text);
                if ((quality < 0) || (100 < quality))
                    throw new ArgumentOutOfRangeException(mtbxQuality.Name, quality, "Input value out of range");

            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("JPEG Quality must be a numeric value between 0 and 100", "Invalid Value");
                return false;
            }
            return true;
        }


        private void tbxQuality_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_FQualityValidate((MaskedTextBox)sender))
                e.Cancel = true;
        }

    }
}
