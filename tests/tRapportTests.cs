/*
 * Writes SVRL text to temp files and checks how tRapport.createReport counts failed asserts by
 * role and what it makes of unreadable or missing files. Svrl always gives one pattern, two fired
 * rules and one error-role failed assert, then one more failed assert per argument, the argument
 * spliced in as its attributes.
 */
using System.IO;
using System.Linq;
using TCC_GUI;
using Xunit;

public class tRapportTests
{
	/// <summary>An SVRL report with one failed assert of each given role attribute.</summary>
	public static string Svrl(params string[] roles)
	{
		return "<svrl:schematron-output xmlns:svrl='http://purl.oclc.org/dsdl/svrl' title='Regles de test'"
			+ " document='file:///racine/doc1.xml' dateHeure='13/12/2026 10:00:00' schemaVersion='1.0'>"
			+ "<svrl:active-pattern/><svrl:fired-rule/><svrl:fired-rule/>"
			+ "<svrl:failed-assert location='/ClinicalDocument' role='error'><svrl:text>Le document doit avoir un id.</svrl:text></svrl:failed-assert>"
			+ string.Concat(roles.Select(r => "<svrl:failed-assert location='/ClinicalDocument' " + r + "><svrl:text>Autre</svrl:text></svrl:failed-assert>"))
			+ "</svrl:schematron-output>";
	}

	static tRapport Rapport(string contenu)
	{
		string chemin = Path.GetTempFileName();
		File.WriteAllText(chemin, contenu);
		tRapport rapport = new tRapport(chemin);
		rapport.createReport();
		return rapport;
	}

	[Fact]
	public void CreateReportCountsErrorsAndWarningsByRole()
	{
		// Three asserts, error, warning, error: two errors and one warning. The escaped &lt;id&gt;
		// is expected in wMessage in its escaped form.
		tRapport rapport = Rapport(Svrl("role='warning'", "role='error'").Replace("un id.", "un &lt;id&gt;."));

		Assert.False(rapport.bRapportEnErreur);
		Assert.Equal("doc1.xml", rapport.sDocumentAnalyse);
		Assert.Equal("Regles de test", rapport.sTitre);
		Assert.Equal(1, rapport.nbPatterns);
		Assert.Equal(2, rapport.nbRegles);
		Assert.Equal(2, rapport.nbErreurs);
		Assert.Equal(1, rapport.nbWarnings);
		Assert.Equal(new[] { "error", "warning", "error" }, rapport.listeErreurs.Select(e => e.wRole));
		Assert.Equal("Le document doit avoir un &lt;id&gt;.", rapport.listeErreurs[0].wMessage);
	}

	[Fact]
	public void AssertsWithoutRoleCountAsErrors()
	{
		// Removing the base role and passing empty arguments leaves three asserts with no role,
		// all of which must count as errors.
		tRapport rapport = Rapport(Svrl("", "").Replace(" role='error'", ""));

		Assert.Equal(3, rapport.getNbErrors("error"));
		Assert.Equal(0, rapport.getNbErrors("warning"));
		Assert.Equal(3, rapport.nbErreurs);
		Assert.All(rapport.listeErreurs, e => Assert.Equal("error", e.wRole));
	}

	[Fact]
	public void AnUnreadableReportBecomesOneError()
	{
		// A truncated file: getNbErrors gives -1, yet the report still holds a single error entry
		// saying it could not be read.
		tRapport rapport = Rapport("<svrl:schematron-output");

		Assert.Equal(-1, rapport.getNbErrors("error"));
		Assert.Equal(1, rapport.nbErreurs);
		Assert.Equal("error", rapport.listeErreurs.Single().wRole);
		Assert.Contains("Impossible de lire", rapport.listeErreurs.Single().wMessage);

		rapport = new tRapport(Path.GetTempFileName() + ".absent");
		rapport.createReport();
		Assert.Equal("error", rapport.listeErreurs.Single().wRole);
	}
}
