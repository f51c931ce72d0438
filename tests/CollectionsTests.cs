/*
 * Checks that the two-key ContainsKey adds nothing, while indexing an outer key, even just to
 * read, creates an inner table that Count counts.
 */
using Xunit;

public class CollectionsTests
{
	[Fact]
	public void MultiKeyDictionary_IndexerCreatesInnerTable_PairCheckAddsNothing()
	{
		var d = new MultiKeyDictionary<string, int, string>();
		Assert.False(d.ContainsKey("home", 7));
		Assert.Empty(d);
		d["home"][7] = "keeper";
		Assert.True(d.ContainsKey("home", 7));
		Assert.False(d.ContainsKey("home", 8));
		Assert.Empty(d["away"]);
		Assert.Equal(2, d.Count);
	}
}
