using Dormelia;
using Xunit;

namespace Valdevia.Tests
{
	public class DormeliaTests
	{
		[Fact]
		public void VersionInfo_ComparesBuildOnlyWhenNeitherSideIgnoresIt()
		{
			sdcomm.VersionInfo a = new sdcomm.VersionInfo(0, 5, 3, 10);
			sdcomm.VersionInfo b = new sdcomm.VersionInfo(0, 5, 3, 11);
			Assert.True(a != b);
			Assert.True(b > a);
			sdcomm.VersionInfo c = new sdcomm.VersionInfo(0, 5, 3);
			Assert.True(a == c);
			Assert.False(c > a);
			Assert.True(new sdcomm.VersionInfo(0, 5, 2) < c);
			Assert.True(new sdcomm.VersionInfo(1, 0, 0) > c);
		}
	}
}
