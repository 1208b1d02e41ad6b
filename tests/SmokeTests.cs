using Lantero.CodeSummarizer.CodeParsers;
using Xunit;

namespace Lantero.CodeSummarizer.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void Extension()
		{
			Assert.Equal(CMLanguageType.CMLanguageTypeCSharp, CMLanguage.GetFileLanguageType(".cs"));
		}
	}
}
