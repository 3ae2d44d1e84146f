using System;
using System.Windows.Forms;
using FileDescCommandes;
using FileOut;
using Languages;

namespace Planificateur
{
	/// <summary>
	/// Start of the program: the strings, the devices and the project, then the main window.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(Creer(args));
		}

		/// <summary>
		/// Creates the parts in the order they need each other; the first argument is a project
		/// to open.
		/// </summary>
		public static FenetrePrincipale Creer(string[] args)
		{
			new cs_langue("");
			new fichier_description_commandes();
			new fichier_sortie();
			FenetrePrincipale fenetre = new FenetrePrincipale();
			if (args.Length > 0)
				fenetre.Ouvrir(args[0]);
			return fenetre;
		}
	}
}
