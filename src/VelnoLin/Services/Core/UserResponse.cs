/*
 * Turns a base response into an IUserResponse whose Result is true only when the response
 * succeeded and its error code is 0. The message comes either from a resolver or from joined error
 * strings. The private constructor leaves the two Create methods as the only way to build one.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Services.Core;

public class UserResponse : IUserResponse
{
    public static IUserResponse Create(IBaseResponse response, IMessageResolver resolver)
    {
        Assertion.NotNull(resolver, () => resolver);

        UserResponse userResponse = new()
        {
            Result = false
        };

        if (response.Succeeded)
        {
            ErrorDescriptor errorDescriptor = response.ErrorDescriptor;
            // A succeeded response with ErrorCode 5 still gives Result false.
            userResponse.Result = errorDescriptor.ErrorCode == 0;
        }

        // The message is resolved whether or not the response succeeded.
        userResponse.Message = resolver.ResolveUserMessageFrom(response.ErrorDescriptor);
        return userResponse;
    }

    public static IUserResponse Create(IBaseResponse response, List<string> errorMessages)
    {
        Assertion.NotNull(errorMessages, () => errorMessages);
        UserResponse userResponse = new();

        if (!response.Succeeded)
        {
            userResponse.Result = false;
        } else
        {
            userResponse.Result = response.ErrorDescriptor.ErrorCode == 0;
        }

        // Messages are joined with the platform newline, and an empty list gives an empty string.
        userResponse.Message = string.Join(Environment.NewLine, errorMessages);
        return userResponse;
    }

    private UserResponse() { }

    public string Message { get; set; }

    public bool Result { get; set; }

    public bool GetResult()
    {
        return Result;
    }
}
