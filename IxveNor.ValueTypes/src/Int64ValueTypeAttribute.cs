/*
 * Struct-only marker attribute; it declares no properties or constructor arguments.
 */
namespace IxveNor.ValueTypes
{
    [System.AttributeUsage(System.AttributeTargets.Struct)]
    public sealed class Int64ValueTypeAttribute : System.Attribute
    {
    }
}
