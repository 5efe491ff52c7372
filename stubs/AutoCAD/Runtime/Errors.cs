// Stand-in for the CAD system's .NET API: Autodesk.AutoCAD.Runtime error codes and the CAD's exception.
namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>The status codes a CAD call reports; an Exception carries one.</summary>
    public enum ErrorStatus
    {
        OK = 0,
        NotImplementedYet,
        NotApplicable,
        InvalidInput,
        KeyNotFound,
        DuplicateKey,
        DuplicateRecordName,
        InvalidKey,
        NullObjectId,
        NullHandle,
        NullObjectPointer,
        WasErased,
        WasNotErased,
        NotOpenForWrite,
        NotOpenForRead,
        WasOpenedForWrite,
        WasOpenedForRead,
        NoActiveTransactions,
        NotTopTransaction,
        NotInDatabase,
        AlreadyInDb,
        WrongDatabase,
        WrongObjectType,
        InvalidIndex,
        OutOfRange,
        InvalidExtents,
        DegenerateGeometry,
        NonPlanarEntity,
        InvalidDwgVersion,
        FileNotFound,
        FilerError,
        FileAccessErr,
        NoInputFiler,
        NoDocument,
        LockViolation,
        UserBreak,
        NotThatKindOfClass,
        InvalidLayer,
        InvalidSymbolTableName,
        BadDxfSequence,
        GeneralModelingFailure,
        InvalidObjectId,
        UnknownHandle,
    }

    /// <summary>The exception the CAD throws; its message is the status name with an "e" in front.</summary>
    public partial class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus, string message)
            : base(string.IsNullOrEmpty(message) ? "e" + errorStatus : "e" + errorStatus + ": " + message)
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; }
    }
}
