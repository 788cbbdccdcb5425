/*
 * Checks each assertion of BeamCommon.Test.Assert both ways: it must pass when its check holds and
 * throw when it fails. The throw side is checked with xUnit's own Assert, hence the alias.
 */
using System;
using Xunit;
using BeamAssert = BeamCommon.Test.Assert;

namespace BeamCommon.UnitTests
{
    public class AssertTests
    {
        [Fact]
        public void AssertionsPassWhenTheCheckHoldsAndThrowWhenItFails()
        {
            BeamAssert.True(true);
            Assert.ThrowsAny<Exception>(() => BeamAssert.True(false));
            BeamAssert.False(false);
            Assert.ThrowsAny<Exception>(() => BeamAssert.False(true));
            BeamAssert.Equals(3, 3);
            Assert.ThrowsAny<Exception>(() => BeamAssert.Equals(3, 4));
            BeamAssert.Equals(new[] { "a", "b" }, new[] { "a", "b" });
            Assert.ThrowsAny<Exception>(() => BeamAssert.Equals(new[] { "a", "b" }, new[] { "a" }));
            // Tolerance 0.1: a difference of 0.05 passes, one of 0.2 throws.
            BeamAssert.Equals(new[] { 1.0, 2.0 }, new[] { 1.0, 2.05 }, 0.1);
            Assert.ThrowsAny<Exception>(() => BeamAssert.Equals(new[] { 1.0, 2.0 }, new[] { 1.0, 2.2 }, 0.1));
            // Type asks for the exact runtime type, so a string fails against object, while
            // NotType accepts it.
            BeamAssert.Type("a", typeof(string));
            Assert.ThrowsAny<Exception>(() => BeamAssert.Type("a", typeof(object)));
            BeamAssert.NotType("a", typeof(object));
            Assert.ThrowsAny<Exception>(() => BeamAssert.NotType("a", typeof(string)));
        }
    }
}
