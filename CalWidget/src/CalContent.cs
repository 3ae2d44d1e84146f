using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;

namespace CalWidget
{
    /// <summary>
    /// The calendar.
    /// </summary>
    /// <remarks>
    /// This is the main calendar class 
    /// </remarks>
    internal class CalContent : System.Windows.Forms.Control
    {
		/// <summary>
		/// ocx event CalendarChanged
		/// </summary>
		/// <remarks>
		/// issued when the active calendar is selected in the week view
		/// </remarks>
        public event EventHandler CalendarChanged;

		/// <summary>
		/// ocx event DateChanged
		/// </summary>
		/// <remarks>
		/// issued when the calendar is updated or the current date is changed
		/// </remarks>
        public event EventHandler DateChanged;
        public event EventHandler HeureSouris;
        public event EventHandler ChoisirJourneeType;
        public event EventHandler LeaveCalendrier;

		/// <summary>
		/// Events of the view currently being drawn, as EventTask items sorted by Start.
		/// RefreshData rebuilds this list and SortData keeps it ordered.
		/// </summary>
		private ArrayList dataView;
        /// <summary>
        /// Screen rectangles of the week-view events drawn in the last pass, used for hit testing.
        /// Only the week view fills it; the month view clears it.
        /// </summary>
        private ArrayList dataViewed;
        /// <summary>
        /// Cells of the month grid from the last paint. Drops and clicks are resolved against
        /// these, so they stay out of date until the next repaint.
        /// </summary>
        private ArrayList cellules_mois = new ArrayList();
        // class used for 'Month View'
        public class Cellule
        {
            public int Xmin;
            public int Xmax;
            public int Ymin;
            public int Ymax;
            public DateTime date_cel;
        }
		/// <summary>
		/// Height in pixels of the whole 24-hour grid. Hour positions scale with it, and the
		/// offscreen bitmap is created at this height.
		/// </summary>
		private int scrollMax = 100;
        /// <summary>
        /// Vertical scroll offset in pixels. Mouse Y values get this added before they are mapped
        /// to times.
        /// </summary>
        private int scrollValue;
        public DateTime dtCurrentJT;
        public string heure_souris = "";
        public string strCurrentJT = "";
        private DateTime firstDate;
        private DateTime lastDate;
        private DateTime date;
        private DateTime date_debut;
        private DateTime date_fin;
        private uint firstDayOfWeek;
        private int daysByWeek;
        /// <summary>
        /// Number of days the month view spans from the first of the month. ModifierVueMois changes
        /// it in steps of 30 and never lowers it to 30 or less.
        /// </summary>
        private int qteJours = 150;
        private bool movingEvent;
        private int timeFormat;
        private string timeFormatText;
        private string timeFormatTextLeft;
        private CalendarStyle style;
        private System.Drawing.Image shadow00;
        private System.Drawing.Image shadow02;
        private System.Drawing.Image shadow10;
        private System.Drawing.Image shadow12;
        private System.Drawing.Image shadow20;
        private System.Drawing.Image shadow21;
        private System.Drawing.Image shadow22;
        private System.Drawing.Image bordsg;
        private System.Drawing.Image bordsd;
        private System.Drawing.Image bordig;
        private System.Drawing.Image bordid;
        /// <summary>
        /// Column edges: index 0 is the left edge and index n is the right edge of column n-1.
        /// Eight entries cover up to seven columns.
        /// </summary>
        private int[] limitsH = new int[8];
        /// <summary>
        /// Row edges of the month grid. The size bounds how many week rows qteJours can produce.
        /// </summary>
        private int[] limitsV = new int[1000];
        public EventTask Selected;
        private OperationMouseMove lastMouse;
        private CalTitle ct;
        private int alpha;
        /// <summary>
        /// Offscreen image of the whole grid, ScrollMax high, copied to the screen with a
        /// -scrollValue offset.
        /// </summary>
        private Bitmap _offBmp;
        /// <summary>
        /// Snapshot of the background taken while an event is being dragged. While it is set,
        /// redraws start from this copy and events are drawn with the Alpha value.
        /// </summary>
        private Bitmap _offBmpBuffer;
        private string labelNewEvent = "New event";
        private int startHour;
        private int endHour = 24;

        private System.Windows.Forms.TextBox textBox1;
        /// <summary>
        /// Keep the original pen for drawing. so we don't have to
        /// allocate and destroy pen resource each time.
        /// </summary>
        private Pen pen1 = new Pen(Color.Empty); 

        /// <summary>
        /// Keep the original brush for drawing. so we don't have to
        /// allocate and destroy brush resource each time.
        /// </summary>
        private SolidBrush sb1 = new SolidBrush(Color.Empty);

        /// <summary>
        /// Dates selected in the month view. It is null until the first click.
        /// </summary>
        private ArrayList Selection;
        /// <summary>
        /// Ctrl state tracked by the key handlers. In month view it makes clicks add to Selection
        /// instead of replacing it.
        /// </summary>
        private bool Contrl;
        Keys keyPressed;

        internal CalContent()
        {
            InitializeComponent();

            // double buffering is needed to enable our own buffering mechanism
            SetStyle(ControlStyles.DoubleBuffer, true);

            // We manually draw our whole content via onpaint
            SetStyle(ControlStyles.UserPaint, true);

            // Do not allow windows to paint background
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            // WM_MOUSEMOVE, WM_MOUSELEAVE, WM_MOUSEHOVER
            SetStyle(ControlStyles.UserMouse, true);

            // Resize not handled
            SetStyle(ControlStyles.ResizeRedraw, false);

            // With Opaque set, no background is erased, so every pixel must come from _offBmp.
            SetStyle(ControlStyles.Opaque, true);

            dataView = new ArrayList();
            dataViewed = new ArrayList();
            Selected = null;
            daysByWeek = 7;
            timeFormat = 1;
            timeFormatText = "H:mm";
            timeFormatTextLeft = "H:mm";
            firstDayOfWeek = 1;
            style = CalendarStyle.Week;
            date = DateTime.Now;
            dtCurrentJT = new DateTime();
            date_debut = new DateTime(2000, 1, 1, 0, 0, 0);
            date_fin = new DateTime(2099, 12, 31, 23, 59, 59);
            Selection = null;

            // Load images
            shadow00 = GetResourceImage("shadow-0-0.png");
            shadow02 = GetResourceImage("shadow-0-2.png");
            shadow10 = GetResourceImage("shadow-1-0.png");
            shadow12 = GetResourceImage("shadow-1-2.png");
            shadow20 = GetResourceImage("shadow-2-0.png");
            shadow21 = GetResourceImage("shadow-2-1.png");
            shadow22 = GetResourceImage("shadow-2-2.png");

            bordid = GetResourceImage("bord_inf_d.png");
            bordig = GetResourceImage("bord_inf_g.png");
            bordsg = GetResourceImage("bord_sup_g.png");
            bordsd = GetResourceImage("bord_sup_d.png");
        }

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // CalContent
            // 
            this.AllowDrop = true;
            // 
            // textBox1
            // 
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.textBox1.Location = new System.Drawing.Point(40, 48);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(80, 64);
            this.textBox1.TabIndex = 0;
            this.textBox1.Visible = false;
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox1KeyDown);
            this.textBox1.Leave += new System.EventHandler(this.TextBox1Leave);
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBox1KeyPress);

            // Add other controls
            Controls.Add(this.textBox1);

            // Attach callback to control events
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.CalContentPaint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CalContentMouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CalContentMouseDown);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CalContentMouseUp);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.CalContentClick);
            this.SizeChanged += new System.EventHandler(this.CalContentSizeChanged);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.CalContentDragEnter);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.CalContentDrop);
            this.MouseLeave += new EventHandler(CalContent_MouseLeave);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CalKeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CalKeyUp);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CalKeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public void DefineTitle(CalTitle ct)
        {
            this.ct = ct;
        }

        /// <summary>
        /// Widens or narrows the month view by 30 days. When narrowing, qteJours never drops below
        /// 30, e.g. 60 -&gt; 30 but 30 stays 30.
        /// </summary>
        public void ModifierVueMois(Boolean negatif) {
            if (!negatif)
                qteJours = qteJours + 30;
            else if (qteJours > 30)
                qteJours = qteJours - 30;
            UpdateCalendar(true);
        }

        /// <summary>
        /// Returns a Graphics on a freshly drawn _offBmp; the caller must dispose it. During a drag
        /// it restores the cached background, so only the dragged event needs drawing.
        /// </summary>
        private Graphics GenerateBackground()
        {
            if (movingEvent && _offBmpBuffer!=null){

                if (_offBmp!=null)
                  _offBmp.Dispose();
                
                // Copies the cached background instead of painting the grid again for every mouse
                // move.
                _offBmp=_offBmpBuffer.Clone(new Rectangle (0,0,_offBmpBuffer.Width, _offBmpBuffer.Height), _offBmpBuffer.PixelFormat);

                return Graphics.FromImage(_offBmp);
                }


            // The bitmap is rebuilt only when the grid height or the client width has changed.
            if ( (_offBmp==null) || (_offBmp.Height != scrollMax) || (_offBmp.Width != ClientRectangle.Width) )
            {
               if (_offBmp!=null){ 
                   _offBmp.Dispose();
               }
                _offBmp = new Bitmap(ClientRectangle.Width, scrollMax);
            }
            Graphics g = Graphics.FromImage(_offBmp);
            g.Clear(Color.White);

            if (style == CalendarStyle.Month)
            {
                PaintStyleMonth(g);
            }
            else
            {
                PaintStyleWeek(g);
            }
            // The first frame of a drag caches the background. Alpha transparency applies from the
            // next frame on, once _offBmpBuffer is set.
            if (movingEvent)
                _offBmpBuffer= _offBmp.Clone(new Rectangle (0,0,_offBmp.Width, _offBmp.Height), _offBmp.PixelFormat);
            return g;
        }

        /// <summary>
        /// Draws the full content offscreen, draws the selected event last so it sits on top, then
        /// copies it to the screen.
        /// </summary>
        private void Repaint2()
        {
            if (ClientRectangle.Width < 1 || ClientRectangle.Height  < 1)
                return;
            Graphics g = GenerateBackground();
            if (style != CalendarStyle.Month && Selected != null)
                drawTask(g, Selected);
            g.Dispose();
            Paint2();
        }

        /// <summary>
        /// Copies the existing offscreen bitmap to the window. It falls back to a full redraw when
        /// the bitmap size no longer matches.
        /// </summary>
        private void Paint2()
        {
            if (_offBmp == null || _offBmp.Height != scrollMax || _offBmp.Width != ClientRectangle.Width) 
			{
                Repaint2();
                return;
            }

            if (ClientRectangle.Width < 1 || ClientRectangle.Height < 1)
                return;
            
            // We know that we are recomputing everything all the time
            // so we don't need PaintEventArgs
            

            Graphics g = Graphics.FromHwnd(this.Handle);
            g.DrawImage(_offBmp, 0, -scrollValue);
            g.Dispose();
        }

       private void CalContentPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Assumes _offBmp already exists. Size changes and UpdateCalendar build it through
            // Repaint2.
            e.Graphics.DrawImage(_offBmp, 0, -scrollValue);
        }

        private void CalContentDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            e.Effect = System.Windows.Forms.DragDropEffects.Move;
        }

        private void CalContentDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Adds the scroll offset so Y is measured in grid coordinates. PointToClient then
            // converts the screen drop point.
            int Y = e.Y + scrollValue;
            Point mappedPoint = PointToClient(new Point(e.X, Y));

            if (style == CalendarStyle.Month)
            {
                // we collect data from JTList
                // and create an object
                if (e.Data.GetDataPresent(typeof(Hashtable)))
                {
                    // on peut faire le drag d'un jour type vers le calendrier
                    // on accepte tout sur une case vide
                    Hashtable htTest = (Hashtable)e.Data.GetData(typeof(Hashtable));

                    // on détermine la cellule où on fait l'insertion
                    Cellule cel = QuelleCellule(mappedPoint.X, mappedPoint.Y);
                    if (cel == null)
                        return;

                    // on récupère le CalData actif pour insertion
                    CalData cd_memo = null;
                    // When several calendars are marked Selected, the last one found is used.
                    foreach (CalData cd in Calendar.cd)
                    {
                        if (cd.Selected)
                            cd_memo = cd;
                    }
                    if (cd_memo == null)
                        return;

                    if (Selection != null)
                        if (Selection.Count > 0) {
                            // le drop est dans la sélection
                            if (Selection.Contains(cel.date_cel)) {
                                // reconstituer le JT : nom + couleur + identifiant
                                foreach (DateTime dt in Selection)
                                    Ajouter_JT(htTest["nom"].ToString(), (Color)htTest["couleur"], (DateTime)htTest["identifiant"], dt, cd_memo);
                                Selection.Clear();
                            }
                            // le drop est en dehors de la sélection, on supprime tout on drop
                            else
                                Ajouter_JT(htTest["nom"].ToString(), (Color)htTest["couleur"], (DateTime)htTest["identifiant"], cel.date_cel, cd_memo);
                        }
                        else
                            Ajouter_JT(htTest["nom"].ToString(), (Color)htTest["couleur"], (DateTime)htTest["identifiant"], cel.date_cel, cd_memo);
                    else
                        Ajouter_JT(htTest["nom"].ToString(), (Color)htTest["couleur"], (DateTime)htTest["identifiant"], cel.date_cel, cd_memo);
                }
            }

            if (style == CalendarStyle.Day)
            {
                if (e.Data.GetDataPresent(typeof(Hashtable)))
                {
                    // on enregistre la nouvelle action dans le CalData
                    Hashtable htTest = (Hashtable)e.Data.GetData(typeof(Hashtable));

                    // uniquement les action, pas les journées type (couleur)
                    if (htTest["couleur"] != null)
                        return;

                    CalTask calTask = new CalTask();
                    calTask.start = getPosDateTime(mappedPoint.X, mappedPoint.Y);
                    // hors de la grille, pas d'heure où poser l'action
                    if (calTask.start == DateTime.MinValue)
                        return;
                    // A new action starts one minute long; the user resizes it afterwards.
                    calTask.end = calTask.start.Add(new TimeSpan(0, 1, 0));
                    calTask.Summary = htTest["legende"].ToString();
                    calTask.Tag = "";
                    calTask.Nom = htTest["nom"].ToString();
                    calTask.RRule = null;
                    calTask.Commentaire = htTest["commentaires"].ToString();
                    calTask.ColorBgSelectedLeft = (Color)htTest["colorBgSelectedLeft"];
                    calTask.ColorBgSelectedRight = (Color)htTest["colorBgSelectedRight"];
                    calTask.ColorBgUnselected = (Color)htTest["colorBgUnselected"];
                    calTask.ColorBorder = (Color)htTest["colorBorder"];

                    // On l'accroche à la date du jour dans le CalData actif
                    Insert_Action(calTask);
                }
            }
            // refresh
            UpdateCalendar(true);
        }

        /// <summary>
        /// Sets the day type of one date. The task already on that date in cd is removed first,
        /// so each date keeps one day type in cd; other calendars keep theirs.
        /// </summary>
        public void Ajouter_JT(string nom, Color couleur, DateTime Id, DateTime date_jt, CalData cd)
        {
            // on vérifie si l'action existe dans cd, auquel cas on supprime d'abord
            CalTask emt = Quelle_JT(date_jt, cd);
            if (emt != null)
                cd.DataList.Remove(emt);

            // on ajoute au calendrier l'action dans la CalData active (visible)
            CalTask calTask = new CalTask();
            calTask.start = new DateTime(date_jt.Year, date_jt.Month, date_jt.Day, 0, 0, 0);
            // Spans the whole day, from 00:00:00 to 23:59:59.
            calTask.end = calTask.start.Add(new TimeSpan(23, 59, 59));
            calTask.Summary = nom;
            calTask.Couleur = couleur;
            calTask.RRule = null;
            calTask.JT_nom = nom;
            calTask.Identifiant = Id;
            cd.DataList.Add(calTask);
        }

        private void CalContentClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
        }

        private void CalContentSizeChanged(object sender, System.EventArgs e)
        {
            IsChangeText();

            Repaint2();
            if (ct != null)
                ct.setWidth(ClientRectangle.Width);
        }

        /// <summary>
        /// Loads an image embedded under CalWidget.resources.&lt;name&gt; in the calling assembly.
        /// A missing resource yields a null stream, and Image.FromStream then fails.
        /// </summary>
        private Image GetResourceImage(string name)
        {
            // Try to find the calling assembly to add resources location when it is founded
            Assembly caller = Assembly.GetCallingAssembly();

            // Retrieve the embedded resource of our assembly via
            // assembly.GetManifestResourceStream()
            Stream stream = caller.GetManifestResourceStream("CalWidget.resources."+name);

            // Create the thing via stream
            return Image.FromStream(stream);
        }

		// Draws the text on as many whole lines as fit in the given height
        private void PaintText(Graphics g, Font font1, SolidBrush brush, string text, int x, int y, int width, int height)
        {
                // Rounds the height down to whole text lines, with at least one line. For example,
                // a 13 px font in a 40 px area gives 39 px, three lines.
                int lineNumber = font1.Height;
                while (lineNumber+ font1.Height < height)
                    lineNumber = lineNumber + font1.Height;
                RectangleF drawRect = new RectangleF(x, y, width, lineNumber);
                  g.DrawString(text, font1, brush, drawRect);
        }

		// Little helper to augment alpha value in colors
        private Color Color2Alpha(Color color) 
           {
             return Color.FromArgb(alpha, color.R, color.G, color.B);
           } 

		// Little helper to handle alpha color
        private void PaintTasksPref(Graphics g, EventTask et, int x1, int y1, int ancho, int alto)
        {
            int r1 = et.calTask.ColorBgSelectedLeft.R;
            int g1 = et.calTask.ColorBgSelectedLeft.G;
            int b1 = et.calTask.ColorBgSelectedLeft.B;
            int r2 = et.calTask.ColorBgSelectedRight.R - r1;
            int g2 = et.calTask.ColorBgSelectedRight.G - g1;
            int b2 = et.calTask.ColorBgSelectedRight.B - b1;
            int a;
            
            if (_offBmpBuffer != null)
            	a = alpha;
            else
            	a = 255;
            
            if (et.calData.Selected)
            {
                int i;
                
                // Tall events leave 14 px at the top for the title band that drawPartTask paints.
                if (alto - y1 + 1> 30)
                {
	                i = 0;
	                y1 = y1 + 14;
	                // Column i mixes linearly between the left and right colours: colour = left +
	                // i*(right-left)/ancho. For example, i = 0 gives the left colour and i = ancho
	                // gives the right one.
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 6);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 4);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 3);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 2);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 2);
                    
	                i = ancho - 5;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 2);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 2);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 3);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 4);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 6);
                }
                else
                {
                    //barre bleue
	                i = 0;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 5, x1 + i, alto - 6);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 3, x1 + i, alto - 4);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 2, x1 + i, alto - 3);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 1, x1 + i, alto - 2);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 1, x1 + i, alto - 2);
                    //barre rouge
	                i = ancho - 5;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 1, x1 + i, alto - 2);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 1, x1 + i, alto - 2);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 2, x1 + i, alto - 3);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 3, x1 + i, alto - 4);
	                i++;
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1 + 5, x1 + i, alto - 6);
                }
                
                i = 5;
	            for (i=5; i < ancho - 5; i++)
	            {
	                pen1.Color = Color.FromArgb(a, r1 + i*r2/ancho, g1 + i*g2/ancho, b1 + i*b2/ancho);
	                g.DrawLine(pen1, x1 + i, y1, x1 + i, alto - 1);
	            }
            }
            else
            {
            	pen1.Color=Color2Alpha(et.calData.ColorBgUnselected);
            	sb1.Color=Color2Alpha(et.calData.ColorBgUnselected);
                int i = 0;
                // Top
                g.DrawLine(pen1, x1 + i, y1 + 5, x1 + i, alto - 6);
                i++;
                g.DrawLine(pen1, x1 + i, y1 + 3, x1 + i, alto - 4);
                i++;
                g.DrawLine(pen1, x1 + i, y1 + 2, x1 + i, alto - 3);
                i++;
                g.DrawLine(pen1, x1 + i, y1 + 1, x1 + i, alto - 2);
                i++;
                g.DrawLine(pen1, x1 + i, y1 + 1, x1 + i, alto - 2);
                // Bottom
                i = ancho - 5;
                g.DrawLine(pen1, x1 + i, y1 + 1, x1 + i, alto - 2);
                i++;
                g.DrawLine(pen1, x1 + i, y1 + 1, x1 + i, alto - 2);
                i++;
                g.DrawLine(pen1, x1 + i, y1 + 2, x1 + i, alto - 3);
                i++;
                g.DrawLine(pen1, x1 + i, y1 + 3, x1 + i, alto - 4);
                i++;
                g.DrawLine(pen1, x1 + i, y1 + 5, x1 + i, alto - 6);
                // Fill
                g.FillRectangle(sb1, x1 + 5, y1, ancho - 10, alto - y1);
            }
        }

        /// <summary>
        /// Converts a time of day to a y pixel in the grid. For example, 12:30 with ScrollMax 960
        /// gives 960*12.5/24 = 500.
        /// </summary>
        public int getPosHours(double hour, double minute)
        {
            double h = hour + minute/60.0;
            return ((int)(scrollMax*h/24.0));
        }
        /// <summary>
        /// Draws one event in its day column and records its rectangle in dataViewed for hit
        /// testing. Every event is drawn 20 px high, whatever its duration.
        /// </summary>
        private void drawPartTask(Graphics g, EventTask et, DateTime start, DateTime end, bool drawBegin, bool drawEnd)
        {
            if (end < firstDate || start > lastDate)
                return;

            int y1 = getPosHours(start.Hour, start.Minute);
            // Pulls events in the last hour upward so the 20 px box stays inside the grid. For
            // example, 23:40 moves 20 px up.
            if (start.Hour == 23)
                y1 = y1 -start.Minute/2;
            int y2 = y1+20;

            if (y1 == 0 && y2 == 0)
                return;

            if (!drawBegin)
                y1 -= 15;
            if (!drawEnd)
                y2 += 7;

            int i = 0;
            // Finds the column whose weekday matches start. This assumes start falls within the
            // displayed days; otherwise the loop never ends.
            while (firstDate.AddDays(i).DayOfWeek != start.DayOfWeek)
            {
                // It must be impossible to reach firstDate.AddDays(6).DayOfWeek
                // if daysbyweek are less than 7
                i++;
            }
            RectangleViewed rv;
            rv.day = i;
            rv.y = y1;
            rv.y2 = y2;
            rv.et = et;
            dataViewed.Add(rv);

            Rectangle rec;
            System.Drawing.Imaging.ImageAttributes att;
            // Shadows are drawn only for the selected event of the active calendar, and never
            // during a drag.
            if (_offBmpBuffer==null)
                if (et.calData.Selected && et == Selected)
            {
                att = new System.Drawing.Imaging.ImageAttributes();
                att.SetWrapMode(System.Drawing.Drawing2D.WrapMode.Tile);

                rec = new Rectangle(limitsH[i] - 5, y1 + 5, shadow00.Width, shadow00.Height);
                g.DrawImage(shadow00, rec, 0, 0, shadow00.Width, shadow00.Height, GraphicsUnit.Pixel, att);
                rec = new Rectangle(limitsH[i + 1] + 1, y1 + 5, shadow02.Width, shadow02.Height);
                g.DrawImage(shadow02, rec, 0, 0, shadow02.Width, shadow02.Height, GraphicsUnit.Pixel, att);

                rec = new Rectangle(limitsH[i] - 5, y2 - 6, shadow20.Width, shadow20.Height);
                g.DrawImage(shadow20, rec, 0, 0, shadow20.Width, shadow20.Height, GraphicsUnit.Pixel, att);
                rec = new Rectangle(limitsH[i + 1] - 9, y2 - 6, shadow22.Width, shadow22.Height);
                g.DrawImage(shadow22, rec, 0, 0, shadow22.Width, shadow22.Height, GraphicsUnit.Pixel, att);

                rec = new Rectangle(limitsH[i] - 5, y1 + 5 + shadow00.Height, shadow10.Width, y2 - 6 - (y1 + 5 + shadow00.Height));
                g.DrawImage(shadow10, rec, 0, 0, shadow10.Width, shadow10.Height, GraphicsUnit.Pixel, att);
                rec = new Rectangle(limitsH[i + 1] + 1, y1 + 5 + shadow00.Height, shadow12.Width, y2 - 6 - (y1 + 5 + shadow00.Height));
                g.DrawImage(shadow12, rec, 0, 0, shadow12.Width, shadow12.Height, GraphicsUnit.Pixel, att);

                rec = new Rectangle(limitsH[i] - 5 + shadow20.Width, y2, limitsH[i + 1] - 9 - (limitsH[i] - 5 + shadow20.Width), shadow21.Height);
                g.DrawImage(shadow21, rec, 0, 0, shadow21.Width, shadow21.Height, GraphicsUnit.Pixel, att);

                att.Dispose();
            }

            // The column x range is limitsH[i]..limitsH[i+1]. y2-1 is passed as the bottom
            // coordinate.
            PaintTasksPref(g, et, limitsH[i] + 1, y1 + 1, limitsH[i + 1] - limitsH[i] - 1, y2 - 1);

            int a;
            if (_offBmpBuffer != null)
            	a = alpha;
            else
            	a = 255;
            
            Color BorderColor = et.calTask.ColorBorder;
            BorderColor = Color.FromArgb(a, BorderColor.R, BorderColor.G, BorderColor.B);
            pen1.Color = BorderColor;

            g.DrawLine(pen1, limitsH[i], y1 + 6, limitsH[i], y2 - 7); // left
            g.DrawLine(pen1, limitsH[i + 1], y1 + 6, limitsH[i + 1], y2 - 7); // right
            g.DrawLine(pen1, limitsH[i] + 6, y1, limitsH[i + 1] - 6, y1); // Top
            g.DrawLine(pen1, limitsH[i] + 6, y2 - 1, limitsH[i + 1] - 6, (y2 - 1)); // Low
            // corner
            g.DrawLine(pen1, limitsH[i + 1] - 5, y2 - 2, limitsH[i + 1] - 4, y2 - 2);
            g.DrawLine(pen1, limitsH[i + 1] - 2, y2 - 4, limitsH[i + 1] - 3, y2 - 3);
            g.DrawLine(pen1, limitsH[i + 1] - 1, y2 - 6, limitsH[i + 1] - 1, y2 - 5);

            g.DrawLine(pen1, limitsH[i] + 4, y2 - 2, limitsH[i] + 5, y2 - 2);
            g.DrawLine(pen1, limitsH[i] + 3, y2 - 3, limitsH[i] + 2, y2 - 4);
            g.DrawLine(pen1, limitsH[i] + 1, y2 - 6, limitsH[i] + 1, y2 - 5);

            g.DrawLine(pen1, limitsH[i] + 4, y1 + 1, limitsH[i] + 5, y1 + 1);
            g.DrawLine(pen1, limitsH[i] + 3, y1 + 2, limitsH[i] + 2, y1 + 3);
            g.DrawLine(pen1, limitsH[i] + 1, y1 + 4, limitsH[i] + 1, y1 + 5);

            g.DrawLine(pen1, limitsH[i + 1] - 5, y1 + 1, limitsH[i + 1] - 4, y1 + 1);
            g.DrawLine(pen1, limitsH[i + 1] - 3, y1 + 2, limitsH[i + 1] - 2, y1 + 3);
            g.DrawLine(pen1, limitsH[i + 1] - 1, y1 + 4, limitsH[i + 1] - 1, y1 + 5);

            sb1.Color = BorderColor;
            Font font1 = new Font("Tahoma", 8, FontStyle.Bold);
            string s = et.Start.ToString(timeFormatText) + " : " + et.calTask.Summary;
            if (et.calTask.Commentaire != "" && et.calTask.Commentaire != null)
                s = s + " (" + et.calTask.Commentaire + ")";
            
            
            // Only boxes taller than 30 px get the title band and offset text. With a fixed height
            // of 20 px this applies only when drawBegin or drawEnd widen the box.
            if (y2 - y1 - 1 > 30) //better from the 16, 1 for extra space
            {
                if (et.calData.Selected)
                {
                    g.DrawLine(pen1, limitsH[i] + 6, y1 + 1, limitsH[i + 1] - 6, y1 + 1);
                    g.DrawLine(pen1, limitsH[i] + 4, y1 + 2, limitsH[i + 1] - 4, y1 + 2);
                    g.DrawLine(pen1, limitsH[i] + 3, y1 + 3, limitsH[i + 1] - 3, y1 + 3);
                    g.DrawLine(pen1, limitsH[i] + 2, y1 + 4, limitsH[i + 1] - 2, y1 + 4);
                    g.DrawLine(pen1, limitsH[i] + 2, y1 + 5, limitsH[i + 1] - 2, y1 + 5);
                    BorderColor = et.calData.ColorBorder;
                    BorderColor = Color.FromArgb(a, BorderColor.R, BorderColor.G, BorderColor.B);
                    sb1.Color = BorderColor;
                    g.FillRectangle(sb1, limitsH[i] + 1, y1 + 6, limitsH[i + 1] - limitsH[i] - 1, 9);
                    sb1.Color =  et.calData.ColorText;
                }
                PaintText(g, font1, sb1, s, limitsH[i] + 5, y1+17, limitsH[i + 1] - limitsH[i] - 8, y2 - y1 - 16);
            }
            else
            {
                sb1.Color = et.calData.ColorText;
                PaintText(g, font1, sb1, s, limitsH[i] + 5, y1+2, limitsH[i + 1] - limitsH[i] - 8, y2 - y1 - 1);
            }

            font1.Dispose();
        }

        /// <summary>
        /// Draws one event in the days shown. An end at exactly midnight is pulled back
        /// one second so the event stays on its own day. Events starting outside the days shown
        /// are drawn as a one-minute mark at their start or end.
        /// </summary>
        private void drawTask(Graphics g, EventTask et)
        {
            DateTime dtEnd = et.End;
            if (dtEnd.Hour == 0 && dtEnd.Minute == 0)
            {
                if (et.Start != dtEnd)
                    dtEnd = dtEnd.AddSeconds(-1);
                else
                {
                    dtEnd = dtEnd.AddMinutes(1);
                }
            }
            DateTime dtStartDay = new DateTime(firstDate.Year, firstDate.Month, firstDate.Day, 0, 0, 0);
            DateTime dtEndDay = new DateTime(lastDate.Year, lastDate.Month, lastDate.Day, 23, 59, 0);

            // Events outside the days shown are drawn at their limits
            if (et.Start < dtStartDay)
            {
                drawPartTask(g, et, dtStartDay, dtStartDay.AddMinutes(1), true, true);
                return;
            }
            if (et.Start > dtEndDay)
            {
                drawPartTask(g, et, dtEndDay, dtEndDay.AddMinutes(1), true, true);
                return;
            }

            drawPartTask(g, et, et.Start, dtEnd, true, true);
        }

        private void PaintTasks(Graphics g)
        {
            // Cleared before drawing so hit testing only sees what is on screen now. The selected
            // event is skipped here and drawn last by Repaint2.
            dataViewed.Clear();
            foreach (EventTask et in dataView)
            {
                if (Selected != et)
                    drawTask(g, et);
            }
        }

        private void PaintHours(Graphics g)
        {
            int y;

            Color c1 = Color.FromArgb(255, 229, 229, 229);
            Color c2 = Color.FromArgb(255, 204, 204, 204);
            // Half-hour lines: odd indices get the lighter half-hour colour, even ones the darker
            // hour colour.
            int max = 24 * 2;
            for (int i = 1; i < max; i++)
            {
                if (i % 2 == 0)
                    pen1.Color = c2;
                else
                    pen1.Color = c1;
                y = scrollMax*i/max;
                g.DrawLine(pen1, 40, y, ClientRectangle.Width, y);
            }

            // le mettre ailleurs comme il s'agit d'une const faire gaffe au modification timeFormatText/... 
            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Far;

            Font font1 = new Font("Tahoma", 8);
            sb1.Color = Color.FromArgb(255, 0, 0, 0);
            for (int i = 1; i <= 23; i++)
            {
                DateTime dt = new DateTime(1, 1, 1, i, 0, 0);
                g.DrawString(dt.ToString(timeFormatTextLeft), font1, sb1, 38, scrollMax*i/24 - font1.Height, drawFormat);
            }
            font1.Dispose();
        }
        private void PaintStyleWeek(Graphics g)
        {
            // Day style draws a single column. Otherwise there are daysByWeek columns, at most 7
            // because limitsH has 8 entries.
            int max = style == CalendarStyle.Day ? 1 : daysByWeek;

            pen1.Color = Color.FromArgb(255, 204,204,204);

            
            g.DrawLine(pen1, 40, 0, 40, scrollMax);
            limitsH[0] = 40;
            limitsH[max] = ClientRectangle.Width-1;

            for (int i = 1; i < max; i++)
                limitsH[i] = (limitsH[daysByWeek] - limitsH[0]) * i / daysByWeek + limitsH[0];

            for (int i = 1; i <= max ; i++)
                g.DrawLine(pen1, limitsH[i], 0, limitsH[i], scrollMax);

            Color backcol = Color.FromArgb(255, 247,247,247);
            for (int i = 0; i < max; i++)
            {
                sb1.Color = backcol;
                if (firstDate.AddDays(i).ToString("yyyyMMdd") == date.ToString("yyyyMMdd"))
                    g.FillRectangle(sb1, limitsH[i] + 1, 0, limitsH[i + 1] - limitsH[i] - 1, scrollMax);
                sb1.Color = Color.FromArgb(255, 236, 243, 252);
                if (firstDate.AddDays(i).ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd"))
                    g.FillRectangle(sb1, limitsH[i] + 1, 0, limitsH[i + 1] - limitsH[i] - 1, scrollMax);
            }

            PaintHours(g);

            // Lightly shades the hours before StartHour and after EndHour.
            sb1.Color = Color.FromArgb(12, 0, 0, 0);
            g.FillRectangle(sb1, 0, 0, ClientRectangle.Width, getPosHours(startHour,0));
            g.FillRectangle(sb1, 0, getPosHours(endHour, 0), ClientRectangle.Width, scrollMax-getPosHours(endHour,0));
            PaintTasks(g);
        }
        
        /// <summary>
        /// Writes an event's summary on one text line of a month cell, 13 px per line. Lines that
        /// would overflow the cell are skipped. The yellow text is drawn only for selected dates.
        /// </summary>
        private void drawTaskMonth(Graphics g, EventTask et, int col, int row, int line)
        {
            Font font1 = new Font("Tahoma", 8, FontStyle.Bold);
            sb1.Color = Color.Yellow;
            int y1 = limitsV[row] + 5 + (line) * 13 + 11;
            SolidBrush sbWhite = new SolidBrush(Color.White);
            if (y1 < limitsV[row + 1] - 11)
            {
                // pour l'ombre
                PaintText(g, font1, sbWhite, et.calTask.Summary, limitsH[col] + 4, y1 + 1, limitsH[col + 1] - limitsH[col] - 5, 11);

                // pour le texte en jaune
                if (Selection != null)
                    if (Selection.Count > 0)
                        if (Selection.Contains(et.Start))
                            PaintText(g, font1, sb1, et.calTask.Summary, limitsH[col] + 5, y1, limitsH[col + 1] - limitsH[col] - 5, 11);
            }
            font1.Dispose();
            sbWhite.Dispose();
        }

        private void PaintTasksMonth(Graphics g)
        {
            dataViewed.Clear();

            int col=0, row=0, line;

            // Walks the days in the same order as the cell layout, seven columns per row, so col
            // and row match PaintStyleMonth.
            for (DateTime dt = firstDate; dt < lastDate; dt = dt.AddDays(1))
            {
                line = 0;
                foreach (EventTask et in dataView)
                {
                    if (dt.ToString("yyyyMMdd") == et.calTask.start.ToString("yyyyMMdd"))
                    {
                        drawTaskMonth(g, et, col, row, line);
                        line++;
                    }
                }

                col++;
                if (col == 7)
                {
                    col=0;
                    row++;
                }
            }
        }

        private void PaintStyleMonth(Graphics g)
        {
            // Week rows in the range. For example, 35 days gives 34/7+1 = 5 rows.
            int rows = (lastDate - firstDate).Days / 7 + 1;

            pen1.Color = Color.FromArgb(255, 204,204,204);
            for (int i = 0; i <= 7; i++)
                limitsH[i] = ClientRectangle.Width * i / 7;

            for (int i = 0; i <= rows; i++)
                limitsV[i] = 31 + (scrollMax - 31) * i / (rows);

            for (int i = 1; i <= 6; i++)
                g.DrawLine(pen1, limitsH[i], limitsV[0], limitsH[i], scrollMax);

            for (int i = 0; i < rows; i++)
                g.DrawLine(pen1, 0, limitsV[i], ClientRectangle.Width, limitsV[i]);

            DateTime dt = firstDate;
            int col=0, row=0;
            Color linecol = Color.FromArgb(255, 198, 198, 198);
            Color datecol = Color.FromArgb(255, 64, 64, 64);
            Color textcol = Color.FromArgb(255, 0, 0, 0);

            Color currentpen = linecol;

            Font font1 = new Font("Tahoma", 9);
            Font fontb = new Font("Tahoma", 9, FontStyle.Bold);
            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Far;
            
            cellules_mois.Clear();
            // Draws each cell and records its bounds in cellules_mois, which is used later for hit
            // testing.
            for (; dt < lastDate; dt = dt.AddDays(1))
            {

                if (dt.ToString("yyyyMMdd") == date.ToString("yyyyMMdd"))
                {
                    sb1.Color = Color.FromArgb(255, 247, 247, 247);
                    g.FillRectangle(sb1, limitsH[col] + 1, limitsV[row] + 1, limitsH[col + 1] - limitsH[col] - 1, limitsV[row + 1] - limitsV[row] - 1);
                }
                
                if (Selection != null)
                    if (Selection.Count>0)
                        if (Selection.Contains(dt))
                        {
                            sb1.Color = Color.FromArgb(30, 100, 100, 100);
                    g.FillRectangle(sb1, limitsH[col] + 1, limitsV[row] + 1, limitsH[col + 1] - limitsH[col] - 1, limitsV[row + 1] - limitsV[row] - 1);
                }
	            
                // inscrire la journée type de l'égéance dt
                CalTask ct = Quelle_JT(dt);
                if(ct!=null)
                {
// background de toute la cellule de la couleur du jour type
	                int Xmin = limitsH[col] + 1;
	                int Ymin = limitsV[row] + 1;
	                int Xmax = Xmin + limitsH[col + 1] - limitsH[col] - 1;
	                int Ymax = Ymin + limitsV[row + 1] - limitsV[row] - 1;
	                SolidBrush sb = new SolidBrush(Color.FromArgb(200, ct.Couleur.R, ct.Couleur.G, ct.Couleur.B));
	                g.FillRectangle(sb, Xmin, Ymin, limitsH[col + 1] - limitsH[col] - 1, limitsV[row + 1] - limitsV[row] - 1);
	                sb.Dispose();
	
//	                dessiner les 4 coins plus foncés
	                System.Drawing.Imaging.ImageAttributes att = new System.Drawing.Imaging.ImageAttributes();
	                att.SetWrapMode(System.Drawing.Drawing2D.WrapMode.Tile);
	                
	                Rectangle rc = new Rectangle(Xmin, Ymin, bordsg.Width, bordsg.Height);
	                g.DrawImage(bordsg, rc, 0, 0, bordsg.Width, bordsg.Height, GraphicsUnit.Pixel, att);
	                rc = new Rectangle(Xmax-bordsd.Width, Ymin, bordsd.Width, bordsd.Height);
	                g.DrawImage(bordsd, rc, 0, 0, bordsd.Width, bordsd.Height, GraphicsUnit.Pixel, att);
	                rc = new Rectangle(Xmin, Ymax-bordig.Height, bordig.Width, bordig.Height);
	                g.DrawImage(bordig, rc, 0, 0, bordig.Width, bordig.Height, GraphicsUnit.Pixel, att);
	                rc = new Rectangle(Xmax-bordid.Width, Ymax-bordid.Height, bordid.Width, bordid.Height);
	                g.DrawImage(bordid, rc, 0, 0, bordid.Width, bordid.Height, GraphicsUnit.Pixel, att);
	                att.Dispose();
                }
                
                // on crée une cellule référencée dans un ArrayList
                Cellule cel = new Cellule();
                cel.Xmin = limitsH[col] + 1;
                cel.Ymin = limitsV[row] + 1;
                cel.Xmax = limitsH[col + 1] - 1;
                cel.Ymax = limitsV[row + 1] - 1;
                cel.date_cel = dt;
                cellules_mois.Add(cel);
                
                
                string strJour = "";
                sb1.Color = currentpen;
                SolidBrush sbWhite = new SolidBrush(Color.White);
                if (dt.Day == 1)
                {
	                strJour = dt.ToString("MMMM") + " " + dt.Day.ToString();

                    g.DrawString(strJour, fontb, sbWhite, limitsH[col+1]-3, limitsV[row]+3, drawFormat);
                    g.DrawString(strJour, fontb, sb1, limitsH[col+1]-4, limitsV[row]+2, drawFormat);
                    // Day numbers before the first "1st" use the faint colour; after it they
                    // switch to the darker one.
                    currentpen = datecol;
                }
                else
                {
                	strJour += dt.Day.ToString();
                
                    g.DrawString(strJour, font1, sbWhite, limitsH[col + 1] - 3, limitsV[row] + 3, drawFormat);
                    g.DrawString(strJour, font1, sb1, limitsH[col + 1] - 4, limitsV[row] + 2, drawFormat);
                }
                sbWhite.Dispose();


                col++;
                if (col == 7)
                {
                    col = 0;
                    row ++;
                }
            }
            sb1.Color = textcol;

            dt = firstDate;
            drawFormat.Alignment = StringAlignment.Center;
            for (int c1 = 0; c1 <= 6; c1++)
            {
                // The weekday headers come from the first seven days, so they follow
                // firstDayOfWeek.
                g.DrawString(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dt.ToString("dddd")), fontb, sb1, (limitsH[c1] + limitsH[c1 + 1]) / 2, limitsV[0] - font1.Height, drawFormat);
                dt = dt.AddDays(1);
            }
            font1.Dispose();
            fontb.Dispose();
            drawFormat.Dispose();


            PaintTasksMonth(g);
        }

        
        private void CalContent_MouseLeave(object sender, EventArgs e)
        {
            OnSourisQuitteCal();
        }

        /// <summary>
        /// Bounds are exclusive, so a point on a grid line or a cell edge hits no cell and null is
        /// returned.
        /// </summary>
        private Cellule QuelleCellule(int X, int Y)
        {
            // on clique sur la grille
            // on cherche quelle cellule du tableau receuille la coordonnée numérique de la date
            
            foreach (Cellule cel in cellules_mois)
                if (X > cel.Xmin && X < cel.Xmax && Y > cel.Ymin && Y < cel.Ymax)
                    return cel;
            // on a pas trouvé l'emplacement dans la grille
            return null;
        }

        /// <summary>
        /// Returns the first task in any calendar that starts on dt's calendar day, whatever its
        /// time, or null if there is none.
        /// </summary>
        private CalTask Quelle_JT(DateTime dt)
        {
            // on clique sur un jour de la grille, à l'intéreur du tableau du mois
			// recherche de JT à la date de dt

            // on prend les JT de tous les calendriers
            foreach (CalData cd in Calendar.cd)
            {
                    foreach (CalTask ct1 in cd.DataList)
                    {
                        if (ct1.start.Year == dt.Year && ct1.start.Month == dt.Month && ct1.start.Day == dt.Day)
                            return ct1;
                    }
            }
            // on a pas trouvé de JT à cette adresse
            return null;
        }
        /// <summary>
        /// The task of cd that starts on dt's calendar day, or null.
        /// </summary>
        private CalTask Quelle_JT(DateTime dt, CalData cd)
        {
            foreach (CalTask ct1 in cd.DataList)
            {
                if (ct1.start.Date == dt.Date)
                    return ct1;
            }
            return null;
        }
        private CalTask QuelleAction(DateTime dt)
        {
            // recherche de l'action qui commence exactement à dt

            // on prend les actions de tous les calendriers
            foreach (CalData cd in Calendar.cd)
            {
                foreach (CalTask ct1 in cd.DataList)
                {
                    if (ct1.start == dt)
                        return ct1;
                }
            }
            // on a pas trouvé d'action à cette adresse
            return null;
        }


        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
			    // Sets the date of the calendar
                {
                    date = value;
                    UpdateCalendar(false);
                }
            }
        }
        public int ScrollMax
        {
            get
            {
                return scrollMax;
            }
            set
            {
                // Pending in-place text edits are committed before settings that change the
                // layout.
                IsChangeText();
                scrollMax = value;
                UpdateCalendar(false);
            }
        }
        public int ScrollValue
        {
            get
            {
                return scrollValue;
            }
            set
            {
                scrollValue = value;
                UpdateCalendar(false);
            }
        }
        public uint FirstDayOfWeek
        {
            get
            {
                return firstDayOfWeek;
            }
            set
            {
				//Changes the first day of week for the calendar
                IsChangeText();
                firstDayOfWeek = value;
                UpdateCalendar(false);
            }
        }
        public int DaysByWeek
        {
            get
            {
                return daysByWeek;
            }
            set
            {
                IsChangeText();
                daysByWeek = value;
                UpdateCalendar(false);
            }
        }

        public int StartHour
        {
            get
            {
                return startHour;
            }
            set
            {
                // The clamps keep StartHour within 0..12 and EndHour within 12..24.
                int currValue = value;
                if (currValue < 0 )
                    currValue = 0;
                if (currValue > 12)
                    currValue = 12;
                startHour = currValue;
                UpdateCalendar(false);
            }
        }
        public int EndHour
        {
            get
            {
                return endHour;
            }
            set
            {
                int currValue = value;
                if (currValue < 12 )
                    currValue = 12;
                if (currValue > 24)
                    currValue = 24;
                endHour = currValue;
                UpdateCalendar(false);
            }
        }
        public int TimeFormat
        {
            get
            {
                return timeFormat;
            }
            set
            {
                IsChangeText();
                timeFormat = value;
                if (timeFormat == 0)
                {
                    // Changes the AM/PM designators on a writable copy of the current culture,
                    // which then becomes the current one.
                    System.Globalization.CultureInfo culture = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
                    System.Globalization.DateTimeFormatInfo info = culture.DateTimeFormat;
                    info.AMDesignator = "am";
                    info.PMDesignator = "pm";
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                    timeFormatText = "h:mmtt";
                    timeFormatTextLeft = "htt";
                }
                else
                {
                    timeFormatText = "H:mm";
                    timeFormatTextLeft = "H:mm";
                }
                UpdateCalendar(false);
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
                style = value;
                UpdateCalendar(false);
            }
        }
        public int Alpha
        {
            get
            {
                return alpha;
            }
            set
            {
                alpha = value;
                UpdateCalendar(false);
            }

        }

        /// <summary>
        /// forceUpdate rebuilds dataView even when the date range has not changed; this is needed
        /// after data edits.
        /// </summary>
        public void UpdateCalendar(bool forceUpdate)
        {
            RecalculateDateLimits(forceUpdate);
            OnDateChanged();
            Repaint2();
        }

        /// <summary>
        /// Computes firstDate and lastDate for the style. Week style steps back up to 6 days to the
        /// first day of the week, which is always Monday for a 5-day week. Month style spans from
        /// the week start before day 1 to the end of the week containing day 1 + qteJours. Ranges
        /// end at 23:59:59.
        /// </summary>
        private void RecalculateDateLimits(bool forceUpdate)
        {
            DateTime dt1, dt2;
            switch (style)
            {
                case CalendarStyle.Week:
                    // We calculate the start of current week 
                    dt1 = date.AddDays(0);
                    for (int i = 0; i < 7; i++)
                    {
                        dt1 = date.AddDays(-i);
                        if (daysByWeek == 5)
                        {
                            if (dt1.DayOfWeek == DayOfWeek.Monday)
                                break;
                        }
                        else
                            if ((int)dt1.DayOfWeek == (firstDayOfWeek))
                                break;
                    }

                    dt2 = dt1.AddDays(daysByWeek - 1);
                    // add the >= 23:59:59
                    dt2 = dt2.AddDays(1).AddSeconds(-1);
                    break;
                case CalendarStyle.Month:
                    {
                        dt1 = date;
                        dt1 = dt1.AddDays(-(date.Day - 1));
                        dt2 = dt1;
                        dt2 = dt2.AddDays(qteJours);

                        // firstDayOfWeek is compared to DayOfWeek, so 0 means Sunday. A value
                        // above 6 never matches and this loop never ends.
                        while ((int)dt1.DayOfWeek != firstDayOfWeek)
                        {
                            dt1 = dt1.AddDays(-1);
                        }

                        for (; ;)
                        {
                            DateTime dtInt = dt2.AddDays(1);
                            if ((int)dtInt.DayOfWeek == firstDayOfWeek)
                                break;
                            dt2 = dt2.AddDays(1);
                        }
                        dt2 = dt2.AddDays(1).AddSeconds(-1);
                        break;
                    }
                default:
                    dt1 = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
                    dt2 = new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
                    break;
            }

            // Check now if the date range has changed.
            if (forceUpdate || dt2 != lastDate || dt1 != firstDate)
            {
                firstDate = dt1;
                lastDate = dt2;
                RefreshData();
            }
        }

        /// <summary>
        /// Rebuilds dataView from visible calendars for firstDate..lastDate. If Selected matches a
        /// rebuilt item, it points to the new object; otherwise it is cleared.
        /// </summary>
        private void RefreshData()
        {
            EventTask lastSelected = Selected;
            EventTask et = null;
            dataView.Clear();
            DateTime dt;
            DateTime dt1, dt2;
            TimeSpan tm;

            // on prend les données des calendriers visibles
              foreach (CalData dv in Calendar.cd)
              {
                  if (dv.Visible)
                  {
                      foreach (CalTask ct in dv.DataList)
                      {
                          if (ct.RRule == null)
                          {
                              // Evénement simple
                              if (ct.end > firstDate && ct.start < lastDate)
                              {
                                  et = new EventTask();
                                  et.Start = ct.start;
                                  et.End = ct.end;
                                  et.calTask = ct;
                                  // dans le eventTask, le lien est important pour recoloriage
                                  et.calData = dv;
                                  if (Selected != null)
                                  if (Selected.Start == et.Start
                                      && Selected.End == et.End
                                      && Selected.calTask == et.calTask
                                      && Selected.calData == et.calData)
                                      Selected = et;
                                  
                                  dataView.Add(et);
                              }
                          }
                          else
                          {
                              // Evénement récurrent (Un cran avant)
                              dt = new DateTime(firstDate.Year, firstDate.Month, firstDate.Day);
                              tm = ct.end - ct.start;
                              dt -= tm;
                              dt = new DateTime(dt.Year, dt.Month, dt.Day);
                              do
                              {
                                  if (ct.IsInDate(new DateTime(dt.Year, dt.Month, dt.Day, ct.start.Hour, ct.start.Minute, ct.start.Second)))
                                  {
                                      dt1 = new DateTime(dt.Year, dt.Month, dt.Day, ct.start.Hour, ct.start.Minute, ct.start.Second);
                                      dt2 = dt1 + tm;
                                      if (dt2 > firstDate && dt1 < lastDate)
                                      {
                                          et = new EventTask();
                                          et.Start = dt1;
                                          et.End = dt2;
                                          et.calTask = ct;
                                          et.calData = dv;
                                          if (Selected != null)
                                          if (Selected.Start == et.Start
                                              && Selected.End == et.End
                                              && Selected.calTask == et.calTask
                                              && Selected.calData == et.calData)
                                              Selected = et;
                                          dataView.Add(et);
                                      }
                                  }
                                  dt = dt.AddDays(1);
                              }
                              while (dt < lastDate);
                          }
                      }
                  }
              }
            // Selected is cleared if no rebuilt item matched it.
            if (Selected == lastSelected)
                Selected = null;
            
            SortData();
        }

        /// <summary>
        /// Swap sort that leaves dataView ordered by Start ascending; its cost grows with the
        /// square of the count.
        /// </summary>
        private void SortData()
        {
            object w = null;
            for (int i = 0; i < dataView.Count; i++)
            {
                for (int j = 0; j < dataView.Count; j++)
                {
                    if (i != j)
                    {
                        if (((CalContent.EventTask)dataView[i]).Start <
                            ((CalContent.EventTask)dataView[j]).Start)
                        {
                            w = dataView[i];
                            dataView[i] = dataView[j];
                            dataView[j] = w;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// get pos date time
		/// </summary>
		/// <param name="x">X coordoniance of event</param>
		/// <param name="y">Coordoniance Y of event</param>
		/// <remarks>
		/// Returns the date and time under the given point of the week grid,
		/// or DateTime.MinValue when the point is outside the grid
		/// </remarks>
        private DateTime getPosDateTime(double x, double y)
        {
            DateTime dt = DateTime.MinValue;
            
            if (x < limitsH[0])
                return dt;
            if (x >= ClientRectangle.Width)
                return dt;
            if (y < 0)
                return dt;
            if (y >= scrollMax)
                return dt;

            // Maps y to minutes of the day. For example, y = 480 with ScrollMax 960 gives 720,
            // which is 12:00.
            int min = (int)Math.Round(y * 1440/scrollMax);
            // min/60 = hs
            // min%60 = min

            // Sets the start of calendar
            dt = new DateTime(firstDate.Year, firstDate.Month, firstDate.Day);
            dt = dt.AddMinutes(min);

            // Search for row header
            for (int i = 0; dt <= lastDate; dt = dt.AddDays(1))
            {
                if (x >= limitsH[i] && x <= limitsH[i + 1])
                    break;
                i++;
            }

            return dt;
        }

        /// <summary>
        /// Adds a one-minute event at the last mouse position to the active calendar and selects
        /// it. It does nothing when no calendar is selected.
        /// </summary>
        private void InsertNewEvent(string legende)
        {
            // Insère un nouvel événement sur lastMouse.start
            
            // on récupère le CalData actif pour insertion
            CalData cd_memo = null;
            foreach (CalData cd in Calendar.cd)
            {
                if (cd.Selected)
                    cd_memo = cd;
            }
            if (cd_memo == null)
                return;
            
            Selected = new EventTask();
            Selected.Start = lastMouse.mouse;
            Selected.End = lastMouse.mouse.Add(new TimeSpan(0, 1, 0));
            CalTask calTask = new CalTask();
            calTask.start = lastMouse.mouse;
            calTask.end = lastMouse.mouse.Add(new TimeSpan(0, 1, 0));
            calTask.Summary = legende;
            calTask.RRule = null;
            cd_memo.DataList.Add(calTask);
            Selected.calTask = calTask;
            Selected.calData = cd_memo;
            lastMouse.start = Selected.Start;
            lastMouse.end = Selected.End;
            Selected.Start = lastMouse.start;
            Selected.End = Selected.Start.AddMinutes(1);

            Repaint2();
        }

        private void Insert_JT(CalTask ct)
        {
            // on cherche le calendrier actif
            CalData cd_memo = null;
            foreach (CalData cd in Calendar.cd)
            {
                if (cd.Selected)
                    cd_memo = cd;
            }
            if (cd_memo == null)
                return;
            

            cd_memo.DataList.Add(ct);
            Repaint2();
        }

        public void Insert_Action(CalTask ct)
        {
            // on cherche le calendrier actif
            CalData cd_memo = null;
            foreach (CalData cd in Calendar.cd)
            {
                if (cd.Selected)
                    cd_memo = cd;
            }
            if (cd_memo == null)
                return;

            // sélection sur l'action du CalData actif
            Selected = new EventTask();
            Selected.Start = ct.Start;
            Selected.End = ct.end;

            cd_memo.DataList.Add(ct);
            Selected.calTask = ct;
            Selected.calData = cd_memo;

            Repaint2();
        }

        /// <summary>
        /// Opens the editor over the selected event as drawn, in visible coordinates.
        /// </summary>
        private void ChangeNameTask()
        {
            foreach (RectangleViewed rv in dataViewed)
            {
                if (rv.et == Selected)
                {
                    textBox1.SetBounds(limitsH[rv.day] + 1, rv.y - scrollValue + 1, limitsH[rv.day + 1] - limitsH[rv.day] - 1, rv.y2 - rv.y - 1);
                    textBox1.Text = Selected.calTask.Summary;
                    textBox1.Visible = true;
                    textBox1.Focus();
                    return;
                }
            }
        }
        
        /// <summary>
        /// Commits the editor text to the selected task's Summary. This expects Selected to be
        /// non-null while the box is visible.
        /// </summary>
        private void IsChangeText(){
            if (textBox1.Visible)
            {
                Selected.calTask.Summary = textBox1.Text;
                textBox1.Visible = false;
                Repaint2();
            }
        }

        private void TextBox1Leave(object sender, System.EventArgs e)
        {
            IsChangeText();
        }

        private void TextBox1KeyDown(object sender, KeyEventArgs e)
        {
            keyPressed = e.KeyCode;        
        }
        private void TextBox1KeyPress(object sender, KeyPressEventArgs e)
        {
            switch (keyPressed){
                case Keys.Escape:{
                    // Escape restores the previous text before committing, so nothing changes.
                    textBox1.Text=Selected.calTask.Summary;
                    IsChangeText();
                    e.Handled=true;
                    break;
                }
                case Keys.Enter:{
                    IsChangeText();
                    e.Handled=true;
                    break;
                }
            
            }
        }

        private class OperationMouseMove
        {
            public DateTime start;
            public DateTime end;
            public TimeSpan duration;
            public DateTime mouse;
            public DateTime newMouse;
            /// <summary>
            /// Operation kind: 0 none, 1 resize, 2 move, 3 drag on empty space, 4 as handled with 1
            /// on move.
            /// </summary>
            public int type;
        }

        public class EventTask
        {
            public DateTime Start;
            public DateTime End;
            public CalTask calTask;
            public CalData calData;
        }

        private struct RectangleViewed
        {
            public int y;
            public int y2;
            public int day;
            public EventTask et;
        }

        private void CalKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && style == CalendarStyle.Month)
            {
                Contrl = true;
                return;
            }
            if (style == CalendarStyle.Month && e.KeyCode == Keys.Delete)
            {
                SupprimerSelection();
                UpdateCalendar(true);
            }
        }

        private void CalKeyUp(object sender, KeyEventArgs e)
        {
            Contrl = e.Control;
        }

        private void CalKeyPress(object sender, KeyPressEventArgs e)
        {
            // Ctrl+A selects all days, only in month style
            if (style == CalendarStyle.Month && e.KeyChar == 1 && Contrl)
            {
                SelectionnerTout();
                UpdateCalendar(true);
            }
        }

        private void MouseDownMonth(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            Cellule cel = QuelleCellule(e.X, e.Y);
            if (cel == null)
                return;
            lastMouse = new OperationMouseMove();
            lastMouse.mouse = cel.date_cel;
            lastMouse.start = cel.date_cel;
            if (!Contrl || Selection == null)
            {
                Selection = new ArrayList();
                Selection.Clear();
            }
            Selection.Add(cel.date_cel);
            
            if (lastMouse.mouse < date_debut)
            {
                lastMouse = null;
                return;
            }
            Repaint2();
        }

        /// <summary>
        /// Grows the selection when cur_date touches a selected date. Left, right, above and below
        /// neighbours add the single day; a diagonal neighbour (±6, ±8 days) adds the whole run of
        /// days between the two.
        /// </summary>
        private void AjouterDate(DateTime cur_date)
        {
            // The new date is added when it is next to a selected date:
            // directly, or as a whole period when only diagonal
            ArrayList pas = new ArrayList();
            pas.Add(new JourAction(cur_date.AddDays(1), true));
            pas.Add(new JourAction(cur_date.AddDays(7), true));
            pas.Add(new JourAction(cur_date.AddDays(6), false));
            pas.Add(new JourAction(cur_date.AddDays(8), false));
            pas.Add(new JourAction(cur_date.Subtract(new TimeSpan(1, 0, 0, 0)), true));
            pas.Add(new JourAction(cur_date.Subtract(new TimeSpan(6, 0, 0, 0)), false));
            pas.Add(new JourAction(cur_date.Subtract(new TimeSpan(7, 0, 0, 0)), true));
            pas.Add(new JourAction(cur_date.Subtract(new TimeSpan(8, 0, 0, 0)), false));
            foreach (JourAction ja in pas)
                if (Selection.Contains(ja.jour))
                {
                    if (ja.ajout_simple)
                        Selection.Add(cur_date);
                    else
                        SelectionPeriode(cur_date, ja.jour);
                }
        }

        public class JourAction
        {
            // simple
            public DateTime jour;
            public bool ajout_simple;

            public JourAction(DateTime j, bool s)
            {
                jour = j;
                ajout_simple = s;
            }
        }

        private void SelectionPeriode(DateTime dt1, DateTime dt2)
        {
            DateTime dtdeb;
            DateTime dtfin;
            if (dt1 < dt2)
            {
                dtdeb = dt1;
                dtfin = dt2;
            }
            else
            {
                // Starts after dt2, since dt2 is already selected.
                dtdeb = dt2.AddDays(1);
                dtfin = dt1;
            }
            for (; dtdeb <= dtfin; dtdeb = dtdeb.AddDays(1))
            {
                Selection.Add(dtdeb);
            }
        }

        private void DoubleClickMonth(System.Windows.Forms.MouseEventArgs e)
        {
            if (style == CalendarStyle.Month)
            {
                // on détermine si on clique sur une date

                // en premier, on fait la reconnaissance de la cellule à l'intérieure de laquelle on clique
                Cellule cel = QuelleCellule(e.X, e.Y);
                if (cel == null)
                    return;

                // maintenant, on vérifie s'il y a une journée type à cette date
                CalTask ct = Quelle_JT(cel.date_cel);
                if (ct != null)
                {
	                strCurrentJT = ct.JT_nom;
	                dtCurrentJT = cel.date_cel;
        	        OnChoixJourneeType();
                }
            }
        }

        private void MouseMoveMonth(System.Windows.Forms.MouseEventArgs e)
        {
            if (lastMouse!=null)
            {
                if (e.Button != MouseButtons.Left)
                    return;

                Cellule cel = QuelleCellule(e.X, e.Y);
                if (cel == null)
                    return;
                DateTime newdt = cel.date_cel;

                // Ignores cells outside 2000-01-01 .. 2099-12-31.
                if (newdt < date_debut || newdt > date_fin)
                    return;

                if (lastMouse.start != newdt)
                {
                    lastMouse.mouse = newdt;
                    AjouterDate(newdt);

                    UpdateCalendar(true);
                }
            }
        }
        private void MouseUpMonth(System.Windows.Forms.MouseEventArgs e)
        {
            if (_offBmpBuffer != null)
                _offBmpBuffer.Dispose();
             _offBmpBuffer=null;
            if (lastMouse!=null) {
                Cellule cel = QuelleCellule(e.X, e.Y);
                
                if(cel==null)
                    return;
                
                lastMouse.end=cel.date_cel;
                    
                 lastMouse = null;
                 UpdateCalendar(true);
             }
        }

        private void MouseMoveWeek(System.Windows.Forms.MouseEventArgs e)
        {
            int Y = e.Y + scrollValue;

            if (lastMouse != null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (Selected == null)
                        if (getPosDateTime(e.X, Y) != lastMouse.mouse)
                            lastMouse.type = 3;

                    DateTime mouse = getPosDateTime(e.X, Y);
                    if (mouse == DateTime.MinValue)
                        return;

                    if (lastMouse.newMouse != mouse)
                    {
                        lastMouse.newMouse = mouse;
                        // Move: the new start is the original start plus the mouse offset, and the
                        // duration is kept. The result is clamped to the current date.
                        if (lastMouse.type == 2)
                        {
                            movingEvent = true;
                            Selected.Start = lastMouse.start;
                            Selected.Start = Selected.Start + (lastMouse.newMouse - lastMouse.mouse);
                            
                            Selected.End = Selected.Start + lastMouse.duration;

                            DateTime t1 = new DateTime(this.Date.Year, Date.Month, Date.Day, 0, 0, 0);
                            DateTime t4 = new DateTime(this.Date.Year, Date.Month, Date.Day, 23, 59, 0);
                            if (Selected.Start < t1)
                            {
                                Selected.Start = t1;
                                Selected.End = t1.AddMinutes(1);
                            }
                            else if (Selected.Start > t4)
                            {
                                Selected.Start = t4;
                                Selected.End = t4.AddMinutes(1);
                            }

                            Repaint2();
                        }
                        if (lastMouse.type == 1 || lastMouse.type == 4)
                        {
                            if (Selected != null)
                            {
                                movingEvent = true;
                                Selected.Start = lastMouse.start;
                                Selected.End = lastMouse.end;
                                Selected.End = Selected.End + (lastMouse.newMouse - lastMouse.mouse);
                                // Dragging past the fixed end flips the range so Start stays
                                // earlier than End.
                                if (Selected.End < Selected.Start)
                                {
                                    Selected.Start = Selected.End;
                                    Selected.End = lastMouse.start;
                                }

                                Repaint2();
                            }
                        }
                        if (lastMouse.type == 3 && Selected == null)
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                DateTime dt = getPosDateTime(e.X, Y);
                heure_souris = dt.Hour.ToString()+":"+dt.Minute.ToString("D2");
                OnHeureSouris();
                int j = dataViewed.Count;
                int cursortype = 0;
                while (j-- != 0)
                {
                    RectangleViewed rv = (RectangleViewed)dataViewed[j];
                    if (Y >= rv.y && Y <= rv.y2 &&
                        e.X >= limitsH[rv.day] && e.X <= limitsH[rv.day + 1])
                    {
                        cursortype = 2;
                        // The top and bottom 5 px of an event act as resize handles.
                        if (Y <= rv.y + 5)
                            cursortype = 1;
                        if (Y >= rv.y2 - 5)
                            cursortype = 1;
                        break;
                    }
                }
                switch (cursortype)
                {
                    case 0:
                        Cursor = Cursors.Default;
                        break;
                    case 1:
                        Cursor = Cursors.SizeNS;
                        break;
                    case 2:
                        Cursor = Cursors.SizeAll;
                        break;
                }
            }
        }

        private void MouseUpWeek(System.Windows.Forms.MouseEventArgs e)
        {
            movingEvent = false;
            if (_offBmpBuffer != null)
                _offBmpBuffer.Dispose();
             _offBmpBuffer=null;

            if (lastMouse != null)
            {
                if (lastMouse.type == 4)
                {
                    ChangeNameTask();
                }
                if (Selected != null)
                {
                    // Writes the dragged times back to the underlying task only on release.
                    Selected.calTask.start = Selected.Start;
                    Selected.calTask.end = Selected.End;
                }
                
                lastMouse = null;
                        
				UpdateCalendar(true);
            }
        }

        private void DoubleClickWeek(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            
            if (Selected == null)
            {
                // un double clic hors de la grille n'a pas d'heure où créer l'événement
                if (lastMouse == null)
                    return;
                lastMouse.type = 1;
                InsertNewEvent(labelNewEvent);
                ChangeNameTask();
                UpdateCalendar(true);
            }
            else
                ChangeNameTask();
        }

        private void MouseDownWeek(System.Windows.Forms.MouseEventArgs e)
        {
            int posy = e.Y + scrollValue;

            // we create an event only if left button is entered
            if (e.Button != MouseButtons.Left)
                return;

            bool found = false;
            lastMouse = new OperationMouseMove();
            
            lastMouse.type = 1;
            lastMouse.mouse = getPosDateTime(e.X, posy);
            if (lastMouse.mouse == DateTime.MinValue)
            {
                lastMouse = null;
                return;
            }

            // Update current date:
            DateTime oldDate = date;
            date = new DateTime(lastMouse.mouse.Year, lastMouse.mouse.Month, lastMouse.mouse.Day);
            if (oldDate != date)
                OnDateChanged();
            Repaint2();

            int j = dataViewed.Count;
            while (j-- != 0)
            {
                // When we are selecting a event, select drag mode is detected
                RectangleViewed rv = (RectangleViewed)dataViewed[j];
                // Scans from the last-drawn rectangle back, so the topmost event wins.
                if (posy >= rv.y && posy <= rv.y2 &&
                    e.X >= limitsH[rv.day] && e.X <= limitsH[rv.day + 1])
                {
                    {
                        Selected = rv.et;
                        // le calendrier de l'événement devient le seul sélectionné
                        foreach (CalData cd in Calendar.cd){
                            cd.Selected = false;
                        }
                        rv.et.calData.Selected = true;
                        
                        Repaint2();
                        found = true;
                            
                        lastMouse.duration = Selected.End - Selected.Start;
                        lastMouse.start = Selected.Start;
                        lastMouse.end = Selected.End;
                        lastMouse.type = 2;
                        // Grabbing the top edge swaps start and end, so the resize code moves the
                        // start.
                        if (posy <= rv.y + 5)
                        {
                            lastMouse.start = Selected.End;
                            lastMouse.end = Selected.Start;
                            lastMouse.type = 1;
                        }
                        if (posy >= rv.y2 - 5)
                            lastMouse.type = 1;
                        break;
                    }
                }
            }
		

              CalData cdd = null;
              foreach (CalData cd in Calendar.cd)
              {
                  if (cd.Selected)
                  if (cd.Visible)
                      cdd = cd;
              }

		      // Envoi d'événement de changement de Calendar Actif
              if (cdd != null)
                OnCalendarChanged();

              // Without a visible active calendar, the selection is left untouched.
              if (cdd == null)
                  return;

              if (!found)
              {
                  if (e.Clicks == 1)
                  {

                      Selected = null;
                      lastMouse.type = 0;
                  }
              }
            
        }

        private void CalContentMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (style == CalendarStyle.Month){
                MouseUpMonth(e);
                return;
            }
            MouseUpWeek(e);
        }

        private void CalContentMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (style == CalendarStyle.Month)
            {
                MouseMoveMonth(e);
                return;
            }
            MouseMoveWeek(e);
        }

        private void CalContentMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Any click commits an open text edit first.
            IsChangeText();
            if (style == CalendarStyle.Month){
                MouseDownMonth(e);
            }else{
                MouseDownWeek(e);
            }

            if (e.Clicks==2){
                if (style == CalendarStyle.Month){
                    DoubleClickMonth(e);
                }
                else{
                    DoubleClickWeek(e);              
                }
            }
                      
        }

        private void SelectionnerTout()
        {
            if (Selection != null)
                Selection.Clear();
            else
                Selection = new ArrayList();
            foreach (Cellule cel in cellules_mois)
                Selection.Add(cel.date_cel);
        }
        public void SupprimerSelection()
        {
            // on cherche le calendrier actif
            CalData cd_memo = null;
            foreach (CalData cd in Calendar.cd)
            {
                if (cd.Selected)
                    cd_memo = cd;
            }
            if (cd_memo == null)
                return;
            if (Selection == null)
                return;
            // Removes the day type of each selected date, but only from the active calendar.
            foreach (DateTime dt in Selection)
            {
                CalTask ct = Quelle_JT(dt, cd_memo);
                if (ct != null)
                    cd_memo.DataList.Remove(ct);
            }
            if (Selection != null)
                Selection.Clear();
        }
        protected virtual void OnCalendarChanged()
        {
            if (CalendarChanged != null)
                CalendarChanged(this, EventArgs.Empty);
        }

        protected virtual void OnDateChanged()
        {
            if (DateChanged != null)
                DateChanged(this, EventArgs.Empty);
        }

        protected virtual void OnChoixJourneeType()
        {
            if (ChoisirJourneeType != null)
                ChoisirJourneeType(this, EventArgs.Empty);
        }

        protected virtual void OnSourisQuitteCal()
        {
            if (LeaveCalendrier != null)
                LeaveCalendrier(this, EventArgs.Empty);
        }

        protected virtual void OnHeureSouris()
        {
            if (HeureSouris != null)
                HeureSouris(this, EventArgs.Empty);
        }

        public void Translate(string key, string text)
        {
            switch (key){
                case "NewEvent":
                    labelNewEvent=text;
                    break;
            }
        }

    }
}
