/*
 * Checks two inline editors, the Calendar day view's editor for a new event's text and the
 * ListView's label editor. In both, Enter commits the typed text and Escape hides the editor while
 * keeping the old text.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalWidget;
using Xunit;
using ListView = MonoCalendar.ListView.ListView;
using ListViewItem = MonoCalendar.ListView.ListViewItem;

public class EditeursTests
{
	/// <summary>
	/// Types the text in the editor, then the key that ends the edit.
	/// </summary>
	private static void Taper(Control editeur, string texte, Keys touche)
	{
		editeur.Text = texte;
		Aide.Appeler(editeur, "OnKeyDown", new KeyEventArgs(touche));
		// Keys.Enter and Keys.Escape have the values 13 and 27, the same as the characters these
		// keys produce, so the cast gives the matching key press.
		Aide.Appeler(editeur, "OnKeyPress", new KeyPressEventArgs((char)touche));
	}

	[Fact]
	public void Calendar_UnDoubleClicSurUneHeureVide_CreeUnEvenementEtEditeSonTexte()
	{
		// No agenda left by another test, as at the program's start.
		Calendar.cd = null;
		Calendar cal = new Calendar();
		cal.SetBounds(0, 0, 600, 521);
		CalData agenda = cal.NewCalData();
		agenda.Selected = true;
		cal.Style = CalendarStyle.Day;
		cal.Date = new DateTime(1999, 12, 31);
		cal.Translate("NewEvent", "Nouvel événement");
		Control contenu = cal.Controls[1], editeur = contenu.Controls[0];

		// On the hours' column, outside the grid: no hour for an event.
		Aide.Clic(contenu, 10, 240, 2);
		Assert.Empty(agenda.DataList);
		// A single click followed by a double click on an empty hour creates one event, titled
		// with the translated "NewEvent" text, and opens the editor on it.
		Aide.Clic(contenu, 200, 240, 1);
		Aide.Clic(contenu, 200, 240, 2);

		CalTask tache = agenda.DataList.Cast<CalTask>().Single();
		Assert.Equal("Nouvel événement", tache.Summary);
		Assert.True(editeur.Visible);
		Assert.Equal("Nouvel événement", editeur.Text);
		Taper(editeur, "Réunion", Keys.Enter);
		Assert.False(editeur.Visible);
		Assert.Equal("Réunion", tache.Summary);

		// 245 lies inside the event just created, so a double click there edits its text,
		// "Réunion", instead of creating another event.
		Aide.Clic(contenu, 200, 245, 1);
		Aide.Clic(contenu, 200, 245, 2);
		Assert.Equal("Réunion", editeur.Text);
		Taper(editeur, "Autre", Keys.Escape);
		Assert.False(editeur.Visible);
		Assert.Equal("Réunion", tache.Summary);
	}

	[Fact]
	public void ListView_EditLabel_ChangeLeTexteParEntree_EtLeGardeParEchap()
	{
		ListView liste = new ListView();
		liste.SetBounds(0, 0, 150, 200);
		ListViewItem item = new ListViewItem();
		item.Text = "_new_";
		liste.Items.Add(item);
		liste.UpdateList();
		ListViewItem edite = null;
		liste.OnAfterLabelEdit += delegate(ListViewItem i) { edite = i; };
		// The label editor is the first child of the list's second control.
		Control editeur = liste.Controls[1].Controls[0];

		liste.EditLabel();
		Taper(editeur, "Ouvré", Keys.Enter);
		// Enter raises OnAfterLabelEdit with the edited item and stores the new text; the second
		// edit, ended by Escape, keeps "Ouvré".
		Assert.Same(item, edite);
		Assert.Equal("Ouvré", item.Text);

		liste.EditLabel();
		Taper(editeur, "Férié", Keys.Escape);
		Assert.Equal("Ouvré", item.Text);
		Assert.False(editeur.Visible);
	}
}
