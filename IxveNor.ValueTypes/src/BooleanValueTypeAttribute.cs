/*
 * Marker attribute with no members that can only be applied to structs.
 */
namespace IxveNor.ValueTypes
{
    [System.AttributeUsage(System.AttributeTargets.Struct)]
    public sealed class BooleanValueTypeAttribute : System.Attribute
    {
    }
}
