using System;
using ixsaNex.Licensing;
using Xunit;

namespace Pridabex.Tests
{
    // The licence registration reads the key the user types through CDKey: a key of any other
    // form is refused before it is checked against the company's tax id.
    public class LicenceKeyTests
    {
        [Fact]
        public void KeyIsReadWithOrWithoutDashesAndMalformedKeysAreRefused()
        {
            var key = new CDKey("ABCDE12345FGHJK67890LMNPQ");
            Assert.Equal("ABCDE-12345-FGHJK-67890-LMNPQ", key.ToString());
            Assert.Equal(key.ToString(), new CDKey(key.ToString()).ToString());

            Assert.Throws<ArgumentException>(() => new CDKey("ABCDE-12345"));
            Assert.Throws<ArgumentException>(() => new CDKey("ABCDE-12345-FGHJK-67890+LMNPQ"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new CDKey("ZBCDE-12345-FGHJK-67890-LMNPQ"));
        }
    }
}
