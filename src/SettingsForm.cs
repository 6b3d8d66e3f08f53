/*
 * Shows a fixed-size dialog whose check boxes and number field bind to an AmderSettings object
 * through amderSettingsBindingSource, and each control change is written straight into that
 * object. OK and Cancel only set DialogResult, and nothing here reverts edits on Cancel. A small
 * label at the bottom shows the settings file name.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AMDER.Classes;

namespace AMDER
{
    /// <summary>
    /// Interface for user settings, allowing to switch 'Restore last project on startup' on and off
    /// </summary>
    public class SettingsForm : Form
    {
        /// <summary>
        /// Leaves the binding source set to the AmderSettings type only, so no settings object is
        /// bound.
        /// </summary>
        public SettingsForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// binds the AmderSettings object to the form and all its controls; also sets the form's filename label
        /// </summary>
        /// <param name="settings">AmderSettings object initialized before call</param>
        /// <param name="filename">from which file initialization was done</param>
        public SettingsForm(AmderSettings settings, string filename = "")
        {
            // Controls must exist before the label text and data source can be set.
            InitializeComponent();
            this.settingsfilelabel.Text = filename;
            // Binding controls using the form's built-in settingsbindingsource property
            this.amderSettingsBindingSource.DataSource = settings;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Here components holds only the binding source, which is released with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbBatchProcess = new System.Windows.Forms.CheckBox();
            this.cbImportOption = new System.Windows.Forms.CheckBox();
            this.cbImportSong = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.numRecentFilesCount = new System.Windows.Forms.NumericUpDown();
            this.cbGlobalOption = new System.Windows.Forms.CheckBox();
            this.cbRestoreLast = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.amderSettingsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.settingsfilelabel = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cbEpisodeLastNum = new System.Windows.Forms.CheckBox();
            this.cbMultiSelect = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRecentFilesCount)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.amderSettingsBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbMultiSelect);
            this.groupBox1.Controls.Add(this.cbBatchProcess);
            this.groupBox1.Controls.Add(this.cbImportOption);
            this.groupBox1.Controls.Add(this.cbImportSong);
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.groupBox1.Location = new System.Drawing.Point(12, 115);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(420, 120);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Import settings";
            // 
            // cbBatchProcess
            // 
            this.cbBatchProcess.AutoSize = true;
            this.cbBatchProcess.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.amderSettingsBindingSource, "BatchProcessCsv", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.cbBatchProcess.Location = new System.Drawing.Point(9, 65);
            this.cbBatchProcess.Name = "cbBatchProcess";
            this.cbBatchProcess.Size = new System.Drawing.Size(216, 17);
            this.cbBatchProcess.TabIndex = 7;
            this.cbBatchProcess.Text = "Batch-import .csv files with similar names";
            this.cbBatchProcess.UseVisualStyleBackColor = true;
            // 
            // cbImportOption
            // 
            this.cbImportOption.AutoSize = true;
            this.cbImportOption.Checked = true;
            this.cbImportOption.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbImportOption.Enabled = false;
            this.cbImportOption.Location = new System.Drawing.Point(9, 42);
            this.cbImportOption.Name = "cbImportOption";
            this.cbImportOption.Size = new System.Drawing.Size(348, 17);
            this.cbImportOption.TabIndex = 6;
            this.cbImportOption.Text = "Parse \'pgno<n>\' to Page for \'missing dialogue\' and \'(song)\' in .csv file";
            this.cbImportOption.UseVisualStyleBackColor = true;
            // 
            // cbImportSong
            // 
            this.cbImportSong.AutoSize = true;
            this.cbImportSong.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.amderSettingsBindingSource, "CountSong", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.cbImportSong.Location = new System.Drawing.Point(9, 19);
            this.cbImportSong.Name = "cbImportSong";
            this.cbImportSong.Size = new System.Drawing.Size(191, 17);
            this.cbImportSong.TabIndex = 5;
            this.cbImportSong.Text = "Import \'(&Song...)\' items from .csv file";
            this.cbImportSong.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.numRecentFilesCount);
            this.groupBox2.Controls.Add(this.cbGlobalOption);
            this.groupBox2.Controls.Add(this.cbRestoreLast);
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(420, 97);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Startup settings";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 67);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(149, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "No. of &Files in \'Recent files\' list";
            // 
            // numRecentFilesCount
            // 
            this.numRecentFilesCount.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.amderSettingsBindingSource, "RecentFileCount", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.numRecentFilesCount.Location = new System.Drawing.Point(193, 65);
            this.numRecentFilesCount.Name = "numRecentFilesCount";
            this.numRecentFilesCount.Size = new System.Drawing.Size(41, 20);
            this.numRecentFilesCount.TabIndex = 4;
            // 
            // cbGlobalOption
            // 
            this.cbGlobalOption.AutoSize = true;
            this.cbGlobalOption.Checked = true;
            this.cbGlobalOption.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbGlobalOption.Enabled = false;
            this.cbGlobalOption.Location = new System.Drawing.Point(9, 42);
            this.cbGlobalOption.Name = "cbGlobalOption";
            this.cbGlobalOption.Size = new System.Drawing.Size(129, 17);
            this.cbGlobalOption.TabIndex = 2;
            this.cbGlobalOption.Text = "Store \'Recent files\' list";
            this.cbGlobalOption.UseVisualStyleBackColor = true;
            // 
            // cbRestoreLast
            // 
            this.cbRestoreLast.AutoSize = true;
            this.cbRestoreLast.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.amderSettingsBindingSource, "RestoreLastFile", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.cbRestoreLast.Location = new System.Drawing.Point(9, 19);
            this.cbRestoreLast.Name = "cbRestoreLast";
            this.cbRestoreLast.Size = new System.Drawing.Size(148, 17);
            this.cbRestoreLast.TabIndex = 1;
            this.cbRestoreLast.Text = "&Restore last file on startup";
            this.cbRestoreLast.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(357, 299);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(276, 299);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "&OK";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // settingsfilelabel
            // 
            this.settingsfilelabel.AutoSize = true;
            this.settingsfilelabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.settingsfilelabel.Location = new System.Drawing.Point(-2, 326);
            this.settingsfilelabel.Name = "settingsfilelabel";
            this.settingsfilelabel.Size = new System.Drawing.Size(60, 9);
            this.settingsfilelabel.TabIndex = 10;
            this.settingsfilelabel.Text = "settingsfilename";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cbEpisodeLastNum);
            this.groupBox3.Location = new System.Drawing.Point(12, 241);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(420, 52);
            this.groupBox3.TabIndex = 11;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Data processing";
            // 
            // cbEpisodeLastNum
            // 
            this.cbEpisodeLastNum.AutoSize = true;
            this.cbEpisodeLastNum.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.amderSettingsBindingSource, "LastNumericEpisode", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.cbEpisodeLastNum.Location = new System.Drawing.Point(9, 19);
            this.cbEpisodeLastNum.Name = "cbEpisodeLastNum";
            this.cbEpisodeLastNum.Size = new System.Drawing.Size(310, 17);
            this.cbEpisodeLastNum.TabIndex = 0;
            this.cbEpisodeLastNum.Text = "Use last numeric from Episode-(file)name for Episode-number";
            this.cbEpisodeLastNum.UseVisualStyleBackColor = true;
            // 
            // cbMultiSelect
            // 
            this.cbMultiSelect.AutoSize = true;
            this.cbMultiSelect.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.amderSettingsBindingSource, "MultiSelectCsv", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.cbMultiSelect.Location = new System.Drawing.Point(9, 88);
            this.cbMultiSelect.Name = "cbMultiSelect";
            this.cbMultiSelect.Size = new System.Drawing.Size(180, 17);
            this.cbMultiSelect.TabIndex = 8;
            this.cbMultiSelect.Text = "Multiselect for importing .csv files";
            this.cbMultiSelect.UseVisualStyleBackColor = true;
            // 
            // amderSettingsBindingSource
            // 
            this.amderSettingsBindingSource.DataSource = typeof(AMDER.Classes.AmderSettings);
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(444, 334);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.settingsfilelabel);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "User-Settings";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRecentFilesCount)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.amderSettingsBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private IContainer components;
        private GroupBox groupBox1;
        /// <summary>
        /// Always checked and disabled with no binding, so it shows fixed behaviour rather than a
        /// setting.
        /// </summary>
        private CheckBox cbImportOption;
        private CheckBox cbImportSong;
        private GroupBox groupBox2;
        /// <summary>
        /// Also fixed and unbound, like cbImportOption.
        /// </summary>
        private CheckBox cbGlobalOption;
        private CheckBox cbRestoreLast;
        private Button btnCancel;
        private Button btnOk;
        /// <summary>
        /// Public, so outside code can reach the bound settings through DataSource.
        /// </summary>
        public BindingSource amderSettingsBindingSource;
        private Label label1;
        /// <summary>
        /// Bound to RecentFileCount, keeping the NumericUpDown default range of 0 to 100.
        /// </summary>
        private NumericUpDown numRecentFilesCount;
        private CheckBox cbBatchProcess;
        private Label settingsfilelabel;
        private GroupBox groupBox3;
        private CheckBox cbEpisodeLastNum;
        private CheckBox cbMultiSelect;
    }
}
