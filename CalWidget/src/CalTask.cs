using System;
using System.Drawing;

namespace CalWidget
{
	/// <summary>
	/// One task of a calendar: a day type placed on a date, or an action at a minute.
	/// </summary>
	public class CalTask
	{
		public DateTime start;
		public DateTime end;
		public string Summary;
		public string Nom;
		public string Legende;
		public string Commentaire;
		public string JT_nom;
		public string Tag;
		public Color Couleur;
		/// <summary>
		/// An event made with no colours of its own is drawn in blue, its text readable.
		/// </summary>
		public Color ColorBorder=Color.FromArgb(0x00, 0x51, 0xD4);
		public Color ColorBgUnselected=Color.FromArgb(0xC8, 0x8D, 0xB5, 0xF2);
		public Color ColorBgSelectedLeft=Color.FromArgb(0x5A, 0x95, 0xF5);
		public Color ColorBgSelectedRight=Color.FromArgb(0xB4, 0xCF, 0xFA);
		public DateTime Identifiant;
		/// <summary>
		/// null for a single event.
		/// </summary>
		public FrequenceOfTask? RRule;

		public DateTime Start
		{
			set
			{
				start=value;
			}
			get
			{
				return start;
			}
		}

		public DateTime End
		{
			set
			{
				end=value;
			}
			get
			{
				return end;
			}
		}

		/// <summary>
		/// True when the recurring task occurs on dt's day, from its start day on.
		/// </summary>
		public bool IsInDate(DateTime dt)
		{
			if(dt.Date<start.Date)return false;
			switch(RRule)
			{
				case FrequenceOfTask.Daily:
					return true;
				case FrequenceOfTask.Weekly:
					return dt.DayOfWeek==start.DayOfWeek;
				case FrequenceOfTask.Monthly:
					return dt.Day==start.Day;
				case FrequenceOfTask.Yearly:
					return dt.Day==start.Day && dt.Month==start.Month;
			}
			return false;
		}
	}
}
