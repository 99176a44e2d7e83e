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
        internal ArgumentException(string message, string paramName) : base(message) { this.ParamName = paramName; }
        internal string ParamName { get; }
    }
    internal partial class ArgumentNullException : ArgumentException { public ArgumentNullException(string paramName) : base("The argument " + paramName + " is null.", paramName) { } }
    internal partial class ArgumentOutOfRangeException : ArgumentException { public ArgumentOutOfRangeException(string paramName) : base("The argument " + paramName + " is out of range.", paramName) { } }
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
        public TransactionAttribute(TransactionMode mode) { this.Mode = mode; }
        internal TransactionMode Mode { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false)]
    public partial class RegenerationAttribute : System.Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { this.Option = option; }
        internal RegenerationOption Option { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false)]
    public partial class JournalingAttribute : System.Attribute
    {
        public JournalingAttribute(JournalingMode mode) { this.Mode = mode; }
        internal JournalingMode Mode { get; }
    }
}
