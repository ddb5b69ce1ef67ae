/*
 * Holds one named string value with an integer type code, set once by the constructor and
 * afterwards readable and writable through properties.
 */
using System;

namespace LorviNo
{
    class PostDateClass
    {
        private string prop;

        public string Prop
        {
            get { return prop; }
            set { prop = value; }
        }
        private string value;

        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }
        private int type;

        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// type is optional and defaults to 0 when a caller passes only a name and value.
        /// </summary>
        public PostDateClass(string prop,string value,int type=0)
        {
            this.prop = prop;
            this.value = value;
            this.type = type;
        }

    }
}
