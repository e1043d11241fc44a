using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void SimpleParserSplitsKnownWordsAndSpellsOutTheRest()
    {
        var rules = new List<string> { "关羽", "张飞", "太史慈", "天选之子" };
        List<string> words = new SimpleParser().parserWords("关羽张三天选之子太史", rules);
        Assert.Equal(new[] { "关羽", "张", "三", "天选之子", "太", "史" }, words);
        Assert.Null(new SimpleParser().parserWords("", rules));
    }
}
