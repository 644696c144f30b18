/*
 * Writes a two-section ini file to a temp path and checks that Read trims spaces around '=', finds
 * a key only under its own section, and gives an empty string for a missing key, section or file.
 */
using System.IO;
using TCC_GUI;
using Xunit;

public class IniFileTests
{
	[Fact]
	public void ReadFindsTheKeyInItsOwnSectionOnlyAndGivesEmptyOtherwise()
	{
		string chemin = Path.GetTempFileName();
		File.WriteAllText(chemin, "[DIRECTORY]\nspecificRootPath = /racine\n\n[SPECIFIC-BAT]\n1.2.3=autre.bat\n");
		IniFile ini = new IniFile(chemin);

		Assert.Equal("/racine", ini.Read("specificRootPath", "DIRECTORY"));
		Assert.Equal("autre.bat", ini.Read("1.2.3", "SPECIFIC-BAT"));
		Assert.Equal("", ini.Read("1.2.3", "DIRECTORY"));
		Assert.Equal("", ini.Read("specificRootPath", "SPECIFIC-BAT"));
		Assert.Equal("", ini.Read("cleAbsente", "DIRECTORY"));
		Assert.Equal("", ini.Read("specificRootPath", "SECTION-ABSENTE"));
		Assert.Equal("", new IniFile(chemin + ".absent").Read("specificRootPath", "DIRECTORY"));
	}
}
