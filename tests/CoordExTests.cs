using SkaiTopas;
using Xunit;

namespace SkaiTopas.Tests
{
    /// <summary>The point numbering that STK2_COORDEXPOINT continues from the typed starting number.</summary>
    public class CoordExTests
    {
        [Theory]
        [InlineData("B12n", 12, "B", "n")]
        [InlineData("Bn1", 1, "Bn", "")]
        [InlineData("12a", 12, "", "a")]
        [InlineData("A", 1, "A", "")]
        public void StartNumberingSplitsAtTheLastRunOfDigits(string text, int number, string prefix, string suffix)
        {
            int result = text.GetStartNumbering(out string pre, out string post);
            Assert.Equal((number, prefix, suffix), (result, pre, post));
        }
    }
}
