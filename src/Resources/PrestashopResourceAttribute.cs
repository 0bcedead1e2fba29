using System;

namespace RalteVex.Prestashop.Resources;

/// <summary>
/// Marks a resource class with its Prestashop webservice names.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class PrestashopResourceAttribute : Attribute
{
    /// <param name="resourceName">Endpoint name, e.g. "products".</param>
    /// <param name="nodeName">Singular XML node name, e.g. "product".</param>
    public PrestashopResourceAttribute(string resourceName, string nodeName)
    {
        // The endpoint name is plural and the node name singular; both are kept because they
        // differ.
        ResourceName = resourceName;
        NodeName = nodeName;
    }

    public string ResourceName { get; }

    public string NodeName { get; }
}
