/*
 * Tests the month view against a fresh output file and agenda: a dropped day type is announced
 * with its date, name, colour and id, a day with a day type is painted in that colour, and the
 * previous, next and today buttons change the month. The constructor resets shared state, builds a
 * Calendar with one selected data set, then a 210 by 400 month view whose weeks start on Monday,
 * showing December 2026. Case turns a date into the point where the tests click or read a pixel.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using CalWidget;
using FileOut;
using Languages;
using MonoCalendar.MonthCalendar;
using Xunit;
using MonthCalendar = MonoCalendar.MonthCalendar.MonthCalendar;

public class MonthCalendarTests
{
	private MonthCalendar mois;
	private Calendar cal;
	private DateTime decembre = new DateTime(2026, 12, 1);

	public MonthCalendarTests()
	{
		// Both objects are created only for what their constructors set up; the output file is
		// then used through its static members.
		new cs_langue("");
		new fichier_sortie();
		fichier_sortie.EffacerFichier();
		// No agenda left by another test, as at the program's start.
		Calendar.cd = null;
		cal = new Calendar();
		cal.NewCalData().Selected = true;
		mois = new MonthCalendar();
		mois.SetBounds(0, 0, 210, 400);
		mois.FirstDayOfWeek = 1;
		mois.Date = decembre;
	}

	/// <summary>
	/// Where a day of the first month shown is drawn, weeks starting on Monday.
	/// </summary>
	private Point Case(DateTime jour)
	{
		// Index of the day's cell: Monday-based weekday of the month's first day plus the day
		// minus one. December 2026 starts on a Tuesday, so 10 December gives 1 + 9 = 10, column 3,
		// row 1, and with width 210 the point is x = 196 * 4 / 7 - 9 = 103, y = 23 + 15 + 19 + 18
		// + 2 = 77.
		int index = ((int)new DateTime(jour.Year, jour.Month, 1).DayOfWeek + 6) % 7 + jour.Day - 1;
		return new Point((mois.Width - 14) * (index % 7 + 1) / 7 - 9, 23 + 15 + 19 + 18 * (index / 7) + 2);
	}

	[Fact]
	public void UnDepotSurUneDate_DemandeLAjoutDeLaJourneeType_EtUnClicChangeLaDate()
	{
		AddJTEventArgs recu = null;
		int changements = 0;
		mois.JourneeTypeAjout += delegate(object o, AddJTEventArgs e) { recu = e; };
		mois.DateChanged += delegate { changements++; };
		Hashtable ht = new Hashtable();
		ht.Add("nom", "Ouvré");
		ht.Add("couleur", Color.Red);
		ht.Add("identifiant", new DateTime(1999, 12, 31));
		// DragEventArgs carries screen coordinates, so the cell point is converted before the
		// drop.
		Point ecran = mois.PointToScreen(Case(decembre.AddDays(9)));

		Aide.Appeler(mois, "OnDragDrop", new DragEventArgs(new DataObject(ht), 0, ecran.X, ecran.Y, DragDropEffects.All, DragDropEffects.Move));
		Aide.Clic(mois, Case(decembre.AddDays(14)).X, Case(decembre.AddDays(14)).Y, 1);

		Assert.Equal(decembre.AddDays(9), recu.date);
		Assert.Equal("Ouvré", recu.nom);
		Assert.Equal(Color.Red, recu.couleur);
		Assert.Equal(new DateTime(1999, 12, 31), recu.Id);
		Assert.Equal(decembre.AddDays(14), mois.Date);
		// The drop and the click together raise DateChanged twice.
		Assert.Equal(2, changements);
	}

	[Fact]
	public void UneDateAvecJourneeType_PrendSaCouleur()
	{
		journee_type jt = new journee_type();
		jt.nom = "Ouvré";
		jt.couleur = Color.FromArgb(10, 120, 30);
		fichier_sortie.AjouterJourneeType(jt);
		cal.AjouterJournee(new ArrayList { decembre.AddDays(9) }, jt.nom, jt.couleur, jt.idJour);

		mois.UpdateCalendar();

		Assert.Equal(jt.couleur.ToArgb(), Aide.Dessin(mois).GetPixel(Case(decembre.AddDays(9)).X, Case(decembre.AddDays(9)).Y).ToArgb());
	}

	[Fact]
	public void SansDateDonnee_MontreLeMoisDAujourdhui_EtLeBoutonPrecedentRecule()
	{
		mois = new MonthCalendar();
		mois.SetBounds(0, 0, 210, 400);
		mois.FirstDayOfWeek = 1;
		DateTime precedent = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);

		Aide.Clic(mois.Controls[2], 5, 5, 1);
		Aide.Clic(mois, Case(precedent).X, Case(precedent).Y, 1);

		Assert.Equal(precedent, mois.Date);
	}

	[Fact]
	public void LesBoutons_ChangentDeMoisEtRamenentAujourdhui()
	{
		Control plus = mois.Controls[0], aujourdhui = mois.Controls[1], moins = mois.Controls[2];

		Aide.Clic(plus, 5, 5, 1);
		Aide.Clic(mois, Case(decembre.AddMonths(1)).X, Case(decembre.AddMonths(1)).Y, 1);
		Assert.Equal(decembre.AddMonths(1), mois.Date);
		Aide.Clic(moins, 5, 5, 1);
		Aide.Clic(moins, 5, 5, 1);
		Aide.Clic(mois, Case(decembre.AddMonths(-1)).X, Case(decembre.AddMonths(-1)).Y, 1);
		Assert.Equal(decembre.AddMonths(-1), mois.Date);
		Aide.Clic(aujourdhui, 5, 5, 1);
		Assert.Equal(DateTime.Today, mois.Date);
		Assert.Equal(305, mois.VisibleHeight);
	}
}
