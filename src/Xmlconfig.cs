using System;
using System.Xml;

namespace LorviNo
{
    class Xmlconfig
    {
        /// <summary>
        /// Reads the text of &lt;node&gt; under the &lt;root&gt; element of a key server answer such as
        /// &lt;response&gt;&lt;count&gt;12&lt;/count&gt;&lt;/response&gt;. requestError gets the answer's own
        /// &lt;error&gt; text, if any; parseError says why no value was found.
        /// </summary>
        public static bool KeyCountXml(string xml, string root, string node, out string requestError, out string parseError, out string value)
        {
            requestError = "";
            parseError = "";
            value = "";
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);
                XmlNode error = document.SelectSingleNode("/" + root + "/error");
                if (error != null)
                {
                    requestError = error.InnerText;
                }
                XmlNode found = document.SelectSingleNode("/" + root + "/" + node);
                if (found == null)
                {
                    parseError = "No " + node + " in " + root;
                    return false;
                }
                value = found.InnerText.Trim();
                return true;
            }
            catch (Exception ex)
            {
                parseError = ex.Message;
                return false;
            }
        }
    }
}
