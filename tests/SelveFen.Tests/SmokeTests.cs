using Xunit;
namespace SelveFen.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Adds() { Assert.Equal(3.0, (new DotCAD.Math.Point(1, 0, 0) + new DotCAD.Math.Point(2, 0, 0)).X); }
    }
}
