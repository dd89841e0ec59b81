namespace VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;

using System;
using System.Runtime.Serialization;

/// <summary>
/// SqlAuthenticationTypeException.
/// </summary>
[Serializable]
public class SqlAuthenticationTypeException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SqlAuthenticationTypeException"/> class.
    /// </summary>
    public SqlAuthenticationTypeException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SqlAuthenticationTypeException"/> class.
    /// </summary>
    /// <param name="message">Detailed message about the exception.</param>
    public SqlAuthenticationTypeException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SqlAuthenticationTypeException"/> class.
    /// </summary>
    /// <param name="message">Detailed message about the exception.</param>
    /// <param name="innerException">Inner exception.</param>
    public SqlAuthenticationTypeException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SqlAuthenticationTypeException"/> class with serialized data.
    /// </summary>
    /// <param name="info">Description of the serialized stream.</param>
    /// <param name="context">Context property object. </param>
    public SqlAuthenticationTypeException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
