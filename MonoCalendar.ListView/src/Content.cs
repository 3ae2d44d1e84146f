/*
 * Draws a scrollable list of colored, checkable rows into an offscreen bitmap, copies the visible
 * slice to the window, and turns mouse input into selection, drag-and-drop and in-place label
 * editing. Repaint2 rebuilds the bitmap through PaintWidget and then calls Paint2, which blits it
 * shifted up by scrollValue rows; the Paint handler repeats that blit from the same bitmap. The
 * heightItem and heightList fields are shared by painting, hit testing and the owner's layout.
 * PaintWidget and the mouse handlers reuse heightList as the current row's top while looping, then
 * restore it to the total list height. Selection changes go out through OnSelectedChanged and
 * label edits through OnAfterLabelEdit.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MonoCalendar.ListView
{
	internal class Content : Control
	{
		internal Content()
		{
			// Double buffering plus Opaque and user painting mean the control never erases its own
			// background, so every pixel comes from the offscreen bitmap or the white fill below
			// it. ResizeRedraw is off because ContentResize rebuilds the bitmap itself.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserMouse, true);
			SetStyle(ControlStyles.ResizeRedraw, false);
			SetStyle(ControlStyles.Opaque, true);

			Resize += new EventHandler(ContentResize);
			Paint += new PaintEventHandler(ContentPaint);

			MouseDown += new MouseEventHandler(ContentMouseDown);
			MouseMove += new MouseEventHandler(Content_MouseMove);

			pen1 = new Pen(Color.Empty);
			sb1 = new SolidBrush(Color.Empty);

			// Holds ListViewItem objects in display order; an item's row index is its position
			// here.
			items = new System.Collections.ArrayList();

			// In-place editor of the selected item's label, hidden until EditLabel.
			textBox1 = new TextBox();
			textBox1.Visible = false;
			textBox1.KeyDown += new KeyEventHandler(TextBox1KeyDown);
			textBox1.KeyPress += new KeyPressEventHandler(TextBox1KeyPress);
			textBox1.Leave += new EventHandler(TextBox1Leave);
			Controls.Add(textBox1);

			// Both images are loaded once. The unchecked image's size also sets the colored box
			// geometry in PaintWidget, whichever image is drawn.
			imgcheck = GetResourceImage("checked.png");
			imguncheck = GetResourceImage("unchecked.png");
		}

		private Image GetResourceImage(string name)
		{
			Stream s;
			Assembly assembly;

			//embedded resource
			assembly = Assembly.GetCallingAssembly();
			// Looks the image up under the fixed prefix plus the file name, in the assembly
			// returned by GetCallingAssembly.
			s = assembly.GetManifestResourceStream("ListView.resources." + name);
			return Image.FromStream(s);
		}

		private void ContentResize(object sender, EventArgs e)
		{
			Repaint2();
		}

		public void Actualiser()
		{
			Repaint2();
		}

		/// <summary>
		/// Bitmap height is the larger of the visible height and the full list height, so the whole
		/// list fits in one bitmap and scrolling only shifts where it is drawn. heightList here is
		/// the value from the last PaintWidget pass.
		/// </summary>
		private int Height2()
		{
			if(this.ClientRectangle.Height > heightList)
				return this.ClientRectangle.Height;
			else
				return heightList;
		}

		private void Repaint2()
		{
			Graphics g;

			if((this.ClientRectangle.Width >= 1) && (this.ClientRectangle.Height >= 1))
			{
				// Reallocates only when the needed size changed; otherwise the old bitmap is
				// cleared and redrawn in place.
				if ((_offBmp == null) ||(_offBmp.Height != Height2( )) ||(_offBmp.Width != this.ClientRectangle.Width))
				{
					if (_offBmp != null)
						_offBmp.Dispose( );
					_offBmp = new Bitmap(this.ClientRectangle.Width, Height2( ));
				}

				g = Graphics.FromImage(_offBmp);
				g.Clear(Color.White);
				this.PaintWidget(g);
				g.Dispose( );

				// If PaintWidget just changed heightList, Paint2's size check fails and triggers
				// one more rebuild at the new height before anything reaches the screen.
				Paint2();
			}
		}

		private void Paint2()
		{
			Graphics g;

			// A stale bitmap is rebuilt, and Repaint2 calls back here to blit the result.
			if ((_offBmp == null) ||(_offBmp.Height != Height2( )) ||(_offBmp.Width != this.ClientRectangle.Width))
			{
				Repaint2();
			}
			else if((this.ClientRectangle.Width < 1) || 
					(this.ClientRectangle.Height < 1))
				return;
			else
			{
				g = Graphics.FromHwnd(Handle);
				// scrollValue counts rows, so the offset is in whole rows: with heightItem 17 and
				// scrollValue 3, the bitmap is drawn at y = -51, hiding rows 0 to 2.
				g.DrawImage(_offBmp, 0, -(scrollValue * heightItem));
				// When the bitmap ends above the bottom of the control, the uncovered strip is
				// filled white, since the Opaque style leaves it otherwise unpainted.
				if((-(scrollValue * heightItem) + _offBmp.Height) < this.ClientRectangle.Height)
				{
					sb1.Color = Color.FromArgb(255, 255, 255, 255);
					g.FillRectangle(sb1, new Rectangle(0, -(scrollValue * heightItem) + _offBmp.Height, this.ClientRectangle.Width, this.ClientRectangle.Height - (-(scrollValue * heightItem) + _offBmp.Height)));
				}
				g.Dispose( );
			}
		}

		/// <summary>
		/// Repeats Paint2's shifted blit and white fill, but onto the surface supplied with the
		/// paint request.
		/// </summary>
		private void ContentPaint(object sender, PaintEventArgs e)
		{
			//_offBmp is created before
			e.Graphics.DrawImage(_offBmp, 0, -(scrollValue * heightItem));
			if((-(scrollValue * heightItem) + _offBmp.Height) < this.ClientRectangle.Height)
			{
				sb1.Color = Color.FromArgb(255, 255, 255, 255);
				e.Graphics.FillRectangle(sb1, new Rectangle(0, -(scrollValue * heightItem) + _offBmp.Height, this.ClientRectangle.Width, this.ClientRectangle.Height - (-(scrollValue * heightItem) + _offBmp.Height)));
			}
		}

		/// <summary>
		/// Fills rect1 one horizontal line at a time, blending all four channels linearly from
		/// color1 on the top row to color2 on the bottom row, using integer division. For a height
		/// of 3, row 0 has weight 2/2 and gets color1, row 1 has weight 1/2 and gets the midpoint,
		/// and row 2 has weight 0 and gets color2. It reuses pen1, whose color is left at the last
		/// row's value.
		/// </summary>
		private void DrawFillVGradient(Graphics g_, Rectangle rect1, Color color1, Color color2)
		{
			int r1, g1, b1, a1;

			for(int i = 0;i < rect1.Height;i++)
			{
				a1 = color2.A + (((rect1.Height - 1) - i) * (color1.A - color2.A) / (rect1.Height - 1));
				r1 = color2.R + (((rect1.Height - 1) - i) * (color1.R - color2.R) / (rect1.Height - 1));
				g1 = color2.G + (((rect1.Height - 1) - i) * (color1.G - color2.G) / (rect1.Height - 1));
				b1 = color2.B + (((rect1.Height - 1) - i) * (color1.B - color2.B) / (rect1.Height - 1));
				pen1.Color = Color.FromArgb(a1, r1, g1, b1);

				g_.DrawLine(pen1, rect1.Left, rect1.Top + i, rect1.Right - 1, rect1.Top + i);
			}
		}

		/// <summary>
		/// Draws every item into g in list coordinates, with row i starting at i * heightItem:
		/// first the selection highlight, then the colored check box, then the text.
		/// </summary>
		private void PaintWidget(Graphics g)
		{
			Font font = new Font("Tahoma", 8);
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;

			int i = 0;
			bool sel = false;

			// heightItem is recomputed on each pass, and the owner's scroll limit and the hit
			// testing both read it.
			this.heightItem = font.Height + 4;
			foreach(ListViewItem item in this.items)
			{
				// heightList temporarily holds this row's top; it is reset to the full list height
				// after the loop.
				this.heightList = this.heightItem * i;
				if(item == selected)
				{
					sel = true;
					// The highlight starts one pixel below the row top, where a separator line is
					// drawn; the focused and unfocused states differ only in colors.
					Rectangle rec4 = new Rectangle(0, this.heightList + 1, this.ClientRectangle.Width, this.heightItem - 1);
					if(isFocused)
					{
						pen1.Color = Color.FromArgb(255, 61, 123, 218);
						g.DrawLine(pen1, 0, this.heightList, this.ClientRectangle.Width, this.heightList);
						this.DrawFillVGradient(g, rec4, Color.FromArgb(255, 89, 153, 229), Color.FromArgb(255, 31, 92, 207));
					}
					else
					{
						pen1.Color = Color.FromArgb(255, 139, 139, 139);
						g.DrawLine(pen1, 0, this.heightList, this.ClientRectangle.Width, this.heightList);
						this.DrawFillVGradient(g, rec4, Color.FromArgb(255, 159, 159, 159), Color.FromArgb(255, 119, 119, 119));
					}
				}
				// The box is centered in a 23-pixel column at the left of the row. rec5 is the box
				// inset by one pixel and filled with the item's color; rec1 is the full box, used
				// for the gloss and the border.
				Rectangle rec5 = new Rectangle(1 + (23 - imguncheck.Width) / 2, 1 + this.heightList + (this.heightItem - imguncheck.Height) / 2, imguncheck.Width - 2, imguncheck.Height - 2);
				sb1.Color = item.Color;
				g.FillRectangle(sb1, rec5);
				Rectangle rec1 = new Rectangle((23 - imguncheck.Width) / 2, this.heightList + (this.heightItem - imguncheck.Height) / 2, imguncheck.Width, imguncheck.Height);
				Rectangle rec2 = rec1;
				rec2.Y = rec1.Y + 1;
				// The upper gloss band covers about the top half of the box and the lower band the
				// rest, leaving one-pixel gaps. Both bands are translucent white, so the item's
				// color shows through.
				rec2.Height = rec1.Height / 2 - 2;
				this.DrawFillVGradient(g, rec2, Color.FromArgb(183, 255, 255, 255), Color.FromArgb(80, 255, 255, 255));
				Rectangle rec3 = rec2;
				rec3.Y = rec2.Bottom + 1;
				rec3.Height = rec1.Height - rec2.Height - 3;
				this.DrawFillVGradient(g, rec3, Color.FromArgb(80, 255, 255, 255), Color.FromArgb(177, 255, 255, 255));
				pen1.Color = item.Color;
				// The four border lines stop one pixel short of each corner, so the corners stay
				// open.
				g.DrawLine(pen1, rec1.Left + 1, rec1.Top, rec1.Right - 2, rec1.Top);
				g.DrawLine(pen1, rec1.Left + 1, rec1.Bottom - 1, rec1.Right - 2, rec1.Bottom - 1);
				g.DrawLine(pen1, rec1.Left, rec1.Top + 1, rec1.Left, rec1.Bottom - 2);
				g.DrawLine(pen1, rec1.Right - 1, rec1.Top + 1, rec1.Right - 1, rec1.Bottom - 2);
				ImageAttributes attr = new ImageAttributes();
				attr.SetWrapMode(WrapMode.Tile);
				// The check image is drawn over the box, centered at its own size; item.Checked
				// chooses which image.
				Rectangle rec = new Rectangle((23 - imgcheck.Width) / 2, this.heightList + (this.heightItem - imgcheck.Height) / 2, imgcheck.Width, imgcheck.Height);
				if(item.Checked)
					g.DrawImage(imgcheck, rec, 0, 0, imgcheck.Width, imgcheck.Height, GraphicsUnit.Pixel, attr);	
				else
					g.DrawImage(imguncheck, rec, 0, 0, imguncheck.Width, imguncheck.Height, GraphicsUnit.Pixel, attr);	
				attr.Dispose();

				if(item == selected)
					sb1.Color = Color.FromArgb(255, 255, 255, 255);
				else
					sb1.Color = Color.FromArgb(255, 0, 0, 0);
				// The text starts at x = 21, just right of the check column, in white on the
				// selected row and black elsewhere.
				g.DrawString(item.Text, font, sb1, 21, this.heightList + 2, sf);
				i++;
			}
			this.heightList = this.items.Count * this.heightItem;
			font.Dispose();
			sf.Dispose();

			// If no row matched the selection, the first item becomes selected through the
			// Selected setter, which repaints and raises the event. That nested pass finds the
			// selection, so it does not recurse again. An empty list leaves the selection
			// unchanged.
			if(sel == false)
				if(this.items.Count > 0)
					this.Selected = (ListViewItem)this.items[0];
		}

		public int HeightList
		{
			get { return heightList; }
			set { heightList = value; }
		}

		public int HeightItem
		{
			get { return heightItem; }
			set { heightItem = value; }
		}

		public System.Collections.ArrayList Items
		{
			get { return items; }
			set { items = value; }
		}

		/// <summary>
		/// Scroll position is in rows, not pixels, and each set repaints at once.
		/// </summary>
		public int ScrollValue
		{
			get { return scrollValue; }
			set { scrollValue = value; Repaint2(); }
		}

		/// <summary>
		/// Setting a different item repaints and raises OnSelectedChanged with null arguments;
		/// setting the same item does nothing.
		/// </summary>
		public ListViewItem Selected
		{
			get { return selected; }
			set
			{
				if(selected != value)
				{
					selected = value;
					this.Repaint2();
					this.SelectedChanged(this, null);
				}
			}
		}

		/// <summary>
		/// Maps the pointer to a row in list coordinates by adding the scrolled-off height. While
		/// the left button is down over a row, it starts a drag carrying a Hashtable with the
		/// item's text, color and Id under the keys nom, couleur and identifiant. DoDragDrop
		/// returns only when the drag ends. The content is repainted on every move that lands on a
		/// row.
		/// </summary>
		private void Content_MouseMove(object sender, MouseEventArgs e)
		{
			int i = 0, y;

			y = e.Y + scrollValue * heightItem;
			foreach(ListViewItem item in this.items)
			{
				this.heightList = this.heightItem * i;
				if((y >= this.HeightList) && (y < this.HeightList + this.heightItem))
				{
					if(e.Button == MouseButtons.Left) {

						System.Collections.Hashtable ht = new System.Collections.Hashtable();

						ht.Add("nom",item.Text);
						ht.Add("couleur",item.Color);
						ht.Add("identifiant",item.Id);
						
						this.DoDragDrop(ht, DragDropEffects.All);
					}

					this.Repaint2();
				}
				i++;
			}
			// heightList served as each row's top: back to the whole list's height
			this.heightList = this.items.Count * this.heightItem;
		}

		/// <summary>
		/// Selects the row under the pointer and raises OnSelectedChanged on every click on a row,
		/// even one already selected; a click below the last row changes nothing. With heightItem
		/// 17 and scrollValue 2, a click at e.Y = 5 maps to y = 39, which lies in row 2 (34 to 50).
		/// </summary>
		private void ContentMouseDown(object sender, MouseEventArgs e)
		{
			int i = 0, y;

			y = e.Y + scrollValue * heightItem;
			foreach(ListViewItem item in this.items)
			{
				this.heightList = this.heightItem * i;
				if((y >= this.HeightList) && (y < this.HeightList + this.heightItem))
				{
					selected = item;
					OnSelectedChanged(this, null);
					this.Repaint2();
				}
				i++;
			}
			// heightList served as each row's top: back to the whole list's height
			this.heightList = this.items.Count * this.heightItem;
		}

		/// <summary>
		/// Changes the selection without repainting or raising an event; the caller does both.
		/// </summary>
		public void SelectItem(ListViewItem item)
		{
			selected = item;
		}

		public void UpdateList()
		{
			this.Repaint2();
		}

		/// <summary>
		/// Only switches the highlight colors of the selected row, then repaints.
		/// </summary>
		public bool IsFocused
		{
			get { return this.isFocused; }
			set { this.isFocused = value; this.Repaint2(); }
		}

		public void SelectedChanged(object o, EventArgs e)
		{
			if (OnSelectedChanged != null)
			{
				OnSelectedChanged(o, e);
			}
		}
		public event EventHandler OnSelectedChanged;

		/// <summary>
		/// Places the text box over the selected row, right of the check column. It finds the row
		/// index by scanning items, then subtracts the scroll offset in rows. It then fills the box
		/// with the item's text, all selected so typing replaces it.
		/// </summary>
		public void EditLabel()
		{
			int i = 0;

			foreach(ListViewItem item in this.items)
			{
				if(item == selected)
					break;
				i++;
			}
			this.textBox1.Left = 23;
			this.textBox1.Top = i * this.heightItem - scrollValue * this.heightItem + 1;
			this.textBox1.Height = this.heightItem - 2;
			this.textBox1.Width = this.ClientRectangle.Width - 24;
			this.textBox1.Visible = true;
			this.textBox1.Text = selected.Text;
			this.textBox1.SelectAll();
			this.textBox1.Focus();
		}

		/// <summary>
		/// Commits the editor text to the selected item and tells the owner.
		/// </summary>
		private void IsChangeText()
		{
			// The Visible check makes this run once per edit: hiding the box can move focus and
			// fire Leave, which then finds the box hidden and does nothing.
			if(textBox1.Visible)
			{
				selected.Text = textBox1.Text;
				textBox1.Visible = false;
				this.Repaint2();
				if(OnAfterLabelEdit != null)
				{
					OnAfterLabelEdit(selected);
				}
			}
		}
		public event ItemHandler OnAfterLabelEdit;

		private void TextBox1Leave(object sender, EventArgs e)
		{
			IsChangeText();
		}

		private void TextBox1KeyDown(object sender, KeyEventArgs e)
		{
			// KeyPress only supplies the character, so the key code is kept here for
			// TextBox1KeyPress.
			keyPressed = e.KeyCode;
		}

		/// <summary>
		/// Enter keeps the text; Escape puts the item's text back before committing.
		/// </summary>
		private void TextBox1KeyPress(object sender, KeyPressEventArgs e)
		{
			switch(keyPressed)
			{
				case Keys.Escape:
					// Restoring the text first means the commit writes the unchanged text back,
					// yet OnAfterLabelEdit is still raised; Handled stops the text box from
					// processing the key further.
					textBox1.Text = selected.Text;
					IsChangeText();
					e.Handled = true;
					break;
				case Keys.Enter:
					IsChangeText();
					e.Handled = true;
					break;
			}
		}

		private Bitmap _offBmp = null;

		private Pen pen1;
		private SolidBrush sb1;

		private Image imgcheck, imguncheck;

		/// <summary>
		/// Starts true, so the highlight uses the focused colors until the owner says otherwise.
		/// </summary>
		private bool isFocused = true;

		private ListViewItem selected;
		private System.Collections.ArrayList items;
		/// <summary>
		/// heightList is the total list height in pixels, except while a paint or mouse loop uses
		/// it as a row top; heightItem is one row's height, set by PaintWidget.
		/// </summary>
		private int heightList, heightItem;

		private int scrollValue;
		
		private TextBox textBox1;

		private Keys keyPressed;
	}
}
