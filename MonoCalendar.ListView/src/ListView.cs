/*
 * Composes a list control from a title strip across the top, the row content below it, and a
 * vertical scroll bar at the right that appears only when the list is taller than the space left.
 * The content's selection, label-edit, double-click and key events are re-raised as this control's
 * own. Resize2 lays out the children and sets the scroll range from the content's row and list
 * heights. Scroll bar changes are passed to the content as a row offset.
 */
using System;
using System.Windows.Forms;

namespace MonoCalendar.ListView
{
	public delegate void ItemHandler(ListViewItem item);

	public class ListView : Control
	{
		public ListView()
		{
			SuspendLayout();

			this.Content1 = new Content();
			this.Title1 = new Title();
			this.vScrollBar1 = new System.Windows.Forms.VScrollBar();

			this.Controls.AddRange(new Control[] {this.vScrollBar1, this.Content1, this.Title1});

			ResumeLayout(false);

			this.Content1.OnSelectedChanged += new EventHandler(this.SelectedChanged);
			this.Content1.OnAfterLabelEdit += new ItemHandler(this.AfterLabelEdit);
			this.Content1.DoubleClick += new EventHandler(Content1_DoubleClick);
			this.Content1.KeyDown += new KeyEventHandler(CCKeyDown);

			this.Resize += new EventHandler(this.ListViewResize);
			vScrollBar1.ValueChanged += new System.EventHandler(this.VScrollBar1ValueChanged);
		}

		/// <summary>
		/// Key presses on the content surface as this control's KeyDown.
		/// </summary>
		private void CCKeyDown(object sender, KeyEventArgs e)
		{
			this.OnKeyDown(e);
		}

		public void Rafraichir()
		{
			Content1.Actualiser( );
		}

		private void Resize2()
		{
			int scLimit;

			if((ClientRectangle.Height >= 1) && (ClientRectangle.Width >= 1))
			{
				vScrollBar1.SuspendLayout();
				Content1.SuspendLayout();
				Title1.SuspendLayout();

				// The title is fixed at 16 pixels; the content and the scroll bar share the rest
				// of the height, with at least 1 pixel.
				Title1.SetBounds(0, 0, ClientRectangle.Width, 16);
				vScrollBar1.Height = ClientRectangle.Height - Title1.Height;
				if(vScrollBar1.Height < 1)
					vScrollBar1.Height = 1;

				// HeightList is the value from the content's last paint, so a list changed since
				// then is measured at its old height until UpdateList repaints it.
				if(ClientRectangle.Height - Title1.Height < Content1.HeightList)
				{
					vScrollBar1.Visible = true;
					vScrollBar1.Left = ClientRectangle.Width - vScrollBar1.Width;
					vScrollBar1.Top = Title1.Height;
					Content1.SetBounds(0, Title1.Height, ClientRectangle.Width - vScrollBar1.Width, vScrollBar1.Height);
				}
				else
				{
					vScrollBar1.Visible = false;
					Content1.SetBounds(0, Title1.Height, ClientRectangle.Width, vScrollBar1.Height);
				}

				// Maximum is the number of rows that do not fit, and with LargeChange 1 the scroll
				// bar can reach exactly that value. For 20 items, a 170-pixel content area and
				// 17-pixel rows, 10 rows show and scrolling stops at 10, with the last row at the
				// bottom.
				scLimit = Content1.Items.Count - Content1.Height / Content1.HeightItem;
				if(scLimit < 0)
					scLimit = 0;
				vScrollBar1.LargeChange = 1;
				vScrollBar1.Maximum = scLimit;

				Title1.ResumeLayout(true);
				Content1.ResumeLayout(true);
				vScrollBar1.ResumeLayout(true);
			}
		}

		private void Content1_DoubleClick(object sender, EventArgs e)
		{
			this.ListMouseDoubleClick();
		}

		private void ListViewResize(object sender, EventArgs e)
		{
			this.Resize2();
		}

		private void VScrollBar1ValueChanged(object sender, EventArgs e)
		{
			Content1.ScrollValue = vScrollBar1.Value;
		}

		/// <summary>
		/// Repaints first so the content's HeightList is current, then lays out with it.
		/// </summary>
		public void UpdateList()
		{
			Content1.UpdateList();
			this.Resize2();
		}

		public void EditLabel()
		{
			Content1.EditLabel();
		}

		private void CheckedChanged(ListViewItem item)
		{
			if (OnCheckedChanged != null)
			{
				OnCheckedChanged(item);
			}
		}
		public event ItemHandler OnCheckedChanged;

		private void AfterLabelEdit(ListViewItem item)
		{
			if (OnAfterLabelEdit != null)
			{
				OnAfterLabelEdit(item);
			}
		}
		public event ItemHandler OnAfterLabelEdit;

		/// <summary>
		/// Re-raises the content's selection change with this control as the sender.
		/// </summary>
		private void SelectedChanged(object o, EventArgs e)
		{
			if (OnSelectedChanged != null)
			{
				OnSelectedChanged(this, e);
			}
		}
		public event EventHandler OnSelectedChanged;

		private void ListMouseDoubleClick()
		{
			if (OnListMouseDoubleClick != null)
			{
				OnListMouseDoubleClick(this, EventArgs.Empty);
			}
		}
		public event EventHandler OnListMouseDoubleClick;

		public string Title
		{
			get { return this.Title1.NameTitle; }
			set { this.Title1.NameTitle = value; }
		}

		public ListViewItem Selected
		{
			get { return Content1.Selected; }
			set
			{
				// Setting the current item again does nothing.
				if(Content1.Selected != value)
				{
					// Content1 changes silently, so the event is raised once, here.
					Content1.SelectItem(value);
					this.UpdateList();
					this.SelectedChanged(this, null);
				}
			}
		}

		public System.Collections.ArrayList Items
		{
			get { return Content1.Items; }
			set { Content1.Items = value; }
		}

		private Content Content1;
		private VScrollBar vScrollBar1;
		private Title Title1;
	}
}
