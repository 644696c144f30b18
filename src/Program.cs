/*
 * Starts the application by running MainForm on an STA thread with visual styles enabled.
 */
using System;
using System.Windows.Forms;

namespace TCC_GUI
{
	internal sealed class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new MainForm());
		}
	}
}
