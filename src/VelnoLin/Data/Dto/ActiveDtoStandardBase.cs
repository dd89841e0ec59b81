/*
 * Abstract data-contract base that adds a serializable IsActive flag on top of DtoStandardBase,
 * with the value held in a private field.
 */
using System.Runtime.Serialization;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto;

/// <inheritdoc />
[DataContract]
public abstract class ActiveDtoStandardBase : DtoStandardBase
{
    /// <summary>
    /// Starts false until something sets IsActive.
    /// </summary>
    private bool _isActive;

    /// <summary>
    /// Whether this instance is active.
    /// </summary>
    [DataMember]
    public virtual bool IsActive
    {
        get => _isActive;
        set => _isActive = value;
    }

    protected ActiveDtoStandardBase()
        : base()
    {
    }
}
