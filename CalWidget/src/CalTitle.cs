/*
 * Draws the header strip above the calendar body into an off-screen bitmap and copies it onto the
 * window. It also turns a double-click on a week column into a switch to day view.
 * RecalculateDateLimits derives the displayed range from the CalContent's date, the style, the
 * first weekday and the days per week. Repaint2 then draws either a month caption or the week/day
 * column headers; the column x boundaries are kept in limitsh and reused for mouse hit testing.
 * Every property setter goes through UpdateCalendar, so dates are recomputed before painting. Date
 * calculation and week/day painting do nothing until DefineContent supplies the content.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

namespace CalWidget
{
	/// <summary>
	/// Summary description for CalTitle.
	/// </summary>
	internal class CalTitle : Control
	{
		/// <summary>
		/// Holds the last complete drawing; Repaint2 replaces it whenever its size no longer
		/// matches the client area.
		/// </summary>
		private Bitmap _offBmp;
		/// <summary>
		/// Start of the displayed range; the first column and the double-click hit test both count
		/// days from here.
		/// </summary>
		private DateTime firstDate;
		/// <summary>
		/// End of the displayed range, kept one second before the day after the last column (see
		/// RecalculateDateLimits).
		/// </summary>
		private DateTime lastDate;
		/// <summary>
		/// Compared with (int)DayOfWeek, where Sunday is 0 and Monday is 1, so the default 1 starts
		/// weeks on Monday; it is ignored when daysByWeek is 5.
		/// </summary>
		private uint firstDayOfWeek;
		private int daysByWeek;
		
		private CalContent cc;
		private CalendarStyle style;
		private int width;
		
		/// <summary>
		/// X positions of column borders: entry 0 is the left edge after a 40-pixel margin and
		/// entry col is the right edge, so eight entries cover up to seven columns.
		/// </summary>
		private int[] limitsh = new int[8];
		/// <summary>
		/// The pen and brush are shared and recoloured before each use; FontWidth draws with sb1 in
		/// whatever colour it currently holds.
		/// </summary>
		private Pen pen1;
		private SolidBrush sb1;
		private EventHandler StyleChangedEvent;
		/// <summary>
		/// The four format strings are set through Translate and chosen by NameDayType.
		/// </summary>
		private string dateFormatShort = "";
		private string dateFormatNormal = "";
		private string dateFormatLong = "";
		private string dateFormatLong2 = "";
		
		/// <summary>
		/// Drawn centred in every column header; PaintDays draws a single space instead when it is
		/// empty.
		/// </summary>
		public string Titre_jt = "";
		
		public void DefineContent(CalContent cc)
		{
			this.cc = cc;
		}
		
		/// <summary>
		/// Sets the right edge used for the last column, which can differ from the client width,
		/// and redraws at once.
		/// </summary>
		public void setWidth(int width){
			this.width=width;
			Repaint2();
		}
		
		/// <summary>
		/// Painting is fully custom and opaque into its own bitmap. ResizeRedraw is off because the
		/// Resize handler already rebuilds the bitmap. Defaults are seven columns starting Monday
		/// in week style.
		/// </summary>
		internal CalTitle()
		{
			this.sb1 = new SolidBrush(Color.Empty);
			this.pen1 = new Pen(Color.Empty);
			this.Resize += new EventHandler(this.CalTitleResize);
			this.Paint += new PaintEventHandler(this.CalTitlePaint);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			SetStyle(ControlStyles.Opaque, true);
			MouseDown +=new MouseEventHandler(this.CalTitleMouseDown);

			daysByWeek = 7;

			firstDayOfWeek = 1;
			style = CalendarStyle.Week;
		}
		
		/// <summary>
		/// Only a left double-click in week style acts. The loop picks the first column whose
		/// borders contain X, so a click exactly on a shared border selects the left column. It
		/// moves the content date to that column's day, switches both header and content to Day
		/// style, forces a date recalculation and raises StyleChanged.
		/// </summary>
		private void CalTitleMouseDown(object sender, MouseEventArgs e)
		{		
			if(e.Button == MouseButtons.Left)
			{
				if(e.Clicks==2 && style!=CalendarStyle.Month)
				{
					if(style==CalendarStyle.Week){
						for(int j=0;j<=6;j++)if (this.limitsh[j]<=e.X && this.limitsh[j+1]>=e.X){
							
							cc.Date=this.firstDate.AddDays(j);
							this.Style=CalendarStyle.Day;
							cc.Style=CalendarStyle.Day;
							this.UpdateCalendar(true);
							OnStyleChanged();
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Skips zero-sized areas. It disposes and reallocates the bitmap only on a size change,
		/// clears it to white, draws the style's header, then pushes the result to the screen
		/// through Paint2.
		/// </summary>
		private void Repaint2()
		{
			if (ClientRectangle.Width < 1 || ClientRectangle.Height < 1) return;
			if ((_offBmp==null) || (_offBmp.Height != ClientRectangle.Height || _offBmp.Width != ClientRectangle.Width))
			{
				if (_offBmp != null) _offBmp.Dispose();
				_offBmp = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
			}
			Graphics g = Graphics.FromImage(_offBmp);
			g.Clear(Color.White);
			if (style == CalendarStyle.Month) PaintStyleMonth(g);
			else PaintStyleWeek(g);
			g.Dispose();
			Paint2();
		}
		/// <summary>
		/// When the bitmap is missing or stale, Repaint2 rebuilds it and calls back here. Otherwise
		/// the bitmap is drawn straight onto the window handle, outside any Paint event.
		/// </summary>
		private void Paint2()
		{
			if ((_offBmp==null) || (_offBmp.Height != ClientRectangle.Height || _offBmp.Width != ClientRectangle.Width))
			{
				Repaint2();
				return;
			}
			if (ClientRectangle.Width < 1 || ClientRectangle.Height < 1) return;
			Graphics g = Graphics.FromHwnd(this.Handle);
			g.DrawImage(_offBmp, 0, 0);
			g.Dispose();
		}

		/// <summary>
		/// Expects _offBmp to already exist from an earlier Repaint2.
		/// </summary>
		private void CalTitlePaint(object sender, PaintEventArgs e)
		{
			e.Graphics.DrawImage(_offBmp, 0, 0);
		}

		private void CalTitleResize(object sender, EventArgs e)
		{
			this.Repaint2();
		}

		/// <summary>
		/// Draws one horizontal line per pixel row, blending linearly from color1 in the top row to
		/// color2 in the bottom row. For example, with height 8, row 0 has weight 7/7 (all color1)
		/// and row 7 has weight 0 (all color2). It divides by Height-1, so callers pass heights of
		/// 8 and 9.
		/// </summary>
		private void DrawFillVGradient(Graphics g_, Rectangle rect1, Color color1, Color color2)
		{
			int r1, g1, b1;
			for (int i=0;i<rect1.Height;i++) {
				r1 = color2.R + (rect1.Height - 1 - i)*(color1.R-color2.R)/(rect1.Height-1);
				g1 = color2.G + (rect1.Height - 1 - i)*(color1.G-color2.G)/(rect1.Height-1);
				b1 = color2.B + (rect1.Height - 1 - i)*(color1.B-color2.B)/(rect1.Height-1);
				pen1.Color = Color.FromArgb(255, r1, g1, b1);
				g_.DrawLine(pen1, rect1.Left, rect1.Top + i, rect1.Right-1, rect1.Top + i);
			}
		}

		#region String calculations
		
		/// <summary>
		/// Renders the text on a white bitmap two font heights wider than the target. It then scans
		/// columns from the right, every second pixel, sampling every third row, until a pixel
		/// whose red channel is below 255 appears. It returns the x left by the loop, so a result
		/// above width means the text overflows.
		/// </summary>
		private int FontWidth(Font font1, string text, int width)
		{
			int widthReal = width + font1.Height * 2;
			// Keeps the bitmap width positive when a very narrow column makes width plus two font
			// heights negative.
			if (widthReal < 0) widthReal = Math.Abs(widthReal);
			Bitmap bmp = new Bitmap(widthReal, font1.Height);
			Graphics g = Graphics.FromImage(bmp);
			g.Clear(Color.White);
			g.DrawString(text, font1, this.sb1, 0, 0);
			int x = widthReal - 1;
			for (bool found = false; x > 0 && !found; x -=2)
				{
					for (int y = 1; y < font1.Height; y += 3)
					{
						if (bmp.GetPixel(x, y).R != 255)
						{
							found = true;
							break;
						}
					}
				}
					g.Dispose();
			bmp.Dispose();
			return x;
		}
		
		/// <summary>
		/// Type 0 gives the day number only, types 1 to 3 give the short, normal and long formats,
		/// and any higher type gives the second long format.
		/// </summary>
		private string NameDayType(DateTime dt, int type)
		{
			switch (type)
			{
				case 0:		return dt.ToString("%d");

				case 1:		return dt.ToString(dateFormatShort);
				case 2:		return dt.ToString(dateFormatNormal);
				case 3: 	return dt.ToString(dateFormatLong);
				default:		return dt.ToString(dateFormatLong2);
			}
		}
		/// <summary>
		/// Starts at format index max and steps down until the rendered text fits width. It returns
		/// 0 when max is 0 or less, or when nothing above 0 fits. For example, with max 4, if types
		/// 4 and 3 overflow and type 2 fits, it returns 2.
		/// </summary>
		private int NameDayWidth(DateTime dt, int width, Font font1, int max)
		{
			if (max <= 0) return 0;
			int i = max;
			string s = NameDayType(dt, max);
			while (FontWidth(font1, s, width) > width)
			{
				i--;
				s = NameDayType(dt, i);
				if (i <= 0) return 0;
			}
			return i;
		}

		#endregion
		
		private void PaintDays(Graphics g) {
			Font fc = new Font("Tahoma", 8, FontStyle.Bold);
			StringFormat format2 = new StringFormat();
			format2.Alignment = StringAlignment.Center;
			this.sb1.Color = Color.FromArgb(255, 0, 0, 0);
			DateTime dt = this.firstDate;
			int i = 0;
			int cm = 4;
			// Runs once per displayed day; cm is carried from column to column as the next max, so
			// it can only stay the same or fall from 4.
			while (dt < this.lastDate)
			{
				cm = NameDayWidth(dt, this.limitsh[i + 1] - (this.limitsh[i] + 10), fc, cm);
				dt = dt.AddDays(1);
				i++;
			}
			dt = this.firstDate;
			i = 0;
			// For each column, draws two stacked gradients (rows 0–7 and 7–15), a line at y=15,
			// the right border, and a pale fill from y=16 to 5 pixels above the bottom. The header
			// text is centred on the column midpoint within the 16-pixel band.
			while (dt < this.lastDate) {
				Rectangle rctHeader = new Rectangle(this.limitsh[i] + 1, 0, this.limitsh[i + 1] - this.limitsh[i] - 1,
					8);
				this.DrawFillVGradient(g, rctHeader, Color.FromArgb(255, 208, 226, 245), Color.FromArgb(255, 104, 169, 234));
				rctHeader = new Rectangle(this.limitsh[i] + 1, 7, this.limitsh[i + 1] - this.limitsh[i] - 1,
					9);
				this.DrawFillVGradient(g, rctHeader, Color.FromArgb(255, 104, 169, 234), Color.FromArgb(255, 187, 252, 255));
				pen1.Color = Color.FromArgb(255, 102, 147, 192);
				g.DrawLine(pen1, this.limitsh[i] + 1, 15, this.limitsh[i + 1], 15);//Trace la ligne pour l'analyse affichage jour par jour
				g.DrawLine(pen1, this.limitsh[i + 1], 0, this.limitsh[i + 1], 15);//Trace les barres orientés vers le bas des heures
				sb1.Color = Color.FromArgb(255, 236, 243, 252);
				g.FillRectangle(this.sb1, this.limitsh[i] + 1, 16, this.limitsh[i + 1] - this.limitsh[i] - 1, this.ClientRectangle.Height - 21);//coloriage en bleu pâle du jour
				this.sb1.Color = Color.FromArgb(255, 0, 0, 0);
				
				if(Titre_jt==""){
					g.DrawString(" ", fc, this.sb1, (this.limitsh[i] + this.limitsh[i + 1])/2 , (16 - fc.Height) / 2, format2);//Trace le jour
				}else{
					g.DrawString(Titre_jt, fc, this.sb1, (this.limitsh[i] + this.limitsh[i + 1])/2 , (16 - fc.Height) / 2, format2);//Trace le jour
				}
				
				dt = dt.AddDays(1);
				i++;
			}
			fc.Dispose();
			format2.Dispose();
		}
		
		/// <summary>
		/// col is 1 in Day style, otherwise daysByWeek. Inner borders split the space between x=40
		/// and width-1 evenly. For example, width 741 with 7 days gives limitsh[7]=740 and
		/// limitsh[i]=700*i/7+40, so 140, 240 and so on. In Day style the loop does not run.
		/// </summary>
		private void PaintStyleWeek(Graphics g)
		{
			if (cc == null) return;
			int col = style == CalendarStyle.Day ? 1: daysByWeek;
			limitsh[0] = 40;
			limitsh[col] = width - 1;
			for (int i = 1; i < col; i++) limitsh[i] = (limitsh[daysByWeek] - 40)*i/daysByWeek + 40;

			// Shades rows j and 14-j with grey c=255-3j. The middle rows 6 and 8 are darkest
			// (237), rows 1 and 13 are lightest (252), and row 7 is then set to 234.
			for (int j = 1; j <= 6 ; j++)
			{
				int c = 255-j*3;
				pen1.Color = Color.FromArgb(255, c, c, c);
				g.DrawLine(pen1, 0, j, ClientRectangle.Width, j);
				g.DrawLine(pen1, 0, 14 - j , ClientRectangle.Width, 14 - j);
			}
			
			pen1.Color = Color.FromArgb(255, 234, 234, 234);
			g.DrawLine(pen1, 0, 7, ClientRectangle.Width, 7);
			
			pen1.Color = Color.FromArgb(255, 203, 203, 203);
			for (int i = 0; i <= col; i++)
			{
				g.DrawLine(pen1, limitsh[i], 0, limitsh[i], ClientRectangle.Height - 6);
			}

			pen1.Color = Color.FromArgb(255, 203, 203, 203);
			g.DrawLine(pen1, 0, 15, ClientRectangle.Width, 15);
			// Bottom edge: dark lines at Height-1 and Height-5 with lighter grey in the three rows
			// between.
			pen1.Color = Color.FromArgb(255, 110, 110, 110);
			g.DrawLine(pen1, 0, ClientRectangle.Height - 1, ClientRectangle.Width, ClientRectangle.Height - 1);
			g.DrawLine(pen1, 0, ClientRectangle.Height - 5, ClientRectangle.Width, ClientRectangle.Height - 5);
			pen1.Color = Color.FromArgb(255, 206, 206, 206);
			for (int j = 2; j <= 4 ; j++)
			{
				g.DrawLine(pen1, 0, ClientRectangle.Height - j, ClientRectangle.Width, ClientRectangle.Height - j);
			}

			this.PaintDays(g);
		}

		/// <summary>
		/// Draws the content date as month and year in title case, centred horizontally in the
		/// 16-pixel band.
		/// </summary>
		private void PaintStyleMonth(Graphics g) {
			Font fc = new Font("Tahoma", 10, FontStyle.Bold);
			StringFormat format2 = new StringFormat();
			format2.Alignment = StringAlignment.Center;
			this.sb1.Color = Color.FromArgb(255, 0, 0, 0);
			g.DrawString(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(cc.Date.ToString("MMMM yyyy")), fc, this.sb1, ClientRectangle.Width / 2, (16 - fc.Height) / 2, format2);
			fc.Dispose();
			format2.Dispose();
		}
		
		/// <summary>
		/// Recalculates before repainting so PaintDays uses the current range; forceUpdate makes
		/// RefreshData run even when the range is unchanged.
		/// </summary>
		public void UpdateCalendar(bool forceUpdate)
		{
				RecalculateDateLimits(forceUpdate);
				Repaint2();
		}

		#region Calendar Public Members
		
		public uint FirstDayOfWeek
		{
			get
			{
				return firstDayOfWeek;
			}
			set
			{
				// Like the other setters here, it stores the value without checking it and
				// recomputes and repaints.
				firstDayOfWeek=value;
				UpdateCalendar(false);
			}
		}
		public int DaysByWeek
		{
			set
			{
				daysByWeek=value;
				UpdateCalendar(false);
			}
			get
			{
				return daysByWeek;
			}
		}
		public CalendarStyle Style
		{
			get
			{
				return style;
			}
			set
			{
				style=value;
				UpdateCalendar(false);
			}
		}
		#endregion
		
		/// <summary>
		/// In week style, steps back from the content date for up to 7 days to find the week start:
		/// Monday when there are 5 days per week, otherwise the day numbered firstDayOfWeek. If
		/// nothing matches, dt1 is left six days back. For example, a Thursday date with
		/// firstDayOfWeek 1 stops at i=3 (Monday), and dt2 becomes Sunday. Every other style shows
		/// only the content date.
		/// </summary>
		private void RecalculateDateLimits(bool forceUpdate)
		{
			if (cc == null) return;
			DateTime dt1;
			DateTime dt2;
			if (style == CalendarStyle.Week) { // Start and End Dates of the week
				int i;
				DateTime dt = cc.Date;
				dt1 = dt.AddDays(0);
				for (i = 0; i < 7; i++)
				{
					dt = cc.Date;
					dt1 = dt.AddDays(-i);
					if (daysByWeek == 5)
					{
						if (dt1.DayOfWeek == DayOfWeek.Monday) break;

					} else if ((int)dt1.DayOfWeek == firstDayOfWeek) break;
				}
				dt2 = dt1.AddDays(daysByWeek - 1);
			} else { // Start and End Dates of the month
				dt1 = dt2 = cc.Date;
			}
			// Moves the end to one second before the following day at the same time of day; for a
			// midnight Sunday, that gives Sunday 23:59:59.
			dt2 = dt2.AddDays(1).AddSeconds(-1);
			// Stores the range and refreshes only when it changed or an update is forced.
			if (forceUpdate || dt2 != this.lastDate || dt1 != this.firstDate) 
			{
				this.firstDate = dt1;
				this.lastDate = dt2;
				this.RefreshData();
			}
		}
		
		
		private void RefreshData()
		{
			this.SortData();
		}
		
		private void SortData()
		{
		}
		
		
		/// <summary>
		/// Raised after a double-click switches to day view; Calendar subscribes to it.
		/// </summary>
		protected virtual void OnStyleChanged() {
			if(StyleChangedEvent != null)
				StyleChangedEvent(this, EventArgs.Empty);
		}
		
		public event EventHandler StyleChanged {
			add { StyleChangedEvent += value; }
			remove { StyleChangedEvent -= value; }
		}
		
		/// <summary>
		/// Unknown keys are ignored; the stored formats take effect on the next repaint.
		/// </summary>
		public void Translate(string key,string text){
			switch(key){
				case("DateFormatShort"):
					this.dateFormatShort=text;
					break;
				case("DateFormatNormal"):
					this.dateFormatNormal=text;
					break;
				case("DateFormatLong"):
					this.dateFormatLong=text;
					break;
				case("DateFormatLong2"):
					this.dateFormatLong2=text;
					break;
			}
		}
	}
}
