/*
 * Marker attribute with no members, limited to struct declarations only.
 */
namespace IxveNor.ValueTypes
{
    [System.AttributeUsage(System.AttributeTargets.Struct)]
    public sealed class SingleValueTypeAttribute : System.Attribute
    {
    }
}
