namespace TalraBex
{
    partial class frmDiagnostics
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDiagnostics));
            this.rightPanel = new System.Windows.Forms.Panel();
            this.btnRecognize = new System.Windows.Forms.Button();
            this.btnWords = new System.Windows.Forms.Button();
            this.btnObjectsClear = new System.Windows.Forms.Button();
            this.btnLines = new System.Windows.Forms.Button();
            this.btnLineFrags = new System.Windows.Forms.Button();
            this.btnProcess = new System.Windows.Forms.Button();
            this.gbObjects = new System.Windows.Forms.GroupBox();
            this.ckIssueOverlap = new System.Windows.Forms.CheckBox();
            this.ckAll = new System.Windows.Forms.CheckBox();
            this.ck5XText = new System.Windows.Forms.CheckBox();
            this.ck4XText = new System.Windows.Forms.CheckBox();
            this.ck3XText = new System.Windows.Forms.CheckBox();
            this.ck2XText = new System.Windows.Forms.CheckBox();
            this.ckRegularText = new System.Windows.Forms.CheckBox();
            this.ckSmallText = new System.Windows.Forms.CheckBox();
            this.ckBox = new System.Windows.Forms.CheckBox();
            this.ckHLine = new System.Windows.Forms.CheckBox();
            this.ckVLine = new System.Windows.Forms.CheckBox();
            this.ckGraphics = new System.Windows.Forms.CheckBox();
            this.ckNoise = new System.Windows.Forms.CheckBox();
            this.btnObjects = new System.Windows.Forms.Button();
            this.panelStepName = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.StepName = new System.Windows.Forms.Label();
            this.pBar = new System.Windows.Forms.ProgressBar();
            this.labelImageName = new System.Windows.Forms.Label();
            this.pictureImage = new System.Windows.Forms.PictureBox();
            this.rightPanel.SuspendLayout();
            this.gbObjects.SuspendLayout();
            this.panelStepName.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureImage)).BeginInit();
            this.SuspendLayout();
            // 
            // rightPanel
            // 
            this.rightPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.rightPanel.Controls.Add(this.btnRecognize);
            this.rightPanel.Controls.Add(this.btnWords);
            this.rightPanel.Controls.Add(this.btnObjectsClear);
            this.rightPanel.Controls.Add(this.btnLines);
            this.rightPanel.Controls.Add(this.btnLineFrags);
            this.rightPanel.Controls.Add(this.btnProcess);
            this.rightPanel.Controls.Add(this.gbObjects);
            this.rightPanel.Controls.Add(this.btnObjects);
            this.rightPanel.Location = new System.Drawing.Point(1, 1);
            this.rightPanel.Name = "rightPanel";
            this.rightPanel.Size = new System.Drawing.Size(166, 497);
            this.rightPanel.TabIndex = 6;
            // 
            // btnRecognize
            // 
            this.btnRecognize.Location = new System.Drawing.Point(11, 39);
            this.btnRecognize.Name = "btnRecognize";
            this.btnRecognize.Size = new System.Drawing.Size(145, 23);
            this.btnRecognize.TabIndex = 17;
            this.btnRecognize.Text = "Recognize Image";
            this.btnRecognize.UseVisualStyleBackColor = true;
            this.btnRecognize.Click += new System.EventHandler(this.btnRecognize_Click);
            // 
            // btnWords
            // 
            this.btnWords.Location = new System.Drawing.Point(9, 371);
            this.btnWords.Name = "btnWords";
            this.btnWords.Size = new System.Drawing.Size(145, 23);
            this.btnWords.TabIndex = 16;
            this.btnWords.Text = "Color Words";
            this.btnWords.UseVisualStyleBackColor = true;
            this.btnWords.Click += new System.EventHandler(this.btnWords_Click);
            // 
            // btnObjectsClear
            // 
            this.btnObjectsClear.Location = new System.Drawing.Point(11, 329);
            this.btnObjectsClear.Name = "btnObjectsClear";
            this.btnObjectsClear.Size = new System.Drawing.Size(145, 23);
            this.btnObjectsClear.TabIndex = 14;
            this.btnObjectsClear.Text = "Clear Objects";
            this.btnObjectsClear.UseVisualStyleBackColor = true;
            this.btnObjectsClear.Click += new System.EventHandler(this.btnObjectsClear_Click);
            // 
            // btnLines
            // 
            this.btnLines.Location = new System.Drawing.Point(9, 428);
            this.btnLines.Name = "btnLines";
            this.btnLines.Size = new System.Drawing.Size(145, 23);
            this.btnLines.TabIndex = 15;
            this.btnLines.Text = "Color Lines";
            this.btnLines.UseVisualStyleBackColor = true;
            this.btnLines.Click += new System.EventHandler(this.btnLines_Click);
            // 
            // btnLineFrags
            // 
            this.btnLineFrags.Location = new System.Drawing.Point(9, 400);
            this.btnLineFrags.Name = "btnLineFrags";
            this.btnLineFrags.Size = new System.Drawing.Size(145, 23);
            this.btnLineFrags.TabIndex = 14;
            this.btnLineFrags.Text = "Color Line Frags";
            this.btnLineFrags.UseVisualStyleBackColor = true;
            this.btnLineFrags.Click += new System.EventHandler(this.btnLineFrags_Click);
            // 
            // btnProcess
            // 
            this.btnProcess.Location = new System.Drawing.Point(11, 4);
            this.btnProcess.Name = "btnProcess";
            this.btnProcess.Size = new System.Drawing.Size(145, 23);
            this.btnProcess.TabIndex = 0;
            this.btnProcess.Text = "Process Image";
            this.btnProcess.UseVisualStyleBackColor = true;
            this.btnProcess.Click += new System.EventHandler(this.btnProcess_Click);
            // 
            // gbObjects
            // 
            this.gbObjects.Controls.Add(this.ckIssueOverlap);
            this.gbObjects.Controls.Add(this.ckAll);
            this.gbObjects.Controls.Add(this.ck5XText);
            this.gbObjects.Controls.Add(this.ck4XText);
            this.gbObjects.Controls.Add(this.ck3XText);
            this.gbObjects.Controls.Add(this.ck2XText);
            this.gbObjects.Controls.Add(this.ckRegularText);
            this.gbObjects.Controls.Add(this.ckSmallText);
            this.gbObjects.Controls.Add(this.ckBox);
            this.gbObjects.Controls.Add(this.ckHLine);
            this.gbObjects.Controls.Add(this.ckVLine);
            this.gbObjects.Controls.Add(this.ckGraphics);
            this.gbObjects.Controls.Add(this.ckNoise);
            this.gbObjects.Location = new System.Drawing.Point(6, 83);
            this.gbObjects.Name = "gbObjects";
            this.gbObjects.Size = new System.Drawing.Size(155, 211);
            this.gbObjects.TabIndex = 4;
            this.gbObjects.TabStop = false;
            this.gbObjects.Text = "Select Objects";
            // 
            // ckIssueOverlap
            // 
            this.ckIssueOverlap.AutoSize = true;
            this.ckIssueOverlap.Location = new System.Drawing.Point(10, 175);
            this.ckIssueOverlap.Name = "ckIssueOverlap";
            this.ckIssueOverlap.Size = new System.Drawing.Size(91, 17);
            this.ckIssueOverlap.TabIndex = 13;
            this.ckIssueOverlap.Text = "Overlap Issue";
            this.ckIssueOverlap.UseVisualStyleBackColor = true;
            // 
            // ckAll
            // 
            this.ckAll.AutoSize = true;
            this.ckAll.Location = new System.Drawing.Point(10, 25);
            this.ckAll.Name = "ckAll";
            this.ckAll.Size = new System.Drawing.Size(37, 17);
            this.ckAll.TabIndex = 1;
            this.ckAll.Text = "All";
            this.ckAll.UseVisualStyleBackColor = true;
            // 
            // ck5XText
            // 
            this.ck5XText.AutoSize = true;
            this.ck5XText.Location = new System.Drawing.Point(77, 140);
            this.ck5XText.Name = "ck5XText";
            this.ck5XText.Size = new System.Drawing.Size(63, 17);
            this.ck5XText.TabIndex = 12;
            this.ck5XText.Text = "5X Text";
            this.ck5XText.UseVisualStyleBackColor = true;
            // 
            // ck4XText
            // 
            this.ck4XText.AutoSize = true;
            this.ck4XText.Location = new System.Drawing.Point(77, 117);
            this.ck4XText.Name = "ck4XText";
            this.ck4XText.Size = new System.Drawing.Size(63, 17);
            this.ck4XText.TabIndex = 10;
            this.ck4XText.Text = "4X Text";
            this.ck4XText.UseVisualStyleBackColor = true;
            // 
            // ck3XText
            // 
            this.ck3XText.AutoSize = true;
            this.ck3XText.Location = new System.Drawing.Point(77, 94);
            this.ck3XText.Name = "ck3XText";
            this.ck3XText.Size = new System.Drawing.Size(63, 17);
            this.ck3XText.TabIndex = 8;
            this.ck3XText.Text = "3X Text";
            this.ck3XText.UseVisualStyleBackColor = true;
            // 
            // ck2XText
            // 
            this.ck2XText.AutoSize = true;
            this.ck2XText.Location = new System.Drawing.Point(77, 71);
            this.ck2XText.Name = "ck2XText";
            this.ck2XText.Size = new System.Drawing.Size(63, 17);
            this.ck2XText.TabIndex = 6;
            this.ck2XText.Text = "2X Text";
            this.ck2XText.UseVisualStyleBackColor = true;
            // 
            // ckRegularText
            // 
            this.ckRegularText.Location = new System.Drawing.Point(77, 48);
            this.ckRegularText.Name = "ckRegularText";
            this.ckRegularText.Size = new System.Drawing.Size(63, 20);
            this.ckRegularText.TabIndex = 4;
            this.ckRegularText.Text = "1X Text";
            this.ckRegularText.UseVisualStyleBackColor = true;
            // 
            // ckSmallText
            // 
            this.ckSmallText.AutoSize = true;
            this.ckSmallText.Location = new System.Drawing.Point(77, 25);
            this.ckSmallText.Name = "ckSmallText";
            this.ckSmallText.Size = new System.Drawing.Size(75, 17);
            this.ckSmallText.TabIndex = 2;
            this.ckSmallText.Text = "Small Text";
            this.ckSmallText.UseVisualStyleBackColor = true;
            // 
            // ckBox
            // 
            this.ckBox.AutoSize = true;
            this.ckBox.Location = new System.Drawing.Point(9, 140);
            this.ckBox.Name = "ckBox";
            this.ckBox.Size = new System.Drawing.Size(44, 17);
            this.ckBox.TabIndex = 11;
            this.ckBox.Text = "Box";
            this.ckBox.UseVisualStyleBackColor = true;
            // 
            // ckHLine
            // 
            this.ckHLine.AutoSize = true;
            this.ckHLine.Location = new System.Drawing.Point(9, 117);
            this.ckHLine.Name = "ckHLine";
            this.ckHLine.Size = new System.Drawing.Size(54, 17);
            this.ckHLine.TabIndex = 9;
            this.ckHLine.Text = "HLine";
            this.ckHLine.UseVisualStyleBackColor = true;
            // 
            // ckVLine
            // 
            this.ckVLine.AutoSize = true;
            this.ckVLine.Location = new System.Drawing.Point(9, 94);
            this.ckVLine.Name = "ckVLine";
            this.ckVLine.Size = new System.Drawing.Size(53, 17);
            this.ckVLine.TabIndex = 7;
            this.ckVLine.Text = "VLine";
            this.ckVLine.UseVisualStyleBackColor = true;
            // 
            // ckGraphics
            // 
            this.ckGraphics.AutoSize = true;
            this.ckGraphics.Location = new System.Drawing.Point(9, 71);
            this.ckGraphics.Name = "ckGraphics";
            this.ckGraphics.Size = new System.Drawing.Size(68, 17);
            this.ckGraphics.TabIndex = 5;
            this.ckGraphics.Text = "Graphics";
            this.ckGraphics.UseVisualStyleBackColor = true;
            // 
            // ckNoise
            // 
            this.ckNoise.AutoSize = true;
            this.ckNoise.Location = new System.Drawing.Point(9, 48);
            this.ckNoise.Name = "ckNoise";
            this.ckNoise.Size = new System.Drawing.Size(53, 17);
            this.ckNoise.TabIndex = 3;
            this.ckNoise.Text = "Noise";
            this.ckNoise.UseVisualStyleBackColor = true;
            // 
            // btnObjects
            // 
            this.btnObjects.Location = new System.Drawing.Point(10, 300);
            this.btnObjects.Name = "btnObjects";
            this.btnObjects.Size = new System.Drawing.Size(145, 23);
            this.btnObjects.TabIndex = 13;
            this.btnObjects.Text = "Color Objects";
            this.btnObjects.UseVisualStyleBackColor = true;
            this.btnObjects.Click += new System.EventHandler(this.btnObjects_Click);
            // 
            // panelStepName
            // 
            this.panelStepName.Controls.Add(this.pictureBox1);
            this.panelStepName.Controls.Add(this.StepName);
            this.panelStepName.Location = new System.Drawing.Point(292, 239);
            this.panelStepName.Name = "panelStepName";
            this.panelStepName.Size = new System.Drawing.Size(166, 19);
            this.panelStepName.TabIndex = 9;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(2, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(19, 19);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // StepName
            // 
            this.StepName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.StepName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StepName.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.StepName.Location = new System.Drawing.Point(18, 0);
            this.StepName.Name = "StepName";
            this.StepName.Size = new System.Drawing.Size(148, 19);
            this.StepName.TabIndex = 0;
            this.StepName.Text = "Ready";
            this.StepName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pBar
            // 
            this.pBar.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pBar.Location = new System.Drawing.Point(243, 157);
            this.pBar.MarqueeAnimationSpeed = 10;
            this.pBar.Name = "pBar";
            this.pBar.Size = new System.Drawing.Size(367, 19);
            this.pBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pBar.TabIndex = 10;
            // 
            // labelImageName
            // 
            this.labelImageName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelImageName.Location = new System.Drawing.Point(60, 240);
            this.labelImageName.Name = "labelImageName";
            this.labelImageName.Padding = new System.Windows.Forms.Padding(0);
            this.labelImageName.Size = new System.Drawing.Size(386, 20);
            this.labelImageName.TabIndex = 13;
            this.labelImageName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureImage
            // 
            this.pictureImage.Location = new System.Drawing.Point(168, 1);
            this.pictureImage.Name = "pictureImage";
            this.pictureImage.Size = new System.Drawing.Size(581, 495);
            this.pictureImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureImage.TabIndex = 14;
            this.pictureImage.TabStop = false;
            // 
            // frmDiagnostics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(750, 497);
            this.Controls.Add(this.labelImageName);
            this.Controls.Add(this.pBar);
            this.Controls.Add(this.panelStepName);
            this.Controls.Add(this.rightPanel);
            this.Controls.Add(this.pictureImage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frmDiagnostics";
            this.Text = "Diagnostics";
            this.rightPanel.ResumeLayout(false);
            this.gbObjects.ResumeLayout(false);
            this.gbObjects.PerformLayout();
            this.panelStepName.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureImage)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel rightPanel;
        private System.Windows.Forms.Button btnRecognize;
        private System.Windows.Forms.Button btnWords;
        private System.Windows.Forms.Button btnObjectsClear;
        private System.Windows.Forms.Button btnLines;
        private System.Windows.Forms.Button btnLineFrags;
        private System.Windows.Forms.Button btnProcess;
        private System.Windows.Forms.GroupBox gbObjects;
        private System.Windows.Forms.CheckBox ckIssueOverlap;
        private System.Windows.Forms.CheckBox ckAll;
        private System.Windows.Forms.CheckBox ck5XText;
        private System.Windows.Forms.CheckBox ck4XText;
        private System.Windows.Forms.CheckBox ck3XText;
        private System.Windows.Forms.CheckBox ck2XText;
        private System.Windows.Forms.CheckBox ckRegularText;
        private System.Windows.Forms.CheckBox ckSmallText;
        private System.Windows.Forms.CheckBox ckBox;
        private System.Windows.Forms.CheckBox ckHLine;
        private System.Windows.Forms.CheckBox ckVLine;
        private System.Windows.Forms.CheckBox ckGraphics;
        private System.Windows.Forms.CheckBox ckNoise;
        private System.Windows.Forms.Button btnObjects;
        private System.Windows.Forms.Panel panelStepName;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label StepName;
        private System.Windows.Forms.ProgressBar pBar;
        private System.Windows.Forms.Label labelImageName;
        private System.Windows.Forms.PictureBox pictureImage;
    }
}
