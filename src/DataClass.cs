using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace LorviNo
{
    /// <summary>
    /// One key package of an order, as the key server lists it and as the mid table stores it.
    /// </summary>
    public class MidAddress
    {
        public string order { get; set; }
        public string number { get; set; }
        public string pid { get; set; }
        public string ctype { get; set; }
        public string version { get; set; }
        public string host { get; set; }
        public string purl { get; set; }
        public string psize { get; set; }
        public string pmd5 { get; set; }
        public string des { get; set; }
    }

    /// <summary>
    /// The main window's settings handed to each panel.
    /// </summary>
    public class FunctionSetting
    {
        public string TVCOM { get; set; }
        public string TVBaud { get; set; }
        public string ChannelList { get; set; }
        public string OSDList { get; set; }
        public string SHOPList { get; set; }
        public bool WriteChannel { get; set; }
        public bool WriteOSD { get; set; }
        public bool WriteSHOP { get; set; }
        public bool WriteWB { get; set; }
        public bool WBInit { get; set; }
        public string WBPath { get; set; }
        public string WBFileName { get; set; }
        public byte[] ChannelCode { get; set; }
        public byte[] OSDLCode { get; set; }
        public byte[] ShopLCode { get; set; }
        public byte[] NormalRGB { get; set; }
        public byte[] CoolRGB { get; set; }
        public byte[] WarmRGB { get; set; }
        public int Wait_after_completion { get; set; }
        public int EnterFactoryRetry { get; set; }
        public bool AllowNoScanning { get; set; }
        public int ReportTimeOut { get; set; }
        public int LocalDidSize { get; set; }
        public int LocalMacSize { get; set; }
        public int LocalHdcpSize { get; set; }
        public int LocalWidiSize { get; set; }
        public int LocalHdcp22Size { get; set; }
        public int LocalEsnSize { get; set; }
        public int LocalWidevineSize { get; set; }
        public int LocalCiSize { get; set; }
        public int LocalMGKSize { get; set; }
        public int LocalAttestationSize { get; set; }
        public bool NoDoublewrite { get; set; }
        public bool BarcodeLimit { get; set; }
        public int BarcodeLength { get; set; }
        public string BarcodeKeyword { get; set; }
        public bool UsingLocalServer { get; set; }
        public string ServerIP { get; set; }
        public int SerailDelay { get; set; }
        public Dictionary<string, string> CustomCMD { get; set; }
    }

    public class ReadCheck
    {
        public bool PIDReadcheck { get; set; }
        public bool OSDReadcheck { get; set; }
        public bool SHOPReadcheck { get; set; }
        public bool DIDReadcheck { get; set; }
        public bool MacReadcheck { get; set; }
        public bool HDCPReadcheck { get; set; }
        public bool HDCP22Readcheck { get; set; }
        public bool WiDiReadcheck { get; set; }
        public bool WidevineReadcheck { get; set; }
        public bool ESNReadcheck { get; set; }
        public bool CI_plusReadcheck { get; set; }
        public bool AttestationReadcheck { get; set; }
        public bool MGKReadcheck { get; set; }
    }

    public class WriteCheck
    {
        public bool DIDCheckcheck { get; set; }
        public bool MacCheckcheck { get; set; }
        public bool HDCPCheckcheck { get; set; }
        public bool HDCP22Checkcheck { get; set; }
        public bool WiDiCheckcheck { get; set; }
        public bool WidevineCheckcheck { get; set; }
        public bool ESNCheckcheck { get; set; }
        public bool CI_plusCheckcheck { get; set; }
        public bool AttestationCheckcheck { get; set; }
        public bool MGKCheckcheck { get; set; }
    }

    public class WriteDone
    {
        public bool PIDWrite_YesNo { get; set; }
        public int PIDWriteDelay { get; set; }
        public bool ClientTypeCheck_YesNo { get; set; }
        public bool SoftwareVersionCheck_YesNo { get; set; }
        public bool DIDWrite_YesNo { get; set; }
        public bool MacWrite_YesNo { get; set; }
        public bool HDCPWrite_YesNo { get; set; }
        public bool HDCP22Write_YesNo { get; set; }
        public bool WiDiWrite_YesNo { get; set; }
        public bool WidevineWrite_YesNo { get; set; }
        public bool ESNWrite_YesNo { get; set; }
        public bool CI_plusWrite_YesNo { get; set; }
        public bool AttestationWrite_YesNo { get; set; }
        public bool MGKWrite_YesNo { get; set; }
        public bool AutoWhiteBalance { get; set; }
    }

    /// <summary>
    /// The keys for one board. Every key starts empty, so a key that is not fetched has length 0.
    /// </summary>
    public class KeyInfo
    {
        public string DID { get; set; } = "";
        public string Mac { get; set; } = "";
        public string HDCP { get; set; } = "";
        public string HDCP22 { get; set; } = "";
        public string WiDi { get; set; } = "";
        public string Widevine { get; set; } = "";
        public string ESN { get; set; } = "";
        public string CI_plus { get; set; } = "";
        public string Attestation { get; set; } = "";
        public string AttestationMD5 { get; set; } = "";
        public string MGK { get; set; } = "";
    }

    public class WhiteBalanceList
    {
        public WhiteBalanceInfo whiteBalanceInfo { get; set; }
    }

    public class WhiteBalanceInfo
    {
        public string ordernum { get; set; }
        public string hdmirgain { get; set; }
        public string hdmiggain { get; set; }
        public string hdmibgain { get; set; }
        public string nrgain { get; set; }
        public string nggain { get; set; }
        public string nbgain { get; set; }
        public string lrgain { get; set; }
        public string lggain { get; set; }
        public string lbgain { get; set; }
        public string isExemption { get; set; }
    }

    public class UpgradeMsgList
    {
        public UpgradeMsg upgrade { get; set; }
    }

    public class UpgradeMsg
    {
        public string version { get; set; }
        public string fileurl { get; set; }
    }

    public class LoginOutput
    {
        public string msg { get; set; }
        public string factoryname { get; set; }
        public string factorynum { get; set; }
    }

    public delegate void MoveHandler(Point point, ArrayList formlocationmsg, int num);

    public delegate void KeyDownHandler(ArrayList formlocationmsg, IntPtr intPtr);

    public partial class OperationPanel
    {
        public delegate void DisplayUpdateDelegate(IntPtr intPtr);

        public delegate void SNKeyDown(IntPtr intPtr);

        public delegate void AutoKeyRequireDelegate(IntPtr intPtr, string key, string keytype);
    }
}
