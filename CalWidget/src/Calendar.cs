/*
 * Builds a WinForms calendar from a CalTitle header, a CalContent body and a vertical scroll bar.
 * It lays them out on every resize or style change and re-raises the children's events as its own.
 * Most settings are pushed to both children, and SetScroll turns the scroll bar position into the
 * body's scroll offset. Event data lives in the static cd list of CalData shared by all Calendar
 * instances; add, remove and delete operations walk that list and then refresh both children. The
 * constructor links header and body to each other before any layout or date work.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace CalWidget
{
	/// <summary>
	/// Summary description for Calendar.
	/// </summary>
	public class Calendar : Control
	{
		/// <summary>
		/// Static, so every Calendar instance shares one list; the first Calendar creates it.
		/// </summary>
		public static ArrayList cd;
		private VScrollBar vScrollBar1;
		private CalContent cc;
		private CalTitle ct;
		/// <summary>
		/// Hours visible at once outside month style, clamped to 1 to 24; at 24 the scroll bar is
		/// hidden.
		/// </summary>
		private uint hoursViewed = 24;
		private int decalage = 0;
		/// <summary>
		/// Backing delegates for the public events below, each raised only through its On method.
		/// </summary>
		private EventHandler CalendarChangedEvent;
		private EventHandler StyleChangedEvent;
		private EventHandler DateChangedEvent;
		private EventHandler DateSourisEvent;
		private EventHandler ChoixJourneeTypeEvent;
		private EventHandler LeaveCalendrierEvent;
		private EventHandler ActionDoubleClickEvent;
		
		/// <summary>
		/// The shared list is created only when it is still null, so later instances reuse it. Body
		/// events are wired to handlers that re-raise them from this control, and the header and
		/// body are cross-linked last.
		/// </summary>
		public Calendar()
		{			
			if (cd == null) cd = new ArrayList();
			vScrollBar1 = new VScrollBar();
			vScrollBar1.ValueChanged += new EventHandler(this.VScrollBar1ValueChanged);
			this.Controls.Add(vScrollBar1);
			cc = new CalContent();
			ct = new CalTitle();
			this.Controls.Add(cc);
			this.Controls.Add(ct);
			this.Resize += new EventHandler(this.CalendarResize);
			//Bindings
			cc.KeyDown += new KeyEventHandler(this.cc_KeyDown);
			cc.DateChanged += new EventHandler(this.CC_DateChanged);
			cc.ChoisirJourneeType +=new EventHandler(this.cc_ChoisirJourneeType);
			cc.LeaveCalendrier +=new EventHandler(this.cc_LeaveCalendrier);
			
			cc.HeureSouris += new EventHandler(this.CC_HeureSouris);
			cc.CalendarChanged += new EventHandler(this.CC_CalendarChanged);
			cc.DoubleClick += new EventHandler(this.CC_ActionDoubleClick);
			cc.MouseWheel +=new MouseEventHandler(this.cc_MouseWheel);
			
			ct.StyleChanged += new EventHandler(this.CT_StyleChanged);
			ct.DefineContent(cc);
			cc.DefineTitle(ct);			
		}

		/// <summary>
		/// Returns the same static list for every instance.
		/// </summary>
		public ArrayList CalendarData
		{
			get
			{
				return CalWidget.Calendar.cd;
			}
		}
		
		/// <summary>
		/// The new CalData is appended to the shared list, so every Calendar sees it; nothing is
		/// repainted.
		/// </summary>
		public CalData NewCalData()
		{
			CalData aux = new CalData();
			CalWidget.Calendar.cd.Add(aux);
			return aux;
		}
		/// <summary>
		/// Removes from the shared list and forces both children to refresh.
		/// </summary>
		public void RemoveCalendar(CalData aux)
		{
			CalWidget.Calendar.cd.Remove(aux);
			this.UpdateCalendar();
		}
		
		public void Rafraichir()
		{
			UpdateCalendar();
		}
		
		public System.DateTime Date
		{
			set
			{
				// The header is forced to recompute afterwards so its columns follow the new date.
				cc.Date=value;
				ct.UpdateCalendar(true);
			}
			get
			{
				return cc.Date;
			}
		}
		
		public string TitreJT
		{
			set
			{
				// A forced header update redraws the text, which appears in every column.
				ct.Titre_jt=value;
				ct.UpdateCalendar(true);
			}
			get
			{
				return ct.Titre_jt;
			}
		}
		
		public string strHeureSouris
		{
			// Assignments are ignored; the value always comes from the body.
			set
			{
				//nothing
			}
			get
			{
				return cc.heure_souris;
			}
			
		}
		
		public string NomCurrentJT
		{
			get
			{
				return cc.strCurrentJT;
			}
		}
		
		public System.DateTime DateCurrentJT
		{
			get
			{
				return cc.dtCurrentJT;
			}
		}
		
		public uint FirstDayOfWeek
		{
			set
			{
				cc.FirstDayOfWeek=value;
				ct.FirstDayOfWeek=value;
			}
			get
			{
				return cc.FirstDayOfWeek;
			}
		}

		public int DaysByWeek
		{
			set
			{
				// Any value other than 5 becomes 7, so both children only ever see 5 or 7.
				int aux=value;
				if(aux!=5)aux=7;
				cc.DaysByWeek=aux;
				ct.DaysByWeek=aux;
			}
			get
			{
				return cc.DaysByWeek;
			}
		}

		public int StartHour
		{
			set
			{
				cc.StartHour=value;
			}
			get
			{
				return cc.StartHour;
			}
		}

		public int EndHour
		{
			set
			{
				cc.EndHour=value;
			}
			get
			{
				return cc.EndHour;
			}
		}
		public int TimeFormat
		{
			set
			{
				cc.TimeFormat=value;
			}
			get
			{
				return cc.TimeFormat;
			}
		}

		public uint HoursViewed
		{
			set
			{
				// Equal values are ignored, and others are clamped, for example 30 becomes 24 and
				// 0 becomes 1. After the relayout, the foreach acts only as a gate: the body runs
				// at most once, and not at all when cd is empty or nothing is selected.
				if (value == hoursViewed) return;
				uint newValue = value;
				if (newValue > 24) newValue = 24;
				if (newValue < 1) newValue = 1;
				this.hoursViewed = newValue;
				Resize2();
				foreach(object aux in Calendar.cd)
				{
					if(cc.Selected != null)
					{
						int posEvent = cc.getPosHours(cc.Selected.calTask.Start.Hour, cc.Selected.calTask.Start.Minute);
						int posTopCurLine = 0;
						// Recentres on the selected task. For example, with ScrollMax 960, Maximum
						// 720, Value 0, 6 hours viewed and the task at 480: the top is 0, the
						// visible height is 360*960/1440 = 240, the middle is 120 and the shift is
						// 360 pixels. That is 720*360/960 = 270 scroll units, so Value becomes
						// 270, clamped to the bar's range.
						if (vScrollBar1.Value != 0) posTopCurLine = cc.ScrollMax * vScrollBar1.Value / vScrollBar1.Maximum;
						int lineSize = (int)(this.hoursViewed * 60);
						int lineHeight = lineSize * cc.ScrollMax / 1440;
						int middleRef = posTopCurLine + lineHeight/2;
						int shift = posEvent - middleRef;
						int shiftV = (vScrollBar1.Maximum * shift) / cc.ScrollMax;
						int newValue2 = vScrollBar1.Value + shiftV;
						if (newValue2 > vScrollBar1.Maximum) newValue2 = vScrollBar1.Maximum;
						else if (newValue2 < vScrollBar1.Minimum) newValue2 = vScrollBar1.Minimum;
						vScrollBar1.Value = newValue2;
						break;
					}
				}
			}
			get
			{
				return this.hoursViewed;
			}
		}
		
		/// <summary>
		/// Forces both body and header to recompute and redraw.
		/// </summary>
		public void UpdateCalendar()
		{
			cc.UpdateCalendar(true);
			ct.UpdateCalendar(true);
		}

		/// <summary>
		/// Expresses the position as Maximum divided by Value, using integer division. For example,
		/// Maximum 720 with Scroll 3 sets Value 240, and a Value of 240 reads back as 3. Zero in
		/// either direction means the top.
		/// </summary>
		public int Scroll
		{
			set
			{
				if (value > 0)
				{
					double result = vScrollBar1.Maximum/value;
					this.vScrollBar1.Value = Convert.ToInt32(Math.Floor(result));
				}
				else this.vScrollBar1.Value = 0;
			}
			get
			{
				if (vScrollBar1.Value > 0)
				{
					double result = vScrollBar1.Maximum/vScrollBar1.Value;
					return Convert.ToInt32(Math.Floor(result));
				}
				else return 0;
			}
		}

		public CalendarStyle Style
		{
			set
			{
				// Both children get the style, then the layout is redone because the header height
				// and scroll bar visibility depend on it.
				cc.Style=value;
				ct.Style=value;
				Resize2();
			}
			get
			{
				return cc.Style;
			}
		}

		public CalTask EvtSelected
		{
			get
			{
				if(cc.Selected!=null)return cc.Selected.calTask;
				else return null;
			}
		}

		public int Alpha
		{
			set
			{
				cc.Alpha=value;
			}
			get
			{
				return cc.Alpha;
			}
		}

		/// <summary>
		/// The header is 41 pixels tall, or 16 in month style. The scroll bar appears only outside
		/// month style with fewer than 24 hours, and the body fills the rest with a height of at
		/// least 1. ScrollMax is the body height scaled to a whole day, for example 200 pixels at 6
		/// hours gives 800. Maximum is then 600 and LargeChange is 600*200/800 = 150. At 24 hours,
		/// both Maximum and LargeChange are 0.
		/// </summary>
		private void Resize2()
		{
			if (ClientRectangle.Height < 1 || ClientRectangle.Width < 1) return;
			// Layout is suspended on all three children while bounds change and resumed at the
			// end.
			vScrollBar1.SuspendLayout();
			cc.SuspendLayout();
			ct.SuspendLayout();

			if (cc.Style != CalendarStyle.Month) ct.SetBounds(0, 0, ClientRectangle.Width, 41);
			else                          ct.SetBounds(0, 0, ClientRectangle.Width, 16);
			
			this.vScrollBar1.Visible=(cc.Style != CalendarStyle.Month) && (hoursViewed != 24);
			if (cc.Style != CalendarStyle.Month && hoursViewed != 24)
			{
				vScrollBar1.Left = ClientRectangle.Width - vScrollBar1.Width;
				vScrollBar1.Top = ct.Height;
				vScrollBar1.Height=ClientRectangle.Height - ct.Height;
				if(vScrollBar1.Height<1)vScrollBar1.Height=1;
				cc.SetBounds(0, ct.Height, ClientRectangle.Width - vScrollBar1.Width, vScrollBar1.Height);
			}
			else cc.SetBounds(0, ct.Height, ClientRectangle.Width, Math.Max(1, ClientRectangle.Height - ct.Height));

			if (cc.Style == CalendarStyle.Month)
			{
				if (cc.ScrollMax != cc.Height) 
				cc.ScrollMax = cc.Height;
			}
			else if (cc.ScrollMax != ((int)(cc.Height * 24 / hoursViewed)))
			{
				cc.ScrollMax = (int)(cc.Height * 24  / hoursViewed);
			}
			
			vScrollBar1.LargeChange = ((cc.ScrollMax - cc.Height) * cc.Height)/cc.ScrollMax;
			vScrollBar1.Maximum = cc.ScrollMax - cc.Height;
			SetScroll();
			ct.ResumeLayout(true);
			vScrollBar1.ResumeLayout(true);
			cc.ResumeLayout(true);
		}
		
		private void CalendarResize(object sender, EventArgs e)
		{
			Resize2();
		}
		
		private void CC_DateChanged(object sender, EventArgs e)
		{
			this.OnDateChanged();
		}
		
		private void cc_ChoisirJourneeType(object sender, EventArgs e)
		{
			this.OnChoixJourneeType();
		}
		
		private void cc_LeaveCalendrier(object sender, EventArgs e)
		{
			this.OnLeaveCalendrier();
		}
		
		private void CC_HeureSouris(object sender, EventArgs e)
		{
			this.OnDateSouris();
		}
		
		/// <summary>
		/// A header double-click changes both date and style, so both events are raised, date
		/// first.
		/// </summary>
		private void CT_StyleChanged(object sender, EventArgs e)
		{
			this.OnDateChanged();
			this.OnStyleChanged();
		}

		private void CC_CalendarChanged(object sender, EventArgs e)
		{
			this.OnCalendarChanged();
		}
		
		private void CC_ActionDoubleClick(object sender, EventArgs e)
		{
			this.OnActionDoubleClick();
		}
		
		public void ZoomPlusMois()
		{
			cc.ModifierVueMois(true);
		}
		
		public void ZoomMoinsMois()
		{
			cc.ModifierVueMois(false);
		}
		
		/// <summary>
		/// Builds a diagnostic string of the scroll bar and selection positions when cd is
		/// non-empty and a task is selected; otherwise it returns an empty string.
		/// </summary>
		public String GetScrollVal()
		{
			foreach(object aux in CalWidget.Calendar.cd)
			{
				if(cc.Selected != null)
				{
					int pos = cc.getPosHours(cc.Selected.calTask.Start.Hour, cc.Selected.calTask.Start.Minute);
					return "Scroll Maximum:" + vScrollBar1.Maximum + ",Scroll:"+vScrollBar1.Value.ToString()+",Selection:"+pos.ToString()+",ScrollMax:"+cc.ScrollMax;
				}
			}
			return "";
		}
		
		private void SetScroll() 
		{
			// Users can drag Value only up to Maximum - LargeChange + 1, so dividing by that maps
			// the end of the bar to the full Maximum offset. For example, Maximum 600, LargeChange
			// 150 and Value 451 give 451*600/451 = 600. With Maximum and LargeChange both 0 the
			// divisor is 1.
			int offset = vScrollBar1.Value * vScrollBar1.Maximum / (vScrollBar1.Maximum - vScrollBar1.LargeChange + 1);
			if (offset>vScrollBar1.Maximum)
			{
				offset = vScrollBar1.Maximum;
			}
			cc.ScrollValue = offset;
		}
		
		private void VScrollBar1ValueChanged(object sender, EventArgs e)
		{
			SetScroll();
		}
		
		private void cc_KeyDown(object sender, KeyEventArgs e)
		{
			// Only Delete acts: it removes the selected task from every CalData's DataList, then
			// refreshes; with no selection only the refresh happens.
			switch(e.KeyCode) 
			{
				case Keys.Delete: {
					foreach(CalData aux in Calendar.cd)
					{
						if(cc.Selected != null)
						{
							aux.DataList.Remove(cc.Selected.calTask);
						}
					}
					UpdateCalendar();
					break;
				}
			}
		}
		
		/// <summary>
		/// Each On method raises its event with this control as sender, so subscribers never see
		/// the inner body or header.
		/// </summary>
		protected virtual void OnDateChanged() {
			if(DateChangedEvent != null)
				DateChangedEvent(this, EventArgs.Empty);
		}
		
		protected virtual void OnDateSouris() {
			if(DateSourisEvent != null)
				DateSourisEvent(this, EventArgs.Empty);
		}
				
		protected virtual void OnCalendarChanged() {
			if(CalendarChangedEvent != null)
				CalendarChangedEvent(this, EventArgs.Empty);
		}

		protected virtual void OnStyleChanged() {
			if(StyleChangedEvent != null)
				StyleChangedEvent(this, EventArgs.Empty);
		}
		
		protected virtual void OnChoixJourneeType() {
			if(ChoixJourneeTypeEvent != null)
				ChoixJourneeTypeEvent(this, EventArgs.Empty);
		}
		
		protected virtual void OnLeaveCalendrier() {
			if(LeaveCalendrierEvent != null)
				LeaveCalendrierEvent(this, EventArgs.Empty);
		}
		
		public event EventHandler CalendarChanged {
			add { CalendarChangedEvent += value; }
			remove { CalendarChangedEvent -= value; }
		}
		
		public event EventHandler StyleChanged {
			add { StyleChangedEvent += value; }
			remove { StyleChangedEvent -= value; }
		}
		
		public event EventHandler DateChanged {
			add { DateChangedEvent += value; }
			remove { DateChangedEvent -= value; }
		}
		
		public event EventHandler DateSouris {
			add { DateSourisEvent += value; }
			remove { DateSourisEvent -= value; }
		}
	
		public event EventHandler ChoixJourneeType {
			add { ChoixJourneeTypeEvent += value; }
			remove { ChoixJourneeTypeEvent -= value; }
		}
		
		public event EventHandler LeaveCalendrier {
			add { LeaveCalendrierEvent += value; }
			remove { LeaveCalendrierEvent -= value; }
		}
		
		protected virtual void OnActionDoubleClick() {
			if(ActionDoubleClickEvent != null)
				ActionDoubleClickEvent(this, EventArgs.Empty);
		}
		
		public event EventHandler ActionDoubleClick {
			add { ActionDoubleClickEvent += value; }
			remove { ActionDoubleClickEvent -= value; }
		}
		
		//Permet de gérer le scroll par la molette de la souris
		private void cc_MouseWheel(object sender, MouseEventArgs e)
		{
			// Dividing by -10 makes a standard 120-unit notch move 12 scroll units, with forward
			// rotation scrolling up; results outside the range are clamped to Minimum or Maximum.
			if(e.Delta!=0){
					int aux=(-1*e.Delta)/10;
					int auxval=vScrollBar1.Value+aux;
					if(vScrollBar1.Maximum>=auxval && vScrollBar1.Minimum<=auxval){
						vScrollBar1.Value=auxval;
					}else if(vScrollBar1.Maximum<auxval){
						vScrollBar1.Value=vScrollBar1.Maximum;
					}else if(vScrollBar1.Minimum>auxval){
						vScrollBar1.Value=vScrollBar1.Minimum;
					}
				}
		}
		
		//Ajoute un nouveau projet dans la grille
		public void AjouterJournee(ArrayList jours,string nom,Color couleur,DateTime Id)
		{
			// Uses the last CalData flagged Selected in the shared list; when none is, a fresh
			// CalData that is not added to the list is passed instead. The body gets one
			// Ajouter_JT call per date in jours.
			CalData calData=new CalData();
			foreach(CalData aux in Calendar.cd)
			{
				if(aux.Selected)calData=aux;
			}

			foreach(DateTime day in jours){
				cc.Ajouter_JT(nom,couleur,Id,day,calData);
			}
		}
		
		public void AjouterAction(DateTime heure,string nom,string legende,string commentaires,Color c1,Color c2,Color c3,Color c4)
		{
			CalData calData=new CalData();
			foreach(CalData aux in Calendar.cd)
			{
				if(aux.Selected)calData=aux;
			}
			// The task starts at heure and lasts one minute, with no recurrence rule, and the four
			// colours are mapped to the border, unselected and selected backgrounds.
			CalTask calTask=new CalTask();
			calTask.start=heure;
			calTask.end=calTask.start.AddMinutes(1);
			calTask.Summary=legende;
			calTask.Nom=nom;
			calTask.RRule=null;
			calTask.Commentaire=commentaires;
			calTask.ColorBgSelectedLeft=c3;
			calTask.ColorBgSelectedRight=c4;
			calTask.ColorBorder=c1;
			calTask.ColorBgUnselected=c2;
			// An empty nom marks the task with the Current_Maj tag; any other nom leaves the tag
			// empty.
			if(nom=="")
				calTask.Tag="Current_Maj";
			else
				calTask.Tag="";
			
			cc.Insert_Action(calTask);
		}
		
		public void SupprimerAction()
		{
			// Same removal as the Delete key: the selected task is taken out of every list before
			// both children refresh.
			foreach(CalData aux in Calendar.cd)
			{
				if(cc.Selected != null)
				{
					aux.DataList.Remove(cc.Selected.calTask);
				}
			}
			UpdateCalendar();
		}
		
		//Supprime l'action contenu dans ct
		public void SupprimerCalTask(CalTask ct)
		{
			// Removes the given task from every shared list without refreshing, unlike
			// SupprimerAction.
			foreach(CalData aux in Calendar.cd)
			{
				aux.DataList.Remove(ct);
			}
		}
		
		public void SupprimerJournees()
		{
			// The body removes its own selection, then both children are forced to redraw.
			cc.SupprimerSelection();
			UpdateCalendar();
		}
		
		/// <summary>
		/// NewEvent goes to the body and the four date-format keys go to the header; other keys are
		/// ignored.
		/// </summary>
		public void Translate(string key,string text){
			switch(key){
				case("NewEvent"):
					cc.Translate(key,text);
					break;
				case("DateFormatShort"):
				case("DateFormatNormal"):
				case("DateFormatLong"):
				case("DateFormatLong2"):
					ct.Translate(key,text);
					break;
			}
		}
		
		public void Imprimer(Graphics graphics){
		}
	}
}
