/*
 * Translates 32-bit Windows status codes into English text and sorts them into success or failure
 * by their sign. A few named constants hold common values, and each is tagged with the nested
 * DescriptionAttribute. GetErrorText does not read those tags. On every call it rebuilds a private
 * list of code/text pairs through AddErrorText, scans it with FindData, and returns the first
 * matching text or string.Empty. Succeeded, Failed and IsError look only at the sign bit, so they
 * report success for the table's non-negative entries and failure for every negative one. No state
 * is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Tools.Extensions;
// ReSharper disable InconsistentNaming

namespace Evvovik.SidexisXGStub.RenbeDex
{
    /// <summary>
    /// Has only constants and static members, so an instance carries nothing and is never needed.
    /// Every method depends only on its argument. GetErrorText builds its list in a local variable,
    /// so concurrent callers never share or change a common collection. That is why the class needs
    /// no locking, at the price of rebuilding the table on each lookup.
    /// </summary>
    public sealed class WinError
    {
        /// <summary>
        /// [Description] here binds to the nested WinError.DescriptionAttribute, not to
        /// System.ComponentModel's. C# name lookup searches the enclosing class's nested types
        /// before types imported by using directives. S_OK is zero, so Succeeded returns true and
        /// Failed and IsError return false. GetErrorText(S_OK) returns string.Empty because no
        /// table entry has the key 0.
        /// </summary>
        [Description("Success code")]
        public const int S_OK = 0;

        /// <summary>
        /// NO_ERROR has the same value 0 as S_OK and NOERROR, so the three names are
        /// interchangeable in comparisons. Two of them used as labels in one switch would fail to
        /// compile as duplicate cases. Nothing that receives the value can tell which name produced
        /// it.
        /// </summary>
        [Description("Success code")]
        public const int NO_ERROR = 0;

        /// <summary>
        /// A third name for zero. Reflection over this class's fields finds three success constants
        /// with one value. A reverse lookup from a value to a field name must therefore expect
        /// several matches rather than one.
        /// </summary>
        [Description("Success code")]
        public const int NOERROR = 0;

        /// <summary>
        /// S_FALSE is 1, a positive value, so Succeeded(1) is true and Failed(1) is false even
        /// though its tag speaks of "false". A caller that must treat it apart from S_OK has to
        /// compare against the exact value, because Succeeded groups the two together.
        /// GetErrorText(1) returns string.Empty because no table key equals 1.
        /// </summary>
        [Description("Success code false")]
        public const int S_FALSE = 1;

        /// <summary>
        /// Hex literals above 0x7FFFFFFF have type uint. Converting such a constant to int outside
        /// an unchecked context is a compile-time error. unchecked keeps the bit pattern and wraps
        /// the value: 0x8000ffff is 2147549183 unsigned and becomes -2147418113, a negative number,
        /// so Failed is true. GetErrorText(E_UNEXPECTED) matches the table's first entry, which has
        /// the same bits, and returns "Catastrophic failure".
        /// </summary>
        [Description("Catastrophic failure")]
        public const int E_UNEXPECTED = unchecked((int)0x8000ffff);

        /// <summary>
        /// GetErrorText(E_NOTIMPL) matches the table key 0x80004001 and returns "Not implemented".
        /// The table also pairs 0x80000001 with the same words, but that key is a different integer
        /// (-2147483647 against -2147467263). The two entries never compete during a lookup.
        /// </summary>
        [Description("Not implemented")]
        public const int E_NOTIMPL = unchecked((int)0x80004001);

        /// <summary>
        /// GetErrorText ignores the attribute. For this value it finds the entry keyed 0x8007000e
        /// and returns "Not enough storage is available to complete this operation." rather than
        /// the tag's wording. Hex digits are case-insensitive in C#, so 0x8007000E here and
        /// 0x8007000e in the table are the same number.
        /// </summary>
        [Description("Ran out of memory")]
        public const int E_OUTOFMEMORY = unchecked((int)0x8007000E);

        /// <summary>
        /// Looking this value up returns the table text at 0x80070057, "The parameter is
        /// incorrect.", never the tag's wording. The table pairs 0x80000003 and 0x80030057 with
        /// related texts. Those keys differ from this constant, and callers reach them only by
        /// passing exactly those values.
        /// </summary>
        [Description("One or more arguments are invalid")]
        public const int E_INVALIDARG = unchecked((int)0x80070057);

        /// <summary>
        /// Resolves through GetErrorText to the entry keyed 0x80004002, whose wording matches this
        /// tag. The 0x80000004 entry repeats the same words under another number, so identical text
        /// never proves identical codes.
        /// </summary>
        [Description("No such interface supported")]
        public const int E_NOINTERFACE = unchecked((int)0x80004002);

        /// <summary>
        /// GetErrorText returns "Invalid pointer" from the key 0x80004003. Every E_ constant in
        /// this class has its top bit set. Failed and IsError therefore return true for all of
        /// them, and Succeeded returns false.
        /// </summary>
        [Description("Invalid pointer")]
        public const int E_POINTER = unchecked((int)0x80004003);

        /// <summary>
        /// GetErrorText(E_HANDLE) returns "The handle is invalid" from the entry keyed 0x80070006.
        /// The table's 0x80000006 entry carries this tag's wording, but under a different number,
        /// so callers of the constant never see it.
        /// </summary>
        [Description("Invalid handle")]
        public const int E_HANDLE = unchecked((int)0x80070006);

        /// <summary>
        /// Maps to "Operation aborted" at key 0x80004004. Its signed value is -2147467260, which is
        /// the number a caller compares against when an int status arrives from interop.
        /// </summary>
        [Description("Operation aborted")]
        public const int E_ABORT = unchecked((int)0x80004004);

        /// <summary>
        /// Worked value: 0x80004005 is 2147500037 unsigned and -2147467259 after the unchecked
        /// conversion. Succeeded(-2147467259) is false, Failed and IsError are true, and
        /// GetErrorText returns "Unspecified error" from the entry with the same key.
        /// </summary>
        [Description("Unspecified error")]
        public const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// The table text for this value is "Access is denied" at key 0x80070005, and the
        /// constant's signed value is -2147024891. The tag's wording appears in the table only
        /// under 0x80000009, a different key, so lookups of this constant never return it.
        /// </summary>
        [Description("General access denied error")]
        public const int E_ACCESSDENIED = unchecked((int)0x80070005);

        /// <summary>
        /// Matches the key 0x8000000A, whose text is word for word the same as this tag. Here the
        /// attribute and the lookup agree. The text says the data is not yet available, but the
        /// value is negative, so Failed reports a failure and callers that poll must compare
        /// against E_PENDING explicitly.
        /// </summary>
        [Description("The data necessary to complete this operation is not yet available.")]
        public const int E_PENDING = unchecked((int)0x8000000A);

        /// <summary>
        /// Counts every non-negative status as success, including zero, S_FALSE and any positive
        /// code. Only the sign decides, not the table. An unknown negative code still counts as a
        /// failure, and a known positive table entry still counts as a success.
        /// </summary>
        public static bool Succeeded(int status)
        {
            // Example: Succeeded(0x00030200), the code whose table text says the file was
            // converted to compound file format, is true because 197120 is not below zero.
            // Succeeded(E_FAIL) is false because -2147467259 is negative.
            return (status >= 0);
        }

        /// <summary>
        /// Exact complement of Succeeded: for any int exactly one of the two returns true, with
        /// zero on the success side.
        /// </summary>
        public static bool Failed(int status)
        {
            // Example: Failed(int.MinValue) is true, while Failed(0) and Failed(int.MaxValue) are
            // false.
            return (status < 0);
        }

        /// <summary>
        /// Tests the top bit with an unsigned shift. For every int the result equals Failed's,
        /// because a two's-complement int has its top bit set exactly when it is negative.
        /// </summary>
        public static bool IsError(int status)
        {
            // The cast to uint makes >> a logical shift, which moves bit 31 to the lowest position
            // and leaves 0 or 1. Example: E_FAIL as uint is 0x80004005, which shifted right by 31
            // gives 1, so the result is true. S_FALSE gives 0, so the result is false. Without the
            // cast, an arithmetic shift of a negative int would give -1, and the comparison with 1
            // would be false.
            return (((uint) status >> 31) == 1);
        }

        /// <summary>
        /// Returns the text paired with the given status in the table built below, or string.Empty
        /// when no entry matches, as for S_OK and S_FALSE. The argument is compared as a signed int
        /// against keys that AddErrorText converted from unsigned literals. Callers therefore pass
        /// the signed value they receive, or one of the constants above. Texts come back verbatim:
        /// markers such as %1 are not replaced and no formatting is applied.
        /// </summary>
        public static String GetErrorText(int error)
        {
            // A new list is built on every call and dropped afterwards. Each lookup therefore
            // allocates more than a thousand tuples and scans them in order. Nothing is cached,
            // which keeps the method free of shared mutable state but makes repeated calls in a
            // tight loop comparatively costly.
            List<Tuple<int, string>> errorMap = new List<Tuple<int, string>>();
            // Entries are appended in source order, and FindData returns the first match, so if a
            // code appeared twice the earlier entry would decide the text. This first group uses
            // keys beginning 0x8000. Its texts echo the E_ constants' tags, but the constants
            // themselves use only two of these keys: 0x8000ffff (E_UNEXPECTED) and 0x8000000A
            // (E_PENDING).
            AddErrorText(errorMap, 0x8000ffff, "Catastrophic failure");
            AddErrorText(errorMap, 0x80000001, "Not implemented");
            AddErrorText(errorMap, 0x80000002, "Ran out of memory");
            AddErrorText(errorMap, 0x80000003, "One or more arguments are invalid");
            AddErrorText(errorMap, 0x80000004, "No such interface supported");
            AddErrorText(errorMap, 0x80000005, "Invalid pointer");
            AddErrorText(errorMap, 0x80000006, "Invalid handle");
            AddErrorText(errorMap, 0x80000007, "Operation aborted");
            AddErrorText(errorMap, 0x80000008, "Unspecified error");
            AddErrorText(errorMap, 0x80000009, "General access denied error");
            AddErrorText(errorMap, 0x8000000A, "The data necessary to complete this operation is not yet available.");
            // Keys 0x80004001 to 0x80004005 are the values of E_NOTIMPL, E_NOINTERFACE, E_POINTER,
            // E_ABORT and E_FAIL, so lookups of those constants end in this run. The entries that
            // follow, up to 0x80004023, carry texts about class activation, server launch,
            // identities and registration.
            AddErrorText(errorMap, 0x80004001, "Not implemented");
            AddErrorText(errorMap, 0x80004002, "No such interface supported");
            AddErrorText(errorMap, 0x80004003, "Invalid pointer");
            AddErrorText(errorMap, 0x80004004, "Operation aborted");
            AddErrorText(errorMap, 0x80004005, "Unspecified error");
            AddErrorText(errorMap, 0x80004006, "Thread local storage failure");
            AddErrorText(errorMap, 0x80004007, "Get shared memory allocator failure");
            AddErrorText(errorMap, 0x80004008, "Get memory allocator failure");
            AddErrorText(errorMap, 0x80004009, "Unable to initialize class cache");
            AddErrorText(errorMap, 0x8000400a, "Unable to initialize RPC services");
            AddErrorText(errorMap, 0x8000400b, "Cannot set thread local storage channel control");
            AddErrorText(errorMap, 0x8000400c, "Could not allocate thread local storage channel control");
            AddErrorText(errorMap, 0x8000400d, "The user supplied memory allocator is unacceptable");
            AddErrorText(errorMap, 0x8000400e, "The OLE service mutex already exists");
            AddErrorText(errorMap, 0x8000400f, "The OLE service file mapping already exists");
            AddErrorText(errorMap, 0x80004010, "Unable to map view of file for OLE service");
            AddErrorText(errorMap, 0x80004011, "Failure attempting to launch OLE service");
            AddErrorText(errorMap, 0x80004012, "There was an attempt to call CoInitialize a second time while single threaded");
            AddErrorText(errorMap, 0x80004013, "A Remote activation was necessary but was not allowed");
            AddErrorText(errorMap, 0x80004014, "A Remote activation was necessary but the server name provided was invalid");
            AddErrorText(errorMap, 0x80004015, "The class is configured to run as a security id different from the caller");
            AddErrorText(errorMap, 0x80004016, "Use of Ole1 services requiring DDE windows is disabled");
            // The doubled backslash in the source yields a single backslash in the returned text,
            // between the domain and user placeholders. The angle-bracket markers are returned
            // literally and are never filled in by this class.
            AddErrorText(errorMap, 0x80004017, "A Run As specification must be <domain name>\\<user name> or simply <user name>");
            AddErrorText(errorMap, 0x80004018, "The server process could not be started.  The pathname may be incorrect.");
            AddErrorText(errorMap, 0x80004019, "The server process could not be started as the configured identity.  The pathname may be incorrect or unavailable.");
            AddErrorText(errorMap, 0x8000401a, "The server process could not be started because the configured identity is incorrect.  Check the username and password.");
            AddErrorText(errorMap, 0x8000401b, "The client is not allowed to launch this server.");
            AddErrorText(errorMap, 0x8000401c, "The service providing this server could not be started.");
            AddErrorText(errorMap, 0x8000401d, "This computer was unable to communicate with the computer providing the server.");
            AddErrorText(errorMap, 0x8000401e, "The server did not respond after being launched.");
            AddErrorText(errorMap, 0x8000401f, "The registration information for this server is inconsistent or incomplete.");
            AddErrorText(errorMap, 0x80004020, "The registration information for this interface is inconsistent or incomplete.");
            AddErrorText(errorMap, 0x80004021, "The operation attempted is not supported.");
            AddErrorText(errorMap, 0x80004022, "A dll must be loaded.");
            AddErrorText(errorMap, 0x80004023, "A Microsoft Software Installer error was encountered.");
            // From 0x80010001 the texts describe calls that were rejected, cancelled or lost
            // between caller and callee, and failures to marshal or unmarshal parameters. A caller
            // that needs only success or failure can use Failed, which gives the same answer for
            // all of these negative codes without building the list.
            AddErrorText(errorMap, 0x80010001, "Call was rejected by callee.");
            AddErrorText(errorMap, 0x80010002, "Call was canceled by the message filter.");
            AddErrorText(errorMap, 0x80010003, "The caller is dispatching an intertask SendMessage call and cannot call out via PostMessage.");
            AddErrorText(errorMap, 0x80010004, "The caller is dispatching an asynchronous call and cannot make an outgoing call on behalf of this call.");
            AddErrorText(errorMap, 0x80010005, "It is illegal to call out while inside message filter.");
            AddErrorText(errorMap, 0x80010006, "The connection terminated or is in a bogus state and cannot be used any more. Other connections are still valid.");
            AddErrorText(errorMap, 0x80010007, "The callee (server [not server application]) is not available and disappeared; all connections are invalid.  The call may have executed.");
            AddErrorText(errorMap, 0x80010008, "The caller (client) disappeared while the callee (server) was processing a call.");
            AddErrorText(errorMap, 0x80010009, "The data packet with the marshalled parameter data is incorrect.");
            AddErrorText(errorMap, 0x8001000a, "The call was not transmitted properly; the message queue was full and was not emptied after yielding.");
            AddErrorText(errorMap, 0x8001000b, "The client (caller) cannot marshall the parameter data - low memory, etc.");
            AddErrorText(errorMap, 0x8001000c, "The client (caller) cannot unmarshall the return data - low memory, etc.");
            AddErrorText(errorMap, 0x8001000d, "The server (callee) cannot marshall the return data - low memory, etc.");
            AddErrorText(errorMap, 0x8001000e, "The server (callee) cannot unmarshall the parameter data - low memory, etc.");
            AddErrorText(errorMap, 0x8001000f, "Received data is invalid; could be server or client data.");
            AddErrorText(errorMap, 0x80010010, "A particular parameter is invalid and cannot be (un)marshalled.");
            AddErrorText(errorMap, 0x80010011, "There is no second outgoing call on same channel in DDE conversation.");
            AddErrorText(errorMap, 0x80010012, "The callee (server [not server application]) is not available and disappeared; all connections are invalid.  The call did not execute.");
            // The keys jump from 0x80010012 to 0x80010100, and codes in the gap have no entry, so
            // they yield string.Empty. Callers should read an empty result as "no text known", not
            // as success. The sign of the status, tested through Failed, still tells whether the
            // call failed.
            AddErrorText(errorMap, 0x80010100, "System call failed.");
            AddErrorText(errorMap, 0x80010101, "Could not allocate some required resource (memory, events, ...)");
            AddErrorText(errorMap, 0x80010102, "Attempted to make calls on more than one thread in single threaded mode.");
            AddErrorText(errorMap, 0x80010103, "The requested interface is not registered on the server object.");
            AddErrorText(errorMap, 0x80010104, "RPC could not call the server or could not return the results of calling the server.");
            AddErrorText(errorMap, 0x80010105, "The server threw an exception.");
            AddErrorText(errorMap, 0x80010106, "Cannot change thread mode after it is set.");
            AddErrorText(errorMap, 0x80010107, "The method called does not exist on the server.");
            AddErrorText(errorMap, 0x80010108, "The object invoked has disconnected from its clients.");
            AddErrorText(errorMap, 0x80010109, "The object invoked chose not to process the call now.  Try again later.");
            AddErrorText(errorMap, 0x8001010A, "The message filter indicated that the application is busy.");
            AddErrorText(errorMap, 0x8001010B, "The message filter rejected the call.");
            AddErrorText(errorMap, 0x8001010C, "A call control interfaces was called with invalid data.");
            AddErrorText(errorMap, 0x8001010D, "An outgoing call cannot be made since the application is dispatching an input-synchronous call.");
            AddErrorText(errorMap, 0x8001010E, "The application called an interface that was marshalled for a different thread.");
            AddErrorText(errorMap, 0x8001010F, "CoInitialize has not been called on the current thread.");
            AddErrorText(errorMap, 0x80010110, "The version of OLE on the client and server machines does not match.");
            AddErrorText(errorMap, 0x80010111, "OLE received a packet with an invalid header.");
            AddErrorText(errorMap, 0x80010112, "OLE received a packet with an invalid extension.");
            AddErrorText(errorMap, 0x80010113, "The requested object or interface does not exist.");
            AddErrorText(errorMap, 0x80010114, "The requested object does not exist.");
            AddErrorText(errorMap, 0x80010115, "OLE has sent a request and is waiting for a reply.");
            AddErrorText(errorMap, 0x80010116, "OLE is waiting before retrying a request.");
            AddErrorText(errorMap, 0x80010117, "Call context cannot be accessed after call completed.");
            AddErrorText(errorMap, 0x80010118, "Impersonate on unsecure calls is not supported.");
            AddErrorText(errorMap, 0x80010119, "Security must be initialized before any interfaces are marshalled or unmarshalled.  It cannot be changed once initialized.");
            AddErrorText(errorMap, 0x8001011a, "No security packages are installed on this machine or the user is not logged on or there are no compatible security packages between the client and server.");
            AddErrorText(errorMap, 0x8001011b, "Access is denied.");
            AddErrorText(errorMap, 0x8001011c, "Remote calls are not allowed for this process.");
            AddErrorText(errorMap, 0x8001011d, "The marshaled interface data packet (OBJREF) has an invalid or unknown format.");
            AddErrorText(errorMap, 0x8001011e, "No context is associated with this call.  This happens for some custom marshalled calls and on the client side of the call.");
            AddErrorText(errorMap, 0x8001011f, "This operation returned because the timeout period expired.");
            AddErrorText(errorMap, 0x80010120, "There are no synchronize objects to wait on.");
            // 0x8001ffff closes this run. It follows 0x80010120 and precedes 0x80020001, so this
            // stretch of the list happens to ascend, although the table as a whole does not.
            AddErrorText(errorMap, 0x8001ffff, "An internal error occurred.");
            // Texts from here through 0x80020012 describe failures of dynamic invocation, such as
            // unknown names, missing or optional parameters, bad types and wrong argument counts.
            // "Type mismatch." comes back for this run's 0x80020005 and again for 0x8002802a and
            // 0x80028ca0, so one text can stand for three codes.
            AddErrorText(errorMap, 0x80020001, "Unknown interface.");
            AddErrorText(errorMap, 0x80020003, "Member not found.");
            AddErrorText(errorMap, 0x80020004, "Parameter not found.");
            AddErrorText(errorMap, 0x80020005, "Type mismatch.");
            AddErrorText(errorMap, 0x80020006, "Unknown name.");
            AddErrorText(errorMap, 0x80020007, "No named arguments.");
            AddErrorText(errorMap, 0x80020008, "Bad variable type.");
            AddErrorText(errorMap, 0x80020009, "Exception occurred.");
            AddErrorText(errorMap, 0x8002000a, "Out of present range.");
            AddErrorText(errorMap, 0x8002000b, "Invalid index.");
            AddErrorText(errorMap, 0x8002000c, "Unknown language.");
            AddErrorText(errorMap, 0x8002000d, "Memory is locked.");
            AddErrorText(errorMap, 0x8002000e, "Invalid number of parameters.");
            AddErrorText(errorMap, 0x8002000f, "Parameter not optional.");
            AddErrorText(errorMap, 0x80020010, "Invalid callee.");
            AddErrorText(errorMap, 0x80020011, "Does not support a collection.");
            AddErrorText(errorMap, 0x80020012, "Division by zero.");
            // Keys 0x80028016 to 0x80029c84 hold texts about loading type libraries and resolving
            // types. 0x80028018 and 0x80028019 share the text "Old format or invalid type
            // library.", another case where the message alone cannot identify the code.
            AddErrorText(errorMap, 0x80028016, "Buffer too small.");
            AddErrorText(errorMap, 0x80028017, "Field name not defined in the record.");
            AddErrorText(errorMap, 0x80028018, "Old format or invalid type library.");
            AddErrorText(errorMap, 0x80028019, "Old format or invalid type library.");
            AddErrorText(errorMap, 0x8002801c, "Error accessing the OLE registry.");
            AddErrorText(errorMap, 0x8002801d, "Library not registered.");
            AddErrorText(errorMap, 0x80028027, "Bound to unknown type.");
            AddErrorText(errorMap, 0x80028028, "Qualified name disallowed.");
            AddErrorText(errorMap, 0x80028029, "Invalid forward reference, or reference to uncompiled type.");
            AddErrorText(errorMap, 0x8002802a, "Type mismatch.");
            AddErrorText(errorMap, 0x8002802b, "Element not found.");
            AddErrorText(errorMap, 0x8002802c, "Ambiguous name.");
            AddErrorText(errorMap, 0x8002802d, "Name already exists in the library.");
            AddErrorText(errorMap, 0x8002802e, "Unknown LCID.");
            AddErrorText(errorMap, 0x8002802f, "Function not defined in specified DLL.");
            AddErrorText(errorMap, 0x800288bd, "Wrong module kind for the operation.");
            AddErrorText(errorMap, 0x800288c5, "Size may not exceed 64K.");
            AddErrorText(errorMap, 0x800288c6, "Duplicate ID in inheritance hierarchy.");
            AddErrorText(errorMap, 0x800288cf, "Incorrect inheritance depth in standard OLE hmember.");
            AddErrorText(errorMap, 0x80028ca0, "Type mismatch.");
            AddErrorText(errorMap, 0x80028ca1, "Invalid number of arguments.");
            AddErrorText(errorMap, 0x80028ca2, "I/O Error.");
            AddErrorText(errorMap, 0x80028ca3, "Error creating unique tmp file.");
            AddErrorText(errorMap, 0x80029c4a, "Error loading type library/DLL.");
            AddErrorText(errorMap, 0x80029c83, "Inconsistent property functions.");
            AddErrorText(errorMap, 0x80029c84, "Circular dependency between types/modules.");
            // Storage texts begin here. Several contain placeholders, for example 0x80030002 "%1
            // could not be found.", and GetErrorText returns them as stored. A caller that shows
            // them to users must substitute or strip the marker itself. string.Format leaves them
            // untouched, because it replaces only brace markers.
            AddErrorText(errorMap, 0x80030001, "Unable to perform requested operation.");
            AddErrorText(errorMap, 0x80030002, "%1 could not be found.");
            AddErrorText(errorMap, 0x80030003, "The path %1 could not be found.");
            AddErrorText(errorMap, 0x80030004, "There are insufficient resources to open another file.");
            AddErrorText(errorMap, 0x80030005, "Access Denied.");
            AddErrorText(errorMap, 0x80030006, "Attempted an operation on an invalid object.");
            AddErrorText(errorMap, 0x80030008, "There is insufficient memory available to complete operation.");
            AddErrorText(errorMap, 0x80030009, "Invalid pointer error.");
            AddErrorText(errorMap, 0x80030012, "There are no more entries to return.");
            AddErrorText(errorMap, 0x80030013, "Disk is write-protected.");
            AddErrorText(errorMap, 0x80030019, "An error occurred during a seek operation.");
            AddErrorText(errorMap, 0x8003001d, "A disk error occurred during a write operation.");
            AddErrorText(errorMap, 0x8003001e, "A disk error occurred during a read operation.");
            AddErrorText(errorMap, 0x80030020, "A share violation has occurred.");
            AddErrorText(errorMap, 0x80030021, "A lock violation has occurred.");
            AddErrorText(errorMap, 0x80030050, "%1 already exists.");
            AddErrorText(errorMap, 0x80030057, "Invalid parameter error.");
            AddErrorText(errorMap, 0x80030070, "There is insufficient disk space to complete operation.");
            AddErrorText(errorMap, 0x800300f0, "Illegal write of non-simple property to simple property set.");
            AddErrorText(errorMap, 0x800300fa, "An API call exited abnormally.");
            AddErrorText(errorMap, 0x800300fb, "The file %1 is not a valid compound file.");
            AddErrorText(errorMap, 0x800300fc, "The name %1 is not valid.");
            AddErrorText(errorMap, 0x800300fd, "An unexpected error occurred.");
            AddErrorText(errorMap, 0x800300fe, "That function is not implemented.");
            AddErrorText(errorMap, 0x800300ff, "Invalid flag error.");
            AddErrorText(errorMap, 0x80030100, "Attempted to use an object that is busy.");
            AddErrorText(errorMap, 0x80030101, "The storage has been changed since the last commit.");
            AddErrorText(errorMap, 0x80030102, "Attempted to use an object that has ceased to exist.");
            // The apostrophe needs no escaping inside a C# double-quoted literal. The caller
            // receives exactly "Can't save." for 0x80030103.
            AddErrorText(errorMap, 0x80030103, "Can't save.");
            AddErrorText(errorMap, 0x80030104, "The compound file %1 was produced with an incompatible version of storage.");
            AddErrorText(errorMap, 0x80030105, "The compound file %1 was produced with a newer version of storage.");
            AddErrorText(errorMap, 0x80030106, "Share.exe or equivalent is required for operation.");
            AddErrorText(errorMap, 0x80030107, "Illegal operation called on non-file based storage.");
            AddErrorText(errorMap, 0x80030108, "Illegal operation called on object with extant marshallings.");
            AddErrorText(errorMap, 0x80030109, "The docfile has been corrupted.");
            AddErrorText(errorMap, 0x80030110, "OLE32.DLL has been loaded at the wrong address.");
            AddErrorText(errorMap, 0x80030201, "The file download was aborted abnormally.  The file is incomplete.");
            AddErrorText(errorMap, 0x80030202, "The file download has been terminated.");
            // Keys 0x00030200 to 0x00030206 are non-negative, so Succeeded returns true for them
            // while GetErrorText still returns text. Their literals fit in int and convert
            // implicitly to the uint parameter, and AddErrorText's cast leaves them unchanged:
            // 0x00030200 stays 197120. These texts also report outcomes with "(commit succeeded)".
            AddErrorText(errorMap, 0x00030200, "The underlying file was converted to compound file format.");
            AddErrorText(errorMap, 0x00030201, "The storage operation should block until more data is available.");
            AddErrorText(errorMap, 0x00030202, "The storage operation should retry immediately.");
            AddErrorText(errorMap, 0x00030203, "The notified event sink will not influence the storage operation.");
            AddErrorText(errorMap, 0x00030204, "Multiple opens prevent consolidated. (commit succeeded).");
            AddErrorText(errorMap, 0x00030205, "Consolidation of the storage file failed. (commit succeeded).");
            AddErrorText(errorMap, 0x00030206, "Consolidation of the storage file is inappropriate. (commit succeeded).");
            // The 0x80040000 run carries texts about object verbs, advise flags, caches, monikers
            // of linked sources and in-place states. The keys are not contiguous: after 0x80040012
            // the run resumes at 0x80040064, so the codes in between fall through to string.Empty.
            AddErrorText(errorMap, 0x80040000, "Invalid OLEVERB structure");
            AddErrorText(errorMap, 0x80040001, "Invalid advise flags");
            AddErrorText(errorMap, 0x80040002, "Can't enumerate any more, because the associated data is missing");
            AddErrorText(errorMap, 0x80040003, "This implementation doesn't take advises");
            AddErrorText(errorMap, 0x80040004, "There is no connection for this connection ID");
            AddErrorText(errorMap, 0x80040005, "Need to run the object to perform this operation");
            AddErrorText(errorMap, 0x80040006, "There is no cache to operate on");
            AddErrorText(errorMap, 0x80040007, "Uninitialized object");
            AddErrorText(errorMap, 0x80040008, "Linked object's source class has changed");
            AddErrorText(errorMap, 0x80040009, "Not able to get the moniker of the object");
            AddErrorText(errorMap, 0x8004000a, "Not able to bind to the source");
            AddErrorText(errorMap, 0x8004000b, "Object is static; operation not allowed");
            AddErrorText(errorMap, 0x8004000c, "User canceled out of save dialog");
            AddErrorText(errorMap, 0x8004000d, "Invalid rectangle");
            AddErrorText(errorMap, 0x8004000e, "compobj.dll is too old for the ole2.dll initialized");
            AddErrorText(errorMap, 0x8004000f, "Invalid window handle");
            AddErrorText(errorMap, 0x80040010, "Object is not in any of the inplace active states");
            AddErrorText(errorMap, 0x80040011, "Not able to convert object");
            AddErrorText(errorMap, 0x80040012, "Not able to perform the operation because object is not given storage yet");
            // Texts from 0x80040064 to 0x8004006d name data-transfer structures and clipboard
            // formats. Those names appear only inside the strings. Nothing in this class inspects
            // or validates such structures; it only pairs numbers with words.
            AddErrorText(errorMap, 0x80040064, "Invalid FORMATETC structure");
            AddErrorText(errorMap, 0x80040065, "Invalid DVTARGETDEVICE structure");
            AddErrorText(errorMap, 0x80040066, "Invalid STDGMEDIUM structure");
            AddErrorText(errorMap, 0x80040067, "Invalid STATDATA structure");
            AddErrorText(errorMap, 0x80040068, "Invalid lindex");
            AddErrorText(errorMap, 0x80040069, "Invalid tymed");
            AddErrorText(errorMap, 0x8004006a, "Invalid clipboard format");
            AddErrorText(errorMap, 0x8004006b, "Invalid aspect(s)");
            AddErrorText(errorMap, 0x8004006c, "tdSize parameter of the DVTARGETDEVICE structure is invalid");
            AddErrorText(errorMap, 0x8004006d, "Object doesn't support IViewObject interface");
            // 0x80040102 repeats the text of 0x8004000f, "Invalid window handle", and 0x80070578
            // repeats it with a trailing period. Code that compares GetErrorText results as
            // strings must allow for that punctuation difference, or compare codes instead.
            AddErrorText(errorMap, 0x80040100, "Trying to revoke a drop target that has not been registered");
            AddErrorText(errorMap, 0x80040101, "This window has already been registered as a drop target");
            AddErrorText(errorMap, 0x80040102, "Invalid window handle");
            AddErrorText(errorMap, 0x80040110, "Class does not support aggregation (or class object is remote)");
            AddErrorText(errorMap, 0x80040111, "ClassFactory cannot supply requested class");
            AddErrorText(errorMap, 0x80040112, "Class is not licensed for use");
            AddErrorText(errorMap, 0x80040140, "Error drawing view");
            AddErrorText(errorMap, 0x80040150, "Could not read key from registry");
            AddErrorText(errorMap, 0x80040151, "Could not write key to registry");
            AddErrorText(errorMap, 0x80040152, "Could not find the key in the registry");
            AddErrorText(errorMap, 0x80040153, "Invalid value for registry");
            // The registry and class-registration texts run to 0x80040168. 0x80040154, "Class not
            // registered", is reached only when the caller passes its signed form, -2147221164.
            // Passing the unsigned literal would need the same unchecked cast that the constants
            // above use.
            AddErrorText(errorMap, 0x80040154, "Class not registered");
            AddErrorText(errorMap, 0x80040155, "Interface not registered");
            AddErrorText(errorMap, 0x80040160, "CATID does not exist");
            AddErrorText(errorMap, 0x80040161, "Description not found");
            AddErrorText(errorMap, 0x80040164, "No package in Class Store meets this criteria");
            AddErrorText(errorMap, 0x80040165, "Deleting this will break referential integrity");
            AddErrorText(errorMap, 0x80040166, "No such CLSID in Class Store");
            AddErrorText(errorMap, 0x80040167, "The Class Store is corrupted or has a version that is no more supported");
            AddErrorText(errorMap, 0x80040168, "No such Class Store");
            AddErrorText(errorMap, 0x80040170, "Cache not updated");
            // Verb texts here have positive twins later: 0x80040181 "Invalid verb for OLE object"
            // matches the non-negative key 0x00040180 word for word. The same text can therefore
            // come back for a success code and for a failure code.
            AddErrorText(errorMap, 0x80040180, "No verbs for OLE object");
            AddErrorText(errorMap, 0x80040181, "Invalid verb for OLE object");
            AddErrorText(errorMap, 0x800401a0, "Undo is not available");
            AddErrorText(errorMap, 0x800401a1, "Space for tools is not available");
            // Keys 0x800401c0 to 0x800401c6 concern stream and bitmap conversion, and the
            // clipboard operation failures follow at 0x800401d0 to 0x800401d4. Codes between those
            // two runs have no entry.
            AddErrorText(errorMap, 0x800401c0, "OLESTREAM Get method failed");
            AddErrorText(errorMap, 0x800401c1, "OLESTREAM Put method failed");
            AddErrorText(errorMap, 0x800401c2, "Contents of the OLESTREAM not in correct format");
            AddErrorText(errorMap, 0x800401c3, "There was an error in a Windows GDI call while converting the bitmap to a DIB");
            AddErrorText(errorMap, 0x800401c4, "Contents of the IStorage not in correct format");
            AddErrorText(errorMap, 0x800401c5, "Contents of IStorage is missing one of the standard streams");
            AddErrorText(errorMap, 0x800401c6, "There was an error in a Windows GDI call while converting the DIB to a bitmap.");
            AddErrorText(errorMap, 0x800401d0, "OpenClipboard Failed");
            AddErrorText(errorMap, 0x800401d1, "EmptyClipboard Failed");
            AddErrorText(errorMap, 0x800401d2, "SetClipboard Failed");
            AddErrorText(errorMap, 0x800401d3, "Data on clipboard is invalid");
            AddErrorText(errorMap, 0x800401d4, "CloseClipboard Failed");
            // Moniker texts run from 0x800401e0 to 0x800401ef. Several have positive counterparts
            // at 0x000401e2 to 0x000401e7 with different wording. Sign and text together describe
            // these outcomes, and Succeeded is true only for the positive ones.
            AddErrorText(errorMap, 0x800401e0, "Moniker needs to be connected manually");
            AddErrorText(errorMap, 0x800401e1, "Operation exceeded deadline");
            AddErrorText(errorMap, 0x800401e2, "Moniker needs to be generic");
            AddErrorText(errorMap, 0x800401e3, "Operation unavailable");
            AddErrorText(errorMap, 0x800401e4, "Invalid syntax");
            AddErrorText(errorMap, 0x800401e5, "No object for moniker");
            AddErrorText(errorMap, 0x800401e6, "Bad extension for file");
            AddErrorText(errorMap, 0x800401e7, "Intermediate operation failed");
            AddErrorText(errorMap, 0x800401e8, "Moniker is not bindable");
            AddErrorText(errorMap, 0x800401e9, "Moniker is not bound");
            AddErrorText(errorMap, 0x800401ea, "Moniker cannot open file");
            AddErrorText(errorMap, 0x800401eb, "User input required for operation to succeed");
            AddErrorText(errorMap, 0x800401ec, "Moniker class has no inverse");
            AddErrorText(errorMap, 0x800401ed, "Moniker does not refer to storage");
            AddErrorText(errorMap, 0x800401ee, "No common prefix");
            AddErrorText(errorMap, 0x800401ef, "Moniker could not be enumerated");
            // 0x800401f0 and 0x800401f1 both speak of CoInitialize but are separate keys, and
            // 0x8001010F carries similar text under yet another number. Callers that branch on the
            // outcome should compare codes, not these texts.
            AddErrorText(errorMap, 0x800401f0, "CoInitialize has not been called.");
            AddErrorText(errorMap, 0x800401f1, "CoInitialize has already been called.");
            AddErrorText(errorMap, 0x800401f2, "Class of object cannot be determined");
            AddErrorText(errorMap, 0x800401f3, "Invalid class string");
            AddErrorText(errorMap, 0x800401f4, "Invalid interface string");
            AddErrorText(errorMap, 0x800401f5, "Application not found");
            AddErrorText(errorMap, 0x800401f6, "Application cannot be run more than once");
            AddErrorText(errorMap, 0x800401f7, "Some error in application program");
            AddErrorText(errorMap, 0x800401f8, "DLL for class not found");
            AddErrorText(errorMap, 0x800401f9, "Error in the DLL");
            AddErrorText(errorMap, 0x800401fa, "Wrong OS or OS version for application");
            AddErrorText(errorMap, 0x800401fb, "Object is not registered");
            AddErrorText(errorMap, 0x800401fc, "Object is already registered");
            AddErrorText(errorMap, 0x800401fd, "Object is not connected to server");
            AddErrorText(errorMap, 0x800401fe, "Application was launched but it didn't register a class factory");
            AddErrorText(errorMap, 0x800401ff, "Object has been released");
            // Keys 0x80040200 to 0x8004021b cover access-control texts. The source escapes a
            // backslash and double quotes in 0x80040209, so the returned string contains a single
            // backslash between the Domain and Name markers and an asterisk in real double quotes.
            AddErrorText(errorMap, 0x80040200, "Unable to impersonate DCOM client");
            AddErrorText(errorMap, 0x80040201, "Unable to obtain server's security context");
            AddErrorText(errorMap, 0x80040202, "Unable to open the access token of the current thread");
            AddErrorText(errorMap, 0x80040203, "Unable to obtain user info from an access token");
            AddErrorText(errorMap, 0x80040204, "The client who called IAccessControl::IsAccessPermitted was the trustee provided tot he method");
            AddErrorText(errorMap, 0x80040205, "Unable to obtain the client's security blanket");
            AddErrorText(errorMap, 0x80040206, "Unable to set a discretionary ACL into a security descriptor");
            AddErrorText(errorMap, 0x80040207, "The system function, AccessCheck, returned false");
            AddErrorText(errorMap, 0x80040208, "Either NetAccessDel or NetAccessAdd returned an error code.");
            AddErrorText(errorMap, 0x80040209, "One of the trustee strings provided by the user did not conform to the <Domain>\\<Name> syntax and it was not the \"*\" string");
            AddErrorText(errorMap, 0x8004020a, "One of the security identifiers provided by the user was invalid");
            AddErrorText(errorMap, 0x8004020b, "Unable to convert a wide character trustee string to a multibyte trustee string");
            AddErrorText(errorMap, 0x8004020c, "Unable to find a security identifier that corresponds to a trustee string provided by the user");
            AddErrorText(errorMap, 0x8004020d, "The system function, LookupAccountSID, failed");
            AddErrorText(errorMap, 0x8004020e, "Unable to find a trustee name that corresponds to a security identifier provided by the user");
            AddErrorText(errorMap, 0x8004020f, "The system function, LookupAccountName, failed");
            AddErrorText(errorMap, 0x80040210, "Unable to set or reset a serialization handle");
            AddErrorText(errorMap, 0x80040211, "Unable to obtain the Windows directory");
            AddErrorText(errorMap, 0x80040212, "Path too long");
            AddErrorText(errorMap, 0x80040213, "Unable to generate a uuid.");
            AddErrorText(errorMap, 0x80040214, "Unable to create file");
            AddErrorText(errorMap, 0x80040215, "Unable to close a serialization handle or a file handle.");
            AddErrorText(errorMap, 0x80040216, "The number of ACEs in an ACL exceeds the system limit");
            AddErrorText(errorMap, 0x80040217, "Not all the DENY_ACCESS ACEs are arranged in front of the GRANT_ACCESS ACEs in the stream");
            AddErrorText(errorMap, 0x80040218, "The version of ACL format in the stream is not supported by this implementation of IAccessControl");
            AddErrorText(errorMap, 0x80040219, "Unable to open the access token of the server process");
            AddErrorText(errorMap, 0x8004021a, "Unable to decode the ACL in the stream provided by the user");
            AddErrorText(errorMap, 0x8004021b, "The COM IAccessControl object is not initialized");
            // Another run of non-negative keys, 0x00040000 to 0x000401e7. For all of them
            // Succeeded is true and Failed is false, yet each has text. A caller that logs only
            // failures will never ask for these texts unless it also checks success codes.
            AddErrorText(errorMap, 0x00040000, "Use the registry database to provide the requested information");
            AddErrorText(errorMap, 0x00040001, "Success, but static");
            AddErrorText(errorMap, 0x00040002, "Macintosh clipboard format");
            AddErrorText(errorMap, 0x00040100, "Successful drop took place");
            AddErrorText(errorMap, 0x00040101, "Drag-drop operation canceled");
            AddErrorText(errorMap, 0x00040102, "Use the default cursor");
            AddErrorText(errorMap, 0x00040130, "Data has same FORMATETC");
            AddErrorText(errorMap, 0x00040140, "View is already frozen");
            AddErrorText(errorMap, 0x00040170, "FORMATETC not supported");
            AddErrorText(errorMap, 0x00040171, "Same cache");
            AddErrorText(errorMap, 0x00040172, "Some cache(s) not updated");
            AddErrorText(errorMap, 0x00040180, "Invalid verb for OLE object");
            AddErrorText(errorMap, 0x00040181, "Verb number is valid but verb cannot be done now");
            AddErrorText(errorMap, 0x00040182, "Invalid window handle passed");
            AddErrorText(errorMap, 0x000401a0, "Message is too long; some of it had to be truncated before displaying");
            AddErrorText(errorMap, 0x000401c0, "Unable to convert OLESTREAM to IStorage");
            AddErrorText(errorMap, 0x000401e2, "Moniker reduced to itself");
            AddErrorText(errorMap, 0x000401e4, "Common prefix is this moniker");
            AddErrorText(errorMap, 0x000401e5, "Common prefix is input moniker");
            AddErrorText(errorMap, 0x000401e6, "Common prefix is both monikers");
            AddErrorText(errorMap, 0x000401e7, "Moniker is already registered in running object table");
            // The largest run starts here with keys from 0x80070001 upward. It holds the values of
            // E_ACCESSDENIED (0x80070005), E_HANDLE (0x80070006), E_OUTOFMEMORY (0x8007000e) and
            // E_INVALIDARG (0x80070057). FindData scans from the start, so each of these is found
            // only after more than three hundred earlier comparisons.
            AddErrorText(errorMap, 0x80070001, "Incorrect function");
            AddErrorText(errorMap, 0x80070002, " The system cannot find the file specified");
            AddErrorText(errorMap, 0x80070003, "The system cannot find the path specified");
            AddErrorText(errorMap, 0x80070004, "The system cannot open the file");
            AddErrorText(errorMap, 0x80070005, "Access is denied");
            AddErrorText(errorMap, 0x80070006, "The handle is invalid");
            AddErrorText(errorMap, 0x80070007, "The storage control blocks were destroyed");
            AddErrorText(errorMap, 0x80070008, "Not enough storage is available to process this command");
            AddErrorText(errorMap, 0x80070009, "The storage control block address is invalid");
            AddErrorText(errorMap, 0x8007000a, "The environment is incorrect");
            AddErrorText(errorMap, 0x8007000b, "An attempt was made to load a program with an incorrect format");
            AddErrorText(errorMap, 0x8007000c, "The access code is invalid");
            AddErrorText(errorMap, 0x8007000d, "The data is invalid.");
            AddErrorText(errorMap, 0x8007000e, "Not enough storage is available to complete this operation.");
            AddErrorText(errorMap, 0x8007000f, "The system cannot find the drive specified.");
            AddErrorText(errorMap, 0x80070010, "The directory cannot be removed.");
            AddErrorText(errorMap, 0x80070011, "The system cannot move the file to a different disk drive.");
            AddErrorText(errorMap, 0x80070012, "There are no more files.");
            AddErrorText(errorMap, 0x80070013, "The media is write protected.");
            AddErrorText(errorMap, 0x80070014, "The system cannot find the device specified.");
            AddErrorText(errorMap, 0x80070015, "The device is not ready.");
            AddErrorText(errorMap, 0x80070016, "The device does not recognize the command.");
            AddErrorText(errorMap, 0x80070017, "Data error (cyclic redundancy check).");
            AddErrorText(errorMap, 0x80070018, "The program issued a command but the command length is incorrect.");
            AddErrorText(errorMap, 0x80070019, "The drive cannot locate a specific area or track on the disk.");
            AddErrorText(errorMap, 0x8007001a, "The specified disk or diskette cannot be accessed.");
            AddErrorText(errorMap, 0x8007001b, "The drive cannot find the sector requested.");
            AddErrorText(errorMap, 0x8007001c, "The printer is out of paper.");
            AddErrorText(errorMap, 0x8007001d, "The system cannot write to the specified device");
            AddErrorText(errorMap, 0x8007001e, "The system cannot read from the specified device");
            AddErrorText(errorMap, 0x8007001f, "A device attached to the system is not functioning.");
            AddErrorText(errorMap, 0x80070020, "The process cannot access the file because it is being used by another process.");
            AddErrorText(errorMap, 0x80070021, "The process cannot access the file because another process has locked a portion of the file.");
            // The placeholders %1, %2 and %3 in this text come back unfilled. The returned string
            // gives no hint of which values belong there, so a caller that wants a complete
            // message must supply them from its own context.
            AddErrorText(errorMap, 0x80070022, "The wrong diskette is in the drive. Insert %2 (Volume Serial Number: %3) into drive %1.");
            AddErrorText(errorMap, 0x80070024, "Too many files opened for sharing.");
            AddErrorText(errorMap, 0x80070026, "Reached the end of the file.");
            AddErrorText(errorMap, 0x80070027, "The disk is full.");
            AddErrorText(errorMap, 0x80070032, "The network request is not supported.");
            AddErrorText(errorMap, 0x80070033, "The remote computer is not available.");
            AddErrorText(errorMap, 0x80070034, "A duplicate name exists on the network.");
            AddErrorText(errorMap, 0x80070035, "The network path was not found.");
            AddErrorText(errorMap, 0x80070036, "The network is busy.");
            AddErrorText(errorMap, 0x80070037, "The specified network resource or device is no longer available.");
            AddErrorText(errorMap, 0x80070038, "The network BIOS command limit has been reached.");
            AddErrorText(errorMap, 0x80070039, "A network adapter hardware error occurred.");
            AddErrorText(errorMap, 0x8007003a, "The specified server cannot perform the requested operation.");
            AddErrorText(errorMap, 0x8007003b, "An unexpected network error occurred.");
            AddErrorText(errorMap, 0x8007003c, "The remote adapter is not compatible.");
            AddErrorText(errorMap, 0x8007003d, "The printer queue is full.");
            AddErrorText(errorMap, 0x8007003e, "Space to store the file waiting to be printed is not available on the server.");
            AddErrorText(errorMap, 0x8007003f, "Your file waiting to be printed was deleted.");
            AddErrorText(errorMap, 0x80070040, "The specified network name is no longer available.");
            AddErrorText(errorMap, 0x80070041, "Network access is denied.");
            AddErrorText(errorMap, 0x80070042, "The network resource type is not correct.");
            AddErrorText(errorMap, 0x80070043, "The network name cannot be found.");
            AddErrorText(errorMap, 0x80070044, "The name limit for the local computer network adapter card was exceeded.");
            AddErrorText(errorMap, 0x80070045, "The network BIOS session limit was exceeded.");
            AddErrorText(errorMap, 0x80070046, "The remote server has been paused or is in the process of being started.");
            AddErrorText(errorMap, 0x80070047, "No more connections can be made to this remote computer at this time because there are already as many connections as the computer can accept.");
            AddErrorText(errorMap, 0x80070048, "The specified printer or disk device has been paused.");
            AddErrorText(errorMap, 0x80070050, "The file exists.");
            AddErrorText(errorMap, 0x80070052, "The directory or file cannot be created.");
            AddErrorText(errorMap, 0x80070053, "Fail on INT 24.");
            AddErrorText(errorMap, 0x80070054, "Storage to process this request is not available.");
            AddErrorText(errorMap, 0x80070055, "The local device name is already in use.");
            AddErrorText(errorMap, 0x80070056, "The specified network password is not correct.");
            // E_INVALIDARG's value lands here. Signed, 0x80070057 is -2147024809. The cast in
            // AddErrorText produces the same number, so Find's == comparison matches when the
            // constant is passed.
            AddErrorText(errorMap, 0x80070057, "The parameter is incorrect.");
            AddErrorText(errorMap, 0x80070058, "A write fault occurred on the network.");
            AddErrorText(errorMap, 0x80070059, "The system cannot start another process at this time.");
            AddErrorText(errorMap, 0x80070064, "Cannot create another system semaphore.");
            AddErrorText(errorMap, 0x80070065, "The exclusive semaphore is owned by another process.");
            AddErrorText(errorMap, 0x80070066, "The semaphore is set and cannot be closed.");
            AddErrorText(errorMap, 0x80070067, "The semaphore cannot be set again.");
            AddErrorText(errorMap, 0x80070068, "Cannot request exclusive semaphores at interrupt time.");
            AddErrorText(errorMap, 0x80070069, "The previous ownership of this semaphore has ended.");
            AddErrorText(errorMap, 0x8007006a, "Insert the diskette for drive %1.");
            AddErrorText(errorMap, 0x8007006b, "The program stopped because an alternate diskette was not inserted.");
            AddErrorText(errorMap, 0x8007006c, "The disk is in use or locked by another process.");
            AddErrorText(errorMap, 0x8007006d, "The pipe has been ended.");
            AddErrorText(errorMap, 0x8007006e, "The system cannot open the device or file specified.");
            AddErrorText(errorMap, 0x8007006f, "The file name is too long.");
            AddErrorText(errorMap, 0x80070070, "There is not enough space on the disk.");
            AddErrorText(errorMap, 0x80070071, "No more internal file identifiers available.");
            AddErrorText(errorMap, 0x80070072, "The target internal file identifier is incorrect.");
            AddErrorText(errorMap, 0x80070075, "The IOCTL call made by the application program is not correct.");
            AddErrorText(errorMap, 0x80070076, "The verify-on-write switch parameter value is not correct.");
            AddErrorText(errorMap, 0x80070077, "The system does not support the command requested.");
            AddErrorText(errorMap, 0x80070078, "This function is not supported on this system.");
            AddErrorText(errorMap, 0x80070079, "The semaphore timeout period has expired.");
            AddErrorText(errorMap, 0x8007007a, "The data area passed to a system call is too small.");
            AddErrorText(errorMap, 0x8007007b, "The filename, directory name, or volume label syntax is incorrect.");
            AddErrorText(errorMap, 0x8007007c, "The system call level is not correct.");
            AddErrorText(errorMap, 0x8007007d, "The disk has no volume label.");
            AddErrorText(errorMap, 0x8007007e, "The specified module could not be found.");
            AddErrorText(errorMap, 0x8007007f, "The specified procedure could not be found.");
            AddErrorText(errorMap, 0x80070080, "There are no child processes to wait for.");
            AddErrorText(errorMap, 0x80070081, "The %1 application cannot be run in Win32 mode.");
            AddErrorText(errorMap, 0x80070082, "Attempt to use a file handle to an open disk partition for an operation other than raw disk I/O.");
            AddErrorText(errorMap, 0x80070083, "An attempt was made to move the file pointer before the beginning of the file.");
            AddErrorText(errorMap, 0x80070084, "The file pointer cannot be set on the specified device or file.");
            AddErrorText(errorMap, 0x80070085, "A JOIN or SUBST command cannot be used for a drive that contains previously joined drives.");
            AddErrorText(errorMap, 0x80070086, "An attempt was made to use a JOIN or SUBST command on a drive that has already been joined.");
            AddErrorText(errorMap, 0x80070087, "An attempt was made to use a JOIN or SUBST command on a drive that has already been substituted.");
            AddErrorText(errorMap, 0x80070088, "The system tried to delete the JOIN of a drive that is not joined.");
            AddErrorText(errorMap, 0x80070089, "The system tried to delete the substitution of a drive that is not substituted.");
            AddErrorText(errorMap, 0x8007008a, "The system tried to join a drive to a directory on a joined drive.");
            AddErrorText(errorMap, 0x8007008b, "The system tried to substitute a drive to a directory on a substituted drive.");
            AddErrorText(errorMap, 0x8007008c, "The system tried to join a drive to a directory on a substituted drive.");
            AddErrorText(errorMap, 0x8007008d, "The system tried to SUBST a drive to a directory on a joined drive.");
            AddErrorText(errorMap, 0x8007008e, "The system cannot perform a JOIN or SUBST at this time.");
            AddErrorText(errorMap, 0x8007008f, "The system cannot join or substitute a drive to or for a directory on the same drive.");
            AddErrorText(errorMap, 0x80070090, "The directory is not a subdirectory of the root directory.");
            AddErrorText(errorMap, 0x80070091, "The directory is not empty.");
            AddErrorText(errorMap, 0x80070092, "The path specified is being used in a substitute.");
            AddErrorText(errorMap, 0x80070093, "Not enough resources are available top rocess this command.");
            AddErrorText(errorMap, 0x80070094, "The path specified cannot be used at this time.");
            AddErrorText(errorMap, 0x80070095, "An attempt was made to join or substitute a drive for which a directory on the drive is the target of a previous substitute.");
            AddErrorText(errorMap, 0x80070096, "System trace information was not specified in your CONFIG.SYS file, or tracing is disallowed.");
            AddErrorText(errorMap, 0x80070097, "The number of specified semaphore events for DosMuxSemWait is not correct.");
            AddErrorText(errorMap, 0x80070098, "DosMuxSemWait did not execute; too many semaphores are already set.");
            AddErrorText(errorMap, 0x80070099, "The DosMuxSemWait list is not correct.");
            AddErrorText(errorMap, 0x8007009a, "The volume label you entered exceeds the label character limit of the target file system.");
            AddErrorText(errorMap, 0x8007009b, "Cannot create another thread.");
            AddErrorText(errorMap, 0x8007009c, "The recipient process has refused the signal.");
            AddErrorText(errorMap, 0x8007009d, "The segment is already discarded and cannot be locked.");
            AddErrorText(errorMap, 0x8007009e, "The segment is already unlocked.");
            AddErrorText(errorMap, 0x8007009f, "The address for the thread ID is not correct.");
            AddErrorText(errorMap, 0x800700a0, "The argument string passed to DosExecPgm is not correct.");
            AddErrorText(errorMap, 0x800700a1, "The specified path is invalid.");
            AddErrorText(errorMap, 0x800700a2, "A signal is already pending.");
            AddErrorText(errorMap, 0x800700a4, "No more threads can be created in the system.");
            AddErrorText(errorMap, 0x800700a7, "Unable to lock a region of a file.");
            AddErrorText(errorMap, 0x800700aa, "The requested resource is in use.");
            AddErrorText(errorMap, 0x800700ad, "A lock request was not outstanding for the supplied cancel region.");
            AddErrorText(errorMap, 0x800700ae, "The file system does not support atomic changes to the lock type.");
            AddErrorText(errorMap, 0x800700b4, "The system detected a segment number that was not correct.");
            // Many keys in this stretch return the identical text "The operating system cannot run
            // %1.": 0x800700b6, 0x800700bc to 0x800700be, 0x800700c0, 0x800700c2, 0x800700c3,
            // 0x800700c6, 0x800700c9 and 0x800700ca. Mapping the text back to a code will not give
            // a unique answer.
            AddErrorText(errorMap, 0x800700b6, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700b7, "Cannot create a file when that file already exists.");
            AddErrorText(errorMap, 0x800700ba, "The flag passed is not correct.");
            AddErrorText(errorMap, 0x800700bb, "The specified system semaphore name was not found.");
            AddErrorText(errorMap, 0x800700bc, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700bd, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700be, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700bf, "Cannot run %1 in Win32 mode.");
            AddErrorText(errorMap, 0x800700c0, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700c1, "%1 is not a valid Win32 application.");
            AddErrorText(errorMap, 0x800700c2, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700c3, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700c4, "The operating system cannot run this application program.");
            AddErrorText(errorMap, 0x800700c5, "The operating system is not presently configured to run this application.");
            AddErrorText(errorMap, 0x800700c6, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700c7, "The operating system cannot run this application program.");
            AddErrorText(errorMap, 0x800700c8, "The code segment cannot be greater than or equal to 64K.");
            AddErrorText(errorMap, 0x800700c9, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700ca, "The operating system cannot run %1.");
            AddErrorText(errorMap, 0x800700cb, "The system could not find the environment option that was entered.");
            AddErrorText(errorMap, 0x800700cd, "No process in the command subtree has a signal handler.");
            AddErrorText(errorMap, 0x800700ce, "The filename or extension is too long.");
            AddErrorText(errorMap, 0x800700cf, "The ring 2 stack is in use.");
            AddErrorText(errorMap, 0x800700d0, "The global filename characters, * or ?, are entered incorrectly or too many global filename characters are specified.");
            AddErrorText(errorMap, 0x800700d1, "The signal being posted is not correct.");
            AddErrorText(errorMap, 0x800700d2, "The signal handler cannot be set.");
            AddErrorText(errorMap, 0x800700d4, "The segment is locked and cannot be reallocated.");
            AddErrorText(errorMap, 0x800700d6, "Too many dynamic-link modules are attached to this program or dynamic-link module.");
            AddErrorText(errorMap, 0x800700d7, "Can't nest calls to LoadModule.");
            AddErrorText(errorMap, 0x800700d8, "The image file %1 is valid, but is for a machine type other than the current machine.");
            // Pipe texts sit at 0x800700e6 to 0x800700e9, and more pipe entries appear much later
            // at 0x80070217 and 0x80070218. Entries are grouped by number, not by subject, so a
            // search for one topic must cover the whole list.
            AddErrorText(errorMap, 0x800700e6, "The pipe state is invalid.");
            AddErrorText(errorMap, 0x800700e7, "All pipe instances are busy.");
            AddErrorText(errorMap, 0x800700e8, "The pipe is being closed.");
            AddErrorText(errorMap, 0x800700e9, "No process is on the other end of the pipe.");
            AddErrorText(errorMap, 0x800700ea, "More data is available.");
            AddErrorText(errorMap, 0x800700f0, "The session was canceled.");
            AddErrorText(errorMap, 0x800700fe, "The specified extended attribute name was invalid.");
            AddErrorText(errorMap, 0x800700ff, "The extended attributes are inconsistent.");
            AddErrorText(errorMap, 0x80070103, "No more data is available.");
            AddErrorText(errorMap, 0x8007010a, "The copy functions cannot be used.");
            AddErrorText(errorMap, 0x8007010b, "The directory name is invalid.");
            AddErrorText(errorMap, 0x80070113, "The extended attributes did not fit in the buffer.");
            AddErrorText(errorMap, 0x80070114, "The extended attribute file on the mounted file system is corrupt.");
            AddErrorText(errorMap, 0x80070115, "The extended attribute table file is full.");
            AddErrorText(errorMap, 0x80070116, "The specified extended attribute handle is invalid.");
            AddErrorText(errorMap, 0x8007011a, "The mounted file system does not support extended attributes.");
            AddErrorText(errorMap, 0x80070120, "Attempt to release mutex not owned by caller.");
            AddErrorText(errorMap, 0x8007012a, "Too many posts were made to a semaphore.");
            AddErrorText(errorMap, 0x8007012b, "Only part of a ReadProcessMemoty or WriteProcessMemory request was completed.");
            AddErrorText(errorMap, 0x8007012c, "The oplock request is denied.");
            AddErrorText(errorMap, 0x8007012d, "An invalid oplock acknowledgment was received by the system.");
            AddErrorText(errorMap, 0x8007013d, "The system cannot find message text for message number AddErrorText(errorMap, 0x%1 in the message file for %2.");
            AddErrorText(errorMap, 0x800701e7, "Attempt to access invalid address.");
            AddErrorText(errorMap, 0x80070216, "Arithmetic result exceeded 32 bits.");
            AddErrorText(errorMap, 0x80070217, "There is a process on other end of the pipe.");
            AddErrorText(errorMap, 0x80070218, "Waiting for a process to open the other end of the pipe.");
            // The keys jump to 0x800703e2 for extended-attribute and I/O texts. The registry texts
            // follow at 0x800703f1 to 0x800703fe. Codes between 0x80070218 and 0x800703e2 have no
            // entry and yield string.Empty.
            AddErrorText(errorMap, 0x800703e2, "Access to the extended attribute was denied.");
            AddErrorText(errorMap, 0x800703e3, "The I/O operation has been aborted because of either a thread exit or an application request.");
            AddErrorText(errorMap, 0x800703e4, "Overlapped I/O event is not in a signaled state.");
            AddErrorText(errorMap, 0x800703e5, "Overlapped I/O operation is in progress.");
            AddErrorText(errorMap, 0x800703e6, "Invalid access to memory location.");
            AddErrorText(errorMap, 0x800703e7, "Error performing inpage operation.");
            AddErrorText(errorMap, 0x800703e9, "Recursion too deep; the stack overflowed.");
            AddErrorText(errorMap, 0x800703ea, "The window cannot act on the sent message.");
            AddErrorText(errorMap, 0x800703eb, "Cannot complete this function.");
            AddErrorText(errorMap, 0x800703ec, "Invalid flags.");
            AddErrorText(errorMap, 0x800703ed, "The volume does not contain a recognized file system. Please make sure that all required file system drivers are loaded and that the volume is not corrupted.");
            AddErrorText(errorMap, 0x800703ee, "The volume for a file has been externally altered so that the opened file is no longer valid.");
            AddErrorText(errorMap, 0x800703ef, "The requested operation cannot be performed in full-screen mode.");
            AddErrorText(errorMap, 0x800703f0, "An attempt was made to reference a token that does not exist.");
            AddErrorText(errorMap, 0x800703f1, "The configuration registry database is corrupt.");
            AddErrorText(errorMap, 0x800703f2, "The configuration registry key is invalid.");
            AddErrorText(errorMap, 0x800703f3, "The configuration registry key could not be opened.");
            AddErrorText(errorMap, 0x800703f4, "The configuration registry key could not be read.");
            AddErrorText(errorMap, 0x800703f5, "The configuration registry key could not be written.");
            AddErrorText(errorMap, 0x800703f6, "One of the files in the registry database had to be recovered by use of a log or alternate copy.  The recovery was successful.");
            AddErrorText(errorMap, 0x800703f7, "The registry is corrupted. The structure of one of the files that contains registry data is corrupted, or the system's image of the file in memory is corrupted, or the file could not be recovered because the alternate copy or log was absent or corrupted.");
            AddErrorText(errorMap, 0x800703f8, "An I/O operation initiated by the registry failed unrecoverably. The registry could not read in, or write out, or flush, one of the files that contain the system's image of the registry.");
            AddErrorText(errorMap, 0x800703f9, "The system has attempted to load or restore a file into the registry, but the specified file is not in a registry file format.");
            AddErrorText(errorMap, 0x800703fa, "Illegal operation attempted on a registry key that has been marked for deletion.");
            AddErrorText(errorMap, 0x800703fb, "System could not allocate the required space in a registry log.");
            AddErrorText(errorMap, 0x800703fc, "Cannot create a symbolic link in a registry key that already has subkeys or values.");
            AddErrorText(errorMap, 0x800703fd, "Cannot create a stable subkey under a volatile parent key.");
            AddErrorText(errorMap, 0x800703fe, "A notify change request is being completed and the information is not being returned in the caller's buffer. The caller now needs to enumerate the files to find the changes.");
            // Service-control texts cover 0x8007041b to 0x8007043a. Their wording assumes a
            // running service manager, but the lookup does nothing beyond matching the number. The
            // result says nothing about the state of any service on the machine.
            AddErrorText(errorMap, 0x8007041b, "A stop control has been sent to a service that other running services are dependent on.");
            AddErrorText(errorMap, 0x8007041c, "The requested control is not valid for this service.");
            AddErrorText(errorMap, 0x8007041d, "The service did not respond to the start or control request in a timely fashion.");
            AddErrorText(errorMap, 0x8007041e, "A thread could not be created for the service.");
            AddErrorText(errorMap, 0x8007041f, "The service database is locked.");
            AddErrorText(errorMap, 0x80070420, "An instance of the service is already running.");
            AddErrorText(errorMap, 0x80070421, "The account name is invalid or does not exist.");
            AddErrorText(errorMap, 0x80070422, "The service cannot be started, either because it is disabled or because it has no enabled devices associated with it.");
            AddErrorText(errorMap, 0x80070423, "Circular service dependency was specified.");
            AddErrorText(errorMap, 0x80070424, "The specified service does not exist as an installed service.");
            AddErrorText(errorMap, 0x80070425, "The service cannot accept control messages at this time.");
            AddErrorText(errorMap, 0x80070426, "The service has not been started.");
            AddErrorText(errorMap, 0x80070427, "The service process could not connect to the service controller.");
            AddErrorText(errorMap, 0x80070428, "An exception occurred in the service when handling the control request.");
            AddErrorText(errorMap, 0x80070429, "The database specified does not exist.");
            AddErrorText(errorMap, 0x8007042a, "The service has returned a service-specific error code.");
            AddErrorText(errorMap, 0x8007042b, "The process terminated unexpectedly.");
            AddErrorText(errorMap, 0x8007042c, "The dependency service or group failed to start.");
            AddErrorText(errorMap, 0x8007042d, "The service did not start due to a logon failure.");
            AddErrorText(errorMap, 0x8007042e, "After starting, the service hung in a start-pending state.");
            AddErrorText(errorMap, 0x8007042f, "The specified service database lock is invalid.");
            AddErrorText(errorMap, 0x80070430, "The specified service has been marked for deletion.");
            AddErrorText(errorMap, 0x80070431, "The specified service already exists.");
            AddErrorText(errorMap, 0x80070432, "The system is currently running with the last-known-good configuration.");
            AddErrorText(errorMap, 0x80070433, "The dependency service does not exist or has been marked for deletion.");
            AddErrorText(errorMap, 0x80070434, "The current boot has already been accepted for use as the last-known-good control set.");
            AddErrorText(errorMap, 0x80070435, "No attempts to start the service have been made since the last boot.");
            AddErrorText(errorMap, 0x80070436, "The name is already in use as either a service name or a service display name.");
            AddErrorText(errorMap, 0x80070437, "The account specified for this service is different from the account specified for other services running in the same process.");
            AddErrorText(errorMap, 0x80070438, "Failure actions can only be set for Win32 services, not for drivers.");
            AddErrorText(errorMap, 0x80070439, "This service runs in the same process as the service control manager. Therefore, the service control manager cannot take action if this service's process terminates unexpectedly.");
            AddErrorText(errorMap, 0x8007043a, "No recovery program has been configured for this service.");
            // Tape, media and low-level device texts start at 0x8007044c and run into the
            // disk-controller and power texts near 0x80070476. Several of them embed parenthesised
            // details, which are part of the returned string.
            AddErrorText(errorMap, 0x8007044c, "The physical end of the tape has been reached.");
            AddErrorText(errorMap, 0x8007044d, "A tape access reached a filemark.");
            AddErrorText(errorMap, 0x8007044e, "The beginning of the tape or a partition was encountered.");
            AddErrorText(errorMap, 0x8007044f, "A tape access reached the end of a set of files.");
            AddErrorText(errorMap, 0x80070450, "No more data is on the tape.");
            AddErrorText(errorMap, 0x80070451, "Tape could not be partitioned.");
            AddErrorText(errorMap, 0x80070452, "When accessing a new tape of a multivolume partition, the current blocksize is incorrect.");
            AddErrorText(errorMap, 0x80070453, "Tape partition information could not be found when loading a tape.");
            AddErrorText(errorMap, 0x80070454, "Unable to lock the media eject mechanism.");
            AddErrorText(errorMap, 0x80070455, "Unable to unload the media.");
            AddErrorText(errorMap, 0x80070456, "The media in the drive may have changed.");
            AddErrorText(errorMap, 0x80070457, "The I/O bus was reset.");
            AddErrorText(errorMap, 0x80070458, "No media in drive.");
            AddErrorText(errorMap, 0x80070459, "No mapping for the Unicode character exists in the target multi-byte code page.");
            AddErrorText(errorMap, 0x8007045a, "A dynamic link library (DLL) initialization routine failed.");
            AddErrorText(errorMap, 0x8007045b, "A system shutdown is in progress.");
            AddErrorText(errorMap, 0x8007045c, "Unable to abort the system shutdown because no shutdown was in progress.");
            AddErrorText(errorMap, 0x8007045d, "The request could not be performed because of an I/O device error.");
            AddErrorText(errorMap, 0x8007045e, "No serial device was successfully initialized.  The serial driver will unload.");
            AddErrorText(errorMap, 0x8007045f, "Unable to open a device that was sharing an interrupt request (IRQ) with other devices. At least one other device that uses that IRQ was already opened.");
            AddErrorText(errorMap, 0x80070460, "A serial I/O operation was completed by another write to the serial port. (The IOCTL_SERIAL_XOFF_COUNTER reached zero.)");
            AddErrorText(errorMap, 0x80070461, "A serial I/O operation completed because the timeout period expired. (The IOCTL_SERIAL_XOFF_COUNTER did not reach zero.)");
            AddErrorText(errorMap, 0x80070462, "No ID address mark was found on the floppy disk.");
            AddErrorText(errorMap, 0x80070463, "Mismatch between the floppy disk sector ID field and the floppy disk controller track address.");
            AddErrorText(errorMap, 0x80070464, "The floppy disk controller reported an error that is not recognized by the floppy disk driver.");
            AddErrorText(errorMap, 0x80070465, "The floppy disk controller returned inconsistent results in its registers.");
            AddErrorText(errorMap, 0x80070466, "While accessing the hard disk, a recalibrate operation failed, even after retries.");
            AddErrorText(errorMap, 0x80070467, "While accessing the hard disk, a disk operation failed even after retries.");
            AddErrorText(errorMap, 0x80070468, "While accessing the hard disk, a disk controller reset was needed, but even that failed.");
            AddErrorText(errorMap, 0x80070469, "Physical end of tape encountered.");
            AddErrorText(errorMap, 0x8007046a, "Not enough server storage is available to process this command.");
            AddErrorText(errorMap, 0x8007046b, "A potential deadlock condition has been detected.");
            AddErrorText(errorMap, 0x8007046c, "The base address or the file offset specified does not have the proper alignment.");
            AddErrorText(errorMap, 0x80070474, "An attempt to change the system power state was vetoed by another application or driver.");
            AddErrorText(errorMap, 0x80070475, "The system BIOS failed an attempt to change the system power state.");
            AddErrorText(errorMap, 0x80070476, "An attempt was made to create more links on a file than the file system supports.");
            // Texts about program versions and formats, and about media changers, fill 0x8007047e
            // to 0x80070495. 0x80070490, "Element not found.", has the same words as 0x8002802b,
            // another repeated text under two keys.
            AddErrorText(errorMap, 0x8007047e, "The specified program requires a newer version of Windows.");
            AddErrorText(errorMap, 0x8007047f, "The specified program is not a Windows or MS-DOS program.");
            AddErrorText(errorMap, 0x80070480, "Cannot start more than one instance of the specified program.");
            AddErrorText(errorMap, 0x80070481, "The specified program was written for an earlier version of Windows.");
            AddErrorText(errorMap, 0x80070482, "One of the library files needed to run this application is damaged.");
            AddErrorText(errorMap, 0x80070483, "No application is associated with the specified file for this operation.");
            AddErrorText(errorMap, 0x80070484, "An error occurred in sending the command to the application.");
            AddErrorText(errorMap, 0x80070485, "One of the library files needed to run this application cannot be found.");
            AddErrorText(errorMap, 0x80070486, "The current process has used all of its system allowance of handles for Window Manager objects.");
            AddErrorText(errorMap, 0x80070487, "The message can be used only with synchronous operations.");
            AddErrorText(errorMap, 0x80070488, "The indicated source element has no media.");
            AddErrorText(errorMap, 0x80070489, "The indicated destination element already contains media.");
            AddErrorText(errorMap, 0x8007048a, "The indicated element does not exist.");
            AddErrorText(errorMap, 0x8007048b, "The indicated element is part of a magazine that is not present.");
            AddErrorText(errorMap, 0x8007048c, "The indicated device requires reinitialization due to hardware errors.");
            AddErrorText(errorMap, 0x8007048d, "The device has indicated that cleaning is required before further operations are attempted.");
            AddErrorText(errorMap, 0x8007048e, "The device has indicated that its door is open.");
            AddErrorText(errorMap, 0x8007048f, "The device is not connected.");
            AddErrorText(errorMap, 0x80070490, "Element not found.");
            AddErrorText(errorMap, 0x80070491, "There was no match for the specified key in the index.");
            AddErrorText(errorMap, 0x80070492, "The property set specified does not exist on the object.");
            AddErrorText(errorMap, 0x80070493, "The point passed to GetMouseMovePoints is not in the buffer.");
            AddErrorText(errorMap, 0x80070494, "The tracking (workstation) service is not running.");
            AddErrorText(errorMap, 0x80070495, "The Volume ID could not be found.");
            // Order breaks here. Keys 0x8007083c through 0x80070964 are added before 0x800704b0
            // resumes the lower numbers, and 0x800717e6 later comes ahead of 0x800707d0. The list
            // is therefore unsorted, and a binary search in FindData would need sorting first. The
            // current linear Find is indifferent to order except when a code is duplicated.
            AddErrorText(errorMap, 0x8007083c, "The network connection was made successfully, but the user had to be prompted for a password other than the one originally specified.");
            AddErrorText(errorMap, 0x8007089a, "The specified username is invalid.");
            AddErrorText(errorMap, 0x800708ca, "This network connection does not exist.");
            AddErrorText(errorMap, 0x80070961, "This network connection has files open or requests pending.");
            AddErrorText(errorMap, 0x80070962, "Active connections still exist.");
            AddErrorText(errorMap, 0x80070964, "The device is in use by an active process and cannot be disconnected.");
            // Network connection and naming texts resume at 0x800704b0 and run through 0x800704e3.
            // The keys mix lower- and upper-case hex letters (0x800704cA, 0x800704cB and so on),
            // which C# treats identically. A plain-text search of this source for a code should
            // ignore case.
            AddErrorText(errorMap, 0x800704b0, "The specified device name is invalid.");
            AddErrorText(errorMap, 0x800704b1, "The device is not currently connected but it is a remembered connection.");
            AddErrorText(errorMap, 0x800704b2, "An attempt was made to remember a device that had previously been remembered.");
            AddErrorText(errorMap, 0x800704b3, "No network provider accepted the given network path.");
            AddErrorText(errorMap, 0x800704b4, "The specified network provider name is invalid.");
            AddErrorText(errorMap, 0x800704b5, "Unable to open the network connection profile.");
            AddErrorText(errorMap, 0x800704b6, "The network connection profile is corrupted.");
            AddErrorText(errorMap, 0x800704b7, "Cannot enumerate a noncontainer.");
            AddErrorText(errorMap, 0x800704b8, "An extended error has occurred.");
            AddErrorText(errorMap, 0x800704b9, "The format of the specified group name is invalid.");
            AddErrorText(errorMap, 0x800704ba, "The format of the specified computer name is invalid.");
            AddErrorText(errorMap, 0x800704bb, "The format of the specified event name is invalid.");
            AddErrorText(errorMap, 0x800704bc, "The format of the specified domain name is invalid.");
            AddErrorText(errorMap, 0x800704bd, "The format of the specified service name is invalid.");
            AddErrorText(errorMap, 0x800704be, "The format of the specified network name is invalid.");
            AddErrorText(errorMap, 0x800704bf, "The format of the specified share name is invalid.");
            AddErrorText(errorMap, 0x800704c0, "The format of the specified password is invalid.");
            AddErrorText(errorMap, 0x800704c1, "The format of the specified message name is invalid.");
            AddErrorText(errorMap, 0x800704c2, "The format of the specified message destination is invalid.");
            AddErrorText(errorMap, 0x800704c3, "The credentials supplied conflict with an existing set of credentials.");
            AddErrorText(errorMap, 0x800704c4, "An attempt was made to establish a session to a network server, but there are already too many sessions established to that server.");
            AddErrorText(errorMap, 0x800704c5, "The workgroup or domain name is already in use by another computer on the network.");
            AddErrorText(errorMap, 0x800704c6, "The network is not present or not started.");
            AddErrorText(errorMap, 0x800704c7, "The operation was canceled by the user.");
            AddErrorText(errorMap, 0x800704c8, "The requested operation cannot be performed on a file with a user-mapped section open.");
            AddErrorText(errorMap, 0x800704c9, "The remote system refused the network connection.");
            AddErrorText(errorMap, 0x800704cA, "The network connection was gracefully closed.");
            AddErrorText(errorMap, 0x800704cB, "The network transport endpoint already has an address associated with it.");
            AddErrorText(errorMap, 0x800704cC, "An address has not yet been associated with the network endpoint.");
            AddErrorText(errorMap, 0x800704cD, "An operation was attempted on a nonexistent network connection.");
            AddErrorText(errorMap, 0x800704cE, "An invalid operation was attempted on an active network connection.");
            AddErrorText(errorMap, 0x800704cF, "The remote network is not reachable by the transport.");
            AddErrorText(errorMap, 0x800704d0, "The remote system is not reachable by the transport.");
            AddErrorText(errorMap, 0x800704d1, "The remote system does not support the transport protocol.");
            AddErrorText(errorMap, 0x800704d2, "No service is operating at the destination network endpoint on the remote system.");
            AddErrorText(errorMap, 0x800704d3, "The request was aborted.");
            AddErrorText(errorMap, 0x800704d4, "The network connection was aborted by the local system.");
            AddErrorText(errorMap, 0x800704d5, "The operation could not be completed.  A retry should be performed.");
            AddErrorText(errorMap, 0x800704d6, "A connection to the server could not be made because the limit on the number of concurrent connections for this account has been reached.");
            AddErrorText(errorMap, 0x800704d7, "Attempting to log in during an unauthorized time of day for this account.");
            AddErrorText(errorMap, 0x800704d8, "The account is not authorized to log in from this station.");
            AddErrorText(errorMap, 0x800704d9, "The network address could not be used for the operation requested.");
            AddErrorText(errorMap, 0x800704da, "The service is already registered.");
            AddErrorText(errorMap, 0x800704db, "The specified service does not exist.");
            AddErrorText(errorMap, 0x800704dc, "The operation being requested was not performed because the user");
            AddErrorText(errorMap, 0x800704dd, "The operation being requested was not performed because the user has not logged on to the network. The specified service does not exist.");
            AddErrorText(errorMap, 0x800704de, "Continue with work in progress.");
            AddErrorText(errorMap, 0x800704df, "An attempt was made to perform an initialization operation when initialization has already been completed.");
            AddErrorText(errorMap, 0x800704e0, "No more local devices.");
            AddErrorText(errorMap, 0x800704e1, "The specified site does not exist.");
            AddErrorText(errorMap, 0x800704e2, "A domain controller with the specified name already exists.");
            AddErrorText(errorMap, 0x800704e3, "An error occurred while installing the Windows NT directory service. Please view the event log for more information.");
            // Security and account texts start at 0x80070514. 0x80070564 and 0x80070569 share the
            // text "Logon failure: the user has not been granted the requested logon type at this
            // computer.", so those two codes cannot be told apart by their message.
            AddErrorText(errorMap, 0x80070514, "Not all privileges referenced are assigned to the caller.");
            AddErrorText(errorMap, 0x80070515, "Some mapping between account names and security IDs was not done.");
            AddErrorText(errorMap, 0x80070516, "No system quota limits are specifically set for this account.");
            AddErrorText(errorMap, 0x80070517, "No encryption key is available.  A well-known encryption key was returned.");
            AddErrorText(errorMap, 0x80070518, "The Windows NT password is too complex to be converted to a LAN Manager password.  The LAN Manager password returned is a NULL string.");
            AddErrorText(errorMap, 0x80070519, "The revision level is unknown.");
            AddErrorText(errorMap, 0x8007051a, "Indicates two revision levels are incompatible.");
            AddErrorText(errorMap, 0x8007051b, "This security ID may not be assigned as the owner of this object.");
            AddErrorText(errorMap, 0x8007051c, "This security ID may not be assigned as the primary group of an object.");
            AddErrorText(errorMap, 0x8007051d, "An attempt has been made to operate on an impersonation token by a thread that is not currently impersonating a client.");
            AddErrorText(errorMap, 0x8007051e, "The group may not be disabled.");
            AddErrorText(errorMap, 0x8007051f, "There are currently no logon servers available to service the logon request.");
            AddErrorText(errorMap, 0x80070520, "A specified logon session does not exist.  It may already have been terminated.");
            AddErrorText(errorMap, 0x80070521, "A specified privilege does not exist.");
            AddErrorText(errorMap, 0x80070522, "A required privilege is not held by the client.");
            AddErrorText(errorMap, 0x80070523, "The name provided is not a properly formed account name.");
            AddErrorText(errorMap, 0x80070524, "The specified user already exists.");
            AddErrorText(errorMap, 0x80070525, "The specified user does not exist.");
            AddErrorText(errorMap, 0x80070526, "The specified group already exists.");
            AddErrorText(errorMap, 0x80070527, "The specified group does not exist.");
            AddErrorText(errorMap, 0x80070528, "Either the specified user account is already a member of the specified group, or the specified group cannot be deleted because it contains a member.");
            AddErrorText(errorMap, 0x80070529, "The specified user account is not a member of the specified group account.");
            AddErrorText(errorMap, 0x8007052a, "The last remaining administration account cannot be disabled");
            AddErrorText(errorMap, 0x8007052b, "Unable to update the password.  The value provided as the current password is incorrect.");
            AddErrorText(errorMap, 0x8007052c, "Unable to update the password.  The value provided for the new password contains values that are not allowed in passwords.");
            AddErrorText(errorMap, 0x8007052d, "Unable to update the password because a password update rule has been");
            AddErrorText(errorMap, 0x8007052e, "Logon failure: unknown user name or bad password.");
            AddErrorText(errorMap, 0x8007052f, "Logon failure: user account restriction.");
            AddErrorText(errorMap, 0x80070530, "Logon failure: account logon time restriction violation.");
            AddErrorText(errorMap, 0x80070531, "Logon failure: user not allowed to log on to this computer.");
            AddErrorText(errorMap, 0x80070532, "Logon failure: the specified account password has expired.");
            AddErrorText(errorMap, 0x80070533, "Logon failure: account currently disabled.");
            AddErrorText(errorMap, 0x80070534, "No mapping between account names and security IDs was done.");
            AddErrorText(errorMap, 0x80070535, "Too many local user identifiers (LUIDs) were requested at one time.");
            AddErrorText(errorMap, 0x80070536, "No more local user identifiers (LUIDs) are available.");
            AddErrorText(errorMap, 0x80070537, "The subauthority part of a security ID is invalid for this particular use.");
            AddErrorText(errorMap, 0x80070538, "The access control list (ACL) structure is invalid.");
            AddErrorText(errorMap, 0x80070539, "The security ID structure is invalid.");
            AddErrorText(errorMap, 0x8007053a, "The security descriptor structure is invalid.");
            AddErrorText(errorMap, 0x8007053c, "The inherited access control list (ACL) or access control entry (ACE) could not be built.");
            AddErrorText(errorMap, 0x8007053d, "The server is currently disabled.");
            AddErrorText(errorMap, 0x8007053e, "The server is currently enabled.");
            AddErrorText(errorMap, 0x8007053f, "The value provided was an invalid value for an identifier authority.");
            AddErrorText(errorMap, 0x80070540, "No more memory is available for security information updates.");
            AddErrorText(errorMap, 0x80070541, "The specified attributes are invalid, or incompatible with the attributes for the group as a whole.");
            AddErrorText(errorMap, 0x80070542, "Either a required impersonation level was not provided, or the provided impersonation level is invalid.");
            AddErrorText(errorMap, 0x80070543, "Cannot open an anonymous level security token.");
            AddErrorText(errorMap, 0x80070544, "The validation information class requested was invalid.");
            AddErrorText(errorMap, 0x80070545, "The type of the token is inappropriate for its attempted use.");
            AddErrorText(errorMap, 0x80070546, "Unable to perform a security operation on an object that has no associated security.");
            AddErrorText(errorMap, 0x80070547, "Indicates a Windows NT Server could not be contacted or that objects within the domain are protected such that necessary information could not be retrieved.");
            AddErrorText(errorMap, 0x80070548, "The security account manager (SAM) or local security authority (LSA) server was in the wrong state to perform the security operation.");
            AddErrorText(errorMap, 0x80070549, "The domain was in the wrong state to perform the security operation.");
            AddErrorText(errorMap, 0x8007054a, "This operation is only allowed for the Primary Domain Controller of the domain.");
            AddErrorText(errorMap, 0x8007054b, "The specified domain did not exist.");
            AddErrorText(errorMap, 0x8007054c, "The specified domain already exists.");
            AddErrorText(errorMap, 0x8007054d, "An attempt was made to exceed the limit on the number of domains per server.");
            AddErrorText(errorMap, 0x8007054e, "Unable to complete the requested operation because of either a catastrophic media failure or a data structure corruption on the disk.");
            AddErrorText(errorMap, 0x8007054f, "The security account database contains an internal inconsistency.");
            AddErrorText(errorMap, 0x80070550, "Generic access types were contained in an access mask which should already be mapped to nongeneric types.");
            AddErrorText(errorMap, 0x80070551, "A security descriptor is not in the right format (absolute or self-relative).");
            AddErrorText(errorMap, 0x80070552, "The requested action is restricted for use by logon processes only.  The calling process has not registered as a logon process.");
            AddErrorText(errorMap, 0x80070553, "Cannot start a new logon session with an ID that is already in use.");
            AddErrorText(errorMap, 0x80070554, "A specified authentication package is unknown.");
            AddErrorText(errorMap, 0x80070555, "The logon session is not in a state that is consistent with the requested operation.");
            AddErrorText(errorMap, 0x80070556, "The logon session ID is already in use.");
            AddErrorText(errorMap, 0x80070557, "A logon request contained an invalid logon type value.");
            AddErrorText(errorMap, 0x80070558, "Unable to impersonate using a named pipe until data has been read from that pipe.");
            AddErrorText(errorMap, 0x80070559, "The transaction state of a registry subtree is incompatible with the requested operation.");
            AddErrorText(errorMap, 0x8007055a, "An internal security database corruption has been encountered.");
            AddErrorText(errorMap, 0x8007055b, "Cannot perform this operation on built-in accounts.");
            AddErrorText(errorMap, 0x8007055c, "Cannot perform this operation on this built-in special group.");
            AddErrorText(errorMap, 0x8007055d, "Cannot perform this operation on this built-in special user.");
            AddErrorText(errorMap, 0x8007055e, "The user cannot be removed from a group because the group is currently the user's primary group.");
            AddErrorText(errorMap, 0x8007055f, "The token is already in use as a primary token.");
            AddErrorText(errorMap, 0x80070560, "The specified local group does not exist.");
            AddErrorText(errorMap, 0x80070561, "The specified account name is not a member of the local group.");
            AddErrorText(errorMap, 0x80070562, "The specified account name is already a member of the local group.");
            AddErrorText(errorMap, 0x80070563, "The specified local group already exists.");
            AddErrorText(errorMap, 0x80070564, "Logon failure: the user has not been granted the requested logon type at this computer.");
            AddErrorText(errorMap, 0x80070565, "The maximum number of secrets that may be stored in a single system has been  exceeded.");
            AddErrorText(errorMap, 0x80070566, "The length of a secret exceeds the maximum length allowed.");
            AddErrorText(errorMap, 0x80070567, "The local security authority database contains an internal inconsistency.");
            AddErrorText(errorMap, 0x80070568, "During a logon attempt, the user's security context accumulated too many security IDs.");
            AddErrorText(errorMap, 0x80070569, "Logon failure: the user has not been granted the requested logon type at this computer.");
            AddErrorText(errorMap, 0x8007056a, "A cross-encrypted password is necessary to change a user password.");
            AddErrorText(errorMap, 0x8007056b, "A new member could not be added to a local group because the member does not exist.");
            AddErrorText(errorMap, 0x8007056c, "A new member could not be added to a local group because the member has the wrong account type.");
            AddErrorText(errorMap, 0x8007056d, "Too many security IDs have been specified.");
            AddErrorText(errorMap, 0x8007056e, "A cross-encrypted password is necessary to change this user password.");
            AddErrorText(errorMap, 0x8007056f, "Indicates an ACL contains no inheritable components.");
            AddErrorText(errorMap, 0x80070570, "The file or directory is corrupted and unreadable.");
            AddErrorText(errorMap, 0x80070571, "The disk structure is corrupted and unreadable.");
            AddErrorText(errorMap, 0x80070572, "There is no user session key for the specified logon session.");
            AddErrorText(errorMap, 0x80070573, "The service being accessed is licensed for a particular number of connections. No more connections can be made to the service at this time because there are already as many connections as the service can accept.");
            // User-interface texts, from window and menu handles through hooks, list boxes and
            // scroll bars, occupy 0x80070578 to 0x800705b5. 0x800705b4 has the same timeout text
            // as 0x8001011f, one more pair that shares words under separate keys.
            AddErrorText(errorMap, 0x80070578, "Invalid window handle.");
            AddErrorText(errorMap, 0x80070579, "Invalid menu handle.");
            AddErrorText(errorMap, 0x8007057a, "Invalid cursor handle.");
            AddErrorText(errorMap, 0x8007057b, "Invalid accelerator table handle.");
            AddErrorText(errorMap, 0x8007057c, "Invalid hook handle.");
            AddErrorText(errorMap, 0x8007057d, "Invalid handle to a multiple-window position structure.");
            AddErrorText(errorMap, 0x8007057E, "Cannot create a top-level child window.");
            AddErrorText(errorMap, 0x8007057F, "Cannot find window class.");
            AddErrorText(errorMap, 0x80070580, "Invalid window; it belongs to other thread.");
            AddErrorText(errorMap, 0x80070581, "Hot key is already registered.");
            AddErrorText(errorMap, 0x80070582, "Class already exists.");
            AddErrorText(errorMap, 0x80070583, "Class does not exist.");
            AddErrorText(errorMap, 0x80070584, "Class still has open windows.");
            AddErrorText(errorMap, 0x80070585, "Invalid index.");
            AddErrorText(errorMap, 0x80070586, "Invalid icon handle.");
            AddErrorText(errorMap, 0x80070587, "Using private DIALOG window words.");
            AddErrorText(errorMap, 0x80070588, "The list box identifier was not found.");
            AddErrorText(errorMap, 0x80070589, "No wildcards were found.");
            AddErrorText(errorMap, 0x8007058A, "Thread does not have a clipboard open.");
            AddErrorText(errorMap, 0x8007058B, "Hot key is not registered.");
            AddErrorText(errorMap, 0x8007058C, "The window is not a valid dialog window.");
            AddErrorText(errorMap, 0x8007058D, "Control ID not found.");
            AddErrorText(errorMap, 0x8007058E, "Invalid message for a combo box because it does not have an edit control.");
            AddErrorText(errorMap, 0x8007058F, "The window is not a combo box.");
            AddErrorText(errorMap, 0x80070590, "Height must be less than 256.");
            AddErrorText(errorMap, 0x80070591, "Invalid device context (DC) handle.");
            AddErrorText(errorMap, 0x80070592, "Invalid hook procedure type.");
            AddErrorText(errorMap, 0x80070593, "Invalid hook procedure.");
            AddErrorText(errorMap, 0x80070594, "Cannot set nonlocal hook without a module handle.");
            AddErrorText(errorMap, 0x80070595, "This hook procedure can only be set globally.");
            AddErrorText(errorMap, 0x80070596, "The journal hook procedure is already installed.");
            AddErrorText(errorMap, 0x80070597, "The hook procedure is not installed.");
            AddErrorText(errorMap, 0x80070598, "Invalid message for single-selection list box.");
            AddErrorText(errorMap, 0x80070599, "LB_SETCOUNT sent to non-lazy list box.");
            AddErrorText(errorMap, 0x8007059a, "This list box does not support tab stops.");
            AddErrorText(errorMap, 0x8007059b, "Cannot destroy object created by another thread.");
            AddErrorText(errorMap, 0x8007059c, "Child windows cannot have menus.");
            AddErrorText(errorMap, 0x8007059d, "The window does not have a system menu.");
            AddErrorText(errorMap, 0x8007059e, "Invalid message box style.");
            AddErrorText(errorMap, 0x8007059f, "Invalid system-wide (SPI_*) parameter.");
            AddErrorText(errorMap, 0x800705a0, "Screen already locked.");
            AddErrorText(errorMap, 0x800705a1, "All handles to windows in a multiple-window position structure must have the same parent.");
            AddErrorText(errorMap, 0x800705a2, "The window is not a child window.");
            AddErrorText(errorMap, 0x800705a3, "Invalid GW_* command.");
            AddErrorText(errorMap, 0x800705a4, "Invalid thread identifier.");
            AddErrorText(errorMap, 0x800705a5, "Cannot process a message from a window that is not a multiple document interface (MDI) window.");
            AddErrorText(errorMap, 0x800705a6, "Popup menu already active.");
            AddErrorText(errorMap, 0x800705a7, "The window does not have scroll bars.");
            AddErrorText(errorMap, 0x800705a8, "Scroll bar range cannot be greater than AddErrorText(errorMap, 0x7FFF.");
            AddErrorText(errorMap, 0x800705a9, "Cannot show or remove the window in the way specified.");
            // 0x800705aa to 0x800705ac share one text, and 0x800705ad and 0x800705ae share
            // another. GetErrorText gives each of these codes a message, but not one that
            // distinguishes it from its neighbours.
            AddErrorText(errorMap, 0x800705aa, "Insufficient system resources exist to complete the requested service.");
            AddErrorText(errorMap, 0x800705ab, "Insufficient system resources exist to complete the requested service.");
            AddErrorText(errorMap, 0x800705ac, "Insufficient system resources exist to complete the requested service.");
            AddErrorText(errorMap, 0x800705ad, "Insufficient quota to complete the requested service.");
            AddErrorText(errorMap, 0x800705ae, "Insufficient quota to complete the requested service.");
            AddErrorText(errorMap, 0x800705af, "The paging file is too small for this operation to complete.");
            AddErrorText(errorMap, 0x800705b0, "A menu item was not found.");
            AddErrorText(errorMap, 0x800705b1, "Invalid keyboard layout handle.");
            AddErrorText(errorMap, 0x800705b2, "Hook type not allowed.");
            AddErrorText(errorMap, 0x800705b3, "This operation requires an interactive window station.");
            AddErrorText(errorMap, 0x800705b4, "This operation returned because the timeout period expired.");
            AddErrorText(errorMap, 0x800705b5, "Invalid monitor handle.");
            // Event-log texts occupy 0x800705dc to 0x800705df. The next key is 0x80070641, so
            // codes between them produce string.Empty.
            AddErrorText(errorMap, 0x800705dc, "The event log file is corrupted.");
            AddErrorText(errorMap, 0x800705dd, "No event log file could be opened, so the event logging service did not start.");
            AddErrorText(errorMap, 0x800705de, "The event log file is full.");
            AddErrorText(errorMap, 0x800705df, "The event log file has changed between read operations.");
            // Installer texts fill 0x80070641 to 0x80070650. 0x80070642, "The user canceled the
            // installation.", is negative like the rest. Failed reports a user's cancellation the
            // same as a fault, and a caller must check the value itself to treat it differently.
            AddErrorText(errorMap, 0x80070641, "Failure accessing install service.");
            AddErrorText(errorMap, 0x80070642, "The user canceled the installation.");
            AddErrorText(errorMap, 0x80070643, "Fatal error during installation.");
            AddErrorText(errorMap, 0x80070644, "Installation suspended, incomplete.");
            AddErrorText(errorMap, 0x80070645, "Product code not registered.");
            AddErrorText(errorMap, 0x80070646, "Feature ID not registered.");
            AddErrorText(errorMap, 0x80070647, "Component ID not registered.");
            AddErrorText(errorMap, 0x80070648, "Unknown property.");
            AddErrorText(errorMap, 0x80070649, "Handle is in an invalid state.");
            AddErrorText(errorMap, 0x8007064a, "Configuration data corrupt.");
            AddErrorText(errorMap, 0x8007064b, "Language not available.");
            AddErrorText(errorMap, 0x8007064c, "Install source unavailable.");
            AddErrorText(errorMap, 0x8007064d, "Database version unsupported.");
            AddErrorText(errorMap, 0x8007064e, "Product is uninstalled.");
            AddErrorText(errorMap, 0x8007064f, "SQL query syntax invalid or unsupported.");
            AddErrorText(errorMap, 0x80070650, "Record field does not exist.");
            // RPC binding and transport texts start at 0x800706a4 and continue through 0x80070728.
            // 0x800706ba, "The RPC server is unavailable.", has the signed value -2147023174,
            // which is what an interop caller passes in.
            AddErrorText(errorMap, 0x800706a4, "The string binding is invalid.");
            AddErrorText(errorMap, 0x800706a5, "The binding handle is not the correct type.");
            AddErrorText(errorMap, 0x800706a6, "The binding handle is invalid.");
            AddErrorText(errorMap, 0x800706a7, "The RPC protocol sequence is not supported.");
            AddErrorText(errorMap, 0x800706a8, "The RPC protocol sequence is invalid.");
            AddErrorText(errorMap, 0x800706a9, "The string universal unique identifier (UUID) is invalid.");
            AddErrorText(errorMap, 0x800706aa, "The endpoint format is invalid.");
            AddErrorText(errorMap, 0x800706ab, "The network address is invalid.");
            AddErrorText(errorMap, 0x800706ac, "No endpoint was found.");
            AddErrorText(errorMap, 0x800706ad, "The timeout value is invalid.");
            AddErrorText(errorMap, 0x800706ae, "The object universal unique identifier (UUID) was not found.");
            AddErrorText(errorMap, 0x800706af, "The object universal unique identifier (UUID) has already been registered.");
            AddErrorText(errorMap, 0x800706b0, "The type universal unique identifier (UUID) has already been registered.");
            AddErrorText(errorMap, 0x800706b1, "The RPC server is already listening.");
            AddErrorText(errorMap, 0x800706b2, "No protocol sequences have been registered.");
            AddErrorText(errorMap, 0x800706b3, "The RPC server is not listening.");
            AddErrorText(errorMap, 0x800706b4, "The manager type is unknown.");
            AddErrorText(errorMap, 0x800706b5, "The interface is unknown.");
            AddErrorText(errorMap, 0x800706b6, "There are no bindings.");
            AddErrorText(errorMap, 0x800706b7, "There are no protocol sequences.");
            AddErrorText(errorMap, 0x800706b8, "The endpoint cannot be created.");
            AddErrorText(errorMap, 0x800706b9, "Not enough resources are available to complete this operation.");
            AddErrorText(errorMap, 0x800706ba, "The RPC server is unavailable.");
            AddErrorText(errorMap, 0x800706bb, "The RPC server is too busy to complete this operation.");
            AddErrorText(errorMap, 0x800706bc, "The network options are invalid.");
            AddErrorText(errorMap, 0x800706bd, "There are no remote procedure calls active on this thread.");
            AddErrorText(errorMap, 0x800706be, "The remote procedure call failed.");
            AddErrorText(errorMap, 0x800706bf, "The remote procedure call failed and did not execute.");
            AddErrorText(errorMap, 0x800706c0, "A remote procedure call (RPC) protocol error occurred.");
            AddErrorText(errorMap, 0x800706c2, "The transfer syntax is not supported by the RPC server.");
            AddErrorText(errorMap, 0x800706c4, "The universal unique identifier (UUID) type is not supported.");
            AddErrorText(errorMap, 0x800706c5, "The tag is invalid.");
            AddErrorText(errorMap, 0x800706c6, "The array bounds are invalid.");
            AddErrorText(errorMap, 0x800706c7, "The binding does not contain an entry name.");
            // Upper-case hex begins in the middle of this run at 0x800706C8. The values continue
            // in sequence from 0x800706c7, so the change of letter case leaves the keys
            // unaffected.
            AddErrorText(errorMap, 0x800706C8, "The name syntax is invalid.");
            AddErrorText(errorMap, 0x800706C9, "The name syntax is not supported.");
            AddErrorText(errorMap, 0x800706CB, "No network address is available to use to construct a universal unique identifier (UUID).");
            AddErrorText(errorMap, 0x800706CC, "The endpoint is a duplicate.");
            AddErrorText(errorMap, 0x800706CD, "The authentication type is unknown.");
            AddErrorText(errorMap, 0x800706CE, "The maximum number of calls is too small.");
            AddErrorText(errorMap, 0x800706CF, "The string is too long.");
            AddErrorText(errorMap, 0x800706D0, "The RPC protocol sequence was not found.");
            AddErrorText(errorMap, 0x800706D1, "The procedure number is out of range.");
            AddErrorText(errorMap, 0x800706D2, "The binding does not contain any authentication information.");
            AddErrorText(errorMap, 0x800706D3, "The authentication service is unknown.");
            AddErrorText(errorMap, 0x800706D4, "The authentication level is unknown.");
            AddErrorText(errorMap, 0x800706D5, "The security context is invalid.");
            AddErrorText(errorMap, 0x800706D6, "The authorization service is unknown.");
            AddErrorText(errorMap, 0x800706D7, "The entry is invalid.");
            AddErrorText(errorMap, 0x800706d8, "The server endpoint cannot perform the operation.");
            AddErrorText(errorMap, 0x800706d9, "There are no more endpoints available from the endpoint mapper.");
            AddErrorText(errorMap, 0x800706da, "No interfaces have been exported.");
            AddErrorText(errorMap, 0x800706db, "The entry name is incomplete.");
            AddErrorText(errorMap, 0x800706dc, "The version option is invalid.");
            AddErrorText(errorMap, 0x800706dd, "There are no more members.");
            AddErrorText(errorMap, 0x800706de, "There is nothing to unexport.");
            AddErrorText(errorMap, 0x800706df, "The interface was not found.");
            AddErrorText(errorMap, 0x800706e0, "The entry already exists.");
            AddErrorText(errorMap, 0x800706e1, "The entry is not found.");
            AddErrorText(errorMap, 0x800706e2, "The name service is unavailable.");
            AddErrorText(errorMap, 0x800706e3, "The network address family is invalid.");
            AddErrorText(errorMap, 0x800706e4, "The requested operation is not supported.");
            AddErrorText(errorMap, 0x800706e5, "No security context is available to allow impersonation.");
            AddErrorText(errorMap, 0x800706e6, "An internal error occurred in a remote procedure call (RPC).");
            AddErrorText(errorMap, 0x800706e7, "The RPC server attempted an integer division by zero.");
            AddErrorText(errorMap, 0x800706e8, "An addressing error occurred in the RPC server.");
            AddErrorText(errorMap, 0x800706e9, "A floating-point operation at the RPC server caused a division by zero.");
            AddErrorText(errorMap, 0x800706ea, "A floating-point underflow occurred at the RPC server.");
            AddErrorText(errorMap, 0x800706eb, "A floating-point overflow occurred at the RPC server.");
            AddErrorText(errorMap, 0x800706ec, "The list of RPC servers available for the binding of auto handles has been exhausted.");
            AddErrorText(errorMap, 0x800706ed, "Unable to open the character translation table file.");
            AddErrorText(errorMap, 0x800706ee, "The file containing the character translation table has fewer than 512 bytes.");
            AddErrorText(errorMap, 0x800706ef, "A null context handle was passed from the client to the host during a remote procedure call.");
            AddErrorText(errorMap, 0x800706f1, "The context handle changed during a remote procedure call.");
            AddErrorText(errorMap, 0x800706f2, "The binding handles passed to a remote procedure call do not match.");
            AddErrorText(errorMap, 0x800706f3, "The stub is unable to get the remote procedure call handle.");
            AddErrorText(errorMap, 0x800706f4, "A null reference pointer was passed to the stub.");
            AddErrorText(errorMap, 0x800706f5, "The enumeration value is out of range.");
            AddErrorText(errorMap, 0x800706f6, "The byte count is too small.");
            AddErrorText(errorMap, 0x800706f7, "The stub received bad data.");
            // Upper-case entries resume at 0x800706F8 after lower-case ones. The domain trust
            // texts that follow, 0x800706fb to 0x800706fe, and the account texts after them,
            // remain ordinary failure codes under Failed.
            AddErrorText(errorMap, 0x800706F8, "The supplied user buffer is not valid for the requested operation.");
            AddErrorText(errorMap, 0x800706F9, "The disk media is not recognized.  It may not be formatted.");
            AddErrorText(errorMap, 0x800706FA, "The workstation does not have a trust secret.");
            AddErrorText(errorMap, 0x800706fb, "The SAM database on the Windows NT Server does not have a computer account for this workstation trust relationship.");
            AddErrorText(errorMap, 0x800706fc, "The trust relationship between the primary domain and the trusted domain failed.");
            AddErrorText(errorMap, 0x800706fd, "The trust relationship between this workstation and the primary domain failed.");
            AddErrorText(errorMap, 0x800706fe, "The network logon failed.");
            AddErrorText(errorMap, 0x800706ff, "A remote procedure call is already in progress for this thread.");
            AddErrorText(errorMap, 0x80070700, "An attempt was made to logon, but the network logon service was not started.");
            AddErrorText(errorMap, 0x80070701, "The user's account has expired.");
            AddErrorText(errorMap, 0x80070702, "The redirector is in use and cannot be unloaded.");
            AddErrorText(errorMap, 0x80070703, "The specified printer driver is already installed.");
            AddErrorText(errorMap, 0x80070704, "The specified port is unknown.");
            AddErrorText(errorMap, 0x80070705, "The printer driver is unknown.");
            AddErrorText(errorMap, 0x80070706, "The print processor is unknown.");
            AddErrorText(errorMap, 0x80070707, "The specified separator file is invalid.");
            AddErrorText(errorMap, 0x80070708, "The specified priority is invalid.");
            AddErrorText(errorMap, 0x80070709, "The printer name is invalid.");
            AddErrorText(errorMap, 0x8007070a, "The printer already exists.");
            AddErrorText(errorMap, 0x8007070b, "The printer command is invalid.");
            AddErrorText(errorMap, 0x8007070c, "The specified datatype is invalid.");
            AddErrorText(errorMap, 0x8007070d, "The environment specified is invalid.");
            AddErrorText(errorMap, 0x8007070e, "There are no more bindings.");
            AddErrorText(errorMap, 0x8007070f, "The account used is an interdomain trust account.  Use your global user account or local user account to access this server.");
            AddErrorText(errorMap, 0x80070710, "The account used is a computer account.  Use your global user account or local user account to access this server.");
            AddErrorText(errorMap, 0x80070711, "The account used is a server trust account. Use your global user account or local user account to access this server.");
            AddErrorText(errorMap, 0x80070712, "The name or security ID (SID) of the domain specified is inconsistent with the trust information for that domain.");
            AddErrorText(errorMap, 0x80070713, "The server is in use and cannot be unloaded.");
            AddErrorText(errorMap, 0x80070714, "The specified image file did not contain a resource section.");
            AddErrorText(errorMap, 0x80070715, "The specified resource type cannot be found in the image file.");
            AddErrorText(errorMap, 0x80070716, "The specified resource name cannot be found in the image file.");
            AddErrorText(errorMap, 0x80070717, "The specified resource language ID cannot be found in the image file.");
            AddErrorText(errorMap, 0x80070718, "Not enough quota is available to process this command.");
            AddErrorText(errorMap, 0x80070719, "No interfaces have been registered.");
            AddErrorText(errorMap, 0x8007071A, "The remote procedure call was cancelled.");
            AddErrorText(errorMap, 0x8007071B, "The binding handle does not contain all required information.");
            AddErrorText(errorMap, 0x8007071C, "A communications failure occurred during a remote procedure call.");
            AddErrorText(errorMap, 0x8007071D, "The requested authentication level is not supported.");
            AddErrorText(errorMap, 0x8007071E, "No principal name registered.");
            AddErrorText(errorMap, 0x8007071F, "The error specified is not a valid Windows RPC error code.");
            AddErrorText(errorMap, 0x80070720, "A UUID that is valid only on this computer has been allocated.");
            AddErrorText(errorMap, 0x80070721, "A security package specific error occurred.");
            AddErrorText(errorMap, 0x80070722, "Thread is not canceled.");
            AddErrorText(errorMap, 0x80070723, "Invalid operation on the encoding/decoding handle.");
            AddErrorText(errorMap, 0x80070724, "Incompatible version of the serializing package.");
            AddErrorText(errorMap, 0x80070725, "Incompatible version of the RPC stub.");
            AddErrorText(errorMap, 0x80070726, "The RPC pipe object is invalid or corrupted.");
            AddErrorText(errorMap, 0x80070727, "An invalid operation was attempted on an RPC pipe object.");
            AddErrorText(errorMap, 0x80070728, "Unsupported RPC pipe version.");
            // After 0x80070728 the keys jump to 0x8007076A. The group, form, printer-state,
            // object-resolver, pipe and directory-service texts follow up to 0x80070792.
            AddErrorText(errorMap, 0x8007076A, "The group member was not found.");
            AddErrorText(errorMap, 0x8007076B, "The endpoint mapper database entry could not be created.");
            AddErrorText(errorMap, 0x8007076C, "The object universal unique identifier (UUID) is the nil UUID.");
            AddErrorText(errorMap, 0x8007076D, "The specified time is invalid.");
            AddErrorText(errorMap, 0x8007076E, "The specified form name is invalid.");
            AddErrorText(errorMap, 0x8007076F, "The specified form size is invalid.");
            AddErrorText(errorMap, 0x80070770, "The specified printer handle is already being waited on");
            AddErrorText(errorMap, 0x80070771, "The specified printer has been deleted.");
            AddErrorText(errorMap, 0x80070772, "The state of the printer is invalid.");
            AddErrorText(errorMap, 0x80070773, "The user must change his password before he logs on the first time.");
            AddErrorText(errorMap, 0x80070774, "Could not find the domain controller for this domain.");
            AddErrorText(errorMap, 0x80070775, "The referenced account is currently locked out and may not be logged on to.");
            AddErrorText(errorMap, 0x80070776, "The object exporter specified was not found.");
            AddErrorText(errorMap, 0x80070777, "The object specified was not found.");
            AddErrorText(errorMap, 0x80070778, "The object resolver set specified was not found.");
            AddErrorText(errorMap, 0x80070779, "Some data remains to be sent in the request buffer.");
            AddErrorText(errorMap, 0x8007077A, "Invalid asynchronous remote procedure call handle.");
            AddErrorText(errorMap, 0x8007077B, "Invalid asynchronous RPC call handle for this operation.");
            AddErrorText(errorMap, 0x8007077C, "The RPC pipe object has already been closed.");
            AddErrorText(errorMap, 0x8007077D, "The RPC call completed before all pipes were processed.");
            AddErrorText(errorMap, 0x8007077E, "No more data is available from the RPC pipe.");
            AddErrorText(errorMap, 0x8007077f, "No site name is available for this machine.");
            AddErrorText(errorMap, 0x80070780, "The file can not be accessed by the system.");
            AddErrorText(errorMap, 0x80070781, "The name of the file cannot be resolved by the system.");
            AddErrorText(errorMap, 0x80070782, "The directory service evaluated group memberships locally.");
            AddErrorText(errorMap, 0x80070783, "The specified directory service attribute or value does not exist.");
            AddErrorText(errorMap, 0x80070784, "The attribute syntax specified to the directory service is invalid.");
            AddErrorText(errorMap, 0x80070785, "The attribute type specified to the directory service is not defined.");
            AddErrorText(errorMap, 0x80070786, "The specified directory service attribute or value already exists.");
            AddErrorText(errorMap, 0x80070787, "The directory service is busy.");
            AddErrorText(errorMap, 0x80070788, "The directory service is unavailable.");
            AddErrorText(errorMap, 0x80070789, "The directory service was unable to allocate a relative identifier.");
            AddErrorText(errorMap, 0x8007078A, "The directory service has exhausted the pool of relative identifiers.");
            AddErrorText(errorMap, 0x8007078B, "The requested operation could not be performed because the directory service is not the master for that type of operation.");
            AddErrorText(errorMap, 0x8007078C, "The directory service was unable to initialize the subsystem that allocates relative identifiers.");
            AddErrorText(errorMap, 0x8007078D, "The requested operation did not satisfy one or more constraints associated with the class of the object.");
            AddErrorText(errorMap, 0x8007078E, "The directory service can perform the requested operation only on a leaf object.");
            AddErrorText(errorMap, 0x8007078F, "The directory service cannot perform the requested operation on the RDN attribute of an object.");
            AddErrorText(errorMap, 0x80070790, "The directory service detected an attempt to modify the object class of an object.");
            AddErrorText(errorMap, 0x80070791, "The requested cross domain move operation could not be performed.");
            AddErrorText(errorMap, 0x80070792, "Unable to contact the global catalog server.");
            // 0x800717e6 is added ahead of 0x800707d0 and the rest of the display and
            // colour-management texts. A lookup of 0x800717e6 still succeeds, because Find checks
            // every entry until one matches.
            AddErrorText(errorMap, 0x800717e6, "The list of servers for this workgroup is not currently available");
            AddErrorText(errorMap, 0x800707d0, "The pixel format is invalid.");
            AddErrorText(errorMap, 0x800707d1, "The specified driver is invalid.");
            AddErrorText(errorMap, 0x800707D2, "The window style or class attribute is invalid for this operation.");
            AddErrorText(errorMap, 0x800707D3, "The requested metafile operation is not supported.");
            AddErrorText(errorMap, 0x800707D4, "The requested transformation operation is not supported.");
            AddErrorText(errorMap, 0x800707D5, "The requested clipping operation is not supported.");
            AddErrorText(errorMap, 0x800708FC, "The specified color management module is invalid.");
            AddErrorText(errorMap, 0x800708FD, "The specified color profile is invalid.");
            AddErrorText(errorMap, 0x800708FE, "The specified tag was not found.");
            AddErrorText(errorMap, 0x800708FF, "A required tag is not present.");
            AddErrorText(errorMap, 0x80070900, "The specified tag is already present.");
            AddErrorText(errorMap, 0x80070901, "The specified color profile is not associated with any device.");
            AddErrorText(errorMap, 0x80070902, "The specified color profile was not found.");
            AddErrorText(errorMap, 0x80070903, "The specified color space is invalid.");
            AddErrorText(errorMap, 0x80070904, "Image Color Management is not enabled.");
            AddErrorText(errorMap, 0x80070905, "There was an error while deleting the color transform.");
            AddErrorText(errorMap, 0x80070906, "The specified color transform is invalid.");
            // Print-spooler and print-monitor texts run from 0x80070BB8 to 0x80070BC3. Their
            // upper-case literals compare equal to lower-case forms of the same digits.
            AddErrorText(errorMap, 0x80070BB8, "The specified print monitor is unknown.");
            AddErrorText(errorMap, 0x80070BB9, "The specified printer driver is currently in use.");
            AddErrorText(errorMap, 0x80070BBA, "The spool file was not found.");
            AddErrorText(errorMap, 0x80070BBB, "A StartDocPrinter call was not issued.");
            AddErrorText(errorMap, 0x80070BBC, "An AddJob call was not issued.");
            AddErrorText(errorMap, 0x80070BBD, "The specified print processor has already been installed.");
            AddErrorText(errorMap, 0x80070BBE, "The specified print monitor has already been installed.");
            AddErrorText(errorMap, 0x80070BBF, "The specified print monitor does not have the required functions.");
            AddErrorText(errorMap, 0x80070BC0, "The specified print monitor is currently in use.");
            AddErrorText(errorMap, 0x80070BC1, "The requested operation is not allowed when there are jobs queued to the printer.");
            // 0x80070BC2 and 0x80070BC3 describe successful operations that need a reboot or a
            // restart, but their top bit is set. Failed and IsError return true for them. A caller
            // that wants to treat them as success has to test for these two values explicitly.
            AddErrorText(errorMap, 0x80070BC2, "The requested operation is successful.  Changes will not be effective until the system is rebooted.");
            AddErrorText(errorMap, 0x80070BC3, "The requested operation is successful.  Changes will not be effective until the service is restarted.");
            // Name-server texts cover 0x80070fa0 to 0x80070fa6. 0x80070fa3 is phrased as a
            // question, and the question mark is part of the returned string.
            AddErrorText(errorMap, 0x80070fa0, "WINS encountered an error while processing the command.");
            AddErrorText(errorMap, 0x80070fa1, "The local WINS can not be deleted.");
            AddErrorText(errorMap, 0x80070fa2, "The importation from the file failed.");
            AddErrorText(errorMap, 0x80070fa3, "The backup failed. Was a full backup done before?");
            AddErrorText(errorMap, 0x80070fa4, "The backup failed. Check the directory to which you are backing the database.");
            AddErrorText(errorMap, 0x80070fa5, "The name does not exist in the WINS database.");
            AddErrorText(errorMap, 0x80070fa6, "Replication with a nonconfigured partner is not allowed.");
            // This is a single entry, and the next key is 0x80071068. Codes between 0x80071004 and
            // 0x80071068 produce string.Empty.
            AddErrorText(errorMap, 0x80071004, "The DHCP client has obtained an IP address that is already in use on the network.  The local interface will be disabled until the DHCP client can obtain a new address.");
            // The management-data texts span 0x80071068 to 0x80071073. 0x8007106b says the request
            // should be retried, but nothing here signals that beyond the words. Failed treats it
            // like any other negative code.
            AddErrorText(errorMap, 0x80071068, "The GUID passed was not recognized as valid by a WMI data provider.");
            AddErrorText(errorMap, 0x80071069, "The instance name passed was not recognized as valid by a WMI data provider.");
            AddErrorText(errorMap, 0x8007106a, "The data item ID passed was not recognized as valid by a WMI data provider.");
            AddErrorText(errorMap, 0x8007106b, "The WMI request could not be completed and should be retried.");
            AddErrorText(errorMap, 0x8007106c, "The WMI data provider could not be located.");
            AddErrorText(errorMap, 0x8007106d, "The WMI data provider references an instance set that has not been registered.");
            AddErrorText(errorMap, 0x8007106e, "The WMI data block or event notification has already been enabled.");
            AddErrorText(errorMap, 0x8007106f, "The WMI data block is no longer available.");
            AddErrorText(errorMap, 0x80071070, "The WMI data service is not available.");
            AddErrorText(errorMap, 0x80071071, "The WMI data provider failed to carry out the request.");
            AddErrorText(errorMap, 0x80071072, "The WMI MOF information is not valid.");
            AddErrorText(errorMap, 0x80071073, "The WMI registration information is not valid.");
            // Removable-media library texts cover 0x800710cc to 0x800710e0. The remote-storage
            // texts follow at 0x800710fe to 0x80071100, and the reparse-point texts at 0x80071126
            // and 0x80071127.
            AddErrorText(errorMap, 0x800710cc, "The media identifier does not represent a valid medium.");
            AddErrorText(errorMap, 0x800710cd, "The library identifier does not represent a valid library.");
            AddErrorText(errorMap, 0x800710ce, "The media pool identifier does not represent a valid media pool.");
            AddErrorText(errorMap, 0x800710cf, "The drive and medium are not compatible or exist in different libraries.");
            AddErrorText(errorMap, 0x800710d0, "The medium currently exists in an offline library and must be online to perform this operation.");
            AddErrorText(errorMap, 0x800710d1, "The operation cannot be performed on an offline library.");
            AddErrorText(errorMap, 0x800710d2, "The library, drive, or media pool is empty.");
            AddErrorText(errorMap, 0x800710d3, "The library, drive, or media pool must be empty to perform this operation.");
            AddErrorText(errorMap, 0x800710d4, "No media is currently available in this media pool or library.");
            AddErrorText(errorMap, 0x800710d5, "A resource required for this operation is disabled.");
            AddErrorText(errorMap, 0x800710d6, "The media identifier does not represent a valid cleaner.");
            AddErrorText(errorMap, 0x800710d7, "The drive cannot be cleaned or does not support cleaning.");
            AddErrorText(errorMap, 0x800710d8, "The object identifier does not represent a valid object.");
            AddErrorText(errorMap, 0x800710d9, "Unable to read from or write to the database.");
            AddErrorText(errorMap, 0x800710da, "The database is full.");
            AddErrorText(errorMap, 0x800710db, "The medium is not compatible with the device or media pool.");
            AddErrorText(errorMap, 0x800710dc, "The resource required for this operation does not exist.");
            AddErrorText(errorMap, 0x800710dd, "The operation identifier is not valid.");
            AddErrorText(errorMap, 0x800710de, "The media is not mounted or ready for use.");
            AddErrorText(errorMap, 0x800710df, "The device is not ready for use.");
            AddErrorText(errorMap, 0x800710e0, "The operator or administrator has refused the request.");
            AddErrorText(errorMap, 0x800710fe, "The remote storage service was not able to recall the file.");
            AddErrorText(errorMap, 0x800710ff, "The remote storage service is not operational at this time.");
            AddErrorText(errorMap, 0x80071100, "The remote storage service encountered a media error.");
            AddErrorText(errorMap, 0x80071126, "The file or directory is not a reparse point.");
            AddErrorText(errorMap, 0x80071127, "The reparse point attribute cannot be set because it conflicts with an existing attribute.");
            // Cluster texts run from 0x80071389 to 0x800713a9. 0x800713a0 says the properties were
            // stored but is a negative code, so Failed returns true although the text reports
            // partial success.
            AddErrorText(errorMap, 0x80071389, "The cluster resource cannot be moved to another group because other resources are dependent on it.");
            AddErrorText(errorMap, 0x8007138A, "The cluster resource dependency cannot be found.");
            AddErrorText(errorMap, 0x8007138B, "The cluster resource cannot be made dependent on the specified resource because it is already dependent.");
            AddErrorText(errorMap, 0x8007138C, "The cluster resource is not online.");
            AddErrorText(errorMap, 0x8007138D, "A cluster node is not available for this operation.");
            AddErrorText(errorMap, 0x8007138E, "The cluster resource is not available.");
            AddErrorText(errorMap, 0x8007138F, "The cluster resource could not be found.");
            AddErrorText(errorMap, 0x80071390, "The cluster is being shut down.");
            AddErrorText(errorMap, 0x80071391, "A cluster node cannot be evicted from the cluster while it is online.");
            AddErrorText(errorMap, 0x80071392, "The object already exists.");
            AddErrorText(errorMap, 0x80071393, "The object is already in the list.");
            AddErrorText(errorMap, 0x80071394, "The cluster group is not available for any new requests.");
            AddErrorText(errorMap, 0x80071395, "The cluster group could not be found.");
            AddErrorText(errorMap, 0x80071396, "The operation could not be completed because the cluster group is not online.");
            AddErrorText(errorMap, 0x80071397, "The cluster node is not the owner of the resource.");
            AddErrorText(errorMap, 0x80071398, "The cluster node is not the owner of the group.");
            AddErrorText(errorMap, 0x80071399, "The cluster resource could not be created in the specified resource monitor.");
            AddErrorText(errorMap, 0x8007139a, "The cluster resource could not be brought online by the resource monitor.");
            AddErrorText(errorMap, 0x8007139b, "The operation could not be completed because the cluster resource is online.");
            AddErrorText(errorMap, 0x8007139c, "The cluster resource could not be deleted or brought offline because it is the quorum resource.");
            AddErrorText(errorMap, 0x8007139d, "The cluster could not make the specified resource a quorum resource because it is not capable of being a quorum resource.");
            AddErrorText(errorMap, 0x8007139e, "The cluster software is shutting down.");
            AddErrorText(errorMap, 0x8007139f, "The group or resource is not in the correct state to perform the requested operation.");
            AddErrorText(errorMap, 0x800713a0, "The properties were stored but not all changes will take effect until the next time the resource is brought online.");
            AddErrorText(errorMap, 0x800713a1, "The cluster could not make the specified resource a quorum resource because it does not belong to a shared storage class.");
            AddErrorText(errorMap, 0x800713a2, "The cluster resource could not be deleted since it is a core resource.");
            AddErrorText(errorMap, 0x800713a3, "The quorum resource failed to come online.");
            AddErrorText(errorMap, 0x800713a4, "The quorum log could not be created or mounted successfully.");
            AddErrorText(errorMap, 0x800713a5, "The cluster log is corrupt.");
            AddErrorText(errorMap, 0x800713a6, "The record could not be written to the cluster log since it exceeds the maximum size.");
            AddErrorText(errorMap, 0x800713a7, "The cluster log exceeds its maximum size.");
            AddErrorText(errorMap, 0x800713a8, "No checkpoint record was found in the cluster log.");
            AddErrorText(errorMap, 0x800713a9, "The minimum required disk space needed for logging is not available.");
            // File-encryption texts cover 0x80071770 to 0x80071778. After them the keys move to
            // the 0x8008 group, skipping everything in between.
            AddErrorText(errorMap, 0x80071770, "The specified file could not be encrypted.");
            AddErrorText(errorMap, 0x80071771, "The specified file could not be decrypted.");
            AddErrorText(errorMap, 0x80071772, "The specified file is encrypted and the user does not have the ability to decrypt it.");
            AddErrorText(errorMap, 0x80071773, "There is no encryption recovery policy configured for this system.");
            AddErrorText(errorMap, 0x80071774, "The required encryption driver is not loaded for this system.");
            AddErrorText(errorMap, 0x80071775, "The file was encrypted with a different encryption driver than is currently loaded.");
            AddErrorText(errorMap, 0x80071776, "There are no EFS keys defined for the user.");
            AddErrorText(errorMap, 0x80071777, "The specified file is not encrypted.");
            AddErrorText(errorMap, 0x80071778, "The specified file is not in the defined EFS export format.");
            // Keys 0x80080001 to 0x80080011 carry object-activation and allocation texts. There is
            // no entry between 0x80080009 and 0x80080010, so 0x8008000a through 0x8008000f produce
            // string.Empty.
            AddErrorText(errorMap, 0x80080001, "Attempt to create a class object failed");
            AddErrorText(errorMap, 0x80080002, "OLE service could not bind object");
            AddErrorText(errorMap, 0x80080003, "RPC communication failed with OLE service");
            AddErrorText(errorMap, 0x80080004, "Bad path to object");
            AddErrorText(errorMap, 0x80080005, "Server execution failed");
            AddErrorText(errorMap, 0x80080006, "OLE service could not communicate with the object server");
            AddErrorText(errorMap, 0x80080007, "Moniker path could not be normalized");
            AddErrorText(errorMap, 0x80080008, "Object server is stopping when OLE service contacts it");
            AddErrorText(errorMap, 0x80080009, "An invalid root block pointer was specified");
            AddErrorText(errorMap, 0x80080010, "An allocation chain contained an invalid link pointer");
            AddErrorText(errorMap, 0x80080011, "The requested allocation size was too large");
            // 0x00080012 is non-negative although it sits among failure codes. Its text says not
            // all requested interfaces were available, yet Succeeded returns true for it, so a
            // caller relying only on Succeeded will not notice the partial result.
            AddErrorText(errorMap, 0x00080012, "Not all the requested interfaces were available");
            // Cryptographic-provider texts cover 0x80090001 to 0x80090021. 0x80090020, "An
            // internal error occurred.", has the same words as 0x8001ffff, so this text appears
            // under two separate keys.
            AddErrorText(errorMap, 0x80090001, "Bad UID.");
            AddErrorText(errorMap, 0x80090002, "Bad Hash.");
            AddErrorText(errorMap, 0x80090003, "Bad Key.");
            AddErrorText(errorMap, 0x80090004, "Bad Length.");
            AddErrorText(errorMap, 0x80090005, "Bad Data.");
            AddErrorText(errorMap, 0x80090006, "Invalid Signature.");
            AddErrorText(errorMap, 0x80090007, "Bad Version of provider.");
            AddErrorText(errorMap, 0x80090008, "Invalid algorithm specified.");
            AddErrorText(errorMap, 0x80090009, "Invalid flags specified.");
            AddErrorText(errorMap, 0x8009000a, "Invalid type specified.");
            AddErrorText(errorMap, 0x8009000b, "Key not valid for use in specified state.");
            AddErrorText(errorMap, 0x8009000c, "Hash not valid for use in specified state.");
            AddErrorText(errorMap, 0x8009000d, "Key does not exist.");
            AddErrorText(errorMap, 0x8009000e, "Insufficient memory available for the operation.");
            AddErrorText(errorMap, 0x8009000f, "Object already exists.");
            AddErrorText(errorMap, 0x80090010, "Access denied.");
            AddErrorText(errorMap, 0x80090011, "Object was not found.");
            AddErrorText(errorMap, 0x80090012, "Data already encrypted.");
            AddErrorText(errorMap, 0x80090013, "Invalid provider specified.");
            AddErrorText(errorMap, 0x80090014, "Invalid provider type specified.");
            AddErrorText(errorMap, 0x80090015, "Provider's public key is invalid.");
            AddErrorText(errorMap, 0x80090016, "Keyset does not exist");
            AddErrorText(errorMap, 0x80090017, "Provider type not defined.");
            AddErrorText(errorMap, 0x80090018, "Provider type as registered is invalid.");
            AddErrorText(errorMap, 0x80090019, "The keyset is not defined.");
            AddErrorText(errorMap, 0x8009001a, "Keyset as registered is invalid.");
            AddErrorText(errorMap, 0x8009001b, "Provider type does not match registered value.");
            AddErrorText(errorMap, 0x8009001c, "The digital signature file is corrupt.");
            AddErrorText(errorMap, 0x8009001d, "Provider DLL failed to initialize correctly.");
            AddErrorText(errorMap, 0x8009001e, "Provider DLL could not be found.");
            AddErrorText(errorMap, 0x8009001f, "The Keyset parameter is invalid.");
            AddErrorText(errorMap, 0x80090020, "An internal error occurred.");
            AddErrorText(errorMap, 0x80090021, "A base error occurred.");
            // Cryptographic-message texts run from 0x80091001 to 0x80091011. The spelling in
            // 0x80091010 is returned exactly as written, because nothing between AddErrorText and
            // the caller alters stored text.
            AddErrorText(errorMap, 0x80091001, "An error was encountered doing a cryptographic message operation.");
            AddErrorText(errorMap, 0x80091002, "The cryptographic algorithm is unknown.");
            AddErrorText(errorMap, 0x80091003, "The object identifier is badly formatted.");
            AddErrorText(errorMap, 0x80091004, "The message type is invalid.");
            AddErrorText(errorMap, 0x80091005, "The message is not encoded as expected.");
            AddErrorText(errorMap, 0x80091006, "The message does not contain an expected authenticated attribute.");
            AddErrorText(errorMap, 0x80091007, "The hash value is not correct.");
            AddErrorText(errorMap, 0x80091008, "The index value is not valid.");
            AddErrorText(errorMap, 0x80091009, "The message content has already been decrypted.");
            AddErrorText(errorMap, 0x8009100a, "The message content has not been decrypted yet.");
            AddErrorText(errorMap, 0x8009100b, "The enveloped-data message does not contain the specified recipient.");
            AddErrorText(errorMap, 0x8009100c, "The control type is not valid.");
            AddErrorText(errorMap, 0x8009100d, "The issuer and/or serial number are/is not valid.");
            AddErrorText(errorMap, 0x8009100e, "The original signer is not found.");
            AddErrorText(errorMap, 0x8009100f, "The message does not contain the requested attributes.");
            AddErrorText(errorMap, 0x80091010, "The steamed message is note yet able to return the requested data.");
            AddErrorText(errorMap, 0x80091011, "The streamed message needs more data before the decode can complete.");
            // Certificate-store and encoding texts run from 0x80092001 to 0x8009202b. Constant
            // names such as CERT_NAME_VALUE appear only inside the strings and are not defined in
            // this class.
            AddErrorText(errorMap, 0x80092001, "The length specified for the output data was insufficient.");
            AddErrorText(errorMap, 0x80092002, "An error was encountered while encoding or decoding.");
            AddErrorText(errorMap, 0x80092003, "An error occurred while reading or writing to the file");
            AddErrorText(errorMap, 0x80092004, "The object or property wasn't found");
            AddErrorText(errorMap, 0x80092005, "The object or property already exists");
            AddErrorText(errorMap, 0x80092006, "No provider was specified for the store or object");
            AddErrorText(errorMap, 0x80092007, "The specified certificate is self signed.");
            AddErrorText(errorMap, 0x80092008, "The previous certificate or CRL context was deleted.");
            AddErrorText(errorMap, 0x80092009, "No match when trying to find the object.");
            AddErrorText(errorMap, 0x8009200a, "The type of the cryptographic message being decoded is different than what was expected.");
            AddErrorText(errorMap, 0x8009200b, "The certificate doesn't have a private key property");
            AddErrorText(errorMap, 0x8009200c, "No certificate was found having a private key property to use for decrypting.");
            AddErrorText(errorMap, 0x8009200d, "Either, not a cryptographic message or incorrectly formatted.");
            AddErrorText(errorMap, 0x8009200e, "The signed message doesn't have a signer for the specified signer index");
            AddErrorText(errorMap, 0x8009200f, "Final closure is pending until additional frees or closes.");
            AddErrorText(errorMap, 0x80092010, "The certificate or signature has been revoked");
            AddErrorText(errorMap, 0x80092011, "No Dll or exported function was found to verify revocation.");
            AddErrorText(errorMap, 0x80092012, "The called function wasn't able to do a revocation check on the certificate or signature.");
            AddErrorText(errorMap, 0x80092013, "Since the revocation server was offline, the called function wasn't able to complete the revocation check.");
            AddErrorText(errorMap, 0x80092014, "The certificate or signature to be checked was not found in the revocation servers database.");
            AddErrorText(errorMap, 0x80092020, "The string contains a non-numeric character.");
            AddErrorText(errorMap, 0x80092021, "The string contains a non-printable character.");
            AddErrorText(errorMap, 0x80092022, "The string contains a character not in the 7 bit ASCII character set.");
            AddErrorText(errorMap, 0x80092023, "The string contains an invalid X500 name attribute key, oid, value or delimiter.");
            AddErrorText(errorMap, 0x80092024, "The dwValueType for the CERT_NAME_VALUE is not one of the character strings.  Most likely it is either a CERT_RDN_ENCODED_BLOB or CERT_TDN_OCTED_STRING.");
            AddErrorText(errorMap, 0x80092025, "The Put operation can not continue.  The file needs to be resized.  However, there is already a signature present.  A complete signing operation must be done.");
            AddErrorText(errorMap, 0x80092026, "The cryptography operation has failed due to a local security option setting.");
            AddErrorText(errorMap, 0x80092027, "No DLL or exported function was found to verify subject usage.");
            AddErrorText(errorMap, 0x80092028, "The called function wasn't able to do a usage check on the subject.");
            AddErrorText(errorMap, 0x80092029, "Since the server was offline, the called function wasn't able to complete the usage check.");
            AddErrorText(errorMap, 0x8009202a, "The subject was not found in a Certificate Trust List (CTL).");
            AddErrorText(errorMap, 0x8009202b, "No trusted signer was found to verify the signature of the message or trust list.");
            // Certificate-request texts occupy 0x80094001 to 0x80094004. The trust-verification
            // texts follow at 0x80096001 to 0x8009601e, leaving gaps that yield string.Empty.
            AddErrorText(errorMap, 0x80094001, "The request subject name is invalid or too long.");
            AddErrorText(errorMap, 0x80094002, "The request does not exist.");
            AddErrorText(errorMap, 0x80094003, "The request's current status does not allow this operation.");
            AddErrorText(errorMap, 0x80094004, "The requested property value is empty.");
            AddErrorText(errorMap, 0x80096001, "A system-level error occurred while verifying trust.");
            AddErrorText(errorMap, 0x80096002, "The certificate for the signer of the message is invalid or not found.");
            AddErrorText(errorMap, 0x80096003, "One of the counter signers was invalid.");
            AddErrorText(errorMap, 0x80096004, "The signature of the certificate can not be verified.");
            AddErrorText(errorMap, 0x80096005, "The time stamp signer and or certificate could not be verified or is malformed.");
            AddErrorText(errorMap, 0x80096010, "The objects digest did not verify.");
            AddErrorText(errorMap, 0x80096019, "The cerficates basic constraints are invalid or missing.");
            AddErrorText(errorMap, 0x8009601e, "The certificate does not meet or contain the Authenticode financial extensions.");
            // Trust-provider and encoding texts start the 0x800B group at 0x800B0001. The
            // upper-case B in these literals is part of ordinary hex digits, so each key is still
            // an unsigned literal cast to a negative int.
            AddErrorText(errorMap, 0x800B0001, "The specified trust provider is not known on this system.");
            AddErrorText(errorMap, 0x800B0002, "The trust verification action specified is not supported by the specified trust provider.");
            AddErrorText(errorMap, 0x800B0003, "The form specified for the subject is not one supported or known by the specified trust provider.");
            AddErrorText(errorMap, 0x800B0004, "The subject is not trusted for the specified action.");
            AddErrorText(errorMap, 0x800B0005, "Error due to problem in ASN.1 encoding process.");
            AddErrorText(errorMap, 0x800B0006, "Error due to problem in ASN.1 decoding process.");
            AddErrorText(errorMap, 0x800B0007, "Reading / writing Extensions where Attributes are appropriate, and visa versa.");
            AddErrorText(errorMap, 0x800B0008, "Unspecified cryptographic failure.");
            AddErrorText(errorMap, 0x800B0009, "The size of the data could not be determined.");
            AddErrorText(errorMap, 0x800B000A, "The size of the indefinite-sized data could not be determined.");
            AddErrorText(errorMap, 0x800B000B, "This object does not read and write self-sizing data.");
            // Certificate-chain texts run from 0x800B0100 to 0x800B0110. All are negative, so
            // Failed returns true for any of these chain problems whatever the wording.
            AddErrorText(errorMap, 0x800B0100, "No signature was present in the subject.");
            AddErrorText(errorMap, 0x800B0101, "A required certificate is not within its validity period.");
            AddErrorText(errorMap, 0x800B0102, "The validity periods of the certification chain do not nest correctly.");
            AddErrorText(errorMap, 0x800B0103, "A certificate that can only be used as an end-entity is being used as a CA or visa versa.");
            AddErrorText(errorMap, 0x800B0104, "A path length constraint in the certification chain has been violated.");
            AddErrorText(errorMap, 0x800B0105, "An extension of unknown type that is labeled 'critical' is present in a certificate.");
            AddErrorText(errorMap, 0x800B0106, "A certificate is being used for a purpose other than that for which it is permitted.");
            AddErrorText(errorMap, 0x800B0107, "A parent of a given certificate in fact did not issue that child certificate.");
            AddErrorText(errorMap, 0x800B0108, "A certificate is missing or has an empty value for an important field, such as a subject or issuer name.");
            AddErrorText(errorMap, 0x800B0109, "A certification chain processed correctly, but terminated in a root certificate which isn't trusted by the trust provider.");
            AddErrorText(errorMap, 0x800B010A, "A chain of certs didn't chain as they should in a certain application of chaining.");
            AddErrorText(errorMap, 0x800B010B, "Generic Trust Failure.");
            AddErrorText(errorMap, 0x800B010C, "A certificate was explicitly revoked by its issuer.");
            AddErrorText(errorMap, 0x800B010D, "The root certificate is a testing certificate and the policy settings disallow test certificates.");
            AddErrorText(errorMap, 0x800B010E, "The revocation process could not continue - the certificate(s) could not be checked.");
            AddErrorText(errorMap, 0x800B010F, "The certificate's CN name does not match the passed value.");
            AddErrorText(errorMap, 0x800B0110, "The certificate is not valid for the requested usage.");
            // Setup-information and device-installation texts run from 0x800F0000 to 0x800F022C.
            // Most of them are failures, but 0x800F020E and 0x800F020F describe conditions such as
            // "no files to copy". Because those keys are negative, Failed still treats them as
            // failures.
            AddErrorText(errorMap, 0x800F0000, "A non-empty line was encountered in the INF before the start of a section.");
            AddErrorText(errorMap, 0x800F0001, "A section name marker in the INF is not complete, or does not exist on a line by itself.");
            AddErrorText(errorMap, 0x800F0002, "An INF section was encountered whose name exceeds the maximum section name length.");
            AddErrorText(errorMap, 0x800F0003, "The syntax of the INF is invalid.");
            AddErrorText(errorMap, 0x800F0100, "The style of the INF is different than what was requested.");
            AddErrorText(errorMap, 0x800F0101, "The required section was not found in the INF.");
            AddErrorText(errorMap, 0x800F0102, "The required line was not found in the INF.");
            AddErrorText(errorMap, 0x800F0200, "The INF or the device information set or element does not have an associated install class.");
            AddErrorText(errorMap, 0x800F0201, "The INF or the device information set or element does not match the specified install class.");
            AddErrorText(errorMap, 0x800F0202, "An existing device was found that is a duplicate of the device being manually installed.");
            AddErrorText(errorMap, 0x800F0203, "There is no driver selected for the device information set or element.");
            AddErrorText(errorMap, 0x800F0204, "The requested device registry key does not exist.");
            AddErrorText(errorMap, 0x800F0205, "The device instance name is invalid.");
            AddErrorText(errorMap, 0x800F0206, "The install class is not present or is invalid.");
            AddErrorText(errorMap, 0x800F0207, "The device instance cannot be created because it already exists.");
            AddErrorText(errorMap, 0x800F0208, "The operation cannot be performed on a device information element that has not been registered.");
            AddErrorText(errorMap, 0x800F0209, "The device property code is invalid.");
            AddErrorText(errorMap, 0x800F020A, "The INF from which a driver list is to be built does not exist.");
            AddErrorText(errorMap, 0x800F020B, "The device instance does not exist in the hardware tree.");
            AddErrorText(errorMap, 0x800F020C, "The icon representing this install class cannot be loaded.");
            AddErrorText(errorMap, 0x800F020D, "The class installer registry entry is invalid.");
            AddErrorText(errorMap, 0x800F020E, "The class installer has indicated that the default action should be performed for this installation request.");
            AddErrorText(errorMap, 0x800F020F, "The operation does not require any files to be copied.");
            AddErrorText(errorMap, 0x800F0210, "The specified hardware profile does not exist.");
            AddErrorText(errorMap, 0x800F0211, "There is no device information element currently selected for this device information set.");
            AddErrorText(errorMap, 0x800F0212, "The operation cannot be performed because the device information set is locked.");
            AddErrorText(errorMap, 0x800F0213, "The operation cannot be performed because the device information element is locked.");
            AddErrorText(errorMap, 0x800F0214, "The specified path does not contain any applicable device INFs.");
            AddErrorText(errorMap, 0x800F0215, "No class installer parameters have been set for the device information set or element.");
            AddErrorText(errorMap, 0x800F0216, "The operation cannot be performed because the file queue is locked.");
            AddErrorText(errorMap, 0x800F0217, "A service installation section in this INF is invalid.");
            AddErrorText(errorMap, 0x800F0218, "There is no class driver list for the device information element.");
            AddErrorText(errorMap, 0x800F0219, "The installation failed because a function driver was not specified for this device instance.");
            AddErrorText(errorMap, 0x800F021A, "There is presently no default device interface designated for this interface class.");
            AddErrorText(errorMap, 0x800F021B, "The operation cannot be performed because the device interface is currently active.");
            AddErrorText(errorMap, 0x800F021C, "The operation cannot be performed because the device interface has been removed from the system.");
            AddErrorText(errorMap, 0x800F021D, "An interface installation section in this INF is invalid.");
            AddErrorText(errorMap, 0x800F021E, "This interface class does not exist in the system.");
            AddErrorText(errorMap, 0x800F021F, "The reference string supplied for this interface device is invalid.");
            AddErrorText(errorMap, 0x800F0220, "The specified machine name does not conform to UNC naming conventions.");
            AddErrorText(errorMap, 0x800F0221, "A general remote communication error occurred.");
            AddErrorText(errorMap, 0x800F0222, "The machine selected for remote communication is not available at this time.");
            AddErrorText(errorMap, 0x800F0223, "The Plug and Play service is not available on the remote machine.");
            AddErrorText(errorMap, 0x800F0224, "The property page provider registry entry is invalid.");
            AddErrorText(errorMap, 0x800F0225, "The requested device interface is not present in the system.");
            AddErrorText(errorMap, 0x800F0226, "The device's co-installer has additional work to perform after installation is complete.");
            AddErrorText(errorMap, 0x800F0227, "The device's co-installer is invalid.");
            AddErrorText(errorMap, 0x800F0228, "There are no compatible drivers for this device.");
            AddErrorText(errorMap, 0x800F0229, "There is no icon that represents this device or device type.");
            AddErrorText(errorMap, 0x800F022A, "A logical configuration specified in this INF is invalid.");
            AddErrorText(errorMap, 0x800F022B, "The class installer has denied the request to install or upgrade this device.");
            AddErrorText(errorMap, 0x800F022C, "One of the filter drivers installed for this device is invalid.");
            // This is the last entry. An entry appended after it would still be found, because
            // FindData scans the whole list. Its place in the list matters only if its code
            // already appears earlier.
            AddErrorText(errorMap, 0x800F1000, "No installed components were detected.");
            // Passes the finished list and the signed status to FindData. The list is only
            // referenced locally, so it becomes unreachable once this method returns, and nothing
            // persists between calls.
            return FindData(errorMap, error);
        }

        /// <summary>
        /// Adds one code/text pair to the caller's list and converts the unsigned code to the
        /// signed form that GetErrorText receives. Taking uint lets the table use plain hex
        /// literals such as 0x80070005 without writing an unchecked cast on every line. Values up
        /// to 0x7FFFFFFF arrive as int constants and convert implicitly to the parameter.
        /// </summary>
        private static void AddErrorText(List<Tuple<int, string>> errorMap, uint code, string value)
        {
            // A pair whose text fails the IsNotNullOrEmpty check is skipped entirely. Its code
            // then matches nothing and yields string.Empty from GetErrorText, just as a code that
            // was never listed does.
            if (value.IsNotNullOrEmpty())
            {
                // (int) on a non-constant uint keeps the bits when the build uses C#'s default
                // unchecked arithmetic: 0x80070005 becomes -2147024891, which equals
                // E_ACCESSDENIED. If the project were compiled with checked arithmetic, this cast
                // would throw OverflowException on the first code above 0x7FFFFFFF.
                errorMap.Add(new Tuple<int, string>((int) code, value));
            }
        }

        /// <summary>
        /// Returns the text of the first entry whose key equals the given code, or string.Empty
        /// when none does. A miss never produces null, so callers can concatenate or display the
        /// result without a null check.
        /// </summary>
        private static string FindData(List<Tuple<int, string>> errorMap, int key)
        {
            // List<T>.Find walks from index 0 and stops at the first match. Cost grows with the
            // entry's position, and the earliest of any duplicate keys wins. When nothing matches,
            // Find returns default for the Tuple type, which is null.
            var value = errorMap.Find(it => it.Item1 == key);
            // The null check turns a miss into string.Empty. Example: key 0, passed for S_OK,
            // matches nothing and returns string.Empty. Key -2147467259, passed for E_FAIL,
            // matches the entry added for 0x80004005 and returns "Unspecified error".
            return value == null
                ? string.Empty
                : value.Item2;
        }

        #region Nested type: DescriptionAttribute

        /// <summary>
        /// An attribute type that tags the constants above. Because it is nested in WinError,
        /// [Description] inside this class resolves to it rather than to
        /// System.ComponentModel.DescriptionAttribute. Tools that look for the framework attribute
        /// will not find these tags. AttributeTargets.All lets it go on any target, and under the
        /// default usage settings each target may carry at most one.
        /// </summary>
        [AttributeUsage(AttributeTargets.All)]
        public class DescriptionAttribute : Attribute
        {
            /// <summary>
            /// Assigned only in the constructor and exposed only through a getter, so the text
            /// fixed at the attribute site cannot change afterwards.
            /// </summary>
            private string m_description;

            /// <summary>
            /// Receives the string written in [Description("...")]. No check is made, so a null
            /// argument would be stored as is and returned by Description.
            /// </summary>
            public DescriptionAttribute(string description)
            {
                m_description = description;
            }

            /// <summary>
            /// Read-only access to the stored text. Reading it needs the attribute fetched by
            /// reflection from a field such as S_OK, and nothing in this class does that.
            /// GetErrorText gets its words from its own table instead.
            /// </summary>
            public string Description
            {
                get { return m_description; }
            }
        }

        #endregion
    }
}
