using System;
using Velvetia.Threeter;
using Xunit;

public class TwitterManagerTests
{
    [Fact]
    public void ParseDateTimeAddsTheWholeLocalOffset()
    {
        DateTime expected = new DateTime(2010, 3, 15, 11, 48, 2) + TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
        Assert.Equal(expected, TwitterManager.ParseDateTime("Mon Mar 15 11:48:02 +0000 2010"));
        Assert.Throws<IndexOutOfRangeException>(() => TwitterManager.ParseDateTime("Mar 15 2010"));
    }
}
