namespace TORDEVIA
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using System.IO;
    
    
    public partial class dlgMain : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnDownload;
		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblFileName;

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnDownload = new System.Windows.Forms.Button();
			this.txtPath = new System.Windows.Forms.TextBox();
			this.labelStatus = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblFileName = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(236, 18);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(112, 23);
			this.btnBrowse.TabIndex = 1;
			this.btnBrowse.Text = "Choose &XML file";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnDownload
			// 
			this.btnDownload.Location = new System.Drawing.Point(236, 47);
			this.btnDownload.Name = "btnDownload";
			this.btnDownload.Size = new System.Drawing.Size(112, 23);
			this.btnDownload.TabIndex = 2;
			this.btnDownload.Text = "&Download data";
			this.btnDownload.UseVisualStyleBackColor = true;
			this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
			// 
			// txtPath
			// 
			this.txtPath.Location = new System.Drawing.Point(6, 19);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new System.Drawing.Size(220, 20);
			this.txtPath.TabIndex = 0;
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new System.Drawing.Point(6, 52);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(220, 42);
			this.labelStatus.TabIndex = 3;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.txtPath);
			this.groupBox1.Controls.Add(this.btnDownload);
			this.groupBox1.Controls.Add(this.btnBrowse);
			this.groupBox1.Controls.Add(this.labelStatus);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(354, 105);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			// 
			// lblFileName
			// 
			this.lblFileName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblFileName.Location = new System.Drawing.Point(15, 153);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(345, 14);
			this.lblFileName.TabIndex = 5;
			this.lblFileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// dlgMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(378, 178);
			this.Controls.Add(this.lblFileName);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "dlgMain";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "PRIBERO Device configuration";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
			this.Load += new System.EventHandler(this.OnLoad);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ConnectionPtrs.Instance().ptrMemoryAccess != null)
                {
                    ConnectionPtrs.Instance().ptrMemoryAccess = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Private Members
        #region Class instance
        private ConnectionSetup csu = new ConnectionSetup();
        private GetData gd = new GetData();
        #endregion
        #region For device data
        private EIBA.Interop.EtecDOM.IDevice theDevice;
        private uint uintPropertyAmount = 0;
        private bool bOutOfRange = false;
        private string sFullPath;
        #endregion
        #endregion
        #region Public Interface
        #region some "marshal-let" function
        public DialogResult StartForThisDevice(EIBA.Interop.EtecDOM.IDevice _theDevice)
        {
            theDevice = _theDevice;
            ConnectionPtrs.Instance().oConnectionIA = theDevice.IndividualAddress;
            return ShowDialog();
        }
        #endregion
        #endregion
        #region CTOR/DTOR
        public dlgMain()
        {
            InitializeComponent();
            InitializeArray();
            btnDownload.Enabled = false;
        }
        #endregion
        #region Utility function
        private void InitializeArray()
        {
            for(int i = 0; i < byteArray.Length; i++)
            {
                byteArray[i] = new byte[Globals.MAX_PROPERTY];
            }
        }

        #endregion

        #region event handlers

        private void OnLoad(object sender, EventArgs e)
        {
            try
            {
                //
                // try to open connection to the Falcon dll for bus operation
                //
                // if failure, abort
                //
                if (false == csu.MemAccessOpen())
                {
                    MessageBox.Show("Verify connection cable and restart procedure.", "Bus communication error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                }
            }
            catch (Exception )
            {
                MessageBox.Show("Connection failed.", "Bus communication error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                csu.CloseAllConnections();
           }
        }

        private void OnClosing(object sender, FormClosingEventArgs e)
        {
            csu.CloseAllConnections();
        }

        //========================DOWNLOAD BUTTON==========================
 
        private void btnDownload_Click(object sender, EventArgs e)
        {
            bOutOfRange = false;
            if (DialogResult.No == MessageBox.Show("Are you sure you want to download data ?", "Confirmation request", MessageBoxButtons.YesNo, MessageBoxIcon.Error))
            {
                labelStatus.Text = "Procedure aborted.";
                return;
            }
            labelStatus.Text = "Performing operation...";
            btnDownload.Enabled = false;
            Cursor = Cursors.WaitCursor;
            Application.DoEvents(); 
            InitializeArray();
            if (false == GetXmlData())
            {
                labelStatus.Text = "Last XML parsing failure.";
                Cursor = Cursors.Default;
                btnDownload.Enabled = true;
                return;
            }
            if (false == DownloadData())
            {
                labelStatus.Text = "Last download failure.";
                Cursor = Cursors.Default;
                btnDownload.Enabled = true;
                return;
            }
            Cursor = Cursors.Default;
            btnDownload.Enabled = true;
            labelStatus.Text = "Last download success.";
            if(bOutOfRange)
            {
                labelStatus.Text += " XML data out of range.";
            }
        }

        //======================END press on the Download button ==============================

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckPathExists = true;
            dlg.CheckFileExists = true;
            dlg.Filter = "XML File|*.xml";
            dlg.Multiselect = false;
            dlg.Title = "Choose XML file";
            if(DialogResult.OK == dlg.ShowDialog())
            {
                lblFileName.Text = Path.GetFileName(dlg.FileName);
                txtPath.Text = Path.GetDirectoryName(dlg.FileName);
                sFullPath = txtPath.Text + "\\" + lblFileName.Text;
                this.btnDownload.Enabled = true;
            }
        }
        #endregion

        #region new functions

        private bool DownloadData()
        {
            //
            // This function will send data to the device :
            // a local buffer (primary because the protocol expects 10 bytes only
            // that represent one property line (we send data one line at a time)
            //
            // try/catch block
            //
            try
            {
                //
                // data to SEND
                //
                if (false == SendData())
                {
                    return false;
                }
                return true;
            }
            catch (Exception )
            {
                MessageBox.Show("Connection failed.", "Bus communication error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
      
       }

        private bool SendData()
        {
            byte[] buffer;
            UInt16 uint16tempAddress;
            try
            {
                buffer = new byte[Globals.BUFFER_LENGTH];
                uint16tempAddress = 0x0100;
                //
                // wait a little bit
                //
                Thread.Sleep(100);
                Application.DoEvents();
                for (uint cntLines = 0; cntLines < uintPropertyAmount; cntLines++)
                {
                    if (uint16tempAddress >= (0x100 * 0x8))
                    {
                        break;
                    }
                    //
                    // fill buffer therein
                    //
                    for (uint cntCols = 0; cntCols < Globals.BUFFER_LENGTH; cntCols++)
                    {
                        buffer[cntCols] = byteArray[cntCols][cntLines];
                    }
                    string sBuff = "";
                    foreach (byte b in buffer)
                    {
                        sBuff += " 0x" + b.ToString("X2");
                    }
                    sBuff = sBuff.Trim();
                    ConnectionPtrs.Instance().ptrMemoryAccess.Write(uint16tempAddress, sBuff, true);
                    //
                    // wait a little bit
                    //
                    Thread.Sleep(100);
                    Application.DoEvents();
                    //
                    // increment before the next loop
                    //
                    uint16tempAddress += 0x10;
                }
                //
                // update the last location with the amount of properties (lines) used
                //
                uint16tempAddress = 0x00FF;
                byte entries = (byte)uintPropertyAmount;
                ConnectionPtrs.Instance().ptrMemoryAccess.Write(uint16tempAddress, "0x" + entries.ToString("X2"),true);
                return true;
            }
            catch (Exception )
            {
                 return false;
            }
        }

        private bool GetXmlData()
        {
            XmlTextReader reader = null;
            XmlTextReader reader2 = null;
            try
            {
                uint cntProperty;
                if (null != sFullPath)
                {
                    //
                    // Create an instance to read the XML data 
                    //
                    reader = new XmlTextReader(sFullPath);
                }
                reader.WhitespaceHandling = WhitespaceHandling.None;
                reader.XmlResolver = null;
                for (cntProperty = 0; reader.Read(); )
                {
                    //
                    // Go to the "Property_Identifiers" Node
                    //
                    if (reader.Name == "Property_Identifiers" && reader.NodeType == XmlNodeType.Element)
                    {
                       while (reader.Read())
                        {
                            //
                            // find the "Property" Node
                            //
                            if (reader.Name == "Property" && reader.NodeType == XmlNodeType.Element)
                            {
                                //
                                // found one "Property" node 
                                //
                                cntProperty++;
                                //
                                // check number of properties to avoid a redundant loop
                                //
                                if (cntProperty > Globals.MAX_PROPERTY)
                                {
                                    cntProperty = Globals.MAX_PROPERTY;
                                    bOutOfRange = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                //
                // get rid of this XML reader since an extra-loop will be needed
                // to get the actual data from within the "Property" loop
                // 
                reader.Close();
                reader = null;
                //
                // ponder there is at least one Property element
                // 
                if (cntProperty == 0)
                {
                    MessageBox.Show("Error : Property_Identifiers tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                else
                {
                    uintPropertyAmount = cntProperty;
                    cntProperty = 0;
                }
                reader2 = new XmlTextReader(sFullPath);
                reader2.WhitespaceHandling = WhitespaceHandling.None;
                reader2.XmlResolver = null;
                string ReadValue;
                while (reader2.Read())
                {
                    //
                    // Go to the "Property_Identifiers" Node
                    //
                    if (reader2.Name == "Property_Identifiers" && reader2.NodeType == XmlNodeType.Element)
                    {
                        while (reader2.Read())
                        {
                            //
                            // find the "Property" Node
                            //
                            if (reader2.Name == "Property" && reader2.NodeType == XmlNodeType.Element)
                            {
                                while (reader2.Read())
                                {
                                    //
                                    // find the "DatapointTypeCode" Node
                                    //
                                    if (reader2.Name == "DatapointTypeCode" && reader2.NodeType == XmlNodeType.Element && cntProperty < Globals.MAX_PROPERTY)
                                    {
                                        ReadValue = reader2.ReadElementString();
                                        gd.GetDataPointTypeCode(ReadValue, (int)cntProperty);
                                        //
                                        // find "DatapointDirection" tag
                                        //
                                        if (reader2.Name == "DatapointDirection" && reader2.NodeType == XmlNodeType.Element)
                                        {
                                            ReadValue = reader2.ReadElementString();
                                            gd.GetDataPointDirection(ReadValue, (int)cntProperty);
                                            //
                                            // find "PCO_VariableIndex" tag
                                            //
                                            if (reader2.Name == "PCO_VariableIndex" && reader2.NodeType == XmlNodeType.Element)
                                            {
                                                ReadValue = reader2.ReadElementString();
                                                gd.GetPCOVariableIndex(ReadValue, (int)cntProperty);
                                                //
                                                // go inside "PCOPolarityConversion" tag
                                                //
                                                while (reader2.Read())
                                                {
                                                    //
                                                    // find "PCO_VariableType" tag
                                                    //
                                                    if (reader2.Name == "PCO_VariableType" && reader2.NodeType == XmlNodeType.Element)
                                                    {
                                                        ReadValue = reader2.ReadElementString();
                                                        gd.GetPCOVariableType(ReadValue, (int)cntProperty);
                                                        while (reader2.Read())
                                                        {
                                                            //
                                                            // find "PCO_Conversion_Rule" tag
                                                            //
                                                            if (reader2.Name == "PCO_Conversion_Rule" && reader2.NodeType == XmlNodeType.Element)
                                                            {
                                                                ReadValue = reader2.ReadElementString();
                                                                gd.GetPCOConversionRule(ReadValue, (int)cntProperty);
                                                                //
                                                                // find "PCO_Conversion_Scale" tag
                                                                //
                                                                if (reader2.Name == "PCO_Conversion_Scale" && reader2.NodeType == XmlNodeType.Element)
                                                                {
                                                                    ReadValue = reader2.ReadElementString();
                                                                    gd.GetPCOConversionScale(ReadValue, (int)cntProperty);
                                                                    //
                                                                    // find "Knx_DataPoint_Line_Address" tag
                                                                    //
                                                                    if (reader2.Name == "Knx_DataPoint_Line_Address" && reader2.NodeType == XmlNodeType.Element)
                                                                    {
                                                                        ReadValue = reader2.ReadElementString();
                                                                        gd.GetKnxDataPointLineAddress(ReadValue, (int)cntProperty);
                                                                        //
                                                                        // find "Knx_Datapoint_GroupAddress" tag
                                                                        //
                                                                        if (reader2.Name == "Knx_Datapoint_GroupAddress" && reader2.NodeType == XmlNodeType.Element)
                                                                        {
                                                                            ReadValue = reader2.ReadElementString();
                                                                            gd.GetKnxDatapointGroupAddress(ReadValue, (int)cntProperty);
                                                                            //
                                                                             // find "Knx_Datapoint_Z_FieldAddress" tag
                                                                            //
                                                                            if (reader2.Name == "Knx_Datapoint_Z_FieldAddress" && reader2.NodeType == XmlNodeType.Element)
                                                                            {
                                                                                ReadValue = reader2.ReadElementString();
                                                                                gd.GetKnxDatapointZFieldAddress(ReadValue, (int)cntProperty);
                                                                                cntProperty++;
                                                                                break;
                                                                            }
                                                                            else
                                                                            {
                                                                                MessageBox.Show("Error : Knx_Datapoint_Z_FieldAddress tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                                return false;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            MessageBox.Show("Error : Knx_Datapoint_GroupAddress tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                            return false;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        MessageBox.Show("Error : Knx_DataPoint_Line_Address tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                        return false;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    MessageBox.Show("Error : PCO_Conversion_Scale tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                    return false;
                                                                }
                                                            }
                                                            else if (reader2.EOF)
                                                            {
                                                                MessageBox.Show("Error : PCO_Conversion_Rule tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                                return false;
                                                            }
                                                        }
                                                        break;
                                                    }
                                                    else if (reader2.EOF)
                                                    {
                                                        MessageBox.Show("Error : PCO_VariableType tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                        return false;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                MessageBox.Show("Error : PCO_VariableIndex tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                return false;
                                            }
                                        }
                                        else
                                        {
                                            MessageBox.Show("Error : DatapointDirection tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            return false;
                                        }
                                    }
                                    //
                                    // test the XML file
                                    //
                                    if (reader2.EOF)
                                    {
                                        MessageBox.Show("Error : DatapointTypeCode tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                MessageBox.Show("Error : Property tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        }
                    }
                    //
                    // test the XML file
                    //
                    if (reader2.EOF && cntProperty == 0)
                    {
                        MessageBox.Show("Error : Property_Identifiers tag not found.", "Data extraction error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                uintPropertyAmount = cntProperty;
                //
                // close connection to the file and assess operability
                //
                if (reader != null)
                {
                    reader.Close();
                }
                else if (reader2 != null)
                {
                    reader2.Close();
                }
                else
                {
                    MessageBox.Show("Error : stream reader cannot be created.", "XML file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "XML file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // the readers are closed on every return, so the file is not held open
                if (reader != null)
                    reader.Close();
                if (reader2 != null)
                    reader2.Close();
            }
        }

        #endregion

        #region class attribute
        ///
        /// note : [0] = DPT(code).type (MSB); [1] = DPT(code).type (LSB); [2] = DP direction;
        /// [3] = PCO(Variable Index)(MSB); [4] = PCO(Variable Index)(LSB); [5] = PCO(Variable Type);
        /// [6] = PCO(Variable Conversion Rule); [7] = PCO(Variable Conversion Scale); [8] = KNX[Line+Group address)
        /// [9] = KNX[Z-field address)
        ///
        internal static byte[][] byteArray = new byte[Globals.BUFFER_LENGTH][];
        #endregion
    }
}
