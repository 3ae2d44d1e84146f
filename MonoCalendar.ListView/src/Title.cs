/*
 * Draws the list's caption strip: a gradient band with a line under it and the title text centered
 * in bold with a white shadow. Like the content, Repaint2 renders it into an offscreen bitmap the
 * size of the client area, then Paint2 copies it to the window. The Paint handler copies that same
 * bitmap. Setting NameTitle redraws at once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MonoCalendar.ListView
{
	internal class Title : Control
	{
		internal Title()
		{
			pen1 = new Pen(Color.Empty);
			sb1 = new SolidBrush(Color.Empty);

			// All painting comes from the bitmap, and the Resize handler rebuilds it instead of
			// relying on ResizeRedraw.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			SetStyle(ControlStyles.Opaque, true);

			Resize += new EventHandler(TitleResize);
			Paint += new PaintEventHandler(TitlePaint);
		}

		private void TitleResize(object sender, EventArgs e)
		{
			Repaint2();
		}

		private void TitlePaint(object sender, PaintEventArgs e)
		{
			//_offBmp is created before
			e.Graphics.DrawImage(_offBmp, 0, 0);
		}

		private void Repaint2()
		{
			Graphics g;

			if((this.ClientRectangle.Width >= 1) && (this.ClientRectangle.Height >= 1))
			{
				// The bitmap matches the client area exactly, since the title does not scroll.
				if ((_offBmp == null) ||(_offBmp.Height != this.ClientRectangle.Height) ||(_offBmp.Width != this.ClientRectangle.Width))
				{
					if (_offBmp != null)
						_offBmp.Dispose( );
					_offBmp = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
				}

				g = Graphics.FromImage(_offBmp);
				g.Clear(Color.White);
				this.PaintWidget(g);
				g.Dispose( );

				Paint2();
			}
		}

		private void Paint2()
		{
			Graphics g;

			if ((_offBmp == null) ||(_offBmp.Height != this.ClientRectangle.Height) ||(_offBmp.Width != this.ClientRectangle.Width))
			{
				Repaint2();
			}
			else if((this.ClientRectangle.Width < 1) || 
					(this.ClientRectangle.Height < 1))
				return;
			else
			{
				g = Graphics.FromHwnd(Handle);
				g.DrawImage(_offBmp, 0, 0);
				g.Dispose( );
			}
		}

		/// <summary>
		/// Same top-to-bottom blend as the content's gradient, but alpha is always 255, so the band
		/// is opaque whatever the colors' alpha.
		/// </summary>
		private void DrawFillVGradient(Graphics g_, Rectangle rect1, Color color1, Color color2)
		{
			int r1, g1, b1;

			for(int i = 0;i < rect1.Height;i++)
			{
				r1 = color2.R + (((rect1.Height - 1) - i) * (color1.R - color2.R) / (rect1.Height - 1));
				g1 = color2.G + (((rect1.Height - 1) - i) * (color1.G - color2.G) / (rect1.Height - 1));
				b1 = color2.B + (((rect1.Height - 1) - i) * (color1.B - color2.B) / (rect1.Height - 1));
				pen1.Color = Color.FromArgb(255, r1, g1, b1);

				g_.DrawLine(pen1, rect1.Left, rect1.Top + i, rect1.Right - 1, rect1.Top + i);
			}
		}

		private void PaintWidget(Graphics g)
		{
			// The band is 15 pixels tall, with the separator line on row 15, matching the 16-pixel
			// height the owner sets.
			Rectangle rec4 = new Rectangle(0, 0, ClientRectangle.Width, 15);
			DrawFillVGradient(g, rec4, Color.FromArgb(255, 233, 233, 233), Color.FromArgb(255, 139, 139, 139));
			pen1.Color = Color.FromArgb(255, 102, 102, 102);
			g.DrawLine(pen1, 0, 15, ClientRectangle.Width, 15);

			Font font = new Font("Tahoma", 8, FontStyle.Bold);
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;

			// The text is drawn twice: first one pixel left and one pixel down in white, then in
			// black at the center, so the white copy shows as a shadow.
			sb1.Color = Color.FromArgb(255, 255, 255, 255);
			g.DrawString(title, font, sb1, ClientRectangle.Width / 2 - 1, (ClientRectangle.Height - font.Height) / 2 + 1, sf);
			sb1.Color = Color.FromArgb(255, 0, 0, 0);
			g.DrawString(title, font, sb1, ClientRectangle.Width / 2, (ClientRectangle.Height - font.Height) / 2, sf);

			font.Dispose();
			sf.Dispose();
		}

		public string NameTitle
		{
			get { return title; }
			// Each set repaints immediately.
			set { title = value; Repaint2();}
		}

		private string title = "";

		private Bitmap _offBmp = null;

		private Pen pen1;
		private SolidBrush sb1;
	}
}
