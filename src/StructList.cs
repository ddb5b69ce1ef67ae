namespace LorviNo
{
    /// <summary>
    /// Holds shared constant settings such as the server URL.
    /// </summary>
    class StructList
    {
        #region 魏魏白魏魏魏魏魏魏魏
        /// <summary>
        /// The server endpoint used for the connection check.
        /// </summary>
        public static string CheckServerConnectionUrl = "https://service.example/dratavik-server";
        #endregion
    }
}
