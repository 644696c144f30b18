/*
 * Drives MainForm end to end through Fenetre, each test first building a fresh Racine whose
 * constructor makes it the working directory, which is why the object is sometimes not kept.
 * Buttons are clicked or text boxes filled directly, and message box texts pile up in
 * Fenetre.Messages. Regles holds an error assert on cda:id and a warning assert on
 * cda:effectiveTime; CdaSansId fails the first, and neither CDA has an effectiveTime.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TCC_GUI;
using Xunit;

public class MainFormTests
{
	const string CdaSansId = "<ClinicalDocument xmlns='urn:hl7-org:v3'><templateId root='1.2.3'/><code code='X'/></ClinicalDocument>";
	const string CdaValide = "<ClinicalDocument xmlns='urn:hl7-org:v3'><templateId root='1.2.3'/><id root='9'/><code code='X'/></ClinicalDocument>";
	const string Regles = "<schema xmlns='http://purl.oclc.org/dsdl/schematron'><title>Regles de test</title>"
		+ "<ns prefix='cda' uri='urn:hl7-org:v3'/><pattern><rule context='cda:ClinicalDocument'>"
		+ "<assert test='cda:id' role='error'>Le document doit avoir un id.</assert>"
		+ "<assert test='cda:effectiveTime' role='warning'>Le document devrait avoir une date.</assert>"
		+ "</rule></pattern></schema>";

	[Fact]
	public void StartTakesTheConfiguredRootAndWarnsWhenItHasNoMoteur()
	{
		new Racine();
		using (Fenetre f = new Fenetre()) {
			Assert.Empty(f.Messages);
			Assert.Equal("Test de contenu CDA", f.Form.Text);
			// Before any run the validity light is grey.
			Assert.Equal("gris", Fenetre.Voyant(f.Get<PictureBox>("pbValiditeCDA").Image));
		}
		// A root without the moteur folder: opening the form must give exactly one message, about
		// something that does not exist.
		new Racine(avecMoteur: false);
		using (Fenetre f = new Fenetre()) {
			Assert.Contains("existe pas", f.Messages.Single());
		}
	}

	[Fact]
	public void PickingTheCdaRefusesANameWithSpacesAndThenTheSchematronIsTaken()
	{
		Racine racine = new Racine();
		using (Fenetre f = new Fenetre()) {
			// The dialog is answered with a name containing a space; the path must be refused,
			// leaving the box empty.
			f.FichierAChoisir = racine.Ecrire("doc 1.xml", CdaValide);
			f.Cliquer("btnSelectRepCDA");
			Assert.Equal("", f.Get<TextBox>("tbCheminCDA").Text);
			Assert.Contains("espaces", f.Messages.Single());

			f.FichierAChoisir = racine.Ecrire("doc1.xml", CdaValide);
			f.Cliquer("btnSelectRepCDA");
			Assert.Equal(f.FichierAChoisir, f.Get<TextBox>("tbCheminCDA").Text);

			f.FichierAChoisir = racine.Ecrire("schematrons/regles.sch", Regles);
			f.Cliquer("btnSelectRepSCH");
			Assert.Equal(f.FichierAChoisir, f.Get<TextBox>("tbCheminSCH").Text);
		}
	}

	[Fact]
	public void CreationListsBothReportsWithTheirLightsAndTurnsGreenOnceTheCdaIsFixed()
	{
		Racine racine = new Racine();
		string cda = racine.Ecrire("doc1.xml", CdaSansId);
		using (Fenetre f = new Fenetre()) {
			f.Get<TextBox>("tbCheminCDA").Text = cda;
			f.Get<TextBox>("tbCheminSCH").Text = racine.Ecrire("schematrons/regles.sch", Regles);
			f.Cliquer("btnLancerControle");

			// Rows are named after the CDA file, as name_validCDA.xml and name_verif_ plus the
			// schematron's name; both are red because the id is missing.
			Assert.Equal(new[] { "doc1_validCDA.xml:rouge", "doc1_verif_regles.xml:rouge" }, f.Lignes());
			Assert.Equal("rouge", Fenetre.Voyant(f.Get<PictureBox>("pbValiditeCDA").Image));
			Assert.Equal("Nombre d'erreurs: 1", f.Get<Label>("labelNbrErreursCDA").Text);

			// Same path rewritten with the id: a second run must replace the rows, not add to
			// them, and turn both green although the effectiveTime warning still fails.
			File.WriteAllText(cda, CdaValide);
			f.Cliquer("btnLancerControle");

			Assert.Equal(new[] { "doc1_validCDA.xml:vert", "doc1_verif_regles.xml:vert" }, f.Lignes());
			Assert.Equal("vert", Fenetre.Voyant(f.Get<PictureBox>("pbValiditeCDA").Image));
			Assert.Empty(f.Messages);
		}
	}

	[Fact]
	public void CreationRefusesWithAMessageAMissingCdaAForbiddenNameOrMalformedXml()
	{
		Racine racine = new Racine();
		using (Fenetre f = new Fenetre()) {
			// Messages are matched by index to these inputs in order: an empty path, a name with
			// '&', then unclosed XML.
			foreach (string cda in new[] { "", racine.Ecrire("doc&1.xml", CdaValide), racine.Ecrire("doc2.xml", "<ClinicalDocument>") }) {
				f.Get<TextBox>("tbCheminCDA").Text = cda;
				f.Cliquer("btnLancerControle");
			}
			Assert.Equal(3, f.Messages.Count);
			Assert.Contains("sélectionner", f.Messages[0]);
			Assert.Contains("non autorisés", f.Messages[1]);
			Assert.Contains("mal formé", f.Messages[2]);
			// None of the refused inputs may leave a report behind.
			Assert.Empty(Directory.GetFiles(racine.Rapports));
		}
	}

	[Fact]
	public void ATemplateIdNamedInSpecificBatRunsItsBatchInstead()
	{
		// The templateId 1.2.3 in CdaSansId matches this SPECIFIC-BAT key, so autre.bat is run and
		// no schematron is chosen.
		Racine racine = new Racine("1.2.3=autre.bat\n");
		// The batch writes an SVRL with no failed assert into rapports, named from its first
		// argument, so the only row is green.
		racine.Ecrire("schematrons/moteur/autre.bat",
			"echo '<svrl:schematron-output xmlns:svrl=\"http://purl.oclc.org/dsdl/svrl\"/>' > ../rapports/$1_verif_autre.xml\n");
		using (Fenetre f = new Fenetre()) {
			f.Get<TextBox>("tbCheminCDA").Text = racine.Ecrire("doc1.xml", CdaSansId);
			f.Cliquer("btnLancerControle");

			Assert.Equal(new[] { "doc1_verif_autre.xml:vert" }, f.Lignes());
		}
	}

	[Fact]
	public void AffichageListsTheCdasReportsWithoutRunningTheEngineAndARowClickOpensIt()
	{
		Racine racine = new Racine();
		racine.Ecrire("schematrons/rapports/doc1_validCDA.xml",
			"<xsd-validation errorCount='2'><xsd-validation-error>Ligne 1: id absent</xsd-validation-error></xsd-validation>");
		// One warning plus the base error and one assert without a role: two errors and one
		// warning, hence red.
		racine.Ecrire("schematrons/rapports/doc1_verif_regles.xml", tRapportTests.Svrl("role='warning'", ""));
		// Belongs to another CDA, so it must not be listed.
		racine.Ecrire("schematrons/rapports/doc2_validCDA.xml", "<xsd-validation errorCount='0'/>");
		using (Fenetre f = new Fenetre()) {
			f.Get<TextBox>("tbCheminCDA").Text = racine.Ecrire("doc1.xml", CdaValide);
			f.Cliquer("btnAfficherRapports");

			Assert.Equal(new[] { "doc1_validCDA.xml:rouge", "doc1_verif_regles.xml:rouge" }, f.Lignes());
			Assert.Equal("Nombre d'erreurs: 2", f.Get<Label>("labelNbrErreursCDA").Text);

			tRapport rapport = f.Ouvrir("doc1_verif_regles.xml");
			Assert.Equal("Regles de test", rapport.sTitre);
			Assert.Equal(new[] { 2.0, 1.0 }, new[] { rapport.nbErreurs, rapport.nbWarnings });

			// A CDA outside the root: its reports are still read from the root's rapports.
			f.Get<TextBox>("tbCheminCDA").Text = racine.Ecrire("schematrons/doc1.xml", CdaValide);
			f.Cliquer("btnAfficherRapports");
			Assert.Equal("Nombre d'erreurs: 2", f.Get<Label>("labelNbrErreursCDA").Text);
			f.Ouvrir("doc1_validCDA.xml");
			Assert.Empty(f.Messages);
		}
	}
}
