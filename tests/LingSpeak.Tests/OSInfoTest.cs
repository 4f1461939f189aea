using LingSpeak;
using Xunit;

namespace LingSpeak.Tests
{
	public class OSInfoTest
	{
		[Fact]
		public void FinnProdukttypeSvarerTomtUtenforWindowsNT()
		{
			Assert.Equal("", OSInfo.finnProdukttype());
		}
	}
}
