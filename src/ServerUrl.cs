using System.Configuration;

namespace LorviNo
{
    /// <summary>
    /// The central server's addresses, built from the ServerAddress setting in App.config.
    /// </summary>
    class Loginurl
    {
        public static string Officialurl = StructList.CheckServerConnectionUrl + "/login.do";
    }

    class UpgradeUrl
    {
        public static string Officialurl = StructList.CheckServerConnectionUrl + "/upgradeCheck.do";
    }

    class Serverurl
    {
        public static string Officialurl = StructList.CheckServerConnectionUrl + "/getOrderInfo.do";
        public static string Testurl = ConfigurationManager.AppSettings["TestServerAddress"] + "/getOrderInfo.do";
    }

    class GetWhiteBalanceInfoUrl
    {
        public static string Officialurl = StructList.CheckServerConnectionUrl + "/getWhiteBalance.do";
    }
}
