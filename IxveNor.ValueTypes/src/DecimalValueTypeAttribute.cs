/*
 * Memberless marker attribute; AttributeUsage restricts it to struct declarations only.
 */
namespace IxveNor.ValueTypes
{
    [System.AttributeUsage(System.AttributeTargets.Struct)]
    public sealed class DecimalValueTypeAttribute : System.Attribute
    {
    }
}
