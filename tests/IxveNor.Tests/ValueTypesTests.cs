/*
 * Checks that the StringValueType attribute can be read back through reflection and still carries
 * the comparer it was given.
 */
using System.Reflection;
using IxveNor.ValueTypes;
using Xunit;

namespace IxveNor.Tests
{
    public class ValueTypesTests
    {
        /// <summary>
        /// The empty private struct exists only to carry the attribute.
        /// </summary>
        [StringValueType(StringValueTypeComparer.CaseInsensitive)]
        private struct Kuerzel
        {
        }

        [Fact]
        public void StringValueTypeIsFoundByReflectionWithItsComparer()
        {
            var attribute = typeof(Kuerzel).GetCustomAttribute<StringValueTypeAttribute>();

            Assert.NotNull(attribute);
            Assert.Equal(StringValueTypeComparer.CaseInsensitive, attribute.Comparer);
        }
    }
}
