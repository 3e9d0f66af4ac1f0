// Stand-in for the maker's Dial.Data.OleDatabases parameter collection: the parameters of one
// command in placeholder order, also found by name.
using System;
using System.Collections.Generic;

namespace Dial.Data.OleDatabases
{
    public class OleDatabaseCommandParameterCollection<T> : List<T> where T : OleDatabaseCommandParameter
    {
        public T this[string name]
        {
            get { return Find(parameter => string.Equals(parameter.Name, JetSql.PlainName(name), StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
