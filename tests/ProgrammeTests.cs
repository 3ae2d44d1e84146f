/*
 * Drives the main window as Program.Creer builds it, through its menus, list, month view and tree:
 * a new project, day types saved and reopened, errors for an unknown equipment or a duplicate
 * name, renaming and deleting, views, language and the close prompt. Every test calls Demarrer
 * first, which resets the static agenda, builds and shows the window and finds its controls; Menu,
 * NommerJourneeType and the fields depend on it. NouvelleJourneeType answers the creation dialog
 * with OK, then names the entry in the list's editor.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalWidget;
using FileOut;
using Planificateur;
using Xunit;
using ListView = MonoCalendar.ListView.ListView;
using MonthCalendar = MonoCalendar.MonthCalendar.MonthCalendar;

/// <summary>
/// The program's jobs, on the main window as the program's start builds it.
/// </summary>
public class ProgrammeTests
{
	private FenetrePrincipale fenetre;
	private Calendar calendrier;
	private MonthCalendar mois;
	private ListView liste;
	private TreeView arbre;

	private void Demarrer(params string[] args)
	{
		// No agenda left by another test, as at the program's start.
		Calendar.cd = null;
		fenetre = Program.Creer(args);
		fenetre.Show();
		calendrier = Trouver<Calendar>(fenetre);
		mois = Trouver<MonthCalendar>(fenetre);
		liste = Trouver<ListView>(fenetre);
		arbre = Trouver<TreeView>(fenetre);
	}

	private static T Trouver<T>(Control parent) where T : Control
	{
		foreach (Control c in parent.Controls)
		{
			// Depth-first in Controls order: a child of type T is returned before its descendants
			// are searched; null means nothing matched, which later assertions would hit as a null
			// reference.
			T trouve = c as T ?? Trouver<T>(c);
			if (trouve != null)
				return trouve;
		}
		return null;
	}

	/// <summary>
	/// The menu item reached by its position in each menu.
	/// </summary>
	private ToolStripMenuItem Menu(params int[] positions)
	{
		ToolStripItemCollection items = fenetre.MainMenuStrip.Items;
		ToolStripMenuItem item = null;
		foreach (int i in positions)
		{
			// Each position indexes the current menu level, then descends into that item's
			// drop-down, so Menu(0, 0, 0) is the first entry of the first submenu of the first
			// menu; a separator there would fail the cast.
			item = (ToolStripMenuItem)items[i];
			items = item.DropDownItems;
		}
		return item;
	}

	private void NommerJourneeType(string nom)
	{
		Control editeur = liste.Controls[1].Controls[0];
		editeur.Text = nom;
		// Both events are sent, as a real Enter key raises both.
		Aide.Appeler(editeur, "OnKeyDown", new KeyEventArgs(Keys.Enter));
		Aide.Appeler(editeur, "OnKeyPress", new KeyPressEventArgs('\r'));
	}

	private void NouvelleJourneeType(string nom)
	{
		Aide.Repondre(() => Menu(1, 0).PerformClick(), DialogResult.OK);
		NommerJourneeType(nom);
	}

	[Fact]
	public void Demarrer_PuisNouveauProjet_RemplitLArbreDesCommandesDuMateriel()
	{
		Demarrer();
		Assert.Equal(CalendarStyle.Month, calendrier.Style);
		Assert.Equal(DateTime.Today, calendrier.Date.Date);
		Assert.Equal("File", Menu(0).Text);
		Assert.Equal("Day types", liste.Title);
		Assert.Empty(arbre.Nodes);

		// Starts a project for the first equipment entry; the output file's name is still empty
		// afterwards.
		Menu(0, 0, 0).PerformClick();

		Assert.Equal("Automate", Menu(0, 0, 0).Text);
		Assert.Equal("Automate", fichier_sortie.GetHeader("materiel"));
		Assert.Equal("", fichier_sortie.nom);
		Assert.Equal("Directory", arbre.Nodes[0].Text);
		Assert.Equal(new[] { "001", "002", "003" }, arbre.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
		Assert.Equal("0101", arbre.Nodes[5].Nodes[1].Tag);
	}

	[Fact]
	public void UneJourneeTypeDeposeeSurLeMois_EstEnregistreeEtRevientALOuverture()
	{
		string chemin = Aide.ProjetVide("Automate");
		Demarrer(chemin);
		NouvelleJourneeType("Ouvré");
		DateTime jour = new DateTime(2026, 12, 10);
		mois.Date = jour;
		Hashtable glisse = new Hashtable();
		glisse.Add("nom", liste.Selected.Text);
		glisse.Add("couleur", liste.Selected.Color);
		glisse.Add("identifiant", liste.Selected.Id);
		// Same formula as MonthCalendarTests.Case for column 3, row 1, where 10 December 2026
		// falls in a Monday-first month.
		Point ecran = mois.PointToScreen(new Point((mois.Width - 14) * 4 / 7 - 9, 23 + 15 + 19 + 18 + 2));

		Aide.Appeler(mois, "OnDragDrop", new DragEventArgs(new DataObject(glisse), 0, ecran.X, ecran.Y, DragDropEffects.All, DragDropEffects.Move));
		Assert.True(fichier_sortie.modifie);
		// Menu(0, 2) saves, clearing the modified flag before the restart reopens the same path.
		Menu(0, 2).PerformClick();
		Assert.False(fichier_sortie.modifie);
		Demarrer(chemin);

		Assert.Equal("Ouvré", liste.Items.Cast<MonoCalendar.ListView.ListViewItem>().Single().Text);
		Assert.Equal("Ouvré", fichier_sortie.GetJourneeType(jour).nom);
		Assert.Equal("Directory", arbre.Nodes[0].Text);
	}

	[Fact]
	public void UnProjetDontLeMaterielNAPasDeFichier_LeDit()
	{
		// Loading an equipment with no file shows one dialog, titled Error, and leaves the day
		// type list empty.
		string titres = Aide.Fermer(() => Demarrer(Aide.ProjetVide("Inconnu")));

		Assert.Equal("Error;", titres);
		Assert.Empty(liste.Items);
	}

	[Fact]
	public void LesJourneesType_SeCreentSeRenommentEtSeSupprimentDepuisLaListe()
	{
		Demarrer(Aide.ProjetVide("Automate"));
		NouvelleJourneeType("Ouvré");
		DateTime ouvre = liste.Selected.Id;
		calendrier.AjouterJournee(new ArrayList { new DateTime(2026, 12, 10) }, "Ouvré", Color.Black, ouvre);
		// A second day type with an existing name is refused with an Error dialog and not added.
		Aide.Repondre(() => Menu(1, 0).PerformClick(), DialogResult.OK);
		string titres = Aide.Fermer(() => NommerJourneeType("Ouvré"));
		Assert.Equal("Error;", titres);
		Assert.Single(liste.Items);

		Menu(1, 1).PerformClick();
		NommerJourneeType("Travail");
		Assert.Equal(new[] { "Travail" }, fichier_sortie.ListeJourneesType().Cast<string>());
		Assert.Equal("Travail", fichier_sortie.GetJourneeType(new DateTime(2026, 12, 10)).nom);

		// Deleting the selected day type also clears the date attached to it in the calendar's
		// only data set.
		Aide.Appeler(liste, "OnKeyDown", new KeyEventArgs(Keys.Delete));
		Assert.Empty(fichier_sortie.ListeJourneesType());
		Assert.Empty(liste.Items);
		Assert.Empty(calendrier.CalendarData.Cast<CalData>().Single().DataList);
	}

	[Fact]
	public void UnDoubleClicSurUneJourneeType_MontreSonHoraire_EtLesVuesChangentLeCalendrier()
	{
		Demarrer(Aide.ProjetVide("Automate"));
		NouvelleJourneeType("Ouvré");

		// A double click on the list's inner control shows the selected day type in the day view,
		// dated by its Id.
		Aide.Appeler(liste.Controls[1], "OnDoubleClick", EventArgs.Empty);

		Assert.Equal(CalendarStyle.Day, calendrier.Style);
		Assert.Equal(liste.Selected.Id, calendrier.Date);
		Assert.Equal("Ouvré", calendrier.TitreJT);
		Menu(2, 1).PerformClick();
		Assert.Equal(CalendarStyle.Week, calendrier.Style);
		Assert.Equal("", calendrier.TitreJT);
		Menu(2, 2).PerformClick();
		Assert.Equal(CalendarStyle.Month, calendrier.Style);
	}

	[Fact]
	public void ChangerDeLangue_TraduitLaFenetreEtLesCommandes()
	{
		Demarrer(Aide.ProjetVide("Automate"));

		Menu(3).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Francais").PerformClick();

		Assert.Equal("Fichier", Menu(0).Text);
		Assert.Equal("Journées types", liste.Title);
		Assert.Equal("Répertoire", arbre.Nodes[0].Text);
	}

	[Fact]
	public void FermerUnProjetModifie_DemandeDEnregistrer_EtAnnulerGardeLaFenetre()
	{
		Demarrer(Aide.ProjetVide("Automate"));
		NouvelleJourneeType("Ouvré");

		// Dismissing the save prompt, whose title is empty, keeps the window; answering No lets it
		// close and be disposed.
		string titres = Aide.Fermer(() => fenetre.Close());
		Assert.Equal(";", titres);
		Assert.False(fenetre.IsDisposed);

		Aide.Repondre(() => fenetre.Close(), DialogResult.No);
		Assert.True(fenetre.IsDisposed);
	}
}
