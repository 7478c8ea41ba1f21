/*
 * Struct-only attribute whose constructor requires a comparer choice, stored once and exposed
 * through a get-only property.
 */
namespace IxveNor.ValueTypes
{
    [System.AttributeUsage(System.AttributeTargets.Struct)]
    public sealed class StringValueTypeAttribute : System.Attribute
    {
        public StringValueTypeComparer Comparer { get; }

        public StringValueTypeAttribute(StringValueTypeComparer comparer)
        {
            this.Comparer = comparer;
        }
    }

    public enum StringValueTypeComparer
    {
        /// <summary>
        /// Zero, so a default comparer value means CaseSensitive.
        /// </summary>
        CaseSensitive = 0,
        CaseInsensitive,
    }
}
