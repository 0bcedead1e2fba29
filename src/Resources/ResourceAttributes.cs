using System;

namespace RalteVex.Prestashop.Resources;

/// <summary>
/// Marks a resource property as read-only.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class PrestashopReadOnlyAttribute : Attribute
{
}

/// <summary>
/// Marks an associations property with the singular name of the inner nodes,
/// e.g. [PrestashopAssociationItem("category")] on the categories list.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class PrestashopAssociationItemAttribute : Attribute
{
    /// <summary>
    /// NodeName is the singular name of each item inside an associations list.
    /// </summary>
    public PrestashopAssociationItemAttribute(string nodeName)
    {
        NodeName = nodeName;
    }

    public string NodeName { get; }
}
