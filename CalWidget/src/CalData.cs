using System;
using System.Collections;
using System.Drawing;

namespace CalWidget
{
	/// <summary>
	/// One calendar: its tasks and the colours its events are drawn with.
	/// </summary>
	public class CalData
	{
		public bool Selected=false;
		public bool Visible=true;
		public ArrayList DataList=new ArrayList();
		public Color ColorText=Color.Black;
		public Color ColorBorder=Color.FromArgb(0x00, 0x51, 0xD4);
		public Color ColorBgUnselected=Color.FromArgb(0x8D, 0xB5, 0xF2);
	}
}
