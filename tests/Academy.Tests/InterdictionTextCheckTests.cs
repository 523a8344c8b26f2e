/*
 * Checks that removing BBCode drops both style tags and colour codes but keeps the text between
 * them.
 */
using Academy.Common;
using Xunit;

namespace Academy.Tests {
	public class InterdictionTextCheckTests {
		[Fact]
		public void RemoveBBCodeKeepsTheTextInsideTagsAndColours() {
			Assert.Equal( "red bold", InterdictionTextCheck.RemoveBBCode( "[ff0000]red[-] [b]bold[/b]" ) );
		}
	}
}
