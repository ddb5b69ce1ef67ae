using System.Configuration;

namespace LorviNo
{
    /// <summary>
    /// Holds shared settings such as the server URL.
    /// </summary>
    class StructList
    {
        #region 魏魏白魏魏魏魏魏魏魏
        /// <summary>
        /// The server endpoint used for the connection check, from the ServerAddress setting in
        /// App.config. The other server addresses are built on it.
        /// </summary>
        public static string CheckServerConnectionUrl = ConfigurationManager.AppSettings["ServerAddress"];
        #endregion
    }
}
