// Stand-in for the maker's Dial.IO.ToCurrentAssemblySerializationBinder: binds each serialized type
// to the assembly of the same simple name that is loaded now, whatever version wrote the data.
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Dial.IO
{
    public class ToCurrentAssemblySerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Type.GetType(typeName + ", " + assemblyName, ResolveAssembly, null, true);
        }

        private static Assembly ResolveAssembly(AssemblyName name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(assembly.GetName().Name, name.Name, StringComparison.OrdinalIgnoreCase))
                    return assembly;
            }
            return Assembly.Load(name.Name);
        }
    }
}
