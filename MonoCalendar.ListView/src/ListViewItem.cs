/*
 * Holds one row's data: a check state, the color painted into its check box, its text, an
 * arbitrary Tag, and a DateTime Id that goes into drag data. The properties only store and return
 * their fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MonoCalendar.ListView
{
	public class ListViewItem
	{
		public bool Checked
		{
			get
			{
				return check;
			}
			set
			{
				check = value;
			}
		}

		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
			}
		}

		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public DateTime Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		private Color color;
		private bool check;
		private string text;
		private object tag;
		private DateTime id;
	}
}
