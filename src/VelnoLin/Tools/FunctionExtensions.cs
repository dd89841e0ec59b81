/*
 * Extension methods invoke a Func of zero to three parameters, returning default(TResult) when the
 * delegate is null instead of throwing.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;

// ReSharper restore CheckNamespace

public static class FunctionExtensions
{
    /// <summary>
    /// DebuggerNonUserCode marks the wrapper as non-user code, so debugger stepping skips it.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    public static TResult InvokeIfNotNull<TResult>(this Func<TResult> function)
    {
        // For an int TResult this returns 0, so callers cannot distinguish a null delegate from
        // one returning the default.
        if (function == null) return default(TResult);
        // Exceptions thrown by the delegate propagate unchanged to the caller.
        return function.Invoke();
    }

    [System.Diagnostics.DebuggerNonUserCode]
    public static TResult InvokeIfNotNull<T1, TResult>(this Func<T1, TResult> function, T1 parameter1)
    {
        if (function == null) return default(TResult);
        return function.Invoke(parameter1);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    public static TResult InvokeIfNotNull<T1, T2, TResult>(this Func<T1, T2, TResult> function, T1 parameter1, T2 parameter2)
    {
        if (function == null) return default(TResult);
        return function.Invoke(parameter1, parameter2);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    public static TResult InvokeIfNotNull<T1, T2, T3, TResult>(this Func<T1, T2, T3, TResult> function, T1 parameter1, T2 parameter2, T3 parameter3)
    {
        if (function == null) return default(TResult);
        return function.Invoke(parameter1, parameter2, parameter3);
    }
}
