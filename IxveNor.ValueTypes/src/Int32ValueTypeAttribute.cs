/*
 * Marker attribute carrying no data, restricted to struct targets only.
 */
namespace IxveNor.ValueTypes
{
    [System.AttributeUsage(System.AttributeTargets.Struct)]
    public sealed class Int32ValueTypeAttribute : System.Attribute
    {
    }
}
