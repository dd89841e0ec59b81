using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;

/// <summary>
/// These helpers resolve methods by name through reflection, so renaming or changing the signature
/// of a target method shows up only as a runtime MissingMethodException.
/// </summary>
public static class GenericExtensions
{
    /// <summary>
    /// Allow to call a method of an instance of any type using the method name. (no generic parameters, no parameters, no return value)
    /// </summary>
    /// <typeparam name="TClass">Type of the object which hold the method</typeparam>
    /// <param name="instance">Object which hold the method</param>
    /// <param name="methodName">Name of the method to call</param>
    public static void CallVoidMethod<TClass>(this TClass instance, string methodName) where TClass : class
    {
        instance.CallMethod<TClass, object>(methodName);
    }

    /// <summary>
    /// Allow to call a method of an instance of any type using the method name. (no generic parameters, parameters, no return value)
    /// </summary>
    /// <typeparam name="TClass">Type of the object which hold the method</typeparam>
    /// <param name="instance">Object which hold the method</param>
    /// <param name="methodName">Name of the method to call</param>
    /// <param name="parameters">Parameters to do the call (array of object type)</param>
    public static void CallVoidMethod<TClass>(this TClass instance, string methodName, params object[] parameters) where TClass : class
    {
        instance.CallMethod<TClass, object>(methodName, parameters);
    }

    /// <summary> 
    /// Allow to call a method of an instance of any type using the method name. (no generic parameters, no parameters, a return value)
    /// </summary> 
    /// <typeparam name="TClass">Type of the object which hold the method</typeparam> 
    /// <typeparam name="TResult">Type of the result of the method call</typeparam> 
    /// <param name="instance">Object which hold the method</param> 
    /// <param name="methodName">Name of the method to call</param> 
    /// <returns>The result of the call</returns> 
    public static TResult CallMethod<TClass, TResult>(this TClass instance, string methodName) where TClass : class
    {
        return instance.CallMethod<TClass, TResult>(methodName, null);
    }

    /// <summary> 
    /// Allow to call a method of an instance of any type using the method name. (no generic parameters, parameters, a return value)
    /// </summary> 
    /// <typeparam name="TClass">Type of the object which hold the method</typeparam> 
    /// <typeparam name="TResult">Type of the result of the method call</typeparam> 
    /// <param name="instance">Object which hold the method</param> 
    /// <param name="methodName">Name of the method to call</param> 
    /// <param name="parameters">Parameters to do the call (array of object type)</param> 
    /// <returns>The result of the call</returns> 
    public static TResult CallMethod<TClass, TResult>(this TClass instance, string methodName, params object[] parameters) where TClass : class
    {
        ThrowsAnExceptionIfMethodCallRequirementsAreNotFullFilled(instance, methodName);

        // The lookup uses the runtime types of the arguments. A null argument becomes
        // typeof(object), so it matches only a parameter declared as object, unless the generic
        // fallback picks a method by parameter count.
        object result = instance.GetMethodInfo(methodName, parameters.ToTypeList()).Invoke(instance, parameters);

        // If the method returns void, or its result isn't a TResult, this gives default(TResult)
        // instead of failing a cast.
        if (result is TResult)
        {
            return (TResult)result;
        }
        return default(TResult);
    }

    /// <summary>
    /// Allow to call a method of an instance of any type using the method name. (generic types, no parameters, no return value)
    /// </summary>
    /// <typeparam name="TClass">Type of the object which hold the method</typeparam>
    /// <param name="instance">Object which hold the method</param>
    /// <param name="methodName">Name of the method to call</param>
    /// <param name="genericTypes">Generic types</param>
    public static void CallGenericVoidMethod<TClass>(this TClass instance, string methodName, params Type[] genericTypes) where TClass : class
    {
        instance.CallGenericMethod<TClass, object>(methodName, null, genericTypes);
    }

    /// <summary>
    /// Allow to call a method of an instance of any type using the method name. (generic types, parameters, no return value)
    /// </summary>
    /// <typeparam name="TClass">Type of the object which hold the method</typeparam>
    /// <param name="instance">Object which hold the method</param>
    /// <param name="methodName">Name of the method to call</param>
    /// <param name="parameters">Parameters to do the call (array of object type)</param>
    /// <param name="genericTypes">Generic types</param>
    public static void CallGenericVoidMethod<TClass>(this TClass instance, string methodName, object[] parameters, params Type[] genericTypes) where TClass : class
    {
        instance.CallGenericMethod<TClass, object>(methodName, parameters, genericTypes);
    }

    /// <summary> 
    /// Allow to call a method of an instance of any type using the method name. (generic types, no parameters, a return value)
    /// </summary> 
    /// <typeparam name="TClass">Type of the object which hold the method</typeparam> 
    /// <typeparam name="TResult">Type of the result of the method call</typeparam> 
    /// <param name="instance">Object which hold the method</param> 
    /// <param name="methodName">Name of the method to call</param>
    /// <param name="genericTypes">Generic types</param> 
    /// <returns>The result of the call</returns> 
    public static TResult CallGenericMethod<TClass, TResult>(this TClass instance, string methodName, params Type[] genericTypes) where TClass : class
    {
        // This passes an empty array rather than null, though ToTypeList treats both as
        // Type.EmptyTypes.
        return instance.CallGenericMethod<TClass, TResult>(methodName, new object[] { }, genericTypes);
    }

    /// <summary>
    /// Allow to call a method of an instance of any type using the method name. (generic types, parameters, a return value)
    /// </summary>
    /// <typeparam name="TClass">Type of the object which hold the method</typeparam>
    /// <typeparam name="TResult">Type of the result of the method call</typeparam>
    /// <param name="instance">Object which hold the method</param>
    /// <param name="methodName">Name of the method to call</param>
    /// <param name="parameters">Parameters to do the call (array of object type)</param>
    /// <param name="genericTypes">Generic types</param>
    /// <returns>The result of the call</returns>
    public static TResult CallGenericMethod<TClass, TResult>(this TClass instance, string methodName, object[] parameters, params Type[] genericTypes) where TClass : class
    {
        ThrowsAnExceptionIfMethodCallRequirementsAreNotFullFilled(instance, methodName);
        ThrowsAnExceptionIfGenericTypeAreNullOrEmpty(genericTypes);

        // MakeGenericMethod throws if the resolved method isn't a generic definition, or if the
        // number of genericTypes doesn't match its type parameters.
        object result = instance.GetMethodInfo(methodName, parameters.ToTypeList()).MakeGenericMethod(genericTypes).Invoke(instance, parameters);

        if (result is TResult)
        {
            return (TResult)result;
        }
        return default(TResult);
    }

    /// <summary>
    /// Allow to get the method name of a method call with expression.
    /// </summary>
    /// <typeparam name="TInstance">Type of the class</typeparam>
    /// <param name="instance">Instance of the class</param>
    /// <param name="expression">Expression with the method name</param>
    /// <returns>String of the method name if found</returns>
    public static string GetMethodName<TInstance>(this TInstance instance, System.Linq.Expressions.Expression<Action<TInstance>> expression)
    {
        Assertion.NotNull(expression, () => expression);

        // This returns null rather than throwing when the body isn't a direct method call, for
        // example a property access or a nested lambda.
        if (expression.NodeType != System.Linq.Expressions.ExpressionType.Lambda || expression.Body.NodeType != System.Linq.Expressions.ExpressionType.Call)
        {
            return null;
        }

        return ((System.Linq.Expressions.MethodCallExpression)expression.Body).Method.Name;
    }

    /// <summary>
    /// Allow to determine if the instance is the same as the instance to compare.
    /// </summary>
    /// <typeparam name="TInstance">Type of the instance</typeparam>
    /// <param name="instance">Instance from the current method</param>
    /// <param name="instanceToCompare">Instance to compare</param>
    /// <returns>True if the instance are the same, otherwise return false</returns>
    public static bool AreEquals<TInstance>(this TInstance instance, TInstance instanceToCompare)
    {
        // Reference types compare by identity, never by an overridden Equals. Two equal but
        // distinct strings therefore give false.
        return typeof(TInstance).IsValueType ? Equals(instance, instanceToCompare) : ReferenceEquals(instance, instanceToCompare);
    }

    #region GetMethodToCall

    private static void ThrowsAnExceptionIfMethodCallRequirementsAreNotFullFilled<TClass>(TClass instance, string methodName) where TClass : class
    {
        Assertion.NotNull(instance, () => instance);

        Assertion.NotNullOrEmpty(methodName, () => methodName);
    }

    private static System.Reflection.MethodInfo GetMethodInfo<TClass>(this TClass instance, string methodName, Type[] parameterTypes) where TClass : class
    {
        // The runtime type is searched first, so an override or a private method on a derived
        // class wins. The static TClass is used only when that search finds nothing.
        var methodInfo = instance.GetType().GetMethodInfoOfType(methodName, parameterTypes);

        if (methodInfo == null) methodInfo = typeof(TClass).GetMethodInfoOfType(methodName, parameterTypes);

        ThrowsAnExceptionIfMethodInfoIsNull<TClass>(methodInfo, methodName);
        return methodInfo;
    }

    private static void ThrowsAnExceptionIfMethodInfoIsNull<TClass>(System.Reflection.MethodInfo methodInfo, string methodName)
    {
        if (methodInfo == null)
            throw new System.MissingMethodException(typeof(TClass).Name, methodName);
    }

    private static void ThrowsAnExceptionIfGenericTypeAreNullOrEmpty(IEnumerable<Type> genericTypes)
    {
        if (genericTypes.IsNullOrEmpty())
            throw new ArgumentException();
    }

    private static System.Reflection.MethodInfo GetMethodInfoOfType(this Type instanceType, string methodName, Type[] parameters)
    {
        // If more than one overload matches, GetMethod throws AmbiguousMatchException instead of
        // returning null.
        var methodInfo = instanceType.GetMethod(methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, parameters, null);

        if (methodInfo == null)
        {
            // This fallback runs when the exact signature isn't found. It takes the first generic
            // method with the same name and parameter count, ignoring parameter types, so with
            // several such overloads the choice depends on reflection order.
            methodInfo = instanceType.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                                         .FirstOrDefault(info => info.GetParameters().Count() == parameters.Count() && info.Name == methodName && info.IsGenericMethod);
        }

        // This walks base types recursively to reach private members, since NonPublic lookups
        // don't return private members declared on base classes.
        if (methodInfo == null && instanceType.BaseType != null)
            methodInfo = instanceType.BaseType.GetMethodInfoOfType(methodName, parameters);
        return methodInfo;
    }

    private static Type[] ToTypeList(this object parameters)
    {
        // This expects an object array. A null array, or one with no elements, gives
        // Type.EmptyTypes, which matches a parameterless method.
        if (((IEnumerable<object>)parameters).IsNotNullOrEmpty())
            return ((IEnumerable<object>)parameters).Select(parameter => parameter.ToType()).ToArray();

        return Type.EmptyTypes;
    }

    private static Type ToType<TParameter>(this TParameter parameter)
    {
        // Here TParameter is object, because the items come from IEnumerable<object>, so a null
        // element yields typeof(object).
        if (parameter == null) return typeof(TParameter);
        return parameter.GetType();
    }
    #endregion
}
