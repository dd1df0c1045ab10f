// Revit API stand-in: Autodesk.Revit.Attributes (command attributes) and Autodesk.Revit.Exceptions.
using System;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic = 0, Manual = 1, ReadOnly = 2 }
    public enum RegenerationOption { Automatic = 0, Manual = 1 }
    public enum JournalingMode { UsingCommandData = 0, NoCommandData = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public partial class TransactionAttribute : Attribute { public TransactionAttribute(TransactionMode mode) { Mode = mode; } public TransactionMode Mode { get; } }
    [AttributeUsage(AttributeTargets.Class)]
    public partial class RegenerationAttribute : Attribute { public RegenerationAttribute(RegenerationOption option) { Option = option; } public RegenerationOption Option { get; } }
    [AttributeUsage(AttributeTargets.Class)]
    public partial class JournalingAttribute : Attribute { public JournalingAttribute(JournalingMode mode) { Mode = mode; } public JournalingMode Mode { get; } }
}

namespace Autodesk.Revit.Exceptions
{
    public partial class ApplicationException : System.ApplicationException
    {
        public ApplicationException() { }
        public ApplicationException(string message) : base(message) { }
        public ApplicationException(string message, Exception inner) : base(message, inner) { }
    }
    public partial class InvalidOperationException : ApplicationException { public InvalidOperationException() { } public InvalidOperationException(string m) : base(m) { } }
    public partial class InvalidObjectException : InvalidOperationException { public InvalidObjectException() { } public InvalidObjectException(string m) : base(m) { } }
    public partial class ArgumentException : ApplicationException { public ArgumentException() { } public ArgumentException(string m) : base(m) { } }
    public partial class ArgumentNullException : ArgumentException { public ArgumentNullException() { } public ArgumentNullException(string m) : base(m) { } }
    public partial class ArgumentOutOfRangeException : ArgumentException { public ArgumentOutOfRangeException() { } public ArgumentOutOfRangeException(string m) : base(m) { } }
    public partial class OperationCanceledException : ApplicationException { public OperationCanceledException() { } public OperationCanceledException(string m) : base(m) { } }
    public partial class ModificationForbiddenException : InvalidOperationException { public ModificationForbiddenException() { } public ModificationForbiddenException(string m) : base(m) { } }
}
