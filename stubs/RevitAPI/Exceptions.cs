// Stand-in for Autodesk Revit's API (cannot run here): members SelveFen calls, plain but working.
namespace Autodesk.Revit.Exceptions
{
    public partial class ApplicationException : System.ApplicationException
    {
        public ApplicationException() { }
        public ApplicationException(string message) : base(message) { }
        public ApplicationException(string message, System.Exception inner) : base(message, inner) { }
    }
    public partial class ArgumentException : ApplicationException
    {
        public ArgumentException() { }
        public ArgumentException(string message) : base(message) { }
        public ArgumentException(string message, string paramName) : base(message) { this.ParamName = paramName; }
        internal string ParamName { get; }
    }
    public partial class ArgumentNullException : ArgumentException { public ArgumentNullException() { } public ArgumentNullException(string paramName) : base("The argument " + paramName + " is null.", paramName) { } }
    public partial class ArgumentOutOfRangeException : ArgumentException { public ArgumentOutOfRangeException() { } public ArgumentOutOfRangeException(string paramName) : base("The argument " + paramName + " is out of range.", paramName) { } }
    public partial class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException() { } public ArgumentsInconsistentException(string message) : base(message) { } }
    public partial class InvalidOperationException : ApplicationException { public InvalidOperationException() { } public InvalidOperationException(string message) : base(message) { } }
    public partial class InternalException : ApplicationException { public InternalException() { } public InternalException(string message) : base(message) { } }
    public partial class FileAccessException : ApplicationException { public FileAccessException() { } public FileAccessException(string message) : base(message) { } }
    public partial class FileNotFoundException : FileAccessException { public FileNotFoundException() { } public FileNotFoundException(string message) : base(message) { } }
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
