// Stand-in for .NET's System.Runtime.Loader on net48 (not a framework assembly there): the members SelveFen calls.
using System.Reflection;

namespace System.Runtime.Loader
{
    /// <summary>The default load context: assemblies are loaded into the application domain.</summary>
    public partial class AssemblyLoadContext
    {
        private static readonly AssemblyLoadContext defaultContext = new AssemblyLoadContext();

        protected AssemblyLoadContext() { }

        public static AssemblyLoadContext Default { get { return defaultContext; } }

        public Assembly LoadFromAssemblyPath(string assemblyPath)
        {
            if (assemblyPath == null) throw new ArgumentNullException(nameof(assemblyPath));
            if (!IO.Path.IsPathRooted(assemblyPath)) throw new ArgumentException("The path must be absolute.", nameof(assemblyPath));
            return Assembly.LoadFrom(assemblyPath);
        }
    }
}
