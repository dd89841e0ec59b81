using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Extensions.Container.Contracts.Exceptions
{

  [Serializable]
  public partial class FenterixInversionOfControlException : FenterixBaseException
  {
    #region Public - Constructors

    /// <summary>
    ///     Creates a new instance of a <see cref="FenterixInversionOfControlException" /> type.
    /// </summary>
    /// <param name="message">The message to show for this exception type.</param>
    public FenterixInversionOfControlException(string message) : base(message)
    {

    }

    /// <summary>
    ///     Creates a new instance of a <see cref="FenterixInversionOfControlException" /> type.
    /// </summary>
    /// <param name="message">The message to show for this exception type.</param>
    /// <param name="innerException">The inner exception to chain off of.</param>
    public FenterixInversionOfControlException(string message, Exception innerException) : base(message, innerException)
    {

    }

    /// <summary>
    ///     Creates a new instance of a <see cref="FenterixInversionOfControlException" /> type for a mapping that failed.
    /// </summary>
    /// <param name="fromType">The type being mapped from.</param>
    /// <param name="toType">The type being mapped to.</param>
    /// <param name="name">The name/key for the mapping.</param>
    public FenterixInversionOfControlException(string fromType, string toType, string name) : this(fromType, toType, name, null)
    {

    }

    /// <summary>
    ///     Creates a new instance of a <see cref="FenterixInversionOfControlException" /> type for a mapping that failed.
    /// </summary>
    /// <param name="fromType">The type being mapped from.</param>
    /// <param name="toType">The type being mapped to.</param>
    /// <param name="name">The name/key for the mapping.</param>
    /// <param name="innerException">The inner exception to chain off of.</param>
    public FenterixInversionOfControlException(string fromType, string toType, string name, Exception innerException)
      : base("The container could not resolve the type mapping.", innerException)
    {
      FromType = fromType;
      ToType = toType;
      Name = name;
    }

    /// <summary>
    ///     Restores the exception with the values that <see cref="GetObjectData" /> stored.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    protected FenterixInversionOfControlException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      FromType = info.GetString(nameof(FromType));
      ToType = info.GetString(nameof(ToType));
    }

    #endregion

    #region Public - properties

    /// <summary>
    /// The type being mapped from.
    /// </summary>
    public string FromType { get; set; }

    /// <summary>
    /// The type being mapped to.
    /// </summary>
    public string ToType { get; set; }

    /// <summary>
    /// The name/key for the mapping. Should only need if more than one type to type mapping exists.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The message that describes the current exception.
    /// </summary>
    public override string Message
    {
      // Builds the text on every read, so values set on FromType, ToType or Name after
      // construction still appear in the message.
      get
      {
        // Example: base message "Not found" with FromType "IFoo" and ToType "Foo" gives "Not found
        // (FromType: IFoo ToType: Foo )".
        StringBuilder message = new StringBuilder();

        message.Append(base.Message);
        message.Append(" (");
        // Null or empty parts are left out; with all three empty the suffix is just " ()".
        if (!string.IsNullOrEmpty(FromType))
          message.Append($"FromType: {FromType} ");
        if (!string.IsNullOrEmpty(ToType))
          message.Append($"ToType: {ToType} ");
        if (!string.IsNullOrEmpty(Name))
          message.Append($"Name: {Name} ");

        // Each appended part ends with a space, so the closing parenthesis always follows one
        // space when any part is present.
        message.Append(")");
        return message.ToString();
      }
    }

    #endregion

    #region Public - Methods

    /// <summary>
    /// Serialization may only run for callers holding the formatter permission, matching the demand
    /// on the serializing constructors.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // The base data must be written first so the inherited exception state is stored along with
      // the two added values.
      base.GetObjectData(info, context);
      // Only FromType and ToType are stored; Name is not written here, so it does not survive
      // serialization through this method.
      info.AddValue(nameof(FromType), FromType);
      info.AddValue(nameof(ToType), ToType);
    }

    #endregion

  }
  
  /// <summary>
  /// The exception that is thrown when convention is used to resolve a type unsuccessfully.
  /// </summary>
  [Serializable]
  public class FenterixResolveByConventionException : FenterixInversionOfControlException
  {

    #region Protected - Constructors
    
    /// <summary>
    /// Creates a new instance of a <see cref="FenterixResolveByConventionException"/> type.
    /// </summary>
    /// <param name="info">The serialized object data.</param>
    /// <param name="context">The contextual information about the source or destination.</param>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    protected FenterixResolveByConventionException(SerializationInfo info, StreamingContext context) : base(info, context)
    {

    }

    #endregion

  }

  /// <summary>
  /// The exception that is thrown when an inversion of control attempt is made to resolve an unknown type.
  /// </summary>
  public class FenterixUnknownTypeMappingException : FenterixInversionOfControlException
  {
    #region Constructors

    /// <summary>
    ///     Creates a new instance of a <see cref="FenterixUnknownTypeMappingException" /> type.
    /// </summary>
    public FenterixUnknownTypeMappingException(string fromType, string toType, string name) : base(fromType, toType, name)
    {

    }

    /// <summary>
    ///     Creates a new instance of a <see cref="FenterixUnknownTypeMappingException" /> type.
    /// </summary>
    /// <param name="fromType">The type being mapped from.</param>
    /// <param name="toType">The type being mapped to.</param>
    /// <param name="name">The name/key for the mapping.</param>
    /// <param name="innerException">The inner exception to chain off of.</param>
    public FenterixUnknownTypeMappingException(string fromType, string toType, string name, Exception innerException) : base(fromType, toType, name, innerException)
    {

    }
    
    /// <summary>
    ///     Creates a new instance of a <see cref="FenterixUnknownTypeMappingException" /> type.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    private FenterixUnknownTypeMappingException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    #endregion
  }
}
