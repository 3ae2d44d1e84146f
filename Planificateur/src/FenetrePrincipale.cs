/*
 * Builds the main window from a Calendar, a MonthCalendar, a list of day types and a tree of
 * device commands, and wires their events to each other and to the static project state in
 * fichier_sortie, whose modifie flag records unsaved edits. Menu items start with empty text and
 * are stored in textes with a language key, so Traduire can label them again after each language
 * change. Creating or opening a project clears the device's command values first, then Recharger
 * refills the list and the tree and repaints both calendars. A day type is shown as the Calendar's
 * day view of its own date idJour, titled through TitreJT, and any move by date or view clears
 * that title.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CalWidget;
using FileDescCommandes;
using FileOut;
using Languages;
using MonoCalendar.MonthCalendar;
using ListView = MonoCalendar.ListView.ListView;
using ListViewItem = MonoCalendar.ListView.ListViewItem;
using MonthCalendar = MonoCalendar.MonthCalendar.MonthCalendar;

namespace Planificateur
{
	/// <summary>
	/// Main window: creates the parts and hands each one's events on to the others.
	/// </summary>
	public class FenetrePrincipale : Form
	{
		private Calendar calendrier;
		/// <summary>
		/// The current agenda, which fichier_sortie reads and writes.
		/// </summary>
		private CalData agenda;
		private MonthCalendar mois;
		private ListView listeJT;
		private TreeView arbre;
		/// <summary>
		/// Each menu item with the key of its text.
		/// </summary>
		private Hashtable textes = new Hashtable();

		public FenetrePrincipale()
		{
			ClientSize = new Size(1000, 700);

			// The Calendar first: the MonthCalendar paints from its agenda.
			calendrier = new Calendar();
			calendrier.Dock = DockStyle.Fill;
			// SupprimerJourneeType scans this agenda's DataList directly, so it must be the agenda
			// the Calendar adds day types and actions to.
			agenda = calendrier.NewCalData();
			agenda.Selected = true;
			// A dragged event is drawn half transparent.
			calendrier.Alpha = 128;
			mois = new MonthCalendar();
			mois.Dock = DockStyle.Top;
			mois.Height = 330;
			mois.AllowDrop = true;
			// Both calendars start their weeks on the same day, so a week in the month grid lines
			// up with the Calendar's week view.
			mois.FirstDayOfWeek = calendrier.FirstDayOfWeek;
			listeJT = new ListView();
			listeJT.Dock = DockStyle.Top;
			listeJT.Height = 160;
			arbre = new TreeView();
			arbre.Dock = DockStyle.Fill;
			Panel gauche = new Panel();
			gauche.Dock = DockStyle.Left;
			gauche.Width = 220;
			// Docking runs from the last control added to the first, so mois is docked to the top,
			// listeJT goes below it, and arbre fills what is left of the 220-pixel panel.
			gauche.Controls.AddRange(new Control[] { arbre, listeJT, mois });
			MenuStrip menu = new MenuStrip();
			// The same rule docks the menu first, then the left panel, and the Calendar fills the
			// remaining area.
			Controls.AddRange(new Control[] { calendrier, gauche, menu });
			MainMenuStrip = menu;

			ToolStripMenuItem fichier = AjouterMenu(menu.Items, "fichier", null);
			ToolStripMenuItem nouveau = AjouterMenu(fichier.DropDownItems, "nouveau", null);
			// Each device name becomes a submenu item, and Nouveau reads the device back from that
			// item's text.
			foreach (string materiel in fichier_description_commandes.GetMateriels())
				nouveau.DropDownItems.Add(materiel, null, new EventHandler(Nouveau));
			AjouterMenu(fichier.DropDownItems, "ouvrir", new EventHandler(Ouvrir));
			AjouterMenu(fichier.DropDownItems, "enregistrer", delegate { fichier_sortie.EnregistrerProjet(false); });
			// modifie is reset here only when EnregistrerProjetSous returns true, so a cancelled
			// save-as leaves the project marked as changed.
			AjouterMenu(fichier.DropDownItems, "enregistrer_sous", delegate { if (fichier_sortie.EnregistrerProjetSous()) fichier_sortie.modifie = false; });
			AjouterMenu(fichier.DropDownItems, "quitter", delegate { Close(); });
			ToolStripMenuItem journees = AjouterMenu(menu.Items, "journees_type", null);
			AjouterMenu(journees.DropDownItems, "nouvelle", new EventHandler(NouvelleJourneeType));
			// Renaming ends in JourneeTypeNommee through listeJT.OnAfterLabelEdit, like naming a
			// new type does.
			AjouterMenu(journees.DropDownItems, "renommer", delegate { if (listeJT.Selected != null) listeJT.EditLabel(); });
			AjouterMenu(journees.DropDownItems, "supprimer", delegate { SupprimerJourneeType(); });
			ToolStripMenuItem affichage = AjouterMenu(menu.Items, "affichage", null);
			AjouterMenu(affichage.DropDownItems, "jour", delegate { Vue(CalendarStyle.Day); });
			AjouterMenu(affichage.DropDownItems, "semaine", delegate { Vue(CalendarStyle.Week); });
			AjouterMenu(affichage.DropDownItems, "mois", delegate { Vue(CalendarStyle.Month); });
			AjouterMenu(affichage.DropDownItems, "zoom_plus", delegate { calendrier.ZoomPlusMois(); });
			AjouterMenu(affichage.DropDownItems, "zoom_moins", delegate { calendrier.ZoomMoinsMois(); });
			ToolStripMenuItem langue = AjouterMenu(menu.Items, "langue", null);
			// Language items are not put in textes, so they keep the names that ChangerLangue
			// passes back to cs_langue.
			foreach (string nom in cs_langue.GetLanguesDispo())
				langue.DropDownItems.Add(nom, null, new EventHandler(ChangerLangue));

			// Picking a date leaves any day type's schedule, so its title is cleared before the
			// Calendar moves to that date.
			mois.DateChanged += delegate { calendrier.TitreJT = ""; calendrier.Date = mois.Date; };
			mois.JourneeTypeAjout += new MonthCalendar.AjoutParDropEventHandler(MoisJourneeTypeAjout);
			calendrier.DateChanged += delegate { mois.UpdateCalendar(); };
			calendrier.ChoixJourneeType += new EventHandler(CalendrierChoixJourneeType);
			calendrier.CalendarChanged += new EventHandler(Modification);
			// Drops and the Delete key act inside the Calendar's content.
			foreach (Control c in calendrier.Controls)
			{
				// Modification also runs on every key pressed in the content, so any key, not only
				// Delete, marks the project as changed.
				c.DragDrop += new DragEventHandler(Modification);
				c.KeyDown += new KeyEventHandler(Modification);
			}
			// A double click with nothing selected does nothing; otherwise the selected type's
			// name and Id (its idJour) open its schedule.
			listeJT.OnListMouseDoubleClick += delegate { if (listeJT.Selected != null) AfficherJourneeType(listeJT.Selected.Text, listeJT.Selected.Id); };
			listeJT.OnAfterLabelEdit += new MonoCalendar.ListView.ItemHandler(JourneeTypeNommee);
			listeJT.KeyDown += delegate(object o, KeyEventArgs e) { if (e.KeyCode == Keys.Delete) SupprimerJourneeType(); };
			arbre.ItemDrag += new ItemDragEventHandler(ArbreItemDrag);
			FormClosing += new FormClosingEventHandler(FenetreClosing);

			// These assignments come after all handlers are attached, and Traduire runs last to
			// give the empty menu texts their first labels.
			calendrier.Style = CalendarStyle.Month;
			calendrier.Date = DateTime.Today;
			mois.Date = DateTime.Today;
			Traduire();
		}

		private ToolStripMenuItem AjouterMenu(ToolStripItemCollection parent, string cle, EventHandler clic)
		{
			// The text stays empty until Traduire looks up cle in the current language.
			ToolStripMenuItem item = new ToolStripMenuItem("", null, clic);
			textes[item] = cle;
			parent.Add(item);
			return item;
		}

		/// <summary>
		/// Typed on EventArgs, this one method can be attached as an EventHandler, a
		/// DragEventHandler or a KeyEventHandler, since their argument types derive from EventArgs.
		/// </summary>
		private void Modification(object sender, EventArgs e)
		{
			fichier_sortie.modifie = true;
		}

		/// <summary>
		/// Every string of the window, the Calendar's among them, in the current language.
		/// </summary>
		private void Traduire()
		{
			Text = cs_langue.GetString("titre");
			listeJT.Title = cs_langue.GetString("journees_type");
			foreach (DictionaryEntry item in textes)
				((ToolStripItem)item.Key).Text = cs_langue.GetString(item.Value.ToString());
			// The Calendar keeps its own strings and receives these five keys through Translate,
			// each with its text in the current language.
			foreach (string cle in new string[] { "NewEvent", "DateFormatShort", "DateFormatNormal", "DateFormatLong", "DateFormatLong2" })
				calendrier.Translate(cle, cs_langue.GetString(cle));
		}

		private void ChangerLangue(object sender, EventArgs e)
		{
			// The sender's text is a language name exactly as GetLanguesDispo listed it.
			cs_langue.ChangementLangue(((ToolStripItem)sender).Text);
			Traduire();
			// The command tree is rebuilt so that its labels are read again after the change.
			RemplirArbre();
		}

		private void Rafraichir()
		{
			calendrier.Rafraichir();
			mois.UpdateCalendar();
		}

		private void RemplirListe()
		{
			listeJT.Items.Clear();
			// Each row's Id is the day type's idJour, the key used later to find its dates and its
			// planned actions.
			foreach (journee_type jt in fichier_sortie.col_journees_type)
			{
				ListViewItem item = new ListViewItem();
				item.Text = jt.nom;
				item.Color = jt.couleur;
				item.Id = jt.idJour;
				listeJT.Items.Add(item);
			}
			listeJT.UpdateList();
		}

		/// <summary>
		/// The device's commands, each with the values it can be planned with.
		/// </summary>
		private void RemplirArbre()
		{
			arbre.Nodes.Clear();
			foreach (fichier_description_commandes.CommandesParMateriel commande in fichier_description_commandes.GetCommandes())
			{
				TreeNode noeud = arbre.Nodes.Add(commande.Valeur);
				noeud.Tag = commande.Cle;
				foreach (fichier_description_commandes.ValeursPourAction valeur in fichier_description_commandes.GetValeurs(commande.Cle))
					noeud.Nodes.Add(valeur.Valeur).Tag = valeur.Cle;
			}
		}

		private void Recharger()
		{
			// The list and the tree come before Rafraichir, so both calendars are repainted
			// against the data just loaded.
			RemplirListe();
			RemplirArbre();
			Rafraichir();
		}

		private void Nouveau(object sender, EventArgs e)
		{
			string materiel = ((ToolStripItem)sender).Text;
			// The project, the agenda and the previous device's values are all cleared before the
			// new device's commands are listed into a clean state.
			fichier_sortie.EffacerFichier();
			agenda.DataList.Clear();
			fichier_description_commandes.EffacerValeurs();
			fichier_description_commandes.ListeCommandes(materiel);
			fichier_sortie.SetHeader("materiel", materiel);
			// The next save asks for a file name.
			fichier_sortie.nom = "";
			Recharger();
		}

		private void Ouvrir(object sender, EventArgs e)
		{
			OpenFileDialog choix = new OpenFileDialog();
			choix.Filter = "tm2 files (*.tm2)|*.tm2";
			if (choix.ShowDialog() == DialogResult.OK)
				Ouvrir(choix.FileName);
		}

		public void Ouvrir(string chemin)
		{
			// ListeCommandes throws on the colours of a device already loaded.
			fichier_description_commandes.EffacerValeurs();
			// Charger fills the project from the file; Recharger then shows it.
			fichier_sortie.Charger(chemin);
			Recharger();
		}

		private void FenetreClosing(object sender, FormClosingEventArgs e)
		{
			// Closing with unsaved changes goes through EnregistrerProjet(true); a false result
			// cancels the close and keeps the window open.
			if (fichier_sortie.modifie && !fichier_sortie.EnregistrerProjet(true))
				e.Cancel = true;
		}

		private void Vue(CalendarStyle style)
		{
			// The view stops being a day type's schedule, just as it does when the date changes.
			calendrier.TitreJT = "";
			calendrier.Style = style;
		}

		/// <summary>
		/// The schedule of a day type: the day view of its own day, titled with its name.
		/// </summary>
		private void AfficherJourneeType(string nom, DateTime idJour)
		{
			// idJour is the day type's own date, and its actions are placed on that date, so the
			// day view of it lists the type's schedule.
			calendrier.Style = CalendarStyle.Day;
			calendrier.Date = idJour;
			calendrier.TitreJT = nom;
		}

		private void CalendrierChoixJourneeType(object sender, EventArgs e)
		{
			// A null result, when no day type has the current name, leaves the view as it is.
			journee_type jt = fichier_sortie.GetJourneeTypeInfos(calendrier.NomCurrentJT);
			if (jt != null)
				AfficherJourneeType(jt.nom, jt.idJour);
		}

		private void MoisJourneeTypeAjout(object sender, AddJTEventArgs e)
		{
			// A drop on the month grid places the day type on exactly one date, passed as a
			// one-element list.
			calendrier.AjouterJournee(new ArrayList(new DateTime[] { e.date }), e.nom, e.couleur, e.Id);
			fichier_sortie.modifie = true;
			Rafraichir();
		}

		private void NouvelleJourneeType(object sender, EventArgs e)
		{
			ColorDialog couleur = new ColorDialog();
			// Cancelling the colour dialog creates nothing.
			if (couleur.ShowDialog() != DialogResult.OK)
				return;
			ListViewItem item = new ListViewItem();
			// The label of a day type not named yet, which AjouterJourneeType refuses.
			item.Text = "_new_";
			item.Color = couleur.Color;
			listeJT.Items.Add(item);
			listeJT.Selected = item;
			// Editing starts at once; the new row is saved or removed only when JourneeTypeNommee
			// handles the edited label.
			listeJT.EditLabel();
		}

		/// <summary>
		/// A new day type named, or one renamed. A refused name takes the new item away, or puts
		/// the old name back.
		/// </summary>
		private void JourneeTypeNommee(ListViewItem item)
		{
			journee_type jt = new journee_type();
			jt.nom = item.Text;
			jt.couleur = item.Color;
			jt.idJour = item.Id;
			// On success AjouterJourneeType gives jt its idJour, which is copied back so the row's
			// Id matches the saved type.
			if (fichier_sortie.AjouterJourneeType(jt))
			{
				item.Id = jt.idJour;
				fichier_sortie.modifie = true;
			}
			else
				RemplirListe();
			Rafraichir();
		}

		private void SupprimerJourneeType()
		{
			ListViewItem item = listeJT.Selected;
			if (item == null)
				return;
			fichier_sortie.SupprimerJourneeType(item.Id);
			// Its dates and its planned minutes go with it.
			foreach (CalTask tache in new ArrayList(agenda.DataList))
				if (tache.Identifiant == item.Id || tache.start.Date == item.Id)
					calendrier.SupprimerCalTask(tache);
			fichier_sortie.modifie = true;
			RemplirListe();
			Rafraichir();
		}

		/// <summary>
		/// Dragging a command's value: the action is registered in the project, then dropped as
		/// the Calendar's day view takes it.
		/// </summary>
		private void ArbreItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode valeur = (TreeNode)e.Item;
			if (valeur.Parent == null)
				return;
			// Tag is the value's code and the parent's Tag is its command's key; AjouterAction
			// registers the pair before the drag starts and returns the name stored under "nom".
			string code = valeur.Tag.ToString();
			string legende = fichier_description_commandes.RecupInfosAction(code)["legende"].ToString();
			fichier_description_commandes.CouleurType couleurs = fichier_description_commandes.GetCouleursType(code);
			Hashtable action = new Hashtable();
			action.Add("nom", fichier_sortie.AjouterAction(valeur.Parent.Tag.ToString(), code, "", legende));
			action.Add("legende", legende);
			action.Add("commentaires", "");
			action.Add("colorBorder", couleurs.colorBorder);
			action.Add("colorBgUnselected", couleurs.colorBgUnselected);
			action.Add("colorBgSelectedLeft", couleurs.colorBgSelectedLeft);
			action.Add("colorBgSelectedRight", couleurs.colorBgSelectedRight);
			// The keys and colour entries of this Hashtable are what the Calendar's day view reads
			// from a drop.
			DoDragDrop(action, DragDropEffects.Move);
		}
	}
}
