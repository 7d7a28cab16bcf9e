/*
 * Contract for writing client connection and closeout code into a StringBuilder, and for listing
 * assemblies and namespaces.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace DortaTor.Rosetta.Core
{

    public interface IClientConnectionCodeProvider
    {

        void WriteClientConnectionCode(StringBuilder builder);
        void WriteCloseoutCode(StringBuilder builder);
        IEnumerable<Assembly> GetAssemblies();
        IEnumerable<string> GetNamespaces();

    }

}
