using System;
using System.IO;

namespace TCC_GUI
{
	/// <summary>
	/// Lecture d'un fichier de configuration au format ini ([SECTION] puis cle=valeur).
	/// Sections and keys are compared without regard to case.
	/// </summary>
	public class IniFile
	{
		private string sCheminFichier;
		
		/// <summary>
		/// A relative path is taken from the working directory.
		/// </summary>
		public IniFile(string pCheminFichier)
		{
			sCheminFichier = Path.GetFullPath(pCheminFichier);
		}
		
		/// <summary>
		/// Returns the value of the key in its section, or "" when the file, the section or the
		/// key is absent.
		/// </summary>
		public string Read(string pCle, string pSection)
		{
			if (!File.Exists(sCheminFichier)) {
				return "";
			}
			
			string sSectionCourante = "";
			foreach (string sLigneBrute in File.ReadAllLines(sCheminFichier)) {
				string sLigne = sLigneBrute.Trim();
				int iEgal = sLigne.IndexOf('=');
				
				if (sLigne.StartsWith("[") && sLigne.EndsWith("]")) {
					sSectionCourante = sLigne.Substring(1, sLigne.Length - 2).Trim();
				} else if (iEgal > 0 && sSectionCourante.Equals(pSection, StringComparison.OrdinalIgnoreCase)
				           && sLigne.Substring(0, iEgal).Trim().Equals(pCle, StringComparison.OrdinalIgnoreCase)) {
					return sLigne.Substring(iEgal + 1).Trim();
				}
			}
			return "";
		}
	}
}
