/*
 * Plain data holders with public string properties and no behaviour. MidList groups its string
 * fields with a nested RokuCustomer and a string-to-string keytype map. RokuCustomer has the same
 * columns as the rokuCustomer table that SQLiteHelper writes and reads back, and WhiteBalanceInput
 * pairs a bid with a mac.
 */
using System.Collections.Generic;

namespace LorviNo
{
    public class MidList
    {
        public string message { get; set; }
        public string code { get; set; }
        public string factoryname { get; set; }
        public string factoryip { get; set; }
        public string factoryNum { get; set; }
        public string version { get; set; }
        public string projectid { get; set; }
        public string clienttype { get; set; }
        public string host { get; set; }
        public string quantity { get; set; }
        public string whiteType { get; set; }
        /// <summary>
        /// Stays null unless a caller assigns it; SQLiteHelper.GetrokuCustomer is one place that
        /// builds RokuCustomer instances.
        /// </summary>
        public RokuCustomer rokuCustomer { get; set; }
        /// <summary>
        /// Keys and values are both plain strings, and the map is null until assigned.
        /// </summary>
        public Dictionary<string, string> keytype { get; set; }
    }
    public class RokuCustomer
    {
        /// <summary>
        /// GetrokuCustomer fills every property except id, updatetime, createtime and isdelete,
        /// which stay null on the objects it returns.
        /// </summary>
        public string id { get; set; }
        public string ordernum { get; set; }
        public string brand { get; set; }
        public string region { get; set; }
        public string oemmodel { get; set; }
        public string supporturl { get; set; }
        public string supportphone { get; set; }
        public string productiondate { get; set; }
        public string remotetype { get; set; }
        public string updatetime { get; set; }
        public string createtime { get; set; }
        public string isdelete { get; set; }
    }
    public class WhiteBalanceInput
    {
        public string bid { get; set; }
        public string mac { get; set; }
    }
}
