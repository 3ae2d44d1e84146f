/*
 * Checks that a click in the second row of a two-item list moves the selection from A to B with
 * one change event, and that a double click is reported once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;
using ListView = MonoCalendar.ListView.ListView;
using ListViewItem = MonoCalendar.ListView.ListViewItem;

public class ListViewTests
{
	private ListView liste;
	private Control contenu;
	private ListViewItem a, b;
	/// <summary>
	/// Row height used to aim the click: the Tahoma 8 font height plus 4 pixels, so y =
	/// hauteurLigne + 2 falls inside the second row.
	/// </summary>
	private int hauteurLigne = new Font("Tahoma", 8).Height + 4;

	public ListViewTests()
	{
		liste = new ListView();
		liste.SetBounds(0, 0, 150, 200);
		contenu = liste.Controls[1];
		a = new ListViewItem();
		a.Text = "A";
		a.Color = Color.Red;
		b = new ListViewItem();
		b.Text = "B";
		liste.Items.Add(a);
		liste.Items.Add(b);
		liste.UpdateList();
	}

	[Fact]
	public void UnClicSelectionneLaLigne_EtUnDoubleClicLeSignale()
	{
		int changements = 0, doubles = 0;
		liste.OnSelectedChanged += delegate { changements++; };
		liste.OnListMouseDoubleClick += delegate { doubles++; };
		Assert.Same(a, liste.Selected);

		Aide.Clic(contenu, 30, hauteurLigne + 2, 1);
		Aide.Appeler(contenu, "OnDoubleClick", EventArgs.Empty);

		Assert.Same(b, liste.Selected);
		Assert.Equal(1, changements);
		Assert.Equal(1, doubles);
	}
}
