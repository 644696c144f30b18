/*
 * Windows Forms front end that checks a CDA XML document: it works out an engine folder and a
 * reports folder, runs a batch script through cmd.exe on the chosen CDA and optional schematron,
 * then lists the generated report files with status lights and renders the selected one as HTML in
 * an embedded browser. MainFormLoad must run first, because it fills the path fields every other
 * method builds on. A run goes from BtnLancerControleClick to lancerControleCDA, then
 * traiterRapports, then clicDansLigneGrille. That last step hands the _validCDA report to
 * afficheRapportCDA and every other report to analyseRapport. The shared RAPPORT reader is pointed
 * at each report file before it is read.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;

namespace TCC_GUI
{
	public class MainForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox tbCheminCDA;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbCheminSCH;
		private System.Windows.Forms.Button btnSelectRepCDA;
		private System.Windows.Forms.Button btnSelectRepSCH;
		private System.Windows.Forms.Button btnLancerControle;
		/// <summary>
		/// Columns by index: 0 is a hidden checkbox, 1 the status light image, 2 the report file
		/// name; traiterRapports and clicDansLigneGrille address cells by these indexes.
		/// </summary>
		private System.Windows.Forms.DataGridView dataGridView1;
		private System.Windows.Forms.DataGridViewCheckBoxColumn cochee;
		private System.Windows.Forms.DataGridViewImageColumn voyant;
		/// <summary>
		/// Status lights by index: 0 is the not-treated image, 1 the green light, 2 the red light,
		/// going by the keys set in InitializeComponent.
		/// </summary>
		private System.Windows.Forms.ImageList imageListVoyants;
		private System.Windows.Forms.Button btnAfficherRapports;
		private System.Windows.Forms.WebBrowser webBrowser1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pbValiditeCDA;
		private System.Windows.Forms.Label labelNbrErreursCDA;
		
		/// <summary>
		/// Directory of the running executable; only used to derive the folder layout when no
		/// specific root is configured.
		/// </summary>
		private string sCheminCourantExe="";
		/// <summary>
		/// Schematron, engine, root and report folders, all filled by MainFormLoad; the engine
		/// folder becomes the batch working directory and the report folder is where reports are
		/// deleted and listed.
		/// </summary>
		private string sCheminSchematron="";
		private string sCheminMoteur="";
		private string sCheminRacine="";
		private string sCheminRapport="";
		/// <summary>
		/// Value of specificRootPath in the DIRECTORY section of the INI; empty means the layout is
		/// derived from the executable location.
		/// </summary>
		private string sSpecificRootPath="";
		
		/// <summary>
		/// Expected folder names; MainFormLoad compares the last segment of the engine and
		/// schematron paths with the first two.
		/// </summary>
		private string sNomRepertoireMoteur="moteur";
		private string sNomRepertoireSchematron="schematrons";
		private string sNomRepertoireRapport="rapports";
		/// <summary>
		/// Source of the optional root path and of the templateId to batch-script mappings in the
		/// SPECIFIC-BAT section.
		/// </summary>
		private IniFile INI = new IniFile("configuration.ini");
		/// <summary>
		/// Single report reader shared by traiterRapports and analyseRapport; each caller sets its
		/// file name before reading, so its state reflects the last report touched.
		/// </summary>
		private tRapport RAPPORT = new tRapport("");
			
		public MainForm()
		{
			InitializeComponent();
		}
		
		void MainFormLoad(object sender, System.EventArgs e)
		{
			sCheminCourantExe = Application.StartupPath;
			// The not-treated light stays until a report is processed.
			pbValiditeCDA.Image = imageListVoyants.Images[0];
			
			sSpecificRootPath = INI.Read("specificRootPath","DIRECTORY");		
			// Configured root: the layout is built downward, e.g. root C:\Data gives
			// C:\Data\schematrons, engine C:\Data\schematrons\moteur and reports
			// C:\Data\schematrons\rapports.
			if (sSpecificRootPath.Length > 0) {
				sCheminRacine = sSpecificRootPath;
				sCheminSchematron = sCheminRacine+@"\"+sNomRepertoireSchematron;
				sCheminMoteur = sCheminSchematron+@"\"+sNomRepertoireMoteur;
				sCheminRapport = sCheminSchematron+@"\"+sNomRepertoireRapport;
				
				if (!System.IO.Directory.Exists(sCheminMoteur)) {
					System.Windows.Forms.MessageBox.Show("Le chemin "+sCheminMoteur +" n''existe pas.",
					                     "ERREUR!");
				}
			} else {
				// No configured root: the executable is expected one level below the engine
				// folder, e.g. an exe in C:\Data\schematrons\moteur\bin gives engine
				// C:\Data\schematrons\moteur, schematron folder C:\Data\schematrons and root
				// C:\Data.
				sCheminMoteur = System.IO.Directory.GetParent(sCheminCourantExe).ToString();
				sCheminSchematron = System.IO.Directory.GetParent(sCheminMoteur).ToString();
				sCheminRacine  = System.IO.Directory.GetParent(sCheminSchematron).ToString();
				sCheminRapport = sCheminSchematron+@"\"+sNomRepertoireRapport;
			}
			
			try {
				// With a configured root these names match by construction, so the check only
				// matters for the derived layout; a mismatch shows a message and calls
				// Application.Exit.
				bool bNomMoteurCorrect = System.IO.Path.GetFileName(sCheminMoteur).Equals(sNomRepertoireMoteur);
				bool bNomSchematronCorrect = System.IO.Path.GetFileName(sCheminSchematron).Equals(sNomRepertoireSchematron);
				
				if ((!bNomMoteurCorrect) || (!bNomSchematronCorrect))	{
					System.Windows.Forms.MessageBox.Show("La structure de l'arborescence des répertoires est incorrecte. Structure attendue: \\schematrons\\moteur ");
					Application.Exit();
				}
			} catch (Exception ex) {
				System.Windows.Forms.MessageBox.Show("Une erreur est survenue durant le controle de l'arborescence:"+ex);
			}
		}
		
		void BtnSelectRepCDAClick(object sender, System.EventArgs e)
		{
		    using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
		    {
				// Browsing starts at the root folder; RestoreDirectory puts the process current
				// directory back after the dialog closes.
				openFileDialog1.InitialDirectory = sCheminRacine+@"\";
				
		        openFileDialog1.Filter = "CDA|*.xml|Tous fichiers (*.*)|*.*";
		        openFileDialog1.FilterIndex = 1 ;
		        openFileDialog1.RestoreDirectory = true ;
		
		        if(openFileDialog1.ShowDialog() == DialogResult.OK)
		        {
		            string sCheminCDA = openFileDialog1.FileName;
		            tbCheminCDA.Text = sCheminCDA;
		            // Names with spaces are rejected because the bare name is placed unquoted in
		            // the cmd.exe argument string, where a space would split it into two
		            // arguments.
		            if (System.IO.Path.GetFileNameWithoutExtension(tbCheminCDA.Text).Contains(" ")) {
		            	System.Windows.Forms.MessageBox.Show("Le nom du fichier CDA contient des espaces.\nIl ne peut pas être exploité par TestContenuCDA.");	
		            	tbCheminCDA.Text ="";
		            }
		        }
		    }
		}
		
		void BtnSelectRepSCHClick(object sender, System.EventArgs e)
		{
			using (OpenFileDialog openFileDialog1 = new OpenFileDialog())
		    {
				openFileDialog1.InitialDirectory = sCheminSchematron+@"\";
		        openFileDialog1.Filter = "Schematron|*.sch|Tous fichiers (*.*)|*.*";
		        openFileDialog1.FilterIndex = 1 ;
		        openFileDialog1.RestoreDirectory = true ;
				
		        if(openFileDialog1.ShowDialog() == DialogResult.OK)
		        {
		            string sCheminSCH = openFileDialog1.FileName;
		            tbCheminSCH.Text = sCheminSCH;
		            // Same rule as for the CDA file, since the schematron name is passed on the
		            // command line the same way.
		            if (System.IO.Path.GetFileNameWithoutExtension(tbCheminSCH.Text).Contains(" ")) {
		            	System.Windows.Forms.MessageBox.Show("Le nom du fichier schematron contient des espaces.\nIl ne peut pas être exploité par TestContenuCDA.");	
		            	tbCheminSCH.Text ="";
		            }
		        }
		    }
		}
		
		void BtnLancerControleClick(object sender, System.EventArgs e)
		{
			// Old reports are deleted first, e.g. for patient.xml every patient_verif*.xml and
			// patient_valid*.xml in the report folder, so traiterRapports, which lists files by
			// those prefixes, shows only what this run produces.
			if (System.IO.File.Exists(tbCheminCDA.Text)) {
				//suppression des anciens fichiers
				foreach (string sSuffixe in new string[] {"_verif", "_valid"})
				foreach (string sFichierRapport in Directory.EnumerateFiles(sCheminRapport, System.IO.Path.GetFileNameWithoutExtension(tbCheminCDA.Text)+sSuffixe+"*.xml"))
				{
					System.IO.File.Delete(sFichierRapport);
				}
			
				lancerControleCDA();
				traiterRapports();
				
			} else {
				System.Windows.Forms.MessageBox.Show("Veuillez sélectionner un fichier CDA à valider.");
			}
		}
		
		void BtnAfficherRapportsClick(object sender, System.EventArgs e)
		{
			// Clears the browser pane and rebuilds the grid from reports already on disk; no new
			// run is started.
			webBrowser1.DocumentText = "<html><body></BODY></html>";
			
			if (System.IO.File.Exists(tbCheminCDA.Text)) {
				traiterRapports();
			} else {
				System.Windows.Forms.MessageBox.Show("Veuillez sélectionner un fichier CDA à valider.");
			}
		}
		
		/// <summary>
		/// lancement du controle de la CDA selectionnee
		/// </summary>
		public void lancerControleCDA()
		{
			if (!System.IO.File.Exists(tbCheminCDA.Text)) {
				System.Windows.Forms.MessageBox.Show("Le fichier CDA "+tbCheminCDA.Text+" est introuvable!","Erreur");
				return;
			}
			
			// Only the bare names, without folder or extension, go on the command line.
			string sFileNameCDA = System.IO.Path.GetFileNameWithoutExtension(tbCheminCDA.Text);
			string sFileNameSCH = System.IO.Path.GetFileNameWithoutExtension(tbCheminSCH.Text);
			// Default script when no templateId of the document is mapped in the INI.
			string sSchematronSelectionne = "compilverif.bat";
			
			// These characters have special meaning to cmd.exe, and the names are concatenated
			// into its command line; an empty schematron name contains none and passes.
			char[] caracteresInterdits = { '&', '|', '<', '>', '^', '%' };
			if (sFileNameCDA.IndexOfAny(caracteresInterdits) >= 0 || sFileNameSCH.IndexOfAny(caracteresInterdits) >= 0) {
				System.Windows.Forms.MessageBox.Show("Le nom du fichier contient des caractères non autorisés.","Erreur");
				return;
			}
			
			XmlDocument XMLdocCDA = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the CDA are not fetched
			// while loading.
			XMLdocCDA.XmlResolver = null;
			
			try {
				// Loading first ensures the file is well-formed and gives access to its
				// templateIds before anything is launched.
				XMLdocCDA.Load(tbCheminCDA.Text);
			} catch (Exception) {
				System.Windows.Forms.MessageBox.Show("Le fichier XML est probablement mal formé. \nImpossible d'exploiter ce fichier.","Erreur!");
				return;
			}
			
			XmlNode RootCDA = XMLdocCDA.DocumentElement;
			
			XmlNamespaceManager namespaceRIM = new XmlNamespaceManager(XMLdocCDA.NameTable);
    		// On définit le préfixe 
    		namespaceRIM.AddNamespace("rim", "urn:hl7-org:v3");
    		
    		//sélection en utilisant le préfixe
			XmlNodeList xmlCDAtemplateIdRoot = RootCDA.SelectNodes("//rim:ClinicalDocument/rim:templateId/@root", namespaceRIM);
			
			// Each templateId root of the ClinicalDocument, in the HL7 v3 namespace, is looked up
			// as a key in SPECIFIC-BAT; when several are mapped the last in document order wins,
			// e.g. mapped ids A then B select B's script.
			foreach (XmlNode n in xmlCDAtemplateIdRoot)
			{
				string sTemplateId = n.InnerText;
				string schematronCourant = INI.Read(sTemplateId,"SPECIFIC-BAT");
				
				if (schematronCourant.Length > 0) {
					sSchematronSelectionne = schematronCourant;
				}
			}
			
			try {
				using (Process proc = new Process()) {
					proc.StartInfo.UseShellExecute = false;
					proc.StartInfo.FileName = @"cmd.exe";
					// Example: CDA patient.xml, schematron rules.sch and no mapping give "/c
					// compilverif.bat patient rules "; with no schematron the third argument is
					// empty.
					proc.StartInfo.Arguments = "/c "+ sSchematronSelectionne + " "+sFileNameCDA+" "+sFileNameSCH+" ";
					proc.StartInfo.CreateNoWindow = false;
					// The script runs inside the engine folder, which is where cmd.exe looks for
					// the batch file named above.
					proc.StartInfo.WorkingDirectory = sCheminMoteur;
					proc.Start();
					// Blocks the UI thread until the script ends, so the caller can read its
					// reports right after.
					proc.WaitForExit();
				}
			} catch (System.Exception ex) {
				// A launch failure is shown and the method returns normally, so traiterRapports
				// still lists whatever reports exist.
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		
		/// <summary>
		/// Remplit le tableau avec la liste des rapports generes
		/// </summary>
		public void traiterRapports()
		{
			// The CDA light is reset first; CDAestValide returns -1 when no _validCDA report
			// exists, which matches neither branch below and leaves the not-treated light with an
			// empty label.
			pbValiditeCDA.Image = imageListVoyants.Images[0];
			labelNbrErreursCDA.Text = "";
			
			int nbErreurCDA = CDAestValide();
			
			if (nbErreurCDA > 0) {
				pbValiditeCDA.Image = imageListVoyants.Images[2];
				labelNbrErreursCDA.Visible = true;
				labelNbrErreursCDA.Text = "Nombre d'erreurs: "+ nbErreurCDA;
			} else if (nbErreurCDA == 0) {
				pbValiditeCDA.Image = imageListVoyants.Images[1];
				labelNbrErreursCDA.Visible = false;
				labelNbrErreursCDA.Text = "";
			}

			dataGridView1.Rows.Clear();
			
			// Index of the next added row; it stays aligned with the grid because the grid was
			// just cleared and exactly one row is added per matching file.
			int nbLigne=0;
			string sFilePrefixe = System.IO.Path.GetFileNameWithoutExtension(tbCheminCDA.Text);

			DirectoryInfo dirInfo = new DirectoryInfo(sCheminRapport);
			// Every file in the report folder is scanned; only names starting with the CDA name
			// plus _verif or _valid become rows, in the order GetFiles returns them.
			FileInfo[] Files = dirInfo.GetFiles();

			foreach(FileInfo file in Files)
			{
				if (file.Name.StartsWith(sFilePrefixe+"_verif") || file.Name.StartsWith(sFilePrefixe+"_valid")) {
				    // Fills the hidden checkbox, a provisional not-treated light and the file
				    // name.
				    dataGridView1.Rows.Add(1, imageListVoyants.Images[0], file.Name);
					
				    RAPPORT.setNewFileName(sCheminRapport+@"\"+file.Name);
				    
				    //Comparaison avec la CDA
				    if (file.Name.EndsWith("_validCDA.xml")) {
				    	// The XSD report takes its light from the count already read by
				    	// CDAestValide rather than from RAPPORT.
				    	if (nbErreurCDA > 0) {
				    		dataGridView1.Rows[nbLigne].Cells[1].Value = imageListVoyants.Images[2];
				    	} else {
				    		dataGridView1.Rows[nbLigne].Cells[1].Value = imageListVoyants.Images[1];
				    	}
				    //Comparaison avec le Schematron
				    } else {
				   		// Any other report is red when RAPPORT, pointed at this file just above,
				   		// counts errors or returns -1, and green otherwise.
				   		if (RAPPORT.getNbErrors("error") > 0 || RAPPORT.getNbErrors("error")==-1) {
				    		dataGridView1.Rows[nbLigne].Cells[1].Value = imageListVoyants.Images[2];
				   		} else {
				    		dataGridView1.Rows[nbLigne].Cells[1].Value = imageListVoyants.Images[1];
				   		}
				    }		    
				    nbLigne++;
				}
			}
			
			if (dataGridView1.Rows.Count > 0) {
				// Shows the first report right away so the browser pane is not left empty after a
				// listing.
				clicDansLigneGrille(0);	
			}
		}
		
		/// <summary>
		/// Analyse le rapport et met en forme pour etre affiche
		/// </summary>
		public void analyseRapport(string pRepertoire, string pFichier)
		{
			string sContenuFormate = "";
			
			// createReport reads the file just set; bRapportEnErreur then chooses between the
			// formatted summary and the raw sDocumentAnalyse text.
			RAPPORT.setNewFileName(pRepertoire+@"\"+pFichier);
			RAPPORT.createReport();
					
			if (!RAPPORT.bRapportEnErreur) {
				string dec="<html><body>",fin="</body></html>";
				string sContenuErrors="";
				string sContenuWarnings="";
								
				sContenuErrors = sContenuErrors +
				"<Font size=2> <B> " + RAPPORT.sTitre + "</B> </Font> <BR><HR>";
				
				sContenuErrors = sContenuErrors +
				"<font size=2> Document analysé: " + RAPPORT.sDocumentAnalyse + " <BR>" +
				"Exécution: " + RAPPORT.sDateHeureExecution + " <BR>" +
				"Schématron: " + RAPPORT.sSchemaUtilise + "<BR>" +
				"Nombre de patterns: " + RAPPORT.nbPatterns + "<BR>" +
				"Nombre de règles: " + RAPPORT.nbRegles + "</font><BR>";
				
				if (RAPPORT.nbErreurs == 0) {
					sContenuErrors = sContenuErrors + "<font color='green' size=2>Aucune erreur</font><BR>";
				} else {
					sContenuErrors = sContenuErrors + "<font color='red' size=2>Nombre d'erreurs: " + RAPPORT.nbErreurs + "</font><BR>";
				}
				
				if (RAPPORT.nbWarnings == 0) {
					sContenuErrors = sContenuErrors + "<font color='green' size=2>Aucun warning</font><BR>";
				} else {
					sContenuErrors = sContenuErrors + "<font color='blue' size=2>Nombre de warnings: " + RAPPORT.nbWarnings + "</font><BR>";
				}

				sContenuErrors = sContenuErrors +"<BR>";
				
				// Errors and warnings go into two separate strings, so every error is shown before
				// every warning whatever their order in listeErreurs; entries with any other role
				// are dropped.
				foreach(tRapport.tErreur l_structRapport in RAPPORT.listeErreurs){
					switch (l_structRapport.wRole) {
							case "error":
							sContenuErrors = sContenuErrors + "<HR>" + " Erreur: <BR>";
							
							sContenuErrors = sContenuErrors + "<font size='2'>";
							sContenuErrors = sContenuErrors	+
							"Localisation: "+l_structRapport.wLocalisation+"<BR>" +
							"<font color='red'>"+l_structRapport.wMessage+"</FONT> <BR>";
							sContenuErrors = sContenuErrors + "</font> ";
							break;
								
							case "warning":
							sContenuWarnings = sContenuWarnings + "<HR>" + " Warnings: <BR>";
							
							sContenuWarnings = sContenuWarnings + "<font size='2'>";
							sContenuWarnings = sContenuWarnings	+
							"Localisation: "+l_structRapport.wLocalisation+"<BR>" +
							"<font color='blue'>"+l_structRapport.wMessage+"</FONT> <BR>";
							sContenuWarnings = sContenuWarnings + "</font> ";
							break;
							
							default:
							break;
					}
					
				}

				sContenuFormate = dec+ sContenuErrors + sContenuWarnings + fin;
			} else {
				sContenuFormate = RAPPORT.sDocumentAnalyse;
			}
			
			webBrowser1.DocumentText = sContenuFormate;
		}
		
		void DataGridView1CellClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// RowIndex is -1 for a click on the column header, which has no report behind it.
			if (e.RowIndex >=0) {
				clicDansLigneGrille(e.RowIndex);	
			}
		}
		
		public void clicDansLigneGrille(int numLigne)
		{
		    // Cell 2 holds the file name; the _validCDA report has XSD content and its own
		    // renderer, while other reports go through RAPPORT.
		    string nomFichier = dataGridView1.Rows[numLigne].Cells[2].Value.ToString();
		    
		    if (nomFichier.EndsWith("_validCDA.xml")) {
		    	afficheRapportCDA();
		    } else {
				analyseRapport(sCheminRapport,nomFichier);	
		    }
		}
		
		/// <summary>
		/// Returns the errorCount attribute of the _validCDA report. It returns 0 when the
		/// attribute is missing or is not a number, and -1 when the report file does not exist.
		/// This report is looked for under sCheminRapport, where traiterRapports lists it.
		/// </summary>
		public int CDAestValide()
		{
			string cheminRapport = sCheminRapport + @"\"+System.IO.Path.GetFileNameWithoutExtension(tbCheminCDA.Text)+"_validCDA.xml";

			if (System.IO.File.Exists(cheminRapport)) {
				XmlDocument XMLdoc = new XmlDocument();
				XMLdoc.XmlResolver = null;
				// Load sits outside the try, so a report that cannot be parsed raises to the
				// caller instead of yielding 0.
				XMLdoc.Load(cheminRapport);
				
				XmlNode Root = XMLdoc.DocumentElement;
				
				int nbErreurs = 0;

				try {
					// Takes the first errorCount attribute of an xsd-validation element anywhere
					// in the report, e.g. errorCount="3" gives 3.
					XmlNode xmlReportValue = Root.SelectSingleNode("//xsd-validation/@errorCount");
					nbErreurs = Convert.ToInt32(xmlReportValue.InnerText);
				} catch (Exception ) {
					nbErreurs = 0;
				}
				return nbErreurs;
			} else {
				return -1;
			}
		}
		
		public void afficheRapportCDA()
		{
			string dec="<html><body>",fin="</body></html>";
			string sContenuErrors="";
			
			// Same path CDAestValide builds; the file is loaded again below to list the individual
			// errors.
			string cheminRapport = sCheminRapport + @"\"+System.IO.Path.GetFileNameWithoutExtension(tbCheminCDA.Text)+"_validCDA.xml";
			
			sContenuErrors = sContenuErrors +
			"<Font size=2> <B> " + "Rapport de conformité du document au standard CDA R2" + "</B> </Font> <BR><HR>";
			
			int nbErreurs = CDAestValide();
			
			// Only a positive count is shown as non-conformant.
			if (nbErreurs > 0) {
				sContenuErrors = sContenuErrors +
				"<BR> " +
				"<Font size=2 color='red'> <B> Le document n'est pas conforme à la norme CDA. </B> </Font> <BR>" +
				"<Font size=2>Nombre d'erreurs: " + nbErreurs + "</Font> <BR>";
			} else {
				sContenuErrors = sContenuErrors +
				"<BR> " +
				"<Font size=2 color='green'><B> Le document est conforme à la norme CDA. </B></Font> <BR>";
			}
			

			XmlDocument XMLdoc = new XmlDocument();
			XMLdoc.XmlResolver = null;
			XMLdoc.Load(cheminRapport);
			
			XmlNode Root = XMLdoc.DocumentElement;
			// Each xsd-validation-error element becomes one block, its text HTML-encoded so markup
			// inside a message appears as text.
			XmlNodeList xmlDiagnostic = Root.SelectNodes("//xsd-validation/xsd-validation-error");
			
			foreach (XmlNode XNdiag in xmlDiagnostic)
			{
				sContenuErrors = sContenuErrors + "<HR>";
				sContenuErrors = sContenuErrors + "<Font size=2 > Erreur:<BR>";
				sContenuErrors = sContenuErrors + "<Font color='red'>" + System.Net.WebUtility.HtmlEncode(XNdiag.InnerText)  + "</Font><BR>";
			}

			webBrowser1.DocumentText = dec + sContenuErrors +fin;
			
		}

		/// <summary>
		/// Retourne la valeur contenue dans l'attribut cible du Xpath
		/// </summary>
		public string getStringValueXPath(string pExpression)
		{
			XmlDocument XMLdoc = new XmlDocument();
			XMLdoc.XmlResolver = null;
			// Reads the file named in the CDA text box, not a report; the svrl prefix lets callers
			// query nodes in the SVRL namespace.
			XMLdoc.Load(tbCheminCDA.Text);
			XmlNode Root = XMLdoc.DocumentElement;
				    	
		    //création du namespace pour les sélections extensibles
	    	XmlNamespaceManager namespaceSVRL = new XmlNamespaceManager(XMLdoc.NameTable);
	    	namespaceSVRL.AddNamespace("svrl", "http://purl.oclc.org/dsdl/svrl");
	    		
	    	// The fixed text Attribut absent is returned when nothing matches, because InnerText
	    	// on the null result throws, and also when the expression itself is invalid.
	    	try {
				XmlNode xmlLocal = Root.SelectSingleNode(pExpression,namespaceSVRL);
				return xmlLocal.InnerText;
	    	} catch (Exception) {
	    		return "Attribut absent";
	    	}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.tbCheminCDA = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbCheminSCH = new System.Windows.Forms.TextBox();
			this.btnSelectRepCDA = new System.Windows.Forms.Button();
			this.btnSelectRepSCH = new System.Windows.Forms.Button();
			this.btnLancerControle = new System.Windows.Forms.Button();
			this.imageListVoyants = new System.Windows.Forms.ImageList(this.components);
			this.btnAfficherRapports = new System.Windows.Forms.Button();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.cochee = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.voyant = new System.Windows.Forms.DataGridViewImageColumn();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.label1 = new System.Windows.Forms.Label();
			this.pbValiditeCDA = new System.Windows.Forms.PictureBox();
			this.labelNbrErreursCDA = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbValiditeCDA)).BeginInit();
			this.SuspendLayout();
			// 
			// tbCheminCDA
			// 
			this.tbCheminCDA.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbCheminCDA.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbCheminCDA.Location = new System.Drawing.Point(12, 29);
			this.tbCheminCDA.Name = "tbCheminCDA";
			this.tbCheminCDA.Size = new System.Drawing.Size(688, 23);
			this.tbCheminCDA.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(1, 3);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(243, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Sélection du fichier CDA à vérifier:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(1, 60);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(309, 23);
			this.label3.TabIndex = 4;
			this.label3.Text = "Sélection du schématron à utiliser: (Optionnel)";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbCheminSCH
			// 
			this.tbCheminSCH.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tbCheminSCH.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbCheminSCH.Location = new System.Drawing.Point(12, 86);
			this.tbCheminSCH.Name = "tbCheminSCH";
			this.tbCheminSCH.Size = new System.Drawing.Size(688, 23);
			this.tbCheminSCH.TabIndex = 3;
			// 
			// btnSelectRepCDA
			// 
			this.btnSelectRepCDA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSelectRepCDA.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSelectRepCDA.BackgroundImage")));
			this.btnSelectRepCDA.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.btnSelectRepCDA.Location = new System.Drawing.Point(706, 20);
			this.btnSelectRepCDA.Name = "btnSelectRepCDA";
			this.btnSelectRepCDA.Size = new System.Drawing.Size(40, 41);
			this.btnSelectRepCDA.TabIndex = 5;
			this.btnSelectRepCDA.UseVisualStyleBackColor = true;
			this.btnSelectRepCDA.Click += new System.EventHandler(this.BtnSelectRepCDAClick);
			// 
			// btnSelectRepSCH
			// 
			this.btnSelectRepSCH.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSelectRepSCH.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnSelectRepSCH.BackgroundImage")));
			this.btnSelectRepSCH.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.btnSelectRepSCH.Location = new System.Drawing.Point(706, 78);
			this.btnSelectRepSCH.Name = "btnSelectRepSCH";
			this.btnSelectRepSCH.Size = new System.Drawing.Size(40, 39);
			this.btnSelectRepSCH.TabIndex = 6;
			this.btnSelectRepSCH.UseVisualStyleBackColor = true;
			this.btnSelectRepSCH.Click += new System.EventHandler(this.BtnSelectRepSCHClick);
			// 
			// btnLancerControle
			// 
			this.btnLancerControle.Location = new System.Drawing.Point(4, 151);
			this.btnLancerControle.Name = "btnLancerControle";
			this.btnLancerControle.Size = new System.Drawing.Size(130, 34);
			this.btnLancerControle.TabIndex = 7;
			this.btnLancerControle.Text = "Création des rapports";
			this.btnLancerControle.UseMnemonic = false;
			this.btnLancerControle.UseVisualStyleBackColor = true;
			this.btnLancerControle.Click += new System.EventHandler(this.BtnLancerControleClick);
			// 
			// imageListVoyants
			// 
			this.imageListVoyants.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListVoyants.ImageStream")));
			this.imageListVoyants.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListVoyants.Images.SetKeyName(0, "notTreated.png");
			this.imageListVoyants.Images.SetKeyName(1, "greenLight.PNG");
			this.imageListVoyants.Images.SetKeyName(2, "redLight.PNG");
			// 
			// btnAfficherRapports
			// 
			this.btnAfficherRapports.Location = new System.Drawing.Point(140, 151);
			this.btnAfficherRapports.Name = "btnAfficherRapports";
			this.btnAfficherRapports.Size = new System.Drawing.Size(130, 34);
			this.btnAfficherRapports.TabIndex = 10;
			this.btnAfficherRapports.Text = "Affichage des rapports";
			this.btnAfficherRapports.UseVisualStyleBackColor = true;
			this.btnAfficherRapports.Click += new System.EventHandler(this.BtnAfficherRapportsClick);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer1.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splitContainer1.Location = new System.Drawing.Point(4, 191);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.dataGridView1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.webBrowser1);
			this.splitContainer1.Size = new System.Drawing.Size(777, 369);
			this.splitContainer1.SplitterDistance = 340;
			this.splitContainer1.SplitterWidth = 10;
			this.splitContainer1.TabIndex = 13;
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
									this.cochee,
									this.voyant,
									this.Column1});
			this.dataGridView1.Location = new System.Drawing.Point(3, 3);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersWidth = 10;
			this.dataGridView1.RowTemplate.ReadOnly = true;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.ShowEditingIcon = false;
			this.dataGridView1.Size = new System.Drawing.Size(332, 361);
			this.dataGridView1.TabIndex = 9;
			this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView1CellClick);
			// 
			// cochee
			// 
			this.cochee.HeaderText = "Select";
			this.cochee.Name = "cochee";
			this.cochee.Visible = false;
			this.cochee.Width = 20;
			// 
			// voyant
			// 
			this.voyant.HeaderText = "";
			this.voyant.Image = ((System.Drawing.Image)(resources.GetObject("voyant.Image")));
			this.voyant.Name = "voyant";
			this.voyant.Width = 20;
			// 
			// Column1
			// 
			this.Column1.HeaderText = "Rapports:";
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.Width = 500;
			// 
			// webBrowser1
			// 
			this.webBrowser1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.webBrowser1.Location = new System.Drawing.Point(3, 3);
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.Size = new System.Drawing.Size(383, 361);
			this.webBrowser1.TabIndex = 13;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(4, 125);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(332, 23);
			this.label1.TabIndex = 14;
			this.label1.Text = "Validité du document par rapport au schéma CDA: ";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pbValiditeCDA
			// 
			this.pbValiditeCDA.Location = new System.Drawing.Point(326, 128);
			this.pbValiditeCDA.Name = "pbValiditeCDA";
			this.pbValiditeCDA.Size = new System.Drawing.Size(22, 23);
			this.pbValiditeCDA.TabIndex = 15;
			this.pbValiditeCDA.TabStop = false;
			// 
			// labelNbrErreursCDA
			// 
			this.labelNbrErreursCDA.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelNbrErreursCDA.Location = new System.Drawing.Point(354, 125);
			this.labelNbrErreursCDA.Name = "labelNbrErreursCDA";
			this.labelNbrErreursCDA.Size = new System.Drawing.Size(332, 23);
			this.labelNbrErreursCDA.TabIndex = 16;
			this.labelNbrErreursCDA.Text = "Nombre d\'erreurs:";
			this.labelNbrErreursCDA.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelNbrErreursCDA.Visible = false;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(784, 561);
			this.Controls.Add(this.labelNbrErreursCDA);
			this.Controls.Add(this.pbValiditeCDA);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.btnAfficherRapports);
			this.Controls.Add(this.btnLancerControle);
			this.Controls.Add(this.btnSelectRepSCH);
			this.Controls.Add(this.btnSelectRepCDA);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tbCheminSCH);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.tbCheminCDA);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(800, 600);
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Test de contenu CDA";
			this.Load += new System.EventHandler(this.MainFormLoad);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbValiditeCDA)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
