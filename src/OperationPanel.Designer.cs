namespace LorviNo
{
    partial class OperationPanel
    {
        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperationPanel));
            this.skinGroupBox1 = new CCWin.SkinControl.SkinGroupBox();
            this.skinButton4 = new CCWin.SkinControl.SkinButton();
            this.UsingTime_Text = new CCWin.SkinControl.SkinLabel();
            this.ProductMsg_Text = new CCWin.SkinControl.SkinLabel();
            this.skinButton3 = new CCWin.SkinControl.SkinButton();
            this.OSDNote = new CCWin.SkinControl.SkinLabel();
            this.SHOPNote = new CCWin.SkinControl.SkinLabel();
            this.skinButton2 = new CCWin.SkinControl.SkinButton();
            this.skinLabel25 = new CCWin.SkinControl.SkinLabel();
            this.ResultStatus = new CCWin.SkinControl.SkinLabel();
            this.skinButton1 = new CCWin.SkinControl.SkinButton();
            this.ProjectIDNote = new CCWin.SkinControl.SkinLabel();
            this.SoftwareVersionNote = new CCWin.SkinControl.SkinLabel();
            this.ClientTypeNote = new CCWin.SkinControl.SkinLabel();
            this.skinLabel11 = new CCWin.SkinControl.SkinLabel();
            this.ProjectIDText = new CCWin.SkinControl.SkinLabel();
            this.WBPathText = new CCWin.SkinControl.SkinLabel();
            this.ChannelText = new CCWin.SkinControl.SkinLabel();
            this.BaudText = new CCWin.SkinControl.SkinLabel();
            this.OSDText = new CCWin.SkinControl.SkinLabel();
            this.OrderText = new CCWin.SkinControl.SkinLabel();
            this.SVText = new CCWin.SkinControl.SkinLabel();
            this.ClientTypeText = new CCWin.SkinControl.SkinLabel();
            this.SHOPText = new CCWin.SkinControl.SkinLabel();
            this.COMText = new CCWin.SkinControl.SkinLabel();
            this.skinLabel9 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel8 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel7 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel6 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel5 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel4 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel3 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel2 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel1 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel10 = new CCWin.SkinControl.SkinLabel();
            this.skinGroupBox2 = new CCWin.SkinControl.SkinGroupBox();
            this.m_readMGK = new CCWin.SkinControl.SkinLabel();
            this.m_checkMGK = new CCWin.SkinControl.SkinLabel();
            this.m_writeMGK = new CCWin.SkinControl.SkinLabel();
            this.MGKCount = new CCWin.SkinControl.SkinLabel();
            this.WriteMGK = new CCWin.SkinControl.SkinCheckBox();
            this.m_readattestation = new CCWin.SkinControl.SkinLabel();
            this.m_checkattestation = new CCWin.SkinControl.SkinLabel();
            this.m_writeattestation = new CCWin.SkinControl.SkinLabel();
            this.AttestationCount = new CCWin.SkinControl.SkinLabel();
            this.WriteAttestation = new CCWin.SkinControl.SkinCheckBox();
            this.m_readci = new CCWin.SkinControl.SkinLabel();
            this.m_readwidevine = new CCWin.SkinControl.SkinLabel();
            this.m_readwidi = new CCWin.SkinControl.SkinLabel();
            this.m_readesn = new CCWin.SkinControl.SkinLabel();
            this.m_readhdcp22 = new CCWin.SkinControl.SkinLabel();
            this.m_readhdcp = new CCWin.SkinControl.SkinLabel();
            this.m_readmac = new CCWin.SkinControl.SkinLabel();
            this.m_readdid = new CCWin.SkinControl.SkinLabel();
            this.m_checkci = new CCWin.SkinControl.SkinLabel();
            this.m_checkwidevine = new CCWin.SkinControl.SkinLabel();
            this.m_checkwidi = new CCWin.SkinControl.SkinLabel();
            this.m_checkesn = new CCWin.SkinControl.SkinLabel();
            this.m_checkhdcp22 = new CCWin.SkinControl.SkinLabel();
            this.m_checkhdcp = new CCWin.SkinControl.SkinLabel();
            this.m_checkmac = new CCWin.SkinControl.SkinLabel();
            this.m_checkdid = new CCWin.SkinControl.SkinLabel();
            this.m_writeci = new CCWin.SkinControl.SkinLabel();
            this.m_writewidevine = new CCWin.SkinControl.SkinLabel();
            this.m_writewidi = new CCWin.SkinControl.SkinLabel();
            this.m_writeesn = new CCWin.SkinControl.SkinLabel();
            this.m_writehdcp22 = new CCWin.SkinControl.SkinLabel();
            this.m_writehdcp = new CCWin.SkinControl.SkinLabel();
            this.m_writemac = new CCWin.SkinControl.SkinLabel();
            this.m_writedid = new CCWin.SkinControl.SkinLabel();
            this.CICount = new CCWin.SkinControl.SkinLabel();
            this.WideVineCount = new CCWin.SkinControl.SkinLabel();
            this.WidiCount = new CCWin.SkinControl.SkinLabel();
            this.ESNCount = new CCWin.SkinControl.SkinLabel();
            this.HDCP22Count = new CCWin.SkinControl.SkinLabel();
            this.HDCPCount = new CCWin.SkinControl.SkinLabel();
            this.MacCount = new CCWin.SkinControl.SkinLabel();
            this.DIDCount = new CCWin.SkinControl.SkinLabel();
            this.WriteCiplus = new CCWin.SkinControl.SkinCheckBox();
            this.WriteWidevine = new CCWin.SkinControl.SkinCheckBox();
            this.WriteWiDi = new CCWin.SkinControl.SkinCheckBox();
            this.WriteESN = new CCWin.SkinControl.SkinCheckBox();
            this.WriteHDCP22 = new CCWin.SkinControl.SkinCheckBox();
            this.WriteHDCP = new CCWin.SkinControl.SkinCheckBox();
            this.WriteMac = new CCWin.SkinControl.SkinCheckBox();
            this.WriteDID = new CCWin.SkinControl.SkinCheckBox();
            this.skinLabel16 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel15 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel14 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel13 = new CCWin.SkinControl.SkinLabel();
            this.skinLabel12 = new CCWin.SkinControl.SkinLabel();
            this.SNText = new CCWin.SkinControl.SkinWaterTextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.skinGroupBox1.SuspendLayout();
            this.skinGroupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // skinGroupBox1
            // 
            resources.ApplyResources(this.skinGroupBox1, "skinGroupBox1");
            this.skinGroupBox1.BackColor = System.Drawing.Color.Transparent;
            this.skinGroupBox1.BorderColor = System.Drawing.Color.White;
            this.skinGroupBox1.Controls.Add(this.skinButton4);
            this.skinGroupBox1.Controls.Add(this.UsingTime_Text);
            this.skinGroupBox1.Controls.Add(this.ProductMsg_Text);
            this.skinGroupBox1.Controls.Add(this.skinButton3);
            this.skinGroupBox1.Controls.Add(this.OSDNote);
            this.skinGroupBox1.Controls.Add(this.SHOPNote);
            this.skinGroupBox1.Controls.Add(this.skinButton2);
            this.skinGroupBox1.Controls.Add(this.skinLabel25);
            this.skinGroupBox1.Controls.Add(this.ResultStatus);
            this.skinGroupBox1.Controls.Add(this.skinButton1);
            this.skinGroupBox1.Controls.Add(this.ProjectIDNote);
            this.skinGroupBox1.Controls.Add(this.SoftwareVersionNote);
            this.skinGroupBox1.Controls.Add(this.ClientTypeNote);
            this.skinGroupBox1.Controls.Add(this.skinLabel11);
            this.skinGroupBox1.Controls.Add(this.ProjectIDText);
            this.skinGroupBox1.Controls.Add(this.WBPathText);
            this.skinGroupBox1.Controls.Add(this.ChannelText);
            this.skinGroupBox1.Controls.Add(this.BaudText);
            this.skinGroupBox1.Controls.Add(this.OSDText);
            this.skinGroupBox1.Controls.Add(this.OrderText);
            this.skinGroupBox1.Controls.Add(this.SVText);
            this.skinGroupBox1.Controls.Add(this.ClientTypeText);
            this.skinGroupBox1.Controls.Add(this.SHOPText);
            this.skinGroupBox1.Controls.Add(this.COMText);
            this.skinGroupBox1.Controls.Add(this.skinLabel9);
            this.skinGroupBox1.Controls.Add(this.skinLabel8);
            this.skinGroupBox1.Controls.Add(this.skinLabel7);
            this.skinGroupBox1.Controls.Add(this.skinLabel6);
            this.skinGroupBox1.Controls.Add(this.skinLabel5);
            this.skinGroupBox1.Controls.Add(this.skinLabel4);
            this.skinGroupBox1.Controls.Add(this.skinLabel3);
            this.skinGroupBox1.Controls.Add(this.skinLabel2);
            this.skinGroupBox1.Controls.Add(this.skinLabel1);
            this.skinGroupBox1.ForeColor = System.Drawing.Color.Black;
            this.skinGroupBox1.Name = "skinGroupBox1";
            this.skinGroupBox1.RectBackColor = System.Drawing.Color.White;
            this.skinGroupBox1.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.skinGroupBox1.TabStop = false;
            this.skinGroupBox1.TitleBorderColor = System.Drawing.Color.White;
            this.skinGroupBox1.TitleRectBackColor = System.Drawing.Color.White;
            this.skinGroupBox1.TitleRoundStyle = CCWin.SkinClass.RoundStyle.All;
            // 
            // skinButton4
            // 
            this.skinButton4.BackColor = System.Drawing.Color.Transparent;
            this.skinButton4.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.skinButton4.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton4.DownBack = null;
            resources.ApplyResources(this.skinButton4, "skinButton4");
            this.skinButton4.MouseBack = null;
            this.skinButton4.Name = "skinButton4";
            this.skinButton4.NormlBack = null;
            this.skinButton4.UseVisualStyleBackColor = false;
            this.skinButton4.Click += new System.EventHandler(this.skinButton4_Click);
            // 
            // UsingTime_Text
            // 
            resources.ApplyResources(this.UsingTime_Text, "UsingTime_Text");
            this.UsingTime_Text.BackColor = System.Drawing.Color.Transparent;
            this.UsingTime_Text.BorderColor = System.Drawing.Color.White;
            this.UsingTime_Text.Name = "UsingTime_Text";
            // 
            // ProductMsg_Text
            // 
            resources.ApplyResources(this.ProductMsg_Text, "ProductMsg_Text");
            this.ProductMsg_Text.BackColor = System.Drawing.Color.Transparent;
            this.ProductMsg_Text.BorderColor = System.Drawing.Color.White;
            this.ProductMsg_Text.Name = "ProductMsg_Text";
            // 
            // skinButton3
            // 
            this.skinButton3.BackColor = System.Drawing.Color.Transparent;
            this.skinButton3.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.skinButton3.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton3.DownBack = null;
            resources.ApplyResources(this.skinButton3, "skinButton3");
            this.skinButton3.MouseBack = null;
            this.skinButton3.Name = "skinButton3";
            this.skinButton3.NormlBack = null;
            this.skinButton3.UseVisualStyleBackColor = false;
            this.skinButton3.Click += new System.EventHandler(this.skinButton3_Click);
            // 
            // OSDNote
            // 
            this.OSDNote.BackColor = System.Drawing.Color.Transparent;
            this.OSDNote.BorderColor = System.Drawing.Color.White;
            resources.ApplyResources(this.OSDNote, "OSDNote");
            this.OSDNote.ForeColor = System.Drawing.Color.Black;
            this.OSDNote.Name = "OSDNote";
            // 
            // SHOPNote
            // 
            this.SHOPNote.BackColor = System.Drawing.Color.Transparent;
            this.SHOPNote.BorderColor = System.Drawing.Color.White;
            resources.ApplyResources(this.SHOPNote, "SHOPNote");
            this.SHOPNote.ForeColor = System.Drawing.Color.Black;
            this.SHOPNote.Name = "SHOPNote";
            // 
            // skinButton2
            // 
            this.skinButton2.BackColor = System.Drawing.Color.Transparent;
            this.skinButton2.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.skinButton2.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton2.DownBack = null;
            resources.ApplyResources(this.skinButton2, "skinButton2");
            this.skinButton2.MouseBack = null;
            this.skinButton2.Name = "skinButton2";
            this.skinButton2.NormlBack = null;
            this.skinButton2.UseVisualStyleBackColor = false;
            this.skinButton2.Click += new System.EventHandler(this.skinButton2_Click);
            // 
            // skinLabel25
            // 
            resources.ApplyResources(this.skinLabel25, "skinLabel25");
            this.skinLabel25.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel25.BorderColor = System.Drawing.Color.White;
            this.skinLabel25.Name = "skinLabel25";
            // 
            // ResultStatus
            // 
            resources.ApplyResources(this.ResultStatus, "ResultStatus");
            this.ResultStatus.BackColor = System.Drawing.Color.Transparent;
            this.ResultStatus.BorderColor = System.Drawing.Color.White;
            this.ResultStatus.Name = "ResultStatus";
            // 
            // skinButton1
            // 
            this.skinButton1.BackColor = System.Drawing.Color.Transparent;
            this.skinButton1.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.skinButton1.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton1.DownBack = null;
            resources.ApplyResources(this.skinButton1, "skinButton1");
            this.skinButton1.MouseBack = null;
            this.skinButton1.Name = "skinButton1";
            this.skinButton1.NormlBack = null;
            this.skinButton1.UseVisualStyleBackColor = false;
            this.skinButton1.Click += new System.EventHandler(this.skinButton1_Click);
            // 
            // ProjectIDNote
            // 
            resources.ApplyResources(this.ProjectIDNote, "ProjectIDNote");
            this.ProjectIDNote.BackColor = System.Drawing.Color.Transparent;
            this.ProjectIDNote.BorderColor = System.Drawing.Color.White;
            this.ProjectIDNote.ForeColor = System.Drawing.Color.Black;
            this.ProjectIDNote.Name = "ProjectIDNote";
            // 
            // SoftwareVersionNote
            // 
            resources.ApplyResources(this.SoftwareVersionNote, "SoftwareVersionNote");
            this.SoftwareVersionNote.BackColor = System.Drawing.Color.Transparent;
            this.SoftwareVersionNote.BorderColor = System.Drawing.Color.White;
            this.SoftwareVersionNote.ForeColor = System.Drawing.Color.Black;
            this.SoftwareVersionNote.Name = "SoftwareVersionNote";
            // 
            // ClientTypeNote
            // 
            resources.ApplyResources(this.ClientTypeNote, "ClientTypeNote");
            this.ClientTypeNote.BackColor = System.Drawing.Color.Transparent;
            this.ClientTypeNote.BorderColor = System.Drawing.Color.White;
            this.ClientTypeNote.ForeColor = System.Drawing.Color.Black;
            this.ClientTypeNote.Name = "ClientTypeNote";
            // 
            // skinLabel11
            // 
            resources.ApplyResources(this.skinLabel11, "skinLabel11");
            this.skinLabel11.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel11.BorderColor = System.Drawing.Color.White;
            this.skinLabel11.Name = "skinLabel11";
            // 
            // ProjectIDText
            // 
            resources.ApplyResources(this.ProjectIDText, "ProjectIDText");
            this.ProjectIDText.BackColor = System.Drawing.Color.Transparent;
            this.ProjectIDText.BorderColor = System.Drawing.Color.White;
            this.ProjectIDText.Name = "ProjectIDText";
            // 
            // WBPathText
            // 
            resources.ApplyResources(this.WBPathText, "WBPathText");
            this.WBPathText.BackColor = System.Drawing.Color.Transparent;
            this.WBPathText.BorderColor = System.Drawing.Color.White;
            this.WBPathText.ForeColor = System.Drawing.Color.Black;
            this.WBPathText.Name = "WBPathText";
            // 
            // ChannelText
            // 
            resources.ApplyResources(this.ChannelText, "ChannelText");
            this.ChannelText.BackColor = System.Drawing.Color.Transparent;
            this.ChannelText.BorderColor = System.Drawing.Color.White;
            this.ChannelText.ForeColor = System.Drawing.Color.Black;
            this.ChannelText.Name = "ChannelText";
            // 
            // BaudText
            // 
            resources.ApplyResources(this.BaudText, "BaudText");
            this.BaudText.BackColor = System.Drawing.Color.Transparent;
            this.BaudText.BorderColor = System.Drawing.Color.White;
            this.BaudText.ForeColor = System.Drawing.Color.Black;
            this.BaudText.Name = "BaudText";
            // 
            // OSDText
            // 
            resources.ApplyResources(this.OSDText, "OSDText");
            this.OSDText.BackColor = System.Drawing.Color.Transparent;
            this.OSDText.BorderColor = System.Drawing.Color.White;
            this.OSDText.ForeColor = System.Drawing.Color.Black;
            this.OSDText.Name = "OSDText";
            // 
            // OrderText
            // 
            resources.ApplyResources(this.OrderText, "OrderText");
            this.OrderText.BackColor = System.Drawing.Color.Transparent;
            this.OrderText.BorderColor = System.Drawing.Color.White;
            this.OrderText.ForeColor = System.Drawing.Color.Black;
            this.OrderText.Name = "OrderText";
            this.OrderText.MouseEnter += new System.EventHandler(this.OrderText_MouseEnter);
            // 
            // SVText
            // 
            resources.ApplyResources(this.SVText, "SVText");
            this.SVText.BackColor = System.Drawing.Color.Transparent;
            this.SVText.BorderColor = System.Drawing.Color.White;
            this.SVText.ForeColor = System.Drawing.Color.Black;
            this.SVText.Name = "SVText";
            // 
            // ClientTypeText
            // 
            resources.ApplyResources(this.ClientTypeText, "ClientTypeText");
            this.ClientTypeText.BackColor = System.Drawing.Color.Transparent;
            this.ClientTypeText.BorderColor = System.Drawing.Color.White;
            this.ClientTypeText.ForeColor = System.Drawing.Color.Black;
            this.ClientTypeText.Name = "ClientTypeText";
            // 
            // SHOPText
            // 
            resources.ApplyResources(this.SHOPText, "SHOPText");
            this.SHOPText.BackColor = System.Drawing.Color.Transparent;
            this.SHOPText.BorderColor = System.Drawing.Color.White;
            this.SHOPText.ForeColor = System.Drawing.Color.Black;
            this.SHOPText.Name = "SHOPText";
            // 
            // COMText
            // 
            resources.ApplyResources(this.COMText, "COMText");
            this.COMText.BackColor = System.Drawing.Color.Transparent;
            this.COMText.BorderColor = System.Drawing.Color.White;
            this.COMText.ForeColor = System.Drawing.Color.Black;
            this.COMText.Name = "COMText";
            // 
            // skinLabel9
            // 
            resources.ApplyResources(this.skinLabel9, "skinLabel9");
            this.skinLabel9.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel9.BorderColor = System.Drawing.Color.White;
            this.skinLabel9.Name = "skinLabel9";
            // 
            // skinLabel8
            // 
            resources.ApplyResources(this.skinLabel8, "skinLabel8");
            this.skinLabel8.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel8.BorderColor = System.Drawing.Color.White;
            this.skinLabel8.Name = "skinLabel8";
            // 
            // skinLabel7
            // 
            resources.ApplyResources(this.skinLabel7, "skinLabel7");
            this.skinLabel7.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel7.BorderColor = System.Drawing.Color.White;
            this.skinLabel7.Name = "skinLabel7";
            // 
            // skinLabel6
            // 
            resources.ApplyResources(this.skinLabel6, "skinLabel6");
            this.skinLabel6.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel6.BorderColor = System.Drawing.Color.White;
            this.skinLabel6.Name = "skinLabel6";
            // 
            // skinLabel5
            // 
            resources.ApplyResources(this.skinLabel5, "skinLabel5");
            this.skinLabel5.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel5.BorderColor = System.Drawing.Color.White;
            this.skinLabel5.Name = "skinLabel5";
            // 
            // skinLabel4
            // 
            resources.ApplyResources(this.skinLabel4, "skinLabel4");
            this.skinLabel4.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel4.BorderColor = System.Drawing.Color.White;
            this.skinLabel4.Name = "skinLabel4";
            // 
            // skinLabel3
            // 
            resources.ApplyResources(this.skinLabel3, "skinLabel3");
            this.skinLabel3.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel3.BorderColor = System.Drawing.Color.White;
            this.skinLabel3.Name = "skinLabel3";
            // 
            // skinLabel2
            // 
            resources.ApplyResources(this.skinLabel2, "skinLabel2");
            this.skinLabel2.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel2.BorderColor = System.Drawing.Color.White;
            this.skinLabel2.Name = "skinLabel2";
            // 
            // skinLabel1
            // 
            resources.ApplyResources(this.skinLabel1, "skinLabel1");
            this.skinLabel1.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel1.BorderColor = System.Drawing.Color.White;
            this.skinLabel1.ForeColor = System.Drawing.Color.Black;
            this.skinLabel1.Name = "skinLabel1";
            // 
            // skinLabel10
            // 
            resources.ApplyResources(this.skinLabel10, "skinLabel10");
            this.skinLabel10.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel10.BorderColor = System.Drawing.Color.White;
            this.skinLabel10.Name = "skinLabel10";
            // 
            // skinGroupBox2
            // 
            this.skinGroupBox2.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            resources.ApplyResources(this.skinGroupBox2, "skinGroupBox2");
            this.skinGroupBox2.BackColor = System.Drawing.Color.Transparent;
            this.skinGroupBox2.BorderColor = System.Drawing.Color.White;
            this.skinGroupBox2.Controls.Add(this.m_readMGK);
            this.skinGroupBox2.Controls.Add(this.m_checkMGK);
            this.skinGroupBox2.Controls.Add(this.m_writeMGK);
            this.skinGroupBox2.Controls.Add(this.MGKCount);
            this.skinGroupBox2.Controls.Add(this.WriteMGK);
            this.skinGroupBox2.Controls.Add(this.m_readattestation);
            this.skinGroupBox2.Controls.Add(this.m_checkattestation);
            this.skinGroupBox2.Controls.Add(this.m_writeattestation);
            this.skinGroupBox2.Controls.Add(this.AttestationCount);
            this.skinGroupBox2.Controls.Add(this.WriteAttestation);
            this.skinGroupBox2.Controls.Add(this.m_readci);
            this.skinGroupBox2.Controls.Add(this.m_readwidevine);
            this.skinGroupBox2.Controls.Add(this.m_readwidi);
            this.skinGroupBox2.Controls.Add(this.m_readesn);
            this.skinGroupBox2.Controls.Add(this.m_readhdcp22);
            this.skinGroupBox2.Controls.Add(this.m_readhdcp);
            this.skinGroupBox2.Controls.Add(this.m_readmac);
            this.skinGroupBox2.Controls.Add(this.m_readdid);
            this.skinGroupBox2.Controls.Add(this.m_checkci);
            this.skinGroupBox2.Controls.Add(this.m_checkwidevine);
            this.skinGroupBox2.Controls.Add(this.m_checkwidi);
            this.skinGroupBox2.Controls.Add(this.m_checkesn);
            this.skinGroupBox2.Controls.Add(this.m_checkhdcp22);
            this.skinGroupBox2.Controls.Add(this.m_checkhdcp);
            this.skinGroupBox2.Controls.Add(this.m_checkmac);
            this.skinGroupBox2.Controls.Add(this.m_checkdid);
            this.skinGroupBox2.Controls.Add(this.m_writeci);
            this.skinGroupBox2.Controls.Add(this.m_writewidevine);
            this.skinGroupBox2.Controls.Add(this.m_writewidi);
            this.skinGroupBox2.Controls.Add(this.m_writeesn);
            this.skinGroupBox2.Controls.Add(this.m_writehdcp22);
            this.skinGroupBox2.Controls.Add(this.m_writehdcp);
            this.skinGroupBox2.Controls.Add(this.m_writemac);
            this.skinGroupBox2.Controls.Add(this.m_writedid);
            this.skinGroupBox2.Controls.Add(this.CICount);
            this.skinGroupBox2.Controls.Add(this.WideVineCount);
            this.skinGroupBox2.Controls.Add(this.WidiCount);
            this.skinGroupBox2.Controls.Add(this.ESNCount);
            this.skinGroupBox2.Controls.Add(this.HDCP22Count);
            this.skinGroupBox2.Controls.Add(this.HDCPCount);
            this.skinGroupBox2.Controls.Add(this.MacCount);
            this.skinGroupBox2.Controls.Add(this.DIDCount);
            this.skinGroupBox2.Controls.Add(this.WriteCiplus);
            this.skinGroupBox2.Controls.Add(this.WriteWidevine);
            this.skinGroupBox2.Controls.Add(this.WriteWiDi);
            this.skinGroupBox2.Controls.Add(this.WriteESN);
            this.skinGroupBox2.Controls.Add(this.WriteHDCP22);
            this.skinGroupBox2.Controls.Add(this.WriteHDCP);
            this.skinGroupBox2.Controls.Add(this.WriteMac);
            this.skinGroupBox2.Controls.Add(this.WriteDID);
            this.skinGroupBox2.Controls.Add(this.skinLabel16);
            this.skinGroupBox2.Controls.Add(this.skinLabel15);
            this.skinGroupBox2.Controls.Add(this.skinLabel14);
            this.skinGroupBox2.Controls.Add(this.skinLabel13);
            this.skinGroupBox2.Controls.Add(this.skinLabel12);
            this.skinGroupBox2.ForeColor = System.Drawing.Color.Black;
            this.skinGroupBox2.Name = "skinGroupBox2";
            this.skinGroupBox2.RectBackColor = System.Drawing.Color.White;
            this.skinGroupBox2.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.skinGroupBox2.TabStop = false;
            this.skinGroupBox2.TitleBorderColor = System.Drawing.Color.White;
            this.skinGroupBox2.TitleRectBackColor = System.Drawing.Color.White;
            this.skinGroupBox2.TitleRoundStyle = CCWin.SkinClass.RoundStyle.All;
            // 
            // m_readMGK
            // 
            resources.ApplyResources(this.m_readMGK, "m_readMGK");
            this.m_readMGK.BackColor = System.Drawing.Color.Transparent;
            this.m_readMGK.BorderColor = System.Drawing.Color.White;
            this.m_readMGK.Name = "m_readMGK";
            // 
            // m_checkMGK
            // 
            resources.ApplyResources(this.m_checkMGK, "m_checkMGK");
            this.m_checkMGK.BackColor = System.Drawing.Color.Transparent;
            this.m_checkMGK.BorderColor = System.Drawing.Color.White;
            this.m_checkMGK.Name = "m_checkMGK";
            // 
            // m_writeMGK
            // 
            resources.ApplyResources(this.m_writeMGK, "m_writeMGK");
            this.m_writeMGK.BackColor = System.Drawing.Color.Transparent;
            this.m_writeMGK.BorderColor = System.Drawing.Color.White;
            this.m_writeMGK.Name = "m_writeMGK";
            // 
            // MGKCount
            // 
            resources.ApplyResources(this.MGKCount, "MGKCount");
            this.MGKCount.BackColor = System.Drawing.Color.Transparent;
            this.MGKCount.BorderColor = System.Drawing.Color.White;
            this.MGKCount.Name = "MGKCount";
            // 
            // WriteMGK
            // 
            resources.ApplyResources(this.WriteMGK, "WriteMGK");
            this.WriteMGK.BackColor = System.Drawing.Color.Transparent;
            this.WriteMGK.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteMGK.DownBack = null;
            this.WriteMGK.MouseBack = null;
            this.WriteMGK.Name = "WriteMGK";
            this.WriteMGK.NormlBack = null;
            this.WriteMGK.SelectedDownBack = null;
            this.WriteMGK.SelectedMouseBack = null;
            this.WriteMGK.SelectedNormlBack = null;
            this.WriteMGK.UseVisualStyleBackColor = false;
            // 
            // m_readattestation
            // 
            resources.ApplyResources(this.m_readattestation, "m_readattestation");
            this.m_readattestation.BackColor = System.Drawing.Color.Transparent;
            this.m_readattestation.BorderColor = System.Drawing.Color.White;
            this.m_readattestation.Name = "m_readattestation";
            // 
            // m_checkattestation
            // 
            resources.ApplyResources(this.m_checkattestation, "m_checkattestation");
            this.m_checkattestation.BackColor = System.Drawing.Color.Transparent;
            this.m_checkattestation.BorderColor = System.Drawing.Color.White;
            this.m_checkattestation.Name = "m_checkattestation";
            // 
            // m_writeattestation
            // 
            resources.ApplyResources(this.m_writeattestation, "m_writeattestation");
            this.m_writeattestation.BackColor = System.Drawing.Color.Transparent;
            this.m_writeattestation.BorderColor = System.Drawing.Color.White;
            this.m_writeattestation.Name = "m_writeattestation";
            // 
            // AttestationCount
            // 
            resources.ApplyResources(this.AttestationCount, "AttestationCount");
            this.AttestationCount.BackColor = System.Drawing.Color.Transparent;
            this.AttestationCount.BorderColor = System.Drawing.Color.White;
            this.AttestationCount.Name = "AttestationCount";
            // 
            // WriteAttestation
            // 
            resources.ApplyResources(this.WriteAttestation, "WriteAttestation");
            this.WriteAttestation.BackColor = System.Drawing.Color.Transparent;
            this.WriteAttestation.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteAttestation.DownBack = null;
            this.WriteAttestation.MouseBack = null;
            this.WriteAttestation.Name = "WriteAttestation";
            this.WriteAttestation.NormlBack = null;
            this.WriteAttestation.SelectedDownBack = null;
            this.WriteAttestation.SelectedMouseBack = null;
            this.WriteAttestation.SelectedNormlBack = null;
            this.WriteAttestation.UseVisualStyleBackColor = false;
            // 
            // m_readci
            // 
            resources.ApplyResources(this.m_readci, "m_readci");
            this.m_readci.BackColor = System.Drawing.Color.Transparent;
            this.m_readci.BorderColor = System.Drawing.Color.White;
            this.m_readci.Name = "m_readci";
            // 
            // m_readwidevine
            // 
            resources.ApplyResources(this.m_readwidevine, "m_readwidevine");
            this.m_readwidevine.BackColor = System.Drawing.Color.Transparent;
            this.m_readwidevine.BorderColor = System.Drawing.Color.White;
            this.m_readwidevine.Name = "m_readwidevine";
            // 
            // m_readwidi
            // 
            resources.ApplyResources(this.m_readwidi, "m_readwidi");
            this.m_readwidi.BackColor = System.Drawing.Color.Transparent;
            this.m_readwidi.BorderColor = System.Drawing.Color.White;
            this.m_readwidi.Name = "m_readwidi";
            // 
            // m_readesn
            // 
            resources.ApplyResources(this.m_readesn, "m_readesn");
            this.m_readesn.BackColor = System.Drawing.Color.Transparent;
            this.m_readesn.BorderColor = System.Drawing.Color.White;
            this.m_readesn.Name = "m_readesn";
            // 
            // m_readhdcp22
            // 
            resources.ApplyResources(this.m_readhdcp22, "m_readhdcp22");
            this.m_readhdcp22.BackColor = System.Drawing.Color.Transparent;
            this.m_readhdcp22.BorderColor = System.Drawing.Color.White;
            this.m_readhdcp22.Name = "m_readhdcp22";
            // 
            // m_readhdcp
            // 
            resources.ApplyResources(this.m_readhdcp, "m_readhdcp");
            this.m_readhdcp.BackColor = System.Drawing.Color.Transparent;
            this.m_readhdcp.BorderColor = System.Drawing.Color.White;
            this.m_readhdcp.Name = "m_readhdcp";
            // 
            // m_readmac
            // 
            resources.ApplyResources(this.m_readmac, "m_readmac");
            this.m_readmac.BackColor = System.Drawing.Color.Transparent;
            this.m_readmac.BorderColor = System.Drawing.Color.White;
            this.m_readmac.Name = "m_readmac";
            // 
            // m_readdid
            // 
            resources.ApplyResources(this.m_readdid, "m_readdid");
            this.m_readdid.BackColor = System.Drawing.Color.Transparent;
            this.m_readdid.BorderColor = System.Drawing.Color.White;
            this.m_readdid.Name = "m_readdid";
            // 
            // m_checkci
            // 
            resources.ApplyResources(this.m_checkci, "m_checkci");
            this.m_checkci.BackColor = System.Drawing.Color.Transparent;
            this.m_checkci.BorderColor = System.Drawing.Color.White;
            this.m_checkci.Name = "m_checkci";
            // 
            // m_checkwidevine
            // 
            resources.ApplyResources(this.m_checkwidevine, "m_checkwidevine");
            this.m_checkwidevine.BackColor = System.Drawing.Color.Transparent;
            this.m_checkwidevine.BorderColor = System.Drawing.Color.White;
            this.m_checkwidevine.Name = "m_checkwidevine";
            // 
            // m_checkwidi
            // 
            resources.ApplyResources(this.m_checkwidi, "m_checkwidi");
            this.m_checkwidi.BackColor = System.Drawing.Color.Transparent;
            this.m_checkwidi.BorderColor = System.Drawing.Color.White;
            this.m_checkwidi.Name = "m_checkwidi";
            // 
            // m_checkesn
            // 
            resources.ApplyResources(this.m_checkesn, "m_checkesn");
            this.m_checkesn.BackColor = System.Drawing.Color.Transparent;
            this.m_checkesn.BorderColor = System.Drawing.Color.White;
            this.m_checkesn.Name = "m_checkesn";
            // 
            // m_checkhdcp22
            // 
            resources.ApplyResources(this.m_checkhdcp22, "m_checkhdcp22");
            this.m_checkhdcp22.BackColor = System.Drawing.Color.Transparent;
            this.m_checkhdcp22.BorderColor = System.Drawing.Color.White;
            this.m_checkhdcp22.Name = "m_checkhdcp22";
            // 
            // m_checkhdcp
            // 
            resources.ApplyResources(this.m_checkhdcp, "m_checkhdcp");
            this.m_checkhdcp.BackColor = System.Drawing.Color.Transparent;
            this.m_checkhdcp.BorderColor = System.Drawing.Color.White;
            this.m_checkhdcp.Name = "m_checkhdcp";
            // 
            // m_checkmac
            // 
            resources.ApplyResources(this.m_checkmac, "m_checkmac");
            this.m_checkmac.BackColor = System.Drawing.Color.Transparent;
            this.m_checkmac.BorderColor = System.Drawing.Color.White;
            this.m_checkmac.Name = "m_checkmac";
            // 
            // m_checkdid
            // 
            resources.ApplyResources(this.m_checkdid, "m_checkdid");
            this.m_checkdid.BackColor = System.Drawing.Color.Transparent;
            this.m_checkdid.BorderColor = System.Drawing.Color.White;
            this.m_checkdid.Name = "m_checkdid";
            // 
            // m_writeci
            // 
            resources.ApplyResources(this.m_writeci, "m_writeci");
            this.m_writeci.BackColor = System.Drawing.Color.Transparent;
            this.m_writeci.BorderColor = System.Drawing.Color.White;
            this.m_writeci.Name = "m_writeci";
            // 
            // m_writewidevine
            // 
            resources.ApplyResources(this.m_writewidevine, "m_writewidevine");
            this.m_writewidevine.BackColor = System.Drawing.Color.Transparent;
            this.m_writewidevine.BorderColor = System.Drawing.Color.White;
            this.m_writewidevine.Name = "m_writewidevine";
            // 
            // m_writewidi
            // 
            resources.ApplyResources(this.m_writewidi, "m_writewidi");
            this.m_writewidi.BackColor = System.Drawing.Color.Transparent;
            this.m_writewidi.BorderColor = System.Drawing.Color.White;
            this.m_writewidi.Name = "m_writewidi";
            // 
            // m_writeesn
            // 
            resources.ApplyResources(this.m_writeesn, "m_writeesn");
            this.m_writeesn.BackColor = System.Drawing.Color.Transparent;
            this.m_writeesn.BorderColor = System.Drawing.Color.White;
            this.m_writeesn.Name = "m_writeesn";
            // 
            // m_writehdcp22
            // 
            resources.ApplyResources(this.m_writehdcp22, "m_writehdcp22");
            this.m_writehdcp22.BackColor = System.Drawing.Color.Transparent;
            this.m_writehdcp22.BorderColor = System.Drawing.Color.White;
            this.m_writehdcp22.Name = "m_writehdcp22";
            // 
            // m_writehdcp
            // 
            resources.ApplyResources(this.m_writehdcp, "m_writehdcp");
            this.m_writehdcp.BackColor = System.Drawing.Color.Transparent;
            this.m_writehdcp.BorderColor = System.Drawing.Color.White;
            this.m_writehdcp.Name = "m_writehdcp";
            // 
            // m_writemac
            // 
            resources.ApplyResources(this.m_writemac, "m_writemac");
            this.m_writemac.BackColor = System.Drawing.Color.Transparent;
            this.m_writemac.BorderColor = System.Drawing.Color.White;
            this.m_writemac.Name = "m_writemac";
            // 
            // m_writedid
            // 
            resources.ApplyResources(this.m_writedid, "m_writedid");
            this.m_writedid.BackColor = System.Drawing.Color.Transparent;
            this.m_writedid.BorderColor = System.Drawing.Color.White;
            this.m_writedid.Name = "m_writedid";
            // 
            // CICount
            // 
            resources.ApplyResources(this.CICount, "CICount");
            this.CICount.BackColor = System.Drawing.Color.Transparent;
            this.CICount.BorderColor = System.Drawing.Color.White;
            this.CICount.Name = "CICount";
            // 
            // WideVineCount
            // 
            resources.ApplyResources(this.WideVineCount, "WideVineCount");
            this.WideVineCount.BackColor = System.Drawing.Color.Transparent;
            this.WideVineCount.BorderColor = System.Drawing.Color.White;
            this.WideVineCount.Name = "WideVineCount";
            // 
            // WidiCount
            // 
            resources.ApplyResources(this.WidiCount, "WidiCount");
            this.WidiCount.BackColor = System.Drawing.Color.Transparent;
            this.WidiCount.BorderColor = System.Drawing.Color.White;
            this.WidiCount.Name = "WidiCount";
            // 
            // ESNCount
            // 
            resources.ApplyResources(this.ESNCount, "ESNCount");
            this.ESNCount.BackColor = System.Drawing.Color.Transparent;
            this.ESNCount.BorderColor = System.Drawing.Color.White;
            this.ESNCount.Name = "ESNCount";
            // 
            // HDCP22Count
            // 
            resources.ApplyResources(this.HDCP22Count, "HDCP22Count");
            this.HDCP22Count.BackColor = System.Drawing.Color.Transparent;
            this.HDCP22Count.BorderColor = System.Drawing.Color.White;
            this.HDCP22Count.Name = "HDCP22Count";
            // 
            // HDCPCount
            // 
            resources.ApplyResources(this.HDCPCount, "HDCPCount");
            this.HDCPCount.BackColor = System.Drawing.Color.Transparent;
            this.HDCPCount.BorderColor = System.Drawing.Color.White;
            this.HDCPCount.Name = "HDCPCount";
            // 
            // MacCount
            // 
            resources.ApplyResources(this.MacCount, "MacCount");
            this.MacCount.BackColor = System.Drawing.Color.Transparent;
            this.MacCount.BorderColor = System.Drawing.Color.White;
            this.MacCount.Name = "MacCount";
            // 
            // DIDCount
            // 
            resources.ApplyResources(this.DIDCount, "DIDCount");
            this.DIDCount.BackColor = System.Drawing.Color.Transparent;
            this.DIDCount.BorderColor = System.Drawing.Color.White;
            this.DIDCount.Name = "DIDCount";
            // 
            // WriteCiplus
            // 
            resources.ApplyResources(this.WriteCiplus, "WriteCiplus");
            this.WriteCiplus.BackColor = System.Drawing.Color.Transparent;
            this.WriteCiplus.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteCiplus.DownBack = null;
            this.WriteCiplus.MouseBack = null;
            this.WriteCiplus.Name = "WriteCiplus";
            this.WriteCiplus.NormlBack = null;
            this.WriteCiplus.SelectedDownBack = null;
            this.WriteCiplus.SelectedMouseBack = null;
            this.WriteCiplus.SelectedNormlBack = null;
            this.WriteCiplus.UseVisualStyleBackColor = false;
            // 
            // WriteWidevine
            // 
            resources.ApplyResources(this.WriteWidevine, "WriteWidevine");
            this.WriteWidevine.BackColor = System.Drawing.Color.Transparent;
            this.WriteWidevine.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteWidevine.DownBack = null;
            this.WriteWidevine.MouseBack = null;
            this.WriteWidevine.Name = "WriteWidevine";
            this.WriteWidevine.NormlBack = null;
            this.WriteWidevine.SelectedDownBack = null;
            this.WriteWidevine.SelectedMouseBack = null;
            this.WriteWidevine.SelectedNormlBack = null;
            this.WriteWidevine.UseVisualStyleBackColor = false;
            // 
            // WriteWiDi
            // 
            resources.ApplyResources(this.WriteWiDi, "WriteWiDi");
            this.WriteWiDi.BackColor = System.Drawing.Color.Transparent;
            this.WriteWiDi.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteWiDi.DownBack = null;
            this.WriteWiDi.MouseBack = null;
            this.WriteWiDi.Name = "WriteWiDi";
            this.WriteWiDi.NormlBack = null;
            this.WriteWiDi.SelectedDownBack = null;
            this.WriteWiDi.SelectedMouseBack = null;
            this.WriteWiDi.SelectedNormlBack = null;
            this.WriteWiDi.UseVisualStyleBackColor = false;
            // 
            // WriteESN
            // 
            resources.ApplyResources(this.WriteESN, "WriteESN");
            this.WriteESN.BackColor = System.Drawing.Color.Transparent;
            this.WriteESN.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteESN.DownBack = null;
            this.WriteESN.MouseBack = null;
            this.WriteESN.Name = "WriteESN";
            this.WriteESN.NormlBack = null;
            this.WriteESN.SelectedDownBack = null;
            this.WriteESN.SelectedMouseBack = null;
            this.WriteESN.SelectedNormlBack = null;
            this.WriteESN.UseVisualStyleBackColor = false;
            // 
            // WriteHDCP22
            // 
            resources.ApplyResources(this.WriteHDCP22, "WriteHDCP22");
            this.WriteHDCP22.BackColor = System.Drawing.Color.Transparent;
            this.WriteHDCP22.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteHDCP22.DownBack = null;
            this.WriteHDCP22.MouseBack = null;
            this.WriteHDCP22.Name = "WriteHDCP22";
            this.WriteHDCP22.NormlBack = null;
            this.WriteHDCP22.SelectedDownBack = null;
            this.WriteHDCP22.SelectedMouseBack = null;
            this.WriteHDCP22.SelectedNormlBack = null;
            this.WriteHDCP22.UseVisualStyleBackColor = false;
            // 
            // WriteHDCP
            // 
            resources.ApplyResources(this.WriteHDCP, "WriteHDCP");
            this.WriteHDCP.BackColor = System.Drawing.Color.Transparent;
            this.WriteHDCP.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteHDCP.DownBack = null;
            this.WriteHDCP.MouseBack = null;
            this.WriteHDCP.Name = "WriteHDCP";
            this.WriteHDCP.NormlBack = null;
            this.WriteHDCP.SelectedDownBack = null;
            this.WriteHDCP.SelectedMouseBack = null;
            this.WriteHDCP.SelectedNormlBack = null;
            this.WriteHDCP.UseVisualStyleBackColor = false;
            // 
            // WriteMac
            // 
            resources.ApplyResources(this.WriteMac, "WriteMac");
            this.WriteMac.BackColor = System.Drawing.Color.Transparent;
            this.WriteMac.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteMac.DownBack = null;
            this.WriteMac.MouseBack = null;
            this.WriteMac.Name = "WriteMac";
            this.WriteMac.NormlBack = null;
            this.WriteMac.SelectedDownBack = null;
            this.WriteMac.SelectedMouseBack = null;
            this.WriteMac.SelectedNormlBack = null;
            this.WriteMac.UseVisualStyleBackColor = false;
            // 
            // WriteDID
            // 
            resources.ApplyResources(this.WriteDID, "WriteDID");
            this.WriteDID.BackColor = System.Drawing.Color.Transparent;
            this.WriteDID.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.WriteDID.DownBack = null;
            this.WriteDID.MouseBack = null;
            this.WriteDID.Name = "WriteDID";
            this.WriteDID.NormlBack = null;
            this.WriteDID.SelectedDownBack = null;
            this.WriteDID.SelectedMouseBack = null;
            this.WriteDID.SelectedNormlBack = null;
            this.WriteDID.UseVisualStyleBackColor = false;
            // 
            // skinLabel16
            // 
            resources.ApplyResources(this.skinLabel16, "skinLabel16");
            this.skinLabel16.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel16.BorderColor = System.Drawing.Color.White;
            this.skinLabel16.Name = "skinLabel16";
            // 
            // skinLabel15
            // 
            resources.ApplyResources(this.skinLabel15, "skinLabel15");
            this.skinLabel15.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel15.BorderColor = System.Drawing.Color.White;
            this.skinLabel15.Name = "skinLabel15";
            // 
            // skinLabel14
            // 
            resources.ApplyResources(this.skinLabel14, "skinLabel14");
            this.skinLabel14.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel14.BorderColor = System.Drawing.Color.White;
            this.skinLabel14.Name = "skinLabel14";
            // 
            // skinLabel13
            // 
            resources.ApplyResources(this.skinLabel13, "skinLabel13");
            this.skinLabel13.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel13.BorderColor = System.Drawing.Color.White;
            this.skinLabel13.Name = "skinLabel13";
            // 
            // skinLabel12
            // 
            resources.ApplyResources(this.skinLabel12, "skinLabel12");
            this.skinLabel12.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel12.BorderColor = System.Drawing.Color.White;
            this.skinLabel12.Name = "skinLabel12";
            // 
            // SNText
            // 
            resources.ApplyResources(this.SNText, "SNText");
            this.SNText.Name = "SNText";
            this.SNText.WaterColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this.SNText.WaterText = "";
            this.SNText.DoubleClick += new System.EventHandler(this.SNText_DoubleClick);
            this.SNText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SNText_KeyDown);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // OperationPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.CanResize = false;
            this.CaptionBackColorBottom = System.Drawing.Color.Cyan;
            this.CaptionBackColorTop = System.Drawing.Color.RoyalBlue;
            this.Controls.Add(this.SNText);
            this.Controls.Add(this.skinGroupBox2);
            this.Controls.Add(this.skinLabel10);
            this.Controls.Add(this.skinGroupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OperationPanel";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OperationPanel_FormClosing);
            this.Load += new System.EventHandler(this.OperationPanel_Load);
            this.skinGroupBox1.ResumeLayout(false);
            this.skinGroupBox1.PerformLayout();
            this.skinGroupBox2.ResumeLayout(false);
            this.skinGroupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
