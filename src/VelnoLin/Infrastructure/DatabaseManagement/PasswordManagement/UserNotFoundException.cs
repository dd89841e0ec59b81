namespace VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;

using System;
using System.Runtime.Serialization;

/// <summary>
/// UserNotFoundException
/// </summary>
[Serializable]
public class UserNotFoundException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UserNotFoundException"/> class.
    /// </summary>
    public UserNotFoundException()
    {
    }

    /// <summary>
    /// Выбрасывает исключение, когда пользователь с определенным логином не найден.
    /// </summary>
    /// <param name="message">Detailed message about the exception.</param>
    public UserNotFoundException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UserNotFoundException"/> class.
    /// </summary>
    /// <param name="message">Detailed message about the exception.</param>
    /// <param name="innerException">Inner exception.</param>
    public UserNotFoundException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="UserNotFoundException"/> class.
    /// </summary>
    /// <param name="info">info</param>
    /// <param name="context">context</param>
    public UserNotFoundException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
