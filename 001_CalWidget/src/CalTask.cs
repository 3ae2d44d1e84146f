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
		public Color ColorBorder;
		public Color ColorBgUnselected;
		public Color ColorBgSelectedLeft;
		public Color ColorBgSelectedRight;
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
