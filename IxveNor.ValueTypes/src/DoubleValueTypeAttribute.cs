/*
 * Empty marker attribute, valid only on structs per its AttributeUsage.
 */
namespace IxveNor.ValueTypes
{
    [System.AttributeUsage(System.AttributeTargets.Struct)]
    public sealed class DoubleValueTypeAttribute : System.Attribute
    {
    }
}
