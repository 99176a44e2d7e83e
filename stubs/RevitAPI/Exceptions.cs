// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
namespace Autodesk.Revit.Exceptions
{
    public partial class ApplicationException : System.ApplicationException
    {
        internal ApplicationException(string message) : base(message) { }
    }
    public partial class ArgumentException : ApplicationException
    {
        internal ArgumentException(string message) : base(message) { }
    }
    internal partial class ArgumentNullException : ArgumentException { public ArgumentNullException(string paramName) : base("The argument " + paramName + " is null.") { } }
    internal partial class ArgumentOutOfRangeException : ArgumentException { public ArgumentOutOfRangeException(string paramName) : base("The argument " + paramName + " is out of range.") { } }
    internal partial class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException(string message) : base(message) { } }
    internal partial class InvalidOperationException : ApplicationException { public InvalidOperationException(string message) : base(message) { } }
    public partial class InternalException : ApplicationException { private InternalException() : base(null) { } }
    internal partial class FileAccessException : ApplicationException { public FileAccessException(string message) : base(message) { } }
    internal partial class FileNotFoundException : FileAccessException { public FileNotFoundException(string message) : base(message) { } }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic = 0, Manual = 1, ReadOnly = 2 }
    public enum RegenerationOption { Automatic = 0, Manual = 1 }
    public enum JournalingMode { UsingCommandData = 0, NoCommandData = 1 }

    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false)]
    public partial class TransactionAttribute : System.Attribute
    {
        /// <summary>
        /// The mode is discarded in this stub, so nothing can read it back, unlike Revit's
        /// TransactionAttribute, which keeps it in a Mode property.
        /// </summary>
        public TransactionAttribute(TransactionMode mode) { }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false)]
    public partial class RegenerationAttribute : System.Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false)]
    public partial class JournalingAttribute : System.Attribute
    {
        public JournalingAttribute(JournalingMode mode) { }
    }
}
