using System;
using System.Linq.Expressions;
using System.Reflection;

/// <summary>
/// Contains functionality that extends or assists the use and working with properties and member expressions.
/// </summary>
public static class PropertyExtensions
{
    /// <summary>
    /// Gets the name of a property from a member expression.
    /// </summary>
    public static string GetPropertyName<TProperty>(this Expression<Func<TProperty>> propertyExpression)
    {
        return GetPropertyNameOrMemberNameFromExpression(propertyExpression);
    }

    /// <summary>
    /// Gets the name of a property from a member expression.
    /// </summary>
    public static string GetMemberName<TMember>(this Expression<Func<TMember>> propertyExpression)
    {
        return GetPropertyNameOrMemberNameFromExpression(propertyExpression);
    }

    /// <summary>
    /// Gets the name of a property from a member expression or returns an empty string.
    /// </summary>
    public static string GetPropertyNameOrDefault<TProperty>(this Expression<Func<TProperty>> propertyExpression)
    {
        string propertyName = string.Empty;

        if (propertyExpression == null)
        {
            return propertyName;
        }

        // Any failure while reading the name gives an empty string instead of an exception,
        // including a body that is not a member access.
        try
        {
            propertyName = propertyExpression.GetPropertyName();
        }
        catch (Exception)
        {
            propertyName = string.Empty;
        }

        return propertyName;
    }

    /// <summary>
    /// Returns the name of the property
    /// </summary>
    public static string GetPropertyName<TOwner, TProperty>(this TOwner owner, Expression<Func<TOwner, TProperty>> propertyExpression)
    {
        // The owner is never read; it only lets the compiler infer TOwner, as in
        // "this.GetPropertyName(x => x.Name)".
        return GetPropertyNameOrMemberNameFromExpression(propertyExpression);
    }

    /// <summary>
    /// Returns the name of the property
    /// </summary>
    public static string GetPropertyName<TOwner, TProperty>(this Expression<Func<TOwner, TProperty>> propertyExpression)
    {
        return GetPropertyNameOrMemberNameFromExpression(propertyExpression);
    }

    /// <summary>
    /// Returns the name of a property from an expression or a member depending on if it is a property or a member expression.
    /// </summary>
    private static string GetPropertyNameOrMemberNameFromExpression(object propertyExpression)
    {
        // The direct cast throws InvalidCastException when the body is not a member access, such
        // as a method call. GetPropertyNameOrDefault catches this and returns an empty string.
        var memberExpression = (MemberExpression)((LambdaExpression)propertyExpression).Body;

        VelnoLin.Infrastructure.Core.Assertions.Assertion.NotNull(memberExpression, () => memberExpression);

        // Properties and fields both report their own name, so "() => _count" yields "_count"
        // through the fallback below.
        PropertyInfo propertyInfo = memberExpression.Member as PropertyInfo;

        if (propertyInfo != null)
        {
            return propertyInfo.Name;
        }

        return memberExpression.Member.Name;
    }
}
