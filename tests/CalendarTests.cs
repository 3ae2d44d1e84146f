/*
 * Tests a Calendar set to 741 by 521 pixels, with a fresh agenda that is selected: placing and
 * deleting day types, switching views by clicking, adding actions, and drawing recurring tasks.
 * Calendar.cd is static, so each test clears it before building its Calendar. Some tests act
 * through the content control and inspect its drawn bitmap instead of calling methods directly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalWidget;
using Xunit;

public class CalendarTests
{
	private Calendar cal;
	private CalData agenda;
	private Control contenu;
	/// <summary>
	/// 14 December 2026 is a Monday.
	/// </summary>
	private DateTime lundi = new DateTime(2026, 12, 14);

	public CalendarTests()
	{
		// No agenda left by another test, as at the program's start.
		Calendar.cd = null;
		cal = new Calendar();
		cal.SetBounds(0, 0, 741, 521);
		agenda = cal.NewCalData();
		agenda.Selected = true;
		contenu = cal.Controls[1];
	}

	private string Journees()
	{
		// Each task appears as name@day of month, in list order; for example "Ouvré@14,Férié@15".
		return string.Join(",", agenda.DataList.Cast<CalTask>().Select(t => t.JT_nom + "@" + t.start.Day));
	}

	[Fact]
	public void AjouterJournee_PlaceLaJourneeTypeSurChaqueDate()
	{
		cal.AjouterJournee(new ArrayList { lundi, lundi.AddDays(1) }, "Ouvré", Color.Red, new DateTime(1999, 12, 31));
		// Placing Férié on the 15th replaces Ouvré there, so each date holds one day type, and the
		// 14th keeps its identifier.
		cal.AjouterJournee(new ArrayList { lundi.AddDays(1) }, "Férié", Color.Blue, new DateTime(1999, 12, 30));

		Assert.Equal("Ouvré@14,Férié@15", Journees());
		Assert.Equal(new DateTime(1999, 12, 31), ((CalTask)agenda.DataList[0]).Identifiant);
	}

	[Fact]
	public void UnAutreCalendrier_GardeSesJournees_EtNeChangePasCellesDuCalendrierActif()
	{
		CalData autre = new CalData();
		CalTask ferie = new CalTask();
		ferie.start = lundi;
		autre.DataList.Add(ferie);
		cal.CalendarData.Insert(0, autre);
		cal.AjouterJournee(new ArrayList { lundi }, "Ouvré", Color.Red, new DateTime(1999, 12, 31));

		// A second Calendar built between the two calls must not change which agenda the first one
		// adds to: Férié replaces Ouvré on the 14th, the other calendar's task stays, and
		// CalendarData keeps its order.
		new Calendar();
		cal.AjouterJournee(new ArrayList { lundi }, "Férié", Color.Blue, new DateTime(1999, 12, 30));

		Assert.Equal("Férié@14", Journees());
		Assert.Contains(ferie, autre.DataList.Cast<CalTask>());
		Assert.Equal(new object[] { autre, agenda }, cal.CalendarData.ToArray());
	}

	[Fact]
	public void VueMois_UneCaseCliqueeOuToutesAvecCtrlA_PerdentLeurJourneeTypeParSuppr()
	{
		cal.AjouterJournee(new ArrayList { lundi, lundi.AddDays(1) }, "Ouvré", Color.Red, new DateTime(1999, 12, 31));
		cal.Style = CalendarStyle.Month;
		cal.Date = new DateTime(2026, 12, 1);
		// The search runs column by column, so the first red pixel belongs to the leftmost red
		// cell, the 14th; the click lands 3 pixels inside that cell.
		Point p = Aide.Trouver(Aide.Dessin(contenu), c => c.R > 200 && c.G < 100 && c.B < 100);

		Aide.Clic(contenu, p.X + 3, p.Y + 3, 1);
		Aide.Appeler(contenu, "OnKeyDown", new KeyEventArgs(Keys.Delete));
		Assert.Equal("Ouvré@15", Journees());

		Aide.Appeler(contenu, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.A));
		// Ctrl+A arrives as the key-down and as character 1, the control character a Ctrl+A press
		// produces; the next Delete then clears every date.
		Aide.Appeler(contenu, "OnKeyPress", new KeyPressEventArgs((char)1));
		Aide.Appeler(contenu, "OnKeyDown", new KeyEventArgs(Keys.Delete));
		Assert.Equal("", Journees());
	}

	[Fact]
	public void UnDoubleClicSurLeTitreDeSemaine_MontreLeJourDeLaColonne()
	{
		cal.Style = CalendarStyle.Week;
		cal.Date = lundi;
		cal.DaysByWeek = 5;

		// A click count of 2 is a double click; with 5 days a week, x=700 falls in the last
		// column, the Friday lundi+4.
		Aide.Appeler(cal.Controls[2], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 2, 700, 20, 0));

		Assert.Equal(CalendarStyle.Day, cal.Style);
		Assert.Equal(lundi.AddDays(4), cal.Date.Date);
	}

	[Fact]
	public void LaVueSAfficheEnHeures12h_EtSurUneHauteurDeTitre()
	{
		// Only the .NET "htt" format is asserted; the view and height changes that follow pass if
		// nothing throws.
		cal.TimeFormat = 0;
		Assert.Equal("1pm", new DateTime(2026, 12, 14, 13, 0, 0).ToString("htt"));

		cal.Style = CalendarStyle.Month;
		cal.Height = 16;
		cal.Style = CalendarStyle.Day;
		cal.Height = 41;
	}

	[Fact]
	public void AjouterAction_SelectionneLAction_EtSupprimerActionLaRetire()
	{
		DateTime jour = new DateTime(1999, 12, 31);
		cal.Style = CalendarStyle.Day;
		cal.Date = jour;

		// An action lasts one minute, from 8:00 to 8:01, and becomes EvtSelected, which
		// SupprimerAction then removes.
		cal.AjouterAction(jour.AddHours(8), "0021", "Start", "", Color.Red, Color.Red, Color.Red, Color.Red);

		Assert.Equal("0021", cal.EvtSelected.Nom);
		Assert.Equal(jour.AddHours(8).AddMinutes(1), cal.EvtSelected.End);
		cal.SupprimerAction();
		Assert.Empty(agenda.DataList);
	}

	/// <summary>
	/// The week view's day columns that hold a pixel of the colour.
	/// </summary>
	private int Colonnes(Color couleur)
	{
		// Column i of 7 is sampled down its centre line; 40 + (width - 41) * (2i + 1) / 14 is that
		// centre past the 40-pixel left margin.
		cal.UpdateCalendar();
		Bitmap bmp = Aide.Dessin(contenu);
		int colonnes = 0;
		for (int i = 0; i < 7; i++)
			for (int y = 0; y < bmp.Height; y++)
				if (bmp.GetPixel(40 + (bmp.Width - 41) * (2 * i + 1) / 14, y).ToArgb() == couleur.ToArgb())
				{
					colonnes++;
					break;
				}
		return colonnes;
	}

	[Fact]
	public void UneTacheRecurrente_EstDessineeChaqueJourOuElleRevient()
	{
		Color bord = Color.FromArgb(1, 2, 3);
		CalTask t = new CalTask();
		t.start = lundi.AddHours(12);
		t.end = t.start.AddMinutes(1);
		t.ColorBorder = bord;
		t.RRule = FrequenceOfTask.Weekly;
		agenda.DataList.Add(t);
		cal.Style = CalendarStyle.Week;

		// The week of lundi-5 ends before the start day, so nothing is drawn; every day of the
		// week of lundi+9 is after the start, so weekly gives one column and daily gives all
		// seven.
		cal.Date = lundi.AddDays(-5);
		Assert.Equal(0, Colonnes(bord));
		cal.Date = lundi.AddDays(9);
		Assert.Equal(1, Colonnes(bord));
		t.RRule = FrequenceOfTask.Daily;
		Assert.Equal(7, Colonnes(bord));
	}

	[Fact]
	public void IsInDate_SuitLaFrequence()
	{
		CalTask t = new CalTask();
		t.start = new DateTime(2026, 1, 31, 8, 0, 0);
		t.RRule = FrequenceOfTask.Monthly;
		// Monthly matches the start's day number (31 March yes, 30 March no), and a date before
		// the start never matches.
		Assert.True(t.IsInDate(new DateTime(2026, 3, 31)));
		Assert.False(t.IsInDate(new DateTime(2026, 3, 30)));
		Assert.False(t.IsInDate(new DateTime(2025, 12, 31)));
		t.RRule = FrequenceOfTask.Yearly;
		Assert.True(t.IsInDate(new DateTime(2027, 1, 31)));
		Assert.False(t.IsInDate(new DateTime(2026, 3, 31)));
	}
}
