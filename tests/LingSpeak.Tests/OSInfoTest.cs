/*
 * Checks how OSInfo names the operating system. Off Windows NT the public finder is expected to
 * answer with an empty string. The theory fills the private nested OSVERSIONINFOEX through
 * reflection and calls the private finnNTProdukttype directly, so the naming rules run without
 * GetVersionEx.
 */
using System;
using System.Reflection;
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

		// The naming rules that need no Windows call, given the version structure that
		// GetVersionEx fills on Windows.
		[Theory]
		[InlineData(4, 0, 1381, 6, "Service Pack 6", 0, 1, "Windows NT 4, Service Pack 6, Version: 4.0.1381")]
		[InlineData(5, 0, 2195, 0, "", 0, 1, "Windows 2000 Professional, Version: 5.0.2195")]
		[InlineData(5, 0, 2195, 0, "", 0, 3, "Windows 2000 Server, Version: 5.0.2195")]
		[InlineData(5, 0, 2195, 0, "", 128 | 2, 3, "Windows 2000 Datacenter Server, Version: 5.0.2195")]
		[InlineData(5, 0, 2195, 0, "", 2, 3, "Windows 2000 Advanced Server, Version: 5.0.2195")]
		[InlineData(5, 0, 2195, 0, "", 1, 2, "Windows 2000 Small Business Server Domain Controller, Version: 5.0.2195")]
		[InlineData(5, 0, 2195, 0, "", 0, 9, "")]
		[InlineData(5, 1, 2600, 3, "Service Pack 3", 512, 1, "Windows XP Home, Service Pack 3, Version: 5.1.2600")]
		[InlineData(5, 1, 2600, 0, "", 0, 1, "Windows XP Professional, Version: 5.1.2600")]
		[InlineData(10, 0, 19045, 0, "", 0, 1, "Unknown Windows Version, Version: 10.0.19045")]
		public void NTProdukttypeNavngisEtterVersjonSuiteOgProdukttype(int major, int minor, int bygg,
			int servicepakke, string csd, int suite, int produkttype, string forventet)
		{
			Type struktur = typeof(OSInfo).GetNestedType("OSVERSIONINFOEX", BindingFlags.NonPublic);
			// For a struct this returns a boxed copy. FieldInfo.SetValue changes that box in
			// place, so info stays an object and is the one passed to Invoke.
			object info = Activator.CreateInstance(struktur);
			struktur.GetField("dwMajorVersion").SetValue(info, major);
			struktur.GetField("dwMinorVersion").SetValue(info, minor);
			struktur.GetField("dwBuildNumber").SetValue(info, bygg);
			// The casts match the field types. Reflection will not narrow an int, so a mismatched
			// type throws ArgumentException.
			struktur.GetField("wServicePackMajor").SetValue(info, (short)servicepakke);
			struktur.GetField("szCSDVersion").SetValue(info, csd);
			struktur.GetField("wSuiteMask").SetValue(info, (short)suite);
			struktur.GetField("wProductType").SetValue(info, (byte)produkttype);

			MethodInfo finn = typeof(OSInfo).GetMethod("finnNTProdukttype", BindingFlags.NonPublic | BindingFlags.Static);
			Assert.Equal(forventet, finn.Invoke(null, new[] { info }));
		}
	}
}
