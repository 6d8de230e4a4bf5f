/*
 * Checks that ReadCSV returns one row per call: CRLF and LF both end rows, blank lines are
 * skipped, quoted commas stay in the field, backslash-n becomes a newline, and null marks the end.
 */
using System.Text;
using Melbevia.Localization;
using Xunit;

public class LocalizationTests
{
	[Fact]
	public void ReadCsvSplitsRowsAndKeepsQuotedCommas()
	{
		var reader = new LocalizationFileReader(Encoding.UTF8.GetBytes("Key,en-US,de-DE\r\nHELLO,\"Hi, there\",Hallo\n\nBYE,Bye\\nnow,Tschuss"));

		Assert.Equal(new[] { "Key", "en-US", "de-DE" }, reader.ReadCSV().ToArray());
		Assert.Equal(new[] { "HELLO", "Hi, there", "Hallo" }, reader.ReadCSV().ToArray());
		Assert.Equal(new[] { "BYE", "Bye\nnow", "Tschuss" }, reader.ReadCSV().ToArray());
		Assert.Null(reader.ReadCSV());
	}
}
