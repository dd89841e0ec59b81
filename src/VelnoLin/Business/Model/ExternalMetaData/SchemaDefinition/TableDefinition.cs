/*
 * Pairs a target type and key with a metadata type and key. The constructor checks all four
 * values, stores them in readonly fields and exposes them through get-only properties, so they
 * stay fixed after construction.
 */
using System;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Model.ExternalMetaData.SchemaDefinition;

public class TableDefinition
{
    private readonly Type targetType;
    private readonly string targetKey;
    private readonly Type metadataType;
    private readonly string metadataKey;

    /// <summary>
    /// Both types need only be non-null, while both keys must also be non-empty. All four checks
    /// run before any field is assigned.
    /// </summary>
    public TableDefinition(Type targetType, string targetKey, Type metadataType, string metadataKey)
    {
        Assertion.NotNull(targetType, () => targetType);
        Assertion.NotNullOrEmpty(targetKey, () => targetKey);
        Assertion.NotNull(metadataType, () => metadataType);
        Assertion.NotNullOrEmpty(metadataKey, () => metadataKey);

        this.targetType = targetType;
        this.targetKey = targetKey;
        this.metadataType = metadataType;
        this.metadataKey = metadataKey;
    }

    public Type TargetType => this.targetType;
    public string TargetKey => this.targetKey;
    public Type MetadataType => this.metadataType;
    public string MetadataKey => this.metadataKey;
}
