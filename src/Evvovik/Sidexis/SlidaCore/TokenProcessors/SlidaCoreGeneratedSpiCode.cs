/*
 * Defines the shared contracts for a token-based processing pipeline: holders for parsed entries
 * and processing results, a context that bundles configuration, logging, patient, media, workflow,
 * order and text-encoding services, a string-backed token type key, field-length constants, and
 * interfaces for parsing, serialization, token creation and processing. A parser returns
 * TokenEntry lists and exposes side lists for rejected input. Processors consume token sequences
 * and yield TokenProcessResult values. Before a context is used,
 * TokenProcessingContextExtensions.Assert checks it, and it first delegates to the configuration
 * Assert, which requires the mailbox file path to include a directory.
 */
namespace Evvovik.Sidexis.SlidaCore.TokenProcessors
{
    /// <summary>
    /// Plain result holder returned in sequences by both processor interfaces. Nothing ties Success
    /// to Message, so a caller must set each one itself.
    /// </summary>
    public class TokenProcessResult
    {
        public Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken Token
        {
            get; set;
        }
        public bool Success
        {
            get; set;
        }
        public string Message
        {
            get; set;
        }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers
{
    /// <summary>
    /// Couples a parsed token with the raw bytes it came from and a flag for whether it should go
    /// on to processing. The constructor stores its arguments as given, nulls included, so Token
    /// and Data may be null.
    /// </summary>
    public class TokenEntry
    {
        public TokenEntry(Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken token, byte[] data, bool toBeProcessed)
        {
            Token = token;
            Data = data;
            ToBeProcessed = toBeProcessed;
        }
        public byte[] Data
        {
            get; set;
        }
        public bool ToBeProcessed
        {
            get; set;
        }
        public Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken Token
        {
            get; set;
        }
        public override string ToString()
        {

            // Null Token or Data prints as the text null instead of throwing. For example, an
            // entry with 12 data bytes and ToBeProcessed true gives "Token='…'. ToBeProcessed
            // 'True'. DataLength='12'", because a bool formats as True or False.
            return string.Format("Token='{0}'. ToBeProcessed '{1}'. DataLength='{2}'",
                Token != null ? Token.ToString() : "null", ToBeProcessed, Data != null ? Data.Length.ToString() : "null");
        }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts
{
    /// <summary>
    /// Mutable bag of services that is shared by token processing. Each property is settable and
    /// unchecked here, so call the Assert extension before use to make sure every member is
    /// non-null.
    /// </summary>
    public class TokenProcessingContext
    {
        public Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon.ISlidaProcessingConfiguration Configuration
        {
            get; set;
        }
        public ITokenProcessingLogger Logger
        {
            get; set;
        }
        public ITokenProcessingPatient Patient
        {
            get; set;
        }
        public ITokenProcessingMedia Media
        {
            get; set;
        }
        public ITokenProcessingWorkflow Workflow
        {
            get; set;
        }
        public ITokenProcessingOrder Order
        {
            get; set;
        }
        public System.Text.Encoding SlidaEncoding
        {
            get; set;
        }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts
{
    public static class TokenProcessingContextExtensions
    {
        /// <summary>
        /// Checks in a fixed order: the context itself, then Configuration through its own Assert,
        /// then Logger, Patient, Media, Workflow, Order and SlidaEncoding. The first failure
        /// throws, so each call reports only one problem, and a context with several null members
        /// shows them one at a time across repeated runs.
        /// </summary>
        public static void Assert(this TokenProcessingContext tokenProcessingContext)
        {
            if (tokenProcessingContext == null)
            {
                throw new System.ArgumentNullException("tokenProcessingContext");
            }
            // Called with static-method syntax, so a null Configuration still reaches the null
            // check inside, which throws ArgumentNullException for slidaProcessingConfiguration. A
            // bad mailbox path throws SlidaMissingDirectoryException before any service is
            // checked.
            Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon.ISlidaProcessingConfigurationExtensions.Assert(tokenProcessingContext.Configuration);
            if (tokenProcessingContext.Logger == null)
            {
                throw new System.ArgumentNullException("slidaProcessingContext.Logger");
            }
            if (tokenProcessingContext.Patient == null)
            {
                throw new System.ArgumentNullException("slidaProcessingContext.Patient");
            }
            if (tokenProcessingContext.Media == null)
            {
                throw new System.ArgumentNullException("slidaProcessingContext.Media");
            }
            if (tokenProcessingContext.Workflow == null)
            {
                throw new System.ArgumentNullException("slidaProcessingContext.Workflow");
            }
            if (tokenProcessingContext.Order == null)
            {
                throw new System.ArgumentNullException("slidaProcessingContext.Order");
            }
            if (tokenProcessingContext.SlidaEncoding == null)
            {
                throw new System.ArgumentNullException("slidaProcessingContext.SlidaEncoding");
            }
        }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon
{
    /// <summary>
    /// Field limits grouped in one place: order number 10, doctor 12, diagnosis 4999, reason 31,
    /// and 32 each for the patient first and last names. Each right-fill pair gives a length of 3
    /// and the character '.'. Changing a value here changes it for every reader of these constants.
    /// </summary>
    public class TokenFieldSpecification
    {
        public const int MaxOrderLength = 10;
        public const int MaxDoctorLength = 12;
        public const int DoctorNameRighFillLength = 3;
        public const char DoctorNameRighFillChar = '.';
        public const string IsPreagnantText = "P";
        public const string IsNotPreagnantText = "N";
        public const int MaxDiagnosisLength = 4999;
        public const int DiagnosisRightFillLength = 3;
        public const char DiagnosisRightFillChar = '.';
        public const int MaxReasonLength = 31;
        public const int ReasonRighFillLength = 3;
        public const char ReasonRighFillChar = '.';
        public const string UnprocessableFileLog = "unprocessable.log";
        public const int MaxPatientFirstNameLength = 32;
        public const int MaxPatientLastNameLength = 32;
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon
{
    /// <summary>
    /// Value object that wraps a non-null string and works as a dictionary or set key, because
    /// Equals and the parameterless GetHashCode both depend only on that string. Equality also
    /// requires the exact same runtime type, so a subclass instance never equals a base instance
    /// with the same text.
    /// </summary>
    public class TokenType : System.IEquatable<Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.TokenType>
    {
        private readonly string _tokenType;
        /// <summary>
        /// Rejecting null here means _tokenType is never null afterwards, so the parameterless
        /// GetHashCode and ToString cannot fail on it. An empty string is accepted.
        /// </summary>
        public TokenType(string tokenType)
        {
            if (tokenType == null)
            {
                throw new System.ArgumentNullException("tokenType");
            }
            _tokenType = tokenType;
        }
        public bool Equals(Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.TokenType other)
        {
            // TokenType does not overload ==, so this is a reference comparison. Comparing the
            // same instance returns true at once.
            if (this == other)
            {
                return true;
            }
            if (this == null)
            {
                return false;
            }
            if (other == null)
            {
                return false;
            }
            // Compares exact runtime types, not assignability, which keeps equality symmetric
            // between a base type and its subclasses.
            if (this.GetType() != other.GetType())
            {
                return false;
            }
            // string.Equals is ordinal and case-sensitive, so "X" and "x" are different token
            // types.
            return string.Equals(_tokenType, other._tokenType);
        }
        /// <summary>
        /// This is an overload taking an argument, not an override of object.GetHashCode; hashed
        /// collections use the parameterless override below.
        /// </summary>
        public int GetHashCode(Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.TokenType obj)
        {
            if (obj._tokenType == null)
            {
                return 0;
            }
            return obj._tokenType.GetHashCode();
        }
        /// <summary>
        /// The as cast turns any non-TokenType argument into null, which the typed Equals answers
        /// with false. This keeps object.Equals consistent with the typed overload for hashed
        /// collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.TokenType);
        }
        /// <summary>
        /// Uses the hash of the wrapped string, so two equal TokenTypes, which by definition hold
        /// equal strings, always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return _tokenType.GetHashCode();
        }
        /// <summary>
        /// Returns the wrapped text unchanged, so new TokenType(s).ToString() gives back s.
        /// </summary>
        public override string ToString()
        {
            return _tokenType;
        }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon
{
    public static class ISlidaProcessingConfigurationExtensions
    {
        /// <summary>
        /// Calls only GetMailboxFileName and ignores the other configuration getters.
        /// Path.GetDirectoryName must return a non-empty directory: "data/mailbox.txt" gives "data"
        /// and passes, while a bare "mailbox.txt" gives an empty result and throws. A null file
        /// name gives a null directory and throws the same exception.
        /// </summary>
        public static void Assert(this Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon.ISlidaProcessingConfiguration slidaProcessingConfiguration)
        {
            if (slidaProcessingConfiguration == null)
            {
                throw new System.ArgumentNullException("slidaProcessingConfiguration");
            }
            string mailboxFileName = slidaProcessingConfiguration.GetMailboxFileName();
            string directoryName = System.IO.Path.GetDirectoryName(mailboxFileName);
            if (string.IsNullOrEmpty(directoryName))
            {
                throw new Evvovik.Sidexis.SlidaCore.Contracts.Exceptions.SlidaMissingDirectoryException(
                    string.Format("The directory for the mailslot file '{0}' is empty. Processing aborted.",
                        mailboxFileName));
            }
        }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Exceptions
{
    /// <summary>
    /// Follows the standard exception pattern. The protected SerializationInfo constructor goes
    /// with [Serializable], so instances can be rebuilt by runtime serialization.
    /// </summary>
    [System.Serializable]
    public class SlidaInvalidDataException : System.Exception
    {
        public SlidaInvalidDataException()
        {
        }
        public SlidaInvalidDataException(string message) : base(message)
        {
        }
        public SlidaInvalidDataException(string message, System.Exception inner) : base(message, inner)
        {
        }
        protected SlidaInvalidDataException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Exceptions
{
    /// <summary>
    /// Derives from IOException, so handlers that catch IOException also catch the
    /// missing-directory failure raised by the configuration Assert.
    /// </summary>
    [System.Serializable]
    public class SlidaMissingDirectoryException : System.IO.IOException
    {
        public SlidaMissingDirectoryException()
        {
        }
        public SlidaMissingDirectoryException(string message) : base(message)
        {
        }
        public SlidaMissingDirectoryException(string message, System.Exception inner) : base(message, inner)
        {
        }
        protected SlidaMissingDirectoryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.ProcessingCommon
{
    /// <summary>
    /// Exposes configuration through getter methods rather than properties. In the code shown, only
    /// GetMailboxFileName is read, by the Assert extension.
    /// </summary>
    public interface ISlidaProcessingConfiguration
    {
        string GetMailboxFileName();
        bool GetIsSingleOrderAccept();
        bool GetIsAcceptOrdersAfterPatientLogin();
        bool GetOrdersCanBeAcceptedHere();
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols
{
    /// <summary>
    /// The new() constraint lets an implementation create an empty token of the requested type
    /// before filling it. GetTokenType returns the type marker in the same representation T as the
    /// content, not as a TokenType.
    /// </summary>
    public interface ISlidaProtocolUnWrapper<T>
    {
        TResult UnWrap<TResult>(T content) where TResult : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken, new();
        T GetTokenType(T content);
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols
{
    /// <summary>
    /// The counterpart of the unwrapper: it turns any token into the transport representation T.
    /// </summary>
    public interface ISlidaProtocolWrapper<T>
    {
        T Wrap(Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken token);
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Serializer
{
    /// <summary>
    /// Gives a serializer access to the protocol wrapper for T.
    /// </summary>
    public interface ISlidaSerializationContext<T>
    {
        Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols.ISlidaProtocolWrapper<T> PropocolWrapper { get; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Serializer
{
    /// <summary>
    /// Gives a deserializer access to the protocol unwrapper for T.
    /// </summary>
    public interface ISlidaDeSerializationContext<T>
    {
        Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols.ISlidaProtocolUnWrapper<T> ProptocolUnWrapper { get; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Serializer
{
    /// <summary>
    /// Serialize and Deserialize convert in both directions over the same representation T.
    /// GetTokenType returns a TokenType, so a caller can read the kind of content first and then
    /// choose the concrete TType for Deserialize.
    /// </summary>
    public interface ISlidaTokenSerializer<T>
    {
        T Serialize(Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken token);

        TType Deserialize<TType>(T source) where TType : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken, new();

        Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.TokenType GetTokenType(T content);
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon
{
    /// <summary>
    /// Identity fields used to look up patients. Every field is a string, DateOfBirth included, and
    /// no format is enforced at this level.
    /// </summary>
    public interface IPatientIdentification
    {
        string LastName { get; set; }
        string FirstName { get; set; }
        string DateOfBirth { get; set; }
        string ExternalCardId { get; set; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts
{
    /// <summary>
    /// Logging sink with three severity levels that is carried in the processing context.
    /// </summary>
    public interface ITokenProcessingLogger
    {
        void LogError(string message);
        void LogWarn(string message);
        void LogInfo(string message);
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts
{
    /// <summary>
    /// Media-side operations that token handling needs. TryGetMediaGuid returns a Guid instead of a
    /// success flag, so its failure result comes from the implementation.
    /// </summary>
    public interface ITokenProcessingMedia
    {
        System.Guid TryGetMediaGuid(string imageNumber);
        System.Collections.Generic.List<System.Guid> GetMediaGuidList(System.Collections.Generic.List<string> mediaNumberList);
        bool FindOrCreateDoctorAndPersistFindingForMedia(string doctor, System.Collections.Generic.IList<string> diagnosisList, string imageNumber);
        bool IsAnyWorkspaceActive();
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts
{
    /// <summary>
    /// Order operations. External order numbers are long here, while the tokens carry OrderNumber
    /// as a string.
    /// </summary>
    public interface ITokenProcessingOrder
    {
        bool ShowOrderInHomeScreenIfAlreadyProcessed(long externalOrderNumber);
        System.Guid FindOrCreateOrderByXtoken(System.Guid patientGuid, Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IXToken token);
        void ProcessXRayOrder(System.Guid orderGuid, Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IXToken token);
        System.Collections.Generic.IList<long> GetAlreadyExistingExternalOrders();
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts
{
    /// <summary>
    /// Patient operations, keyed either by IPatientIdentification, by a Guid, or by a specific
    /// token kind.
    /// </summary>
    public interface ITokenProcessingPatient
    {
        bool IsAPatientLoggedIn();
        System.Guid GetPatientGuid(Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.IPatientIdentification patientIdentification);
        VelnoLin.Business.PatientManagement.Contracts.IPatientModel TryGetPatientModel(Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.IPatientIdentification patientIdentification);
        VelnoLin.Business.PatientManagement.Contracts.IPatientLegacyModel GetPatientModel(Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.IPatientIdentification patientIdentification);
        bool FindOrCreatePatientAndImportImage(Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IMToken mToken, string slidaMediaFilePath);
        bool PersistPatientIfChanged(System.Guid patientGuid, Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.IPatientIdentification patientIdentification);
        bool UpdateExistingPatientByNToken(System.Guid patientGuid, Evvovik.Sidexis.SlidaCore.Contracts.Tokens.INToken token);
        System.Guid UpdatePatient(Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.IPatientIdentification patientIdentification);
        bool UpdateExistingPatientByUToken(Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IUToken token);
        System.Guid UpdateExistingPatientByXtoken(Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IXToken token);
        bool IsCurrentPatientForAx(Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.IPatientIdentification patientIdentification);
        bool DoesImageNumberBelongToPatient(VelnoLin.Business.PatientManagement.Contracts.IPatientModel patientModel, string imageNumber);
        void UndeletePatientModel(VelnoLin.Business.PatientManagement.Contracts.IPatientLegacyModel patientModel);
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts
{
    /// <summary>
    /// Each step takes a patient or media Guid and reports success as a bool.
    /// </summary>
    public interface ITokenProcessingWorkflow
    {
        bool PerformWorkflowStepPatientRegistration(System.Guid patientGuid);
        bool PerformWorkflowStepMediaSelection(System.Guid mediaGuid);
        bool PerformWorkflowStepDisplayMedia(System.Guid mediaGuid);
        bool PerformWorkflowStepDisplayMediaList(System.Collections.Generic.List<System.Guid> mediaGuidList);
        bool PerformWorkflowStepPatientSelection(System.Guid patientGuid);
        bool IsMediaAlreadyOpenedInAnyMediaWorkspace(System.Guid mediaGuid);
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors
{
    /// <summary>
    /// Non-generic processor that takes any ISlidaToken sequence and yields one result sequence.
    /// </summary>
    public interface ISlidaTokenProcessor
    {
        System.Collections.Generic.IEnumerable<Evvovik.Sidexis.SlidaCore.TokenProcessors.TokenProcessResult> Process(System.Collections.Generic.IEnumerable<Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken> token);
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessors
{
    /// <summary>
    /// T is contravariant, so a processor for ISlidaToken can be used where a processor for a
    /// narrower token interface such as IXToken is expected.
    /// </summary>
    public interface ISlidaTokenProcessor<in T> where T : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken
    {
        System.Collections.Generic.IEnumerable<Evvovik.Sidexis.SlidaCore.TokenProcessors.TokenProcessResult> Process(System.Collections.Generic.IEnumerable<T> token);
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers
{
    /// <summary>
    /// Contravariant in its input, so a factory that accepts a base content type can also stand in
    /// for a derived one.
    /// </summary>
    public interface ISlidaTokenFactory<in T>
    {
        Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken ProduceToken(T content);
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenProducers
{
    /// <summary>
    /// Parse returns the usable entries, while separate lists expose unprocessable entries, error
    /// texts, station-irrelevant entries and expired tokens. ExpiredTokens holds tokens rather than
    /// TokenEntry objects, so their raw bytes are not kept there.
    /// </summary>
    public interface ITokenParser
    {
        System.Collections.Generic.List<TokenEntry> UnprocessableTokens { get; }
        System.Collections.Generic.List<string> ParsingErrors { get; }
        System.Collections.Generic.List<TokenEntry> StationIrrelevantTokenEntries { get; }
        System.Collections.Generic.List<Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken> ExpiredTokens { get; }
        System.Collections.Generic.List<TokenEntry> Parse();
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Combines expiry, through date and time of call, with a station name and adds an image
    /// number.
    /// </summary>
    public interface IAToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken, Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IExpiringToken, Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IStationRelevantToken
    {
        string ImageNumber { get; set; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Wraps another token together with an error message describing why it is defective.
    /// </summary>
    public interface IDefectToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken
    {
        Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken Token { get; }
        string ErrorMessage { get; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Date and time of call are raw strings, and IsTokenUpToDate decides freshness from them.
    /// </summary>
    public interface IExpiringToken
    {
        string DateOfCall { get; set; }
        string TimeOfCall { get; set; }
        bool IsTokenUpToDate();
    }
}


namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Image details. The numeric-looking exposure values are also kept as strings.
    /// </summary>
    public interface IIToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken
    {
        string ImageNumber { get; set; }
        string ImageType { get; set; }
        string DateOfImage { get; set; }
        string TimeOfImage { get; set; }
        string PersonInCharge { get; set; }
        string Reason { get; set; }
        string Diagnosis { get; set; }
        string RadiationDuration { get; set; }
        string TubeVoltage { get; set; }
        string TubeCurrent { get; set; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Describes an image file to import together with its metadata.
    /// </summary>
    public interface IMToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken
    {
        string ImageType { get; set; }
        string DateOfImage { get; set; }
        string TimeOfImage { get; set; }
        string PersonInCharge { get; set; }
        string ImageFileName { get; set; }
        string ImageNumber { get; set; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Extra patient attributes beyond the identification data.
    /// </summary>
    public interface INToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken
    {
        string Sex { get; set; }
        string PermanentDentist { get; set; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Base token contract. Populate sets a field from a text payload by positional index, and
    /// GetContentAsList returns the content as a string list. TokenType and IdData are read-only,
    /// while the sender and receiver addresses can be set.
    /// </summary>
    public interface ISlidaToken
    {
        Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.TokenType TokenType { get; }
        Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon.IPatientIdentification IdData { get; }
        string AddressOfSender { get; set; }
        string AddressOfReceiver { get; set; }
        void Populate(int index, string payload);
        System.Collections.Generic.List<string> GetContentAsList();
        System.Collections.Generic.List<int> LessImportantFieldIndexes { get; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Exposes the station name a token is meant for.
    /// </summary>
    public interface IStationRelevantToken
    {
        string StationName { get; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Adds no members of its own and only combines the base, expiring and station-relevant
    /// contracts.
    /// </summary>
    public interface ISToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken, Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IExpiringToken, Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IStationRelevantToken
    {
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Order and image data, including the pregnancy statement and exposure values, all kept as
    /// strings.
    /// </summary>
    public interface ITToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken
    {
        string OrderNumber { get; set; }
        string ImageNumber { get; set; }
        string Sex { get; set; }
        string PregnancyStatement { get; set; }
        string ImageType { get; set; }
        string DateOfImage { get; set; }
        string TimeOfImage { get; set; }
        string PersonInCharge { get; set; }
        string Reason { get; set; }
        string Diagnosis { get; set; }
        string RadiationDuration { get; set; }
        string TubeVoltage { get; set; }
        string TubeCurrent { get; set; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Full patient data, including sex and permanent dentist, as settable strings.
    /// </summary>
    public interface IUToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken
    {
        string LastName { get; set; }
        string FirstName { get; set; }
        string DateOfBirth { get; set; }
        string ExternalCardId { get; set; }
        string Sex { get; set; }
        string PermanentDentist { get; set; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Keeps the raw bytes and the parse error text for content that could not be recognized.
    /// </summary>
    public interface IUnknownToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken
    {
        byte[] Content { get; }
        string ParsingError { get; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Expiring, station-relevant token that carries an auto-accept flag along with order and image
    /// request fields.
    /// </summary>
    public interface IXToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken, Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IExpiringToken, Evvovik.Sidexis.SlidaCore.Contracts.Tokens.IStationRelevantToken
    {
        bool IsAutoAccept { get; set; }
        string Sex { get; set; }
        string PregnancyStatement { get; set; }
        string ImageType { get; set; }
        string Reason { get; set; }
        string OrderNumber { get; set; }
    }
}

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// Adds a dose area product value, kept as a string.
    /// </summary>
    public interface IXrayBookToken : Evvovik.Sidexis.SlidaCore.Contracts.Tokens.ISlidaToken
    {
        string DoseAreaProduct { get; set; }
    }
}
