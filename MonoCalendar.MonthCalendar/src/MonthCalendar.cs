/*
 * A WinForms month-calendar control that draws stacked month blocks into an off-screen bitmap and
 * copies that image to the window; three custom-drawn buttons across the top step the months or
 * jump to today. A resize recomputes the seven column anchors in limits and the button bounds,
 * then repaints. PaintWidget paints months from y 23 downward and records how many fit and a
 * snapped visible height. Clicks and drops replay the same layout through isClickInDate to find
 * the day under the pointer, which sets Date and raises DateChanged; a drop carrying a Hashtable
 * then also raises JourneeTypeAjout for that day. The Date setter and the style properties keep
 * firstDate (the top month) and the highlighted range firstDateStyle..lastDateStyle in step.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Security;
using System.Windows.Forms;
using MonoCalendar.MonthCalendar;
using FileOut;

namespace MonoCalendar.MonthCalendar
{
    /// <summary>
    /// Chooses how much around Date is highlighted: the single day, the week containing it, or its
    /// whole month (see RecalculateDateLimits).
    /// </summary>
    public enum MonthCalendarStyle
    {
        Day,
        Week,
        Month
    }

    public class MonthCalendar : Control
    {
        public delegate void AjoutParDropEventHandler(object sender, AddJTEventArgs e);

        /// <summary>
        /// Raised after a Hashtable drop lands on a day; the args carry that day, taken from
        /// dt_dropped.
        /// </summary>
        public event AjoutParDropEventHandler JourneeTypeAjout;
        public event EventHandler DateChanged;
        public event EventHandler SizeHeightChanged;
        /// <summary>
        /// Horizontal anchor of each of the seven day columns, filled by MonthCalendarResize. Day
        /// letters are centred on it, day numbers are right-aligned at +7, and hit boxes span -11
        /// to +8 around it. All entries are zero until the first resize.
        /// </summary>
        private int[] limits = new int[7];
        /// <summary>
        /// Off-screen image of the whole control; Repaint2 rebuilds it, and both Paint2 and the
        /// Paint handler copy it to the screen.
        /// </summary>
        private Bitmap _offBmp;
        /// <summary>
        /// Shared pen and brush whose Color is reassigned before drawing, so each caller sets the
        /// colour it needs first.
        /// </summary>
        private Pen pen1;
        private SolidBrush sb1;
        /// <summary>
        /// Number of whole month blocks shown. PaintWidget sets it through MonthsViewed, and the
        /// click, drop and Date logic walk this many blocks.
        /// </summary>
        private int monthsViewed = 1;
        /// <summary>
        /// Week start as a DayOfWeek number (0 = Sunday); it decides which weekday sits in column 0
        /// for both painting and hit-testing.
        /// </summary>
        private uint firstDayOfWeek;
        /// <summary>
        /// First day of the top month block, kept at the 1st of a month at midnight.
        /// </summary>
        private DateTime firstDate;
        /// <summary>
        /// Inclusive range drawn in grey. RecalculateDateLimits sets the end to 23:59:59 of the
        /// last day so that midnight dates on that day fall inside.
        /// </summary>
        private DateTime firstDateStyle;
        private DateTime lastDateStyle;
        private DateTime date;
        /// <summary>
        /// Day found by the last successful hit-test; OnJourneeTypeAJout reads it for the event
        /// args.
        /// </summary>
        private DateTime dt_dropped;
        private bool jt_drop = false;
        /// <summary>
        /// Height the control reports as fitting whole months; it is compared with oldHeight to
        /// decide when SizeHeightChanged fires.
        /// </summary>
        private int visibleHeight;
        private int oldHeight;
        /// <summary>
        /// While true, painting skips the blank fill under the last month and snaps visibleHeight
        /// to the nearer of two month counts.
        /// </summary>
        private bool sizing;
        private MonthCalendarStyle style;
        private int daysByWeek = 7;
        private Button buttonLess;
        private Button buttonMore;
        private Button buttonToday;

        public MonthCalendar()
        {
            pen1 = new Pen(Color.Empty);
            sb1 = new SolidBrush(Color.Empty);

            // Opaque plus user painting means the control covers every pixel itself from _offBmp,
            // so no background is erased first.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserMouse, true);
            SetStyle(ControlStyles.ResizeRedraw, false);
            SetStyle(ControlStyles.Opaque, true);

            // A new DateTimeFormatInfo is culture-independent, so the week starts on Sunday here
            // until FirstDayOfWeek is set.
            DateTimeFormatInfo dtfi = new DateTimeFormatInfo();
            firstDayOfWeek = (uint)dtfi.FirstDayOfWeek;

            // Button resolves to the internal class below, not System.Windows.Forms.Button,
            // because a type in the enclosing namespace takes precedence over using imports.
            buttonMore = new Button();
            buttonToday = new Button();
            buttonLess = new Button();
            // Type picks each button's glyph: 1 is an up-pointing triangle, 3 a down-pointing one
            // and 2 a diamond.
            buttonLess.Type = 1;
            buttonMore.Type = 3;
            buttonToday.Type = 2;
            Controls.Add(buttonMore);
            Controls.Add(buttonToday);
            Controls.Add(buttonLess);
            // These hook the Button class's own Click event, which it raises only on a left
            // release with the pointer inside.
            buttonToday.Click += new EventHandler(ButtonTodayClick);
            buttonMore.Click += new EventHandler(ButtonMoreClick);
            buttonLess.Click += new EventHandler(ButtonLessClick);

            Resize += new EventHandler(MonthCalendarResize);
            MouseDown += new MouseEventHandler(MonthCalendarMouseDown);


            DragEnter += new DragEventHandler(MonthCalendarDragEnter);
            DragDrop += new DragEventHandler(MonthCalendarDrop);

            Paint += new PaintEventHandler(MonthCalendarPaint);

            // date keeps the time of day here; only the Date setter truncates it to midnight.
            date = DateTime.Now;
            // The months shown start at date's month until the host sets Date.
            firstDate = new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// Frees the GDI objects this control owns; the child buttons in Controls are disposed by
        /// the base Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_offBmp != null) _offBmp.Dispose();
                pen1.Dispose();
                sb1.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Utils

        /// <summary>
        /// Recomputes column anchors and button bounds for the new size, then repaints;
        /// ResizeRedraw is off, so nothing else redraws on resize.
        /// </summary>
        private void MonthCalendarResize(object sender, EventArgs e)
        {
            if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0) return;

            // Compute limits
            int w = ClientRectangle.Width - 14;
            // Removing 14 pixels leaves margin for the last column's number. For example, width
            // 224 gives w 210 and limits 30, 60, ..., 210.
            for (int i = 0; i <= 6; i++)
            {
                limits[i] = (w * (i + 1)) / 7;
            }

            // Buttons
            int w1 = ClientRectangle.Width / 3 + 1;
            // The width splits in thirds for three 17-pixel-high buttons. For example, width 300
            // gives w1 101 and w2 200, so the buttons span 0-101, 101-200 and 200-300.
            int w2 = ClientRectangle.Width * 2 / 3;
            int x = 0, ww = w1;
            buttonLess.SetBounds(x, 0, ww, 17);
            x = w1;
            ww = w2 - x;
            buttonToday.SetBounds(x, 0, ww, 17);
            x = w2;
            ww = ClientRectangle.Width - x;
            buttonMore.SetBounds(x, 0, ww, 17);

            Repaint2();
        }

        /// <summary>
        /// Only copies the cached bitmap, which holds what the last Repaint2 drew.
        /// </summary>
        private void MonthCalendarPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawImage(_offBmp, 0, 0);
        }

        /// <summary>
        /// Hit-tests one month block using the same offsets as PaintMonth: 15 for the title, 19 for
        /// the day letters, 18 per week row and 26 after the block. On a hit it sets Date and
        /// dt_dropped, raises DateChanged and returns -1. Otherwise it returns the block height so
        /// the caller can step to the next month. If the offsets drift from PaintMonth, clicks land
        /// on the wrong day.
        /// </summary>
        private int isClickInDate(DateTime date, int y, int mouseX, int mouseY)
        {
            int i;
            int iTop = y + 15;
            DateTime dated = date;

            // Starting day of week
            for (i = 0; i <= 6; i++)
            {
                DateTime d = dated.AddDays(i);
                if ((uint)d.DayOfWeek == firstDayOfWeek)
                {
                    break;
                }
            }

            // Starting day of month
            dated = dated.AddDays(-(dated.Day - 1));
            // dated is now the 1st; this loop makes i the number of days from the 1st forward to
            // the first week-start day.
            for (i = 0; i <= 6; i++)
            {
                if ((uint)dated.AddDays(i).DayOfWeek == firstDayOfWeek)
                {
                    break;
                }
            }
            // Turns that distance into the 1st's column. For example, with the week starting on
            // Sunday and a month beginning on Wednesday there are 4 days to Sunday, so (14 - 4) %
            // 7 = 3, the fourth column; a month beginning on the week start gives 0.
            i = (14 - i) % 7;

            // Days
            int xl, xr;
            iTop += 19;
            while (true)
            {
                // X
                if (i == 0)
                    xl = 5;
                else
                    xl = limits[i] - 11;
                // The edge columns stretch to 5 pixels from the control's sides instead of ending
                // at the anchor offsets.
                if (i == 6)
                    xr = ClientRectangle.Width - 5;
                else
                    xr = limits[i] + 8;

                // Y
                if (iTop <= mouseY && iTop + 18 >= mouseY && xl <= mouseX && xr >= mouseX)
                {
                    // Date must be set before dt_dropped is read by OnJourneeTypeAJout in the
                    // drop handler, because the drop reuses this hit-test to find the day.
                    Date = dated;
                    this.dt_dropped = dated;
                    OnDateChanged();
                    return -1;
                }

                // Next day
                dated = dated.AddDays(1);
                // Reaching the next month's 1st ends the block without adding a row, so a month
                // ending in column 6 gets no extra empty row.
                if (dated.Day == 1) break;

                i = i + 1;
                if (i > 6)
                {
                    // Bounds are inclusive, so the y pixel shared by two rows matches the upper
                    // row first.
                    iTop += 18;
                    i = 0;
                }
            }
            // For example, a five-row month has rows starting at y + 34 through y + 106, so the
            // block is 132 high.
            return (iTop + 26 - y);
        }

        /// <summary>
        /// Walks the visible month blocks from y 23, just under the buttons, asking each one to
        /// hit-test the point; the first match ends the walk. Only the left button selects.
        /// </summary>
        private void MonthCalendarMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int currentY = 23;
                DateTime currentDate = firstDate;

                int months = 0;
                int count = 0;
                while (months < monthsViewed)
                {
                    months++;

                    // Past
                    count = isClickInDate(currentDate, currentY, e.X, e.Y);
                    if (count == -1) return;
                    currentY += count;
                    currentDate = currentDate.AddMonths(1);
                }
            }
        }

        /// <summary>
        /// Accepts every drag as a move; MonthCalendarDrop checks the payload type.
        /// </summary>
        private void MonthCalendarDragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Finds the day under the drop point with the same block walk as a click. If the payload
        /// is a Hashtable, it raises JourneeTypeAjout for that day.
        /// </summary>
        private void MonthCalendarDrop(object sender, DragEventArgs e)
        {
            // Drag coordinates arrive in screen space, so they are converted to client space
            // before hit-testing.
            Point pos = PointToClient(new Point(e.X, e.Y));

            if (e.Data.GetDataPresent(typeof(Hashtable)))
            {
                Hashtable ht = (Hashtable)e.Data.GetData(typeof(Hashtable));
                int currentY = 23;
                DateTime currentDate = firstDate;

                int months = 0;
                int count = 0;
                while (months < monthsViewed)
                {
                    months++;

                    // Past
                    count = isClickInDate(currentDate, currentY, pos.X, pos.Y);
                    if (count == -1)
                    {
                        // The table must hold "nom", "couleur" as a Color and "identifiant" as a
                        // DateTime; a missing key or another type throws here. By this point the
                        // hit-test has already set Date and raised DateChanged.
                        OnJourneeTypeAJout(ht["nom"].ToString(), (Color)ht["couleur"], (DateTime)ht["identifiant"]);
                        return;
                    }
                    currentY += count;
                    currentDate = currentDate.AddMonths(1);
                }
            }
        }

        /// <summary>
        /// Redraws the whole control into _offBmp, recreating the bitmap only when the client size
        /// has changed, then pushes the image to the window.
        /// </summary>
        private void Repaint2()
        {
            if (ClientRectangle.Width < 1 || ClientRectangle.Height < 1) return;
            if (_offBmp == null || _offBmp.Height != this.ClientRectangle.Height || _offBmp.Width != this.ClientRectangle.Width)
            {
                if (_offBmp != null) _offBmp.Dispose();
                _offBmp = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            }
            Graphics g = Graphics.FromImage(_offBmp);
            g.Clear(Color.White);
            PaintWidget(g);
            g.Dispose();
            Paint2();
        }

        /// <summary>
        /// Copies _offBmp straight to the window through a Graphics for its handle, outside any
        /// Paint event. A size mismatch rebuilds the image first instead.
        /// </summary>
        private void Paint2()
        {
            if (_offBmp == null || _offBmp.Height != this.ClientRectangle.Height || _offBmp.Width != this.ClientRectangle.Width)
            {
                Repaint2();
                return;
            }
            if (ClientRectangle.Width < 1 || ClientRectangle.Height < 1)
            {
                return;
            }
            Graphics g = Graphics.FromHwnd(this.Handle);
            g.DrawImage(_offBmp, 0, 0);
            g.Dispose();
        }

        /// <summary>
        /// Recomputes the highlighted range from date and style, then redraws; each paint rereads
        /// day types through fichier_sortie.
        /// </summary>
        public void UpdateCalendar()
        {
            RecalculateDateLimits();
            Repaint2();
        }

        /// <summary>
        /// The locals firstDate and lastDate shadow the fields. Only firstDateStyle and
        /// lastDateStyle are written, so the visible months stay where they are.
        /// </summary>
        private void RecalculateDateLimits()
        {
            DateTime firstDate, lastDate;
            switch (style)
            {
                case MonthCalendarStyle.Week:
                    firstDate = date.AddDays(0);
                    // Steps back at most six days to the week start: Monday for a five-day week,
                    // firstDayOfWeek otherwise. For example, a Thursday with daysByWeek 5 backs up
                    // three days to Monday, and lastDate becomes Friday.
                    for (int i = 0; i < 7; i++)
                    {
                        firstDate = date.AddDays(-i);
                        if (daysByWeek == 5)
                        {
                            if (firstDate.DayOfWeek == DayOfWeek.Monday) break;
                        }
                        else
                        {
                            if ((uint)firstDate.DayOfWeek == firstDayOfWeek) break;
                        }
                    }
                    lastDate = firstDate.AddDays(daysByWeek - 1);
                    break;

                case MonthCalendarStyle.Month:
                    // Runs from the 1st to the month's last day: the next month's 1st minus its
                    // Day (1) lands on the last day.
                    firstDate = date.AddDays(-(date.Day - 1));
                    lastDate = firstDate.AddMonths(1);
                    lastDate = lastDate.AddDays(-lastDate.Day);
                    break;
                default:
                    firstDate = lastDate = date;
                    break;
            }
            // Stretches the end to 23:59:59 so that midnight dates on the last day compare inside
            // the range.
            lastDate = lastDate.AddDays(1).AddSeconds(-1);
            firstDateStyle = firstDate;
            lastDateStyle = lastDate;
        }


        /// <summary>
        /// Fills a band over columns begin..end for the row at pos, 16 pixels high starting at pos
        /// - 1. Columns 0 and 6 get stepped end caps near the control's edges instead of ending at
        /// the anchor offsets.
        /// </summary>
        private void PaintBG(Graphics g, int pos, int begin, int end, Color color)
        {
            sb1.Color = color;
            pen1.Color = color;
            int x1, x2;
            // X1
            if (begin == 0)
            {
                x1 = 10;
                g.FillRectangle(sb1, 8, pos, 2, 14);
                g.FillRectangle(sb1, 6, pos + 1, 2, 12);
                g.DrawLine(pen1, 5, pos + 3, 5, pos + 10);
                g.DrawLine(pen1, 4, pos + 5, 4, pos + 8);
            }
            else
            {
                x1 = limits[begin] - 11;
            }
            // X2
            if (end == 6)
            {
                x2 = ClientRectangle.Width - 10;
                g.FillRectangle(sb1, ClientRectangle.Width - 10, pos, 2, 14);
                g.FillRectangle(sb1, ClientRectangle.Width - 8, pos + 1, 2, 12);
                g.DrawLine(pen1, ClientRectangle.Width - 6, pos + 3, ClientRectangle.Width - 6, pos + 10);
                g.DrawLine(pen1, ClientRectangle.Width - 5, pos + 5, ClientRectangle.Width - 5, pos + 8);
            }
            else
            {
                x2 = limits[end] + 8;
            }
            g.FillRectangle(sb1, x1, pos - 1, x2 - x1, 16);
        }

        // Retorna o tamanho da altura para que melhor se ajuste
        private int PaintMonth(Graphics g, DateTime date, int y)
        {
            int y2 = y;
            DateTime d = date;
            // A bold font serves the title and day letters and is then replaced by a regular one
            // for the numbers; both are disposed here.
            Font font = new Font("Tahoma", 8f, FontStyle.Bold);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sb1.Color = Color.FromArgb(255, 0, 0, 0);
            g.DrawString(d.ToString("MMMM yyyy"), font, sb1, ClientRectangle.Width / 2, y2, sf);

            // Starting day of week
            int i;
            // Any date can seed the weekday header, so the search starts from the passed date; i
            // becomes the distance to the next week-start day.
            for (i = 0; i <= 6; i++)
            {
                DateTime dd = d.AddDays(i);
                if ((uint)dd.DayOfWeek == firstDayOfWeek)
                {
                    break;
                }
            }

            // Day names
            y2 = y2 + 15;
            for (int j = 0; j <= 6; j++)
            {
                // Each header is the uppercased first character of the culture's abbreviated day
                // name, centred on limits[j].
                g.DrawString(d.AddDays(i + j).ToString("ddd").ToCharArray()[0].ToString().ToUpper(), font, sb1, limits[j], y2, sf);
            }
            font.Dispose();
            font = new Font("Tahoma", 8f);
            sf.Alignment = StringAlignment.Far;

            // Starting day of month
            d = d.AddDays(-(d.Day - 1));
            // Same column computation as in isClickInDate; a change here needs the matching change
            // there.
            for (i = 0; i <= 6; i++)
            {
                DateTime dd = d.AddDays(i);
                if ((uint)dd.DayOfWeek == firstDayOfWeek)
                {
                    break;
                }
            }
            i = (14 - i) % 7;

            // Days
            y2 = y2 + 19;
            bool bDrawn = false;

            while (true)
            {
                // Background
                if (!bDrawn)
                {
                    // A light-grey band is laid once per week row, at its first drawn day and
                    // before any day-specific band. bDrawn resets when the row wraps.
                    PaintBG(g, y2, 0, 6, Color.FromArgb(255, 230, 230, 230));
                    bDrawn = true;
                }
                // Days inside the highlighted range get a darker band and white text.
                if (firstDateStyle <= d && lastDateStyle >= d)
                {
                    PaintBG(g, y2, i, i, Color.FromArgb(255, 158, 158, 158));
                    sb1.Color = Color.FromArgb(255, 255, 255, 255);
                }
                else
                {
                    sb1.Color = Color.FromArgb(255, 0, 0, 0);
                }

                // Today
                if (d.ToString("yyyyMMdd") == DateTime.Now.ToString("yyyyMMdd"))
                {
                    // Today's blue band keeps the text colour chosen above, so a highlighted today
                    // still gets white text.
                    Color color = sb1.Color;
                    PaintBG(g, y2, i, i, Color.FromArgb(255, 94, 163, 237));
                    sb1.Color = color;
                }

                // Activities
                // A day with an assigned day type is drawn in that type's colour with white text.
                // This overrides both the range and today colouring.
                journee_type unJT = fichier_sortie.GetJourneeType(d);


                if (unJT != null)
                {
                    PaintBG(g, y2, i, i, unJT.couleur);
                    SolidBrush sbWhite = new SolidBrush(Color.White);
                    g.DrawString(d.Day.ToString(), font, sbWhite, limits[i] + 7, y2, sf);
                    sbWhite.Dispose();
                }
                else
                {
                    // Draw day
                    g.DrawString(d.Day.ToString(), font, sb1, limits[i] + 7, y2, sf);
                }

                // Next day
                d = d.AddDays(1);
                // Stops at the next month's 1st, as isClickInDate does.
                if (d.Day == 1) break;

                i = i + 1;
                if (i > 6)
                {
                    bDrawn = false;
                    y2 += 18;
                    i = 0;
                }
            }
            font.Dispose();
            sf.Dispose();
            // This is the same block height isClickInDate returns: 132 for a five-row month and
            // 150 for a six-row month.
            return (y2 + 26 - y);
        }

        /// <summary>
        /// Paints months downward from y 23. From how many of them started, it derives MonthsViewed
        /// and visibleHeight.
        /// </summary>
        private void PaintWidget(Graphics g)
        {
            int currentY = 23;
            int oldvisibleHeight = 0, newVisibleHeight = 173;
            DateTime currentDate = firstDate;
            int months = 0, lastMonthY = 0;
            // Months are painted until the next top edge passes the client height, so the last
            // month painted is always cut off. MonthsViewed is set to months - 1 to count only the
            // months before it. When not sizing, the space from lastMonthY down is filled white, which
            // erases the cut-off month.
            while (currentY <= ClientRectangle.Height)
            {
                months++;
                oldvisibleHeight = newVisibleHeight;
                // The estimate is 23 for the buttons, 150 for the first block and 132 per further
                // block. For example, a 300-pixel client starts months at 23, 155 and 287 and
                // stops at 419, so months is 3, oldvisibleHeight is 305 and newVisibleHeight is
                // 437.
                newVisibleHeight = (months - 1) * 132 + 150 + 23;
                lastMonthY = currentY;
                currentY += PaintMonth(g, currentDate, currentY);
                currentDate = currentDate.AddMonths(1);
            }

            // Fill enpty space
            if (lastMonthY != 0 && !sizing)
            {
                sb1.Color = Color.FromArgb(255, 255, 255, 255);
                g.FillRectangle(sb1, 0, lastMonthY, ClientRectangle.Width, ClientRectangle.Height - lastMonthY);
            }

            oldHeight = visibleHeight;
            if (sizing)
            {
                // While sizing, snaps to whichever height is nearer the current one; in the
                // example, 300 is 5 from 305 and 137 from 437, so 305 wins.
                if (Math.Abs(ClientRectangle.Height - oldvisibleHeight) < Math.Abs(ClientRectangle.Height - newVisibleHeight))
                {
                    visibleHeight = oldvisibleHeight;
                }
                else
                {
                    visibleHeight = newVisibleHeight;
                }
            }
            else
            {
                // Otherwise it reports the height for the months before the cut-off one.
                visibleHeight = oldvisibleHeight;
            }
            MonthsViewed = months - 1;

            // Raised only when not sizing and only when the reported height actually changed.
            if (oldHeight != visibleHeight && !sizing)
            {
                OnSizeHeightChanged();
            }
        }

        /// <summary>
        /// Clamped to at least 1, so the click, drop and Date logic always walk at least one block.
        /// </summary>
        public int MonthsViewed
        {
            get { return monthsViewed; }
            set
            {
                if (value <= 0) monthsViewed = 1;
                else monthsViewed = value;
            }
        }

        /// <summary>
        /// The setter truncates the time and scrolls to today if needed. DateChanged is raised here
        /// because the setter does not raise it.
        /// </summary>
        private void ButtonTodayClick(object sender, EventArgs e)
        {
            Date = DateTime.Now;
            OnDateChanged();
        }

        private void ButtonMoreClick(object sender, EventArgs e)
        {
            // Scrolls the view by one month without changing Date or the highlighted range.
            firstDate = firstDate.AddMonths(1);
            Repaint2();
        }

        private void ButtonLessClick(object sender, EventArgs e)
        {
            firstDate = firstDate.AddMonths(-1);
            Repaint2();
        }

        #endregion

        #region OnEvent

        protected virtual void OnDateChanged()
        {
            if (DateChanged != null) DateChanged(this, EventArgs.Empty);
        }
        protected virtual void OnSizeHeightChanged()
        {
            if (SizeHeightChanged != null) SizeHeightChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Takes the day from dt_dropped rather than from a parameter, so it must follow a
        /// successful hit-test.
        /// </summary>
        protected virtual void OnJourneeTypeAJout(string strNom, Color cCouleur, DateTime Id)
        {
            if (JourneeTypeAjout != null)
            {
                AddJTEventArgs myArg = new AddJTEventArgs(strNom, cCouleur, dt_dropped, Id);
                JourneeTypeAjout(this, myArg);
            }
        }

        #endregion

        #region AccesseursPublic

        /// <summary>
        /// Compared with (uint)DayOfWeek, so 0 is Sunday and 6 is Saturday; setting it recomputes
        /// the range and redraws.
        /// </summary>
        public uint FirstDayOfWeek
        {
            set
            {
                firstDayOfWeek = value;
                UpdateCalendar();
            }
            get
            {
                return firstDayOfWeek;
            }
        }

        public int VisibleHeight
        {
            set { visibleHeight = value; }
            get { return visibleHeight; }
        }

        public DateTime Date
        {
            set
            {
                // Stored at midnight so that range and grid comparisons treat it as a whole day.
                date = value;
                date = new DateTime(date.Year, date.Month, date.Day);

                // lastDate is the last visible day; for example, firstDate on a 1st with
                // monthsViewed 2 gives the last day of the following month. A date outside that
                // span brings its own month to the top.
                DateTime lastDate = firstDate.AddMonths(monthsViewed).AddDays(-1);
                if (date < firstDate || date > lastDate)
                {
                    firstDate = date.AddDays(-(date.Day - 1));
                }
                // Each style also scrolls when its highlight would reach the last visible day: Day
                // when date is that day, Month when date lies in the last month, and Week when
                // date's week ends on or after it.
                switch (style)
                {
                    case MonthCalendarStyle.Day:
                        if (date.ToString("yyyyMMdd") == lastDate.ToString("yyyyMMdd"))
                        {
                            firstDate = date.AddDays(-(date.Day - 1));
                        }
                        break;
                    case MonthCalendarStyle.Month:
                        if (date.ToString("yyyyMM") == lastDate.ToString("yyyyMM"))
                        {
                            firstDate = date.AddDays(-(date.Day - 1));
                        }
                        break;
                    case MonthCalendarStyle.Week:
                        // Finds the next week start after date, then steps back one day to reach
                        // the last day of date's week.
                        DateTime newFirstDate = date.AddDays(1);
                        while ((uint)newFirstDate.DayOfWeek != firstDayOfWeek)
                        {
                            newFirstDate = newFirstDate.AddDays(1);
                        }
                        newFirstDate = newFirstDate.AddDays(-1);
                        if (newFirstDate >= lastDate)
                        {
                            firstDate = date.AddDays(-(date.Day - 1));
                        }
                        break;
                }


                firstDate = firstDate.AddDays(-(firstDate.Day - 1)); // soluce pb des jours manquants!
                // Drops any time part so firstDate stays a midnight 1st.
                firstDate = new DateTime(firstDate.Year, firstDate.Month, firstDate.Day);

                UpdateCalendar();

                // A week that begins in the previous month leaves firstDate after firstDateStyle,
                // and moving back lets the whole week show. firstDate.Day is 1 here, so firstDate
                // becomes firstDateStyle itself.
                if (firstDate > firstDateStyle)
                {
                    firstDate = firstDateStyle.AddDays(-(firstDate.Day - 1));   // soluce PB des jours manquants!
                    firstDate = new DateTime(firstDate.Year, firstDate.Month, firstDate.Day);

                    UpdateCalendar();
                    // Re-running the setter snaps firstDate to the 1st of that earlier month. On
                    // that pass firstDate is no longer after firstDateStyle, so the nesting stops.
                    Date = this.Date; // soluce pb pas mettre en rouge
                }
            }
            get
            {
                return date;
            }
        }
        /// <summary>
        /// Holds visibleHeight from before the last paint; PaintWidget overwrites it on every pass.
        /// </summary>
        public int OldHeight
        {
            set { oldHeight = value; }
            get { return oldHeight; }
        }

        public bool JT_Drop
        {
            set { jt_drop = value; }
            get { return jt_drop; }
        }
        /// <summary>
        /// Setting it repaints at once, so turning it off restores the blank fill and may raise
        /// SizeHeightChanged.
        /// </summary>
        public bool Sizing
        {
            set
            {
                sizing = value;
                Repaint2();
            }
            get
            {
                return sizing;
            }
        }
        public MonthCalendarStyle Style
        {
            set
            {
                // Changing the style recomputes only the highlight; the visible months move on the
                // next Date set.
                style = value;
                UpdateCalendar();
            }
            get
            {
                return style;
            }
        }

        // Limited to 5 or 7 days
        public int DaysByWeek
        {
            set
            {
                // A value of 5 gives a Monday-based week whatever FirstDayOfWeek holds.
                daysByWeek = value;
                UpdateCalendar();
            }
            get
            {
                return daysByWeek;
            }
        }
        #endregion
    }

    /// <summary>
    /// A custom-drawn flat button that shows a pressed look while held with the pointer inside.
    /// Like the calendar, it draws through its own off-screen bitmap.
    /// </summary>
    internal class Button : Control
    {
        private Bitmap _offBmp;
        private Pen pen1;
        private int type;
        private bool pressed;
        private bool mouseIn;

        /// <summary>
        /// Declares its own Click, hiding Control.Click; callers holding a reference typed as this
        /// class subscribe here.
        /// </summary>
        public event EventHandler Click;

        internal Button()
        {
            pen1 = new Pen(Color.Empty);

            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserMouse, true);
            SetStyle(ControlStyles.ResizeRedraw, false);
            SetStyle(ControlStyles.Opaque, true);

            InitializeComponent();
            Resize += new EventHandler(ButtonResize);
            Paint += new PaintEventHandler(ButtonPaint);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_offBmp != null) _offBmp.Dispose();
                pen1.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the mouse handlers that drive pressed and mouseIn.
        /// </summary>
        private void InitializeComponent()
        {

            Name = "Button";
            MouseUp += new MouseEventHandler(ButtonMouseUp);
            MouseMove += new MouseEventHandler(ButtonMouseMove);
            MouseDown += new MouseEventHandler(ButtonMouseDown);
        }

        #region Utils

        private void ButtonResize(object sender, EventArgs e)
        {
            Repaint2();
        }

        private void ButtonPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawImage(_offBmp, 0, 0);
        }

        /// <summary>
        /// The same off-screen redraw as the calendar's; each state change calls it so the new look
        /// shows at once.
        /// </summary>
        private void Repaint2()
        {
            if (ClientRectangle.Width < 1) return;
            if (ClientRectangle.Height < 1) return;
            if (_offBmp == null || _offBmp.Height != this.ClientRectangle.Height || _offBmp.Width != this.ClientRectangle.Width)
            {
                if (_offBmp != null) _offBmp.Dispose();
                _offBmp = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            }
            Graphics g = Graphics.FromImage(_offBmp);
            g.Clear(Color.White);
            PaintWidget(g);
            g.Dispose();
            Paint2();
        }
        private void Paint2()
        {
            if (_offBmp == null || _offBmp.Height != this.ClientRectangle.Height || _offBmp.Width != this.ClientRectangle.Width)
            {
                Repaint2();
                return;
            }
            if (ClientRectangle.Width < 1 || ClientRectangle.Height < 1)
            {
                return;
            }
            Graphics g = Graphics.FromHwnd(this.Handle);
            g.DrawImage(_offBmp, 0, 0);
            g.Dispose();
        }
        /// <summary>
        /// Draws one horizontal line per row, blending from color1 on the top row to color2 on the
        /// bottom. For example, height 8 blending from 255 to 233 gives 255 at row 0, 245 at row 3
        /// and 233 at row 7, with integer division truncating each step.
        /// </summary>
        private void DrawFillVGradient(Graphics g_, Rectangle rect1, Color color1, Color color2)
        {
            int R, G, B;
            for (int i = 0; i < rect1.Height; i++)
            {
                R = color2.R + ((rect1.Height - 1 - i) * (color1.R - color2.R)) / (rect1.Height - 1);
                G = color2.G + ((rect1.Height - 1 - i) * (color1.G - color2.G)) / (rect1.Height - 1);
                B = color2.B + ((rect1.Height - 1 - i) * (color1.B - color2.B)) / (rect1.Height - 1);
                pen1.Color = Color.FromArgb(255, R, G, B);
                g_.DrawLine(pen1, rect1.Left, rect1.Top + i, rect1.Right - 1, rect1.Top + i);
            }
        }

        /// <summary>
        /// Two gradient bands, rows 0-7 and 7-15 with row 7 drawn twice, form the face; the blue
        /// tones appear only while pressed with the pointer inside. Right and bottom edge lines
        /// close the face at the 17-pixel height the calendar gives it.
        /// </summary>
        private void PaintWidget(Graphics g)
        {
            Rectangle rect1 = new Rectangle(0, 0, ClientRectangle.Width, 8);
            if (mouseIn && pressed)
            {
                this.DrawFillVGradient(g, rect1, Color.FromArgb(255, 208, 226, 245), Color.FromArgb(255, 104, 169, 234));
            }
            else
            {
                this.DrawFillVGradient(g, rect1, Color.FromArgb(255, 255, 255, 255), Color.FromArgb(255, 233, 233, 233));
            }

            rect1 = new Rectangle(0, 7, ClientRectangle.Width, 9);
            if (mouseIn && pressed)
            {
                this.DrawFillVGradient(g, rect1, Color.FromArgb(255, 104, 169, 234), Color.FromArgb(255, 187, 252, 255));
            }
            else
            {
                this.DrawFillVGradient(g, rect1, Color.FromArgb(255, 233, 233, 233), Color.FromArgb(255, 255, 255, 255));
            }

            if (mouseIn && pressed)
            {
                pen1.Color = Color.FromArgb(255, 102, 147, 192);
            }
            else
            {
                pen1.Color = Color.FromArgb(255, 178, 178, 178);
            }
            g.DrawLine(pen1, ClientRectangle.Width - 1, 0, ClientRectangle.Width - 1, 15);
            g.DrawLine(pen1, 0, 16, ClientRectangle.Width, 16);

            pen1.Color = Color.FromArgb(255, 0, 0, 0);
            int x = ClientRectangle.Width / 2;
            // Glyphs are centred on x between y 5 and 11. Case 1 widens downward into an
            // up-pointing triangle, case 3 narrows downward into a down-pointing one, and case 2
            // is a diamond; other values draw no glyph.
            switch (type)
            {
                case 1:
                    g.DrawLine(pen1, x, 10 - 4, x, 11 - 4);
                    g.DrawLine(pen1, x - 1, 11 - 4, x + 1, 11 - 4);
                    g.DrawLine(pen1, x - 2, 12 - 4, x + 2, 12 - 4);
                    g.DrawLine(pen1, x - 3, 13 - 4, x + 3, 13 - 4);
                    g.DrawLine(pen1, x - 4, 14 - 4, x + 4, 14 - 4);
                    break;
                case 3:
                    g.DrawLine(pen1, x, 14 - 4, x, 13 - 4);
                    g.DrawLine(pen1, x - 1, 13 - 4, x + 1, 13 - 4);
                    g.DrawLine(pen1, x - 2, 12 - 4, x + 2, 12 - 4);
                    g.DrawLine(pen1, x - 3, 11 - 4, x + 3, 11 - 4);
                    g.DrawLine(pen1, x - 4, 10 - 4, x + 4, 10 - 4);
                    break;
                case 2:
                    g.DrawLine(pen1, x, 9 - 4, x, 10 - 4);
                    g.DrawLine(pen1, x - 1, 10 - 4, x + 1, 10 - 4);
                    g.DrawLine(pen1, x - 2, 11 - 4, x + 2, 11 - 4);
                    g.DrawLine(pen1, x - 3, 12 - 4, x + 3, 12 - 4);
                    g.DrawLine(pen1, x - 2, 13 - 4, x + 2, 13 - 4);
                    g.DrawLine(pen1, x - 1, 14 - 4, x + 1, 14 - 4);
                    g.DrawLine(pen1, x, 15 - 4, x, 14 - 4);
                    break;
            }
        }

        #endregion

        #region Accesseurs

        /// <summary>
        /// Setting it redraws at once with the new glyph.
        /// </summary>
        public int Type
        {
            set
            {
                type = value;
                Repaint2();
            }
            get
            {
                return type;
            }
        }

        #endregion

        #region OnEvent

        private void ButtonMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A press starts with the pointer inside the button.
                pressed = true;
                mouseIn = true;
                Repaint2();
            }
        }

        private void ButtonMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Click fires only if the pointer is still inside at release; the press always
                // ends, so releasing outside cancels.
                if (pressed && mouseIn) OnClick();
                pressed = false;
                Repaint2();
            }
        }

        private void ButtonMouseMove(object sender, MouseEventArgs e)
        {
            // While pressed, this toggles mouseIn as the reported position leaves or re-enters the
            // client area, redrawing only on a change.
            if (pressed)
            {
                if (e.X < 0 || e.Y < 0 || e.Y > ClientRectangle.Height || e.X > ClientRectangle.Width)
                {
                    if (mouseIn)
                    {
                        mouseIn = false;
                        Repaint2();
                    }
                }
                else
                {
                    if (!mouseIn)
                    {
                        mouseIn = true;
                        Repaint2();
                    }
                }
            }
        }

        protected virtual void OnClick()
        {
            if (Click != null) Click(this, EventArgs.Empty);
        }

        #endregion
    }
}
