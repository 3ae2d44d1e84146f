/*
 * Tests saving and loading project files through the static fichier_sortie, together with a
 * Calendar whose selected agenda holds the actions. Each test starts from an empty project for a
 * device written by Aide.ProjetVide. Charger clears the device's values before loading, as
 * FenetrePrincipale does. The tests cover header, day types, dates and actions across a save and
 * reload, a failed save, an unknown device, duplicate names and reuse of a freed day.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using CalWidget;
using FileDescCommandes;
using FileOut;
using Languages;
using Xunit;

public class FichierSortieTests
{
	private Calendar cal;
	private CalData agenda;

	public FichierSortieTests()
	{
		new cs_langue("");
		new fichier_description_commandes();
		new fichier_sortie();
		// No agenda left by another test, as at the program's start.
		Calendar.cd = null;
		cal = new Calendar();
		agenda = cal.NewCalData();
		agenda.Selected = true;
	}

	private void Charger(string chemin)
	{
		fichier_description_commandes.EffacerValeurs();
		fichier_sortie.Charger(chemin);
	}

	[Fact]
	public void EnregistrerPuisCharger_RendEnteteJourneesTypeJoursEtActions()
	{
		string chemin = Aide.ProjetVide("Automate");
		Charger(chemin);
		fichier_sortie.SetHeader("nom_projet", "Usine");
		journee_type jt = new journee_type();
		jt.nom = "Ouvré";
		jt.couleur = Color.FromArgb(10, 20, 30);
		Assert.True(fichier_sortie.AjouterJourneeType(jt));
		DateTime jour = new DateTime(2026, 12, 14);
		// The day type is placed on one date, and its action goes at 8:00 on the type's own date
		// idJour.
		cal.AjouterJournee(new ArrayList { jour }, jt.nom, jt.couleur, jt.idJour);
		string code = fichier_sortie.AjouterAction("CMD0301", "0101", "", "Output:0001");
		cal.AjouterAction(jt.idJour.AddHours(8), code, "Output:0001", "", Color.Red, Color.Red, Color.Red, Color.Red);

		fichier_sortie.EnregistrerProjet(false);
		// The agenda is emptied before reloading, so the action found afterwards can only come
		// from the file.
		agenda.DataList.Clear();
		Charger(chemin);

		Assert.Equal("Automate", fichier_sortie.GetHeader("materiel"));
		Assert.Equal("Usine", fichier_sortie.GetHeader("nom_projet"));
		journee_type lu = fichier_sortie.GetJourneeType(jour);
		Assert.Equal("Ouvré", lu.nom);
		Assert.Equal(Color.FromArgb(10, 20, 30), lu.couleur);
		// Only the date the type was placed on reads it back; the next day has no day type.
		Assert.Null(fichier_sortie.GetJourneeType(jour.AddDays(1)));
		CalTask action = agenda.DataList.Cast<CalTask>().Single(t => t.start == lu.idJour.AddHours(8));
		Assert.Equal("0101", action.Nom);
		Assert.Equal("Output:0001", action.Summary);
		Assert.Equal("CMD0301", fichier_sortie.TrouverAction("0101").commande);
	}

	[Fact]
	public void Enregistrer_UneActionSansValeur_LaisseLeFichierEntier()
	{
		string chemin = Aide.ProjetVide("Automate");
		Charger(chemin);
		fichier_sortie.AjouterAction("CMD0201", "", "", "Start");

		// An action with an empty value makes the save throw FormatException; the file keeps its
		// full 75264 bytes and can still be opened exclusively, so it was not left open.
		Assert.Throws<FormatException>(() => fichier_sortie.EnregistrerProjet(false));

		Assert.Equal(75264, new FileInfo(chemin).Length);
		File.Open(chemin, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
	}

	[Fact]
	public void Charger_UnMaterielSansFichier_NeChargeRien()
	{
		Charger(Aide.ProjetVide("Automate"));
		journee_type jt = new journee_type();
		jt.nom = "Ouvré";
		fichier_sortie.AjouterJourneeType(jt);

		// Loading a device with no description file shows one dialog captioned "Error" and leaves
		// no day types, including the one added before.
		string titres = Aide.Fermer(() => Charger(Aide.ProjetVide("Inconnu")));

		Assert.Equal("Error;", titres);
		Assert.Empty(fichier_sortie.ListeJourneesType());
	}

	[Fact]
	public void AjouterJourneeType_RefuseUnNomQuiExisteDeja()
	{
		Charger(Aide.ProjetVide("Automate"));
		journee_type a = new journee_type();
		a.nom = "Ouvré";
		journee_type b = new journee_type();
		b.nom = "Ouvré";
		fichier_sortie.AjouterJourneeType(a);

		bool ajoute = true;
		// A second type with the same name is refused with an "Error" dialog, and only the first
		// is kept.
		string titres = Aide.Fermer(() => ajoute = fichier_sortie.AjouterJourneeType(b));

		Assert.False(ajoute);
		Assert.Equal("Error;", titres);
		Assert.Single(fichier_sortie.ListeJourneesType());
	}

	[Fact]
	public void AjouterJourneeType_ApresUneSuppression_PrendUnJourLibre()
	{
		Charger(Aide.ProjetVide("Automate"));
		journee_type a = new journee_type();
		a.nom = "A";
		journee_type b = new journee_type();
		b.nom = "B";
		journee_type c = new journee_type();
		c.nom = "C";
		fichier_sortie.AjouterJourneeType(a);
		fichier_sortie.AjouterJourneeType(b);
		fichier_sortie.SupprimerJourneeType(a.idJour);

		fichier_sortie.AjouterJourneeType(c);

		// After A is deleted, C gets a day that is not B's, and its idJour stays before the year
		// 2000.
		Assert.NotEqual(b.idJour, c.idJour);
		Assert.True(c.idJour < new DateTime(2000, 1, 1));
	}
}
