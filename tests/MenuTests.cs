using Xunit;

namespace Tests
{
	public class MenuTests
	{
		[Fact]
		public void IntroShowsPressSpaceThenEscapeLeadsToEnterName()
		{
			using (var s = new Session("menu")) {
				s.Do("wait 1");
				Assert.True(s.Shows("Press [SPACE] to continue"));
				s.Do("key Escape");
				Assert.True(s.Shows("Enter Name"));
			}
		}
	}
}
