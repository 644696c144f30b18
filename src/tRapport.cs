using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Resources;
using System.Xml.XPath;
using System.Xml.Xsl;


namespace TCC_GUI
{
    /// <summary>
    /// Holds the details and counts of one Schematron report. createReport refills every field from
    /// the current file, and RazReport clears them.
    /// </summary>
    public class tRapport
    {
        private string sFichierRapport;      // Nom complet du rapport généré
        private string sNomRapport;          // Nom du Rapport

        private string sCheminRapport;       // Chemin du rapport

        public string sSchemaUtilise;        // schema utilisé
        public string sDocumentAnalyse;
        public string sDateHeureExecution;
        public string sPhase;
        public string sTitre;

        /// <summary>
        /// The counts are doubles because XPath count() returns a double.
        /// </summary>
        public double nbPatterns = 0;
        public double nbRegles = 0;
        public double nbErreurs = 0;   // nombre d'erreurs dans le rapport retourné
        public double nbWarnings = 0;  // nombre de warnings

        public bool bRapportEnErreur = false;  // Le rapport généré est erroné

        // liste des erreurs - structure tErreur
        public List<tErreur> listeErreurs = new List<tErreur>();

        /// <summary>
        /// One failed check: location is the node path from the report, message is the assert text,
        /// and role is its severity.
        /// </summary>
        public struct tErreur
        {
            public string wLocalisation;
            public string wMessage;
            public string wRole;
        }

        /// <summary>
        /// Constructeur 
        /// </summary>
        /// <param name="pFichierRapport"></param>
        public tRapport(string pFichierRapport)
        {
            bRapportEnErreur = false;
            // If the file does not exist, the file fields stay null until setNewFileName assigns
            // them.
            if (File.Exists(pFichierRapport))
            {
                sFichierRapport = pFichierRapport;     
                sNomRapport     = Path.GetFileNameWithoutExtension(pFichierRapport);
                sCheminRapport  = Path.GetFullPath(pFichierRapport);
            }

        }

        /// <summary>
        /// Lecture du nombre d'erreurs dans l'attribut role du rapport généré
        /// </summary>
        /// <param name="pTypeErreur"></param>
        /// <returns></returns>
        public double getNbErrors(string pTypeErreur)
        {
            try
            {
                //Créer une instance de XPathDocument et charger le fichier XML contenant les requêtes.
                XPathDocument vXPathDocument = new XPathDocument(sFichierRapport);

                //Créer un objet navigator et initialiser
                XPathNavigator vXPathNavigator = vXPathDocument.CreateNavigator();

                //Créer un espace de noms manager et ajouter tous les préfixes d'espace de noms définis dans le fichier XML dans le manager.
                XmlNamespaceManager vXmlNamespaceManager = new XmlNamespaceManager(vXPathNavigator.NameTable);
                vXmlNamespaceManager.AddNamespace("svrl", "http://purl.oclc.org/dsdl/svrl");

                // When no failed-assert carries a role, every failed-assert counts as an error and
                // warnings count as zero. Once any role is present, asserts whose role matches
                // exactly are counted, and an assert without a role still counts as an error.
                double vNbErrCrit = getNumericValueXPath("count(//svrl:failed-assert/@role)");

                if (vNbErrCrit > 0)
                {
                    return getNumericValueXPath("count(//svrl:failed-assert[@role='" + pTypeErreur + "'" + (pTypeErreur.ToLower() == "error" ? " or not(@role)" : "") + "])");
                }
                else if (pTypeErreur.ToLower() == "error")
                {
                    return getNumericValueXPath("count(//svrl:failed-assert)");
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception)
            {
                // A return of -1 means the report could not be read or evaluated. Callers receive
                // it as the count itself, so a negative value must not be read as a number of
                // issues.
                return -1;
            }
        }

        /// <summary>
        /// Si le fichier rapport disparait ou n'existe plus, on reset
        /// (Le fichier est efface apres chaque validation pour conserver la validité du rapport affiché)
        /// </summary>
        /// <param name="pFichierRapport"></param>
        public void setNewFileName(string pFichierRapport)
        {
            // Unlike the constructor, this does not check that the file exists; it is only read
            // when a report is built.
            sFichierRapport = pFichierRapport;
            sNomRapport = Path.GetFileNameWithoutExtension(pFichierRapport);
            sCheminRapport = Path.GetFullPath(pFichierRapport);
        }

        /// <summary>
        /// Raz des variables liées au rapport [séparé pour donner la possibilité de reset]
        /// </summary>
        public void RazReport()
        {
            listeErreurs.Clear();

            bRapportEnErreur = false;
            sDocumentAnalyse = "";
            sDateHeureExecution = "";
            sSchemaUtilise = "";
            sPhase = "";
            sTitre = "";
            nbPatterns = 0;
            nbRegles = 0;
            nbErreurs = 0;
            nbWarnings = 0;
        }

        /// <summary>
        /// Construction complete d'un rapport
        /// </summary>
        public void createReport()
        {
            tErreur vErreur;

            // The reset comes before the early return, so a skipped report leaves no values from
            // the previous report behind.
            RazReport();

            //Permet de ne pas rentrer dans l'analyse du rapport qui est un InfoPath
            if (sFichierRapport != null && sFichierRapport.EndsWith("_validCDA.xml"))
                return;

            try
            {
                //Créer une instance de XPathDocument et charger le fichier XML contenant les requêtes. (Rapport généré)
                XPathDocument vXPathDocument = new XPathDocument(sFichierRapport);

                //Créer un objet navigator et initialiser
                 XPathNavigator vXPathNavigator = vXPathDocument.CreateNavigator();

                //Créer un espace de noms manager et ajouter tous les préfixes d'espace de noms définis dans le fichier XML dans le manager.
                XmlNamespaceManager vXmlNamespaceManager = new XmlNamespaceManager(vXPathNavigator.NameTable);
                vXmlNamespaceManager.AddNamespace("svrl", "http://purl.oclc.org/dsdl/svrl");

                try
                {
                    //Evaluer le chemin complet du XPathExpression.
                    //Evaluer l'instance d'XPathNavigator pour récupérer les attributs rapport

                    sDocumentAnalyse = Path.GetFileName(getStringValueXPath("//svrl:schematron-output/@document").Replace("%20", " "));
                    sDateHeureExecution = getStringValueXPath("//svrl:schematron-output/@dateHeure");
                    sSchemaUtilise = getStringValueXPath("//svrl:schematron-output/@schemaVersion");
                    sPhase = getStringValueXPath("//svrl:schematron-output/@phase");
                    sTitre = getStringValueXPath("//svrl:schematron-output/@title");

                    nbPatterns = getNumericValueXPath("count(//svrl:active-pattern)");
                    nbRegles = getNumericValueXPath("count(//svrl:fired-rule)");

                    // Both counts reread the file through getNumericValueXPath, and any read
                    // failure makes them -1, not zero.
                    nbErreurs =  getNbErrors("error");
                    nbWarnings = getNbErrors("warning");

                }
                catch (Exception)
                {
                    // A metadata failure stops here. The error list stays empty, and any fields
                    // not yet read keep the values set by RazReport.
                    bRapportEnErreur = true;
                    return;
                }

                try
                {
                    // The list is filled when errors or warnings exist, and takes every
                    // failed-assert.
                    nbErreurs = getNbErrors("error");
                    //Si des problèmes (erreurs, warnings), reconstruire la liste
                    if (nbErreurs>0 || nbWarnings>0)
                    {                       
                        XmlDocument vlDoc = new XmlDocument();
                        vlDoc.Load(sFichierRapport);
                        XmlNode vRoot = vlDoc.DocumentElement;
                        // create new namespace

                        XmlNamespaceManager vlNsmgr = new XmlNamespaceManager(vlDoc.NameTable);
                        vlNsmgr.AddNamespace("svrl", "http://purl.oclc.org/dsdl/svrl");
 
                        // get values
                        XmlNodeList vlNodes = vRoot.SelectNodes("//svrl:failed-assert", vlNsmgr);

                        foreach (XmlNode vNode in vlNodes)
                        {
                            vErreur = new tErreur();
                            // The entries are shown as HTML, so the report's text is encoded.
                            vErreur.wMessage = System.Net.WebUtility.HtmlEncode(vNode.InnerText);
                            // location is required. If it is absent, the exception ends the loop,
                            // leaves the list partly filled and is shown by the message box below.
                            vErreur.wLocalisation = System.Net.WebUtility.HtmlEncode(vNode.Attributes["location"].Value);
                            // Role peut etre absent ...
                            try
                            {
                                vErreur.wRole = vNode.Attributes["role"].Value;
                            }
                            catch (Exception )
                            {
                                // A missing role becomes "error", matching how getNbErrors counts
                                // asserts without roles.
                                vErreur.wRole = "error";
                            }
                            listeErreurs.Add(vErreur);
                        }
                    }
                }
                catch (Exception vExceptionGetErrorsFromReport)
                {
                    // The metadata and counts already read are kept. Only the detailed list may be
                    // incomplete.
                    MessageBox.Show("Exception:" + vExceptionGetErrorsFromReport.ToString());
                }

            }
            catch (Exception vExceptionLoadReport)
            {
                // An unreadable report becomes one synthetic error entry, so the display still
                // shows one error with the file name as the analysed document.
                vErreur = new tErreur();
                vErreur.wMessage = "Impossible de lire le fichier " + sFichierRapport + " :<BR> " + Environment.NewLine + "Le rapport généré n'est pas un XML correct <BR>";
                vErreur.wMessage = vErreur.wMessage + Environment.NewLine + vExceptionLoadReport.Message;
                vErreur.wLocalisation = "Rapport " + sFichierRapport;
                vErreur.wRole = "error";
                listeErreurs.Add(vErreur);
                sDocumentAnalyse        = sFichierRapport;
                sDateHeureExecution     = "";
                sSchemaUtilise          = "";
                sPhase                  = "";
                sTitre                  = "";
                nbPatterns = 0;
                nbRegles = 0;
                nbErreurs               = 1;
                nbWarnings              = 0;
            }
        }

        /// <summary>
        /// Récupération d'une chaine en XPATH
        /// </summary>
        /// <param name="pExpression"></param>
        /// <returns></returns>
        public string getStringValueXPath(string pExpression)
        {
            XmlDocument vlDoc = new XmlDocument();
            vlDoc.Load(sFichierRapport);
            XmlNode vRoot = vlDoc.DocumentElement;

            // create new namespace

            XmlNamespaceManager vlNsmgr = new XmlNamespaceManager(vlDoc.NameTable);

            vlNsmgr.AddNamespace("svrl", "http://purl.oclc.org/dsdl/svrl");

            try
            {

                // A missing node makes vNode null, and the resulting exception is turned into the
                // text "Attribut absent". A missing attribute therefore shows up as that text, not
                // as an empty string.
                XmlNode vNode = vRoot.SelectSingleNode(pExpression, vlNsmgr);
                return vNode.InnerText;
            }
            catch (Exception)
            {
                return "Attribut absent";
            }
        }

        /// <summary>
        /// Recuperation d'une valeur numérique en XPATH
        /// </summary>
        /// <param name="pExpression"></param>
        /// <returns></returns>
        public double getNumericValueXPath(string pExpression)
        {
            //Créer une instance de XPathDocument et charger le fichier XML contenant les requêtes.
            XPathDocument vXPathDocument = new XPathDocument(sFichierRapport);

            //Créer un objet navigator et initialiser
            XPathNavigator vXPathNavigator = vXPathDocument.CreateNavigator();

            //Créer un espace de noms manager et ajouter tous les préfixes d'espace de noms définis dans le fichier XML dans le manager.
            XmlNamespaceManager vXmlNamespaceManager = new XmlNamespaceManager(vXPathNavigator.NameTable);
            vXmlNamespaceManager.AddNamespace("svrl", "http://purl.oclc.org/dsdl/svrl");

            //Evaluer le chemin complet du XPathExpression.
            // count() expressions evaluate to a double, which this cast relies on. An expression
            // returning a node-set or string would make the cast throw. The file is reloaded on
            // every call, so the result always reflects what is on disk now.
            return (double)vXPathNavigator.Evaluate(pExpression, vXmlNamespaceManager);
        }

    }
}
