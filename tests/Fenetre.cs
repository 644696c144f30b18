using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TCC_GUI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A root made for one test, &lt;root&gt;\schematrons\moteur holding the engine's stand-ins, and
/// configuration.ini naming it in the working directory, with stubs/ (cmd.exe) on PATH.
/// </summary>
class Racine
{
	public readonly string Chemin = Path.Combine(Path.GetTempPath(), "tcc-" + Guid.NewGuid().ToString("N"));
	public string Rapports { get { return Path.Combine(Chemin, "schematrons", "rapports"); } }

	static readonly string stubs = Stubs();

	static string Stubs()
	{
		string dossier = AppDomain.CurrentDomain.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dossier, "stubs"))) {
			dossier = Path.GetDirectoryName(dossier);
		}
		dossier = Path.Combine(dossier, "stubs");
		Environment.SetEnvironmentVariable("PATH", dossier + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
		return dossier;
	}

	public Racine(string specificBat = "", bool avecMoteur = true)
	{
		Directory.CreateDirectory(Rapports);
		if (avecMoteur) {
			Directory.CreateDirectory(Path.Combine(Chemin, "schematrons", "moteur"));
			foreach (string fichier in Directory.GetFiles(Path.Combine(stubs, "schematrons", "moteur"))) {
				File.Copy(fichier, Path.Combine(Chemin, "schematrons", "moteur", Path.GetFileName(fichier)));
			}
		}
		Ecrire("configuration.ini", "[DIRECTORY]\nspecificRootPath=" + Chemin + "\n\n[SPECIFIC-BAT]\n" + specificBat);
		Directory.SetCurrentDirectory(Chemin);
	}

	public string Ecrire(string nom, string contenu)
	{
		string chemin = Path.Combine(Chemin, nom);
		File.WriteAllText(chemin, contenu);
		return chemin;
	}
}

/// <summary>
/// MainForm shown as Program shows it. A timer answers the modal dialogs: each message box is
/// noted and closed, and a file dialog is given FichierAChoisir.
/// </summary>
class Fenetre : IDisposable
{
	public readonly MainForm Form = new MainForm();
	public readonly List<string> Messages = new List<string>();
	public string FichierAChoisir;
	readonly Timer timer = new Timer { Interval = 100 };

	public Fenetre()
	{
		timer.Tick += Repondre;
		timer.Start();
		Form.Show();
	}

	public T Get<T>(string nom) where T : Control
	{
		return (T)Form.Controls.Find(nom, true)[0];
	}

	public void Cliquer(string nom)
	{
		Get<Button>(nom).PerformClick();
	}

	/// <summary>Each report row as "file name:light", sorted.</summary>
	public string[] Lignes()
	{
		return Get<DataGridView>("dataGridView1").Rows.Cast<DataGridViewRow>()
			.Select(r => r.Cells[2].Value + ":" + Voyant((Image)r.Cells[1].Value)).OrderBy(s => s).ToArray();
	}

	/// <summary>
	/// Clicks the row of that report. Mono's WebBrowser has no engine here and drops the page it
	/// is handed, so what is returned is the form's tRapport, from which the page is built.
	/// </summary>
	public tRapport Ouvrir(string rapport)
	{
		DataGridView grille = Get<DataGridView>("dataGridView1");
		int ligne = grille.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[2].Value == rapport).Index;
		typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(grille, new object[] { new DataGridViewCellEventArgs(2, ligne) });
		return (tRapport)typeof(MainForm).GetField("RAPPORT", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
	}

	public static string Voyant(Image image)
	{
		Color c = ((Bitmap)image).GetPixel(8, 8);
		return c.R > c.G ? "rouge" : c.G > c.R ? "vert" : "gris";
	}

	void Repondre(object sender, EventArgs e)
	{
		foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) {
			if (f.GetType().Name == "MessageBoxForm") {
				Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
				f.Close();
			} else if (f.GetType().Name == "DialogForm") {
				ComboBox nom = Descendants(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType() == typeof(ComboBox));
				nom.Text = FichierAChoisir;
				((Button)f.AcceptButton).PerformClick();
			}
		}
	}

	static IEnumerable<Control> Descendants(Control c)
	{
		return c.Controls.Cast<Control>().SelectMany(e => new[] { e }.Concat(Descendants(e)));
	}

	public void Dispose()
	{
		timer.Dispose();
		Form.Dispose();
	}
}
