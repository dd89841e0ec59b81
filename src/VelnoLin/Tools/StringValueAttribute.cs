using System;

/// <summary>
/// Simple attribute class for storing String Values
/// example of use
///public enum Shape 
///    { 
///        [StringValue("Cube")] 
///        Square = 1, 
///        [StringValue("Sphere")] 
///        Circle = 2 
///    }
///</summary>
[AttributeUsage(AttributeTargets.Field)]
public class StringValueAttribute : Attribute
{
    private string _name;

    public StringValueAttribute(string name)
    {
        _name = name;
    }

    /// <summary>
    /// ToString is the only way the stored text is exposed, and a null name is returned as null.
    /// </summary>
    public override string ToString()
    {
        return _name;
    }
}
