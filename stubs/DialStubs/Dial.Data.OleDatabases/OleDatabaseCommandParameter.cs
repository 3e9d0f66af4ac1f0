// Stand-in for the maker's Dial.Data.OleDatabases command parameter: a name, its OleDbType and
// its value. As with JET, the value is bound by the position of its placeholder, not by name;
// the name spellings "ID", "ID:" and "[ID:]" are one name.
using System;
using System.Data.OleDb;

namespace Dial.Data.OleDatabases
{
    public class OleDatabaseCommandParameter
    {
        public OleDatabaseCommandParameter(string name, OleDbType type, object value)
        {
            Name = JetSql.PlainName(name);
            Type = type;
            Value = value;
        }

        internal string Name { get; }

        internal OleDbType Type { get; }

        public object Value { get; set; }

        /// <summary>
        /// The name in the placeholder form the SQL uses inside brackets, e.g. "ID:".
        /// </summary>
        public string ParamName => Name + ":";
    }
}
