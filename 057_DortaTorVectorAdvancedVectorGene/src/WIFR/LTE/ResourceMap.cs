/*
 * Draws an editable grid of slot columns, each split into symbol columns, by resource-block rows,
 * and lets the user mark payload areas on it with the mouse. A left press records the start cell,
 * moves update the end cell and repaint a blue preview, and the release starts a timer set to the
 * system double-click time. When the timer fires, a double-click opens the properties of the
 * payload under the press; otherwise the dragged area becomes one payload per slot. A right click
 * stores its cell in dragStart and shows a menu whose Properties and Delete items act on the
 * payload covering that cell. The pixel scale is computed in Paint and reused by every mouse
 * handler, so hit-testing follows the last painted layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DortaTor.Vector.AdvancedVectorGenerator.WIFR.LTE
{
    public partial class ResourceMap : UserControl
    {
        #region Imports
        /// <summary>
        /// Reads the system double-click interval in milliseconds; MouseUp uses it as the timer
        /// interval so the timer fires only after a second click could have arrived.
        /// </summary>
        [DllImport("User32.Dll")]
        public static extern long GetDoubleClickTime();
        #endregion

        #region Attributes
        /// <summary>
        /// Pixel rectangle of the grid inside the control; Left and Top stay fixed while
        /// SizeChanged resets Width and Height.
        /// </summary>
        Bounds GraphBounds = new Bounds() { Left = 30, Width = 576, Top = 13, Height = 266 };
        /// <summary>
        /// Number of trailing slots shown gray and refused for new drags; with 20 slots and 2
        /// disabled, slots 18 and 19 are out of reach.
        /// </summary>
        int x_invalid = 0;
        int x_max = 20;
        int y_max = 25;
        int x_symbols = 7;
        Font defaultFont = new Font("Microsoft Sans Serif", 8.25f);
        /// <summary>
        /// Pixels per slot, recalculated in Paint; the default 576-pixel width over 20 slots gives
        /// 28.8.
        /// </summary>
        double ppu_x;
        /// <summary>
        /// Pixels per row; 266 over 25 rows gives 10.64.
        /// </summary>
        double ppu_y;
        /// <summary>
        /// Pixel positions of the left press and the latest move; Point.Empty in either means no
        /// drag is pending, which Paint and the timer check before using the drag cells.
        /// </summary>
        Point mouseDown = new Point();
        Point mouseNow = new Point();

        /// <summary>
        /// Drag corners in grid cells, X being the slot and Y the row counted upward from the
        /// bottom; dragStart also carries the right-clicked cell for the menu and the pressed cell
        /// for a double-click.
        /// </summary>
        Point dragStart = new Point();
        Point dragEnd = new Point();

        /// <summary>
        /// Shared with callers through Payloads; additions and removals here change that same list
        /// object.
        /// </summary>
        List<Payload> payloads;
        /// <summary>
        /// Set by MouseDoubleClick and cleared at the end of each timer tick.
        /// </summary>
        bool wasDoubleClick;

        /// <summary>
        /// Symbol column, counted from 0 inside each slot, that Paint marks with red crosses; 0 or
        /// less draws none.
        /// </summary>
        int reference_symbol = 3;
        #endregion

        public ResourceMap()
        {
            // Wires the designer-created events and menu before the list and styles are set up.
            this.InitializeComponent();

            this.payloads = new List<Payload>();

            // Double buffering keeps the full repaint triggered by each mouse move from
            // flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
        }

        #region Drawing
        private void ResourceMap_Paint(object sender, PaintEventArgs e)
        {
            // The scale is recomputed on every paint because SizeChanged and the property setters
            // change its inputs; the mouse handlers read the values left here.
            ppu_x = (double)GraphBounds.Width / x_max;
            ppu_y = (double)GraphBounds.Height / y_max;
            foreach (Payload p in this.payloads)
            {
                // Each payload fills one slot column from row StartRB to EndRB inclusive; Floor
                // and Ceiling round outward so neighbouring fills meet without gaps.
                double left = Math.Floor(GraphBounds.Left + p.Slot * ppu_x);
                double right = Math.Ceiling(GraphBounds.Left + (p.Slot + 1) * ppu_x);
                // With ppu_y 10.64, StartRB 2 and EndRB 4 give a top 31.92 pixels above the bottom
                // edge (3 rows) and a bottom 21.28 pixels above it (2 rows).
                double top = GraphBounds.Bottom - (p.EndRB + 1) * ppu_y;
                double bottom = Math.Ceiling(GraphBounds.Bottom - Math.Max(p.StartRB, 0) * ppu_y);

                Brush brush = Brushes.Green;

                e.Graphics.FillRectangle(brush, (int)left, (int)top, (int)(right - left), (int)(bottom - top));
            }

            // The blue preview is drawn only while a left drag is pending, after the payloads and
            // before the grid lines so the lines stay visible over both fills.
            if (!mouseDown.IsEmpty && !mouseNow.IsEmpty)
            {
                // Four cases by drag direction; each covers the same cells the timer turns into
                // payloads, so a change here needs the matching change there.
                if (dragEnd.X >= dragStart.X)
                {
                    // Rightward drag ending on the start row or below: the preview covers rows
                    // dragEnd.Y through dragStart.Y, and the right edge is clamped to the last
                    // slot.
                    if (dragEnd.Y <= dragStart.Y) // 2nd Qudrant
                    {
                        double left = Math.Floor(GraphBounds.Left + dragStart.X * ppu_x);
                        double right = Math.Ceiling(GraphBounds.Left + Math.Min((dragEnd.X + 1), x_max) * ppu_x);
                        double top = GraphBounds.Bottom - (dragStart.Y + 1) * ppu_y;
                        double bottom = Math.Ceiling(GraphBounds.Bottom - Math.Max(dragEnd.Y, 0) * ppu_y);

                        e.Graphics.FillRectangle(Brushes.Blue, (int)left, (int)top, (int)(right - left), (int)(bottom - top));
                    }
                    else // 4th Quadrant
                    {
                        // Rightward and upward: rows from dragStart.Y up to, but not including,
                        // dragEnd.Y, so start row 2 and end row 5 cover rows 2 to 4.
                        double left = Math.Floor(GraphBounds.Left + dragStart.X * ppu_x);
                        double right = Math.Ceiling(GraphBounds.Left + Math.Min((dragEnd.X + 1), x_max) * ppu_x);
                        double top = GraphBounds.Bottom - (dragStart.Y) * ppu_y;
                        double bottom = Math.Ceiling(GraphBounds.Bottom - Math.Max((dragEnd.Y), 0) * ppu_y);

                        // Here the variable named bottom holds the smaller pixel Y, so it is
                        // passed as the rectangle's top and the height is top minus bottom.
                        e.Graphics.FillRectangle(Brushes.Blue, (int)left, (int)bottom, (int)(right - left), (int)(top - bottom));
                    }
                }
                else
                {
                    // Leftward drags swap roles: dragStart.X gives the right edge at its slot's
                    // far border and dragEnd.X gives the left edge.
                    if (dragEnd.Y <= dragStart.Y) // 1st Quadrant
                    {
                        double right = Math.Floor(GraphBounds.Left + (dragStart.X + 1) * ppu_x);
                        double left = Math.Ceiling(GraphBounds.Left + Math.Min(dragEnd.X, x_max) * ppu_x);
                        double top = GraphBounds.Bottom - (dragStart.Y + 1) * ppu_y;
                        double bottom = Math.Ceiling(GraphBounds.Bottom - Math.Max(dragEnd.Y, 0) * ppu_y);

                        e.Graphics.FillRectangle(Brushes.Blue, (int)left, (int)top, (int)(right - left), (int)(bottom - top));
                        Console.WriteLine("3 - X: " + ((int)left) + " Y: " + ((int)top) + " W: " + ((int)(right - left)) + " H: " + ((int)(bottom - top)));
                    }
                    else // 3rd Quadrant
                    {
                        // Leftward and upward, with the same row range as the rightward upward
                        // case; top and bottom are named by pixel position here, so the call needs
                        // no swap.
                        double right = Math.Floor(GraphBounds.Left + (dragStart.X + 1) * ppu_x);
                        double left = Math.Ceiling(GraphBounds.Left + Math.Min(dragEnd.X, x_max) * ppu_x);
                        double bottom = GraphBounds.Bottom - (dragStart.Y) * ppu_y;
                        double top = Math.Ceiling(GraphBounds.Bottom - Math.Max(dragEnd.Y, 0) * ppu_y);

                        e.Graphics.FillRectangle(Brushes.Blue, (int)left, (int)top, (int)(right - left), (int)(bottom - top));
                        Console.WriteLine("4 - X: " + ((int)left) + " Y: " + ((int)top) + " W: " + ((int)(right - left)) + " H: " + ((int)(bottom - top)));
                    }
                }
            }

            // No left border is drawn here; the slot loop's line at x = 0 serves as it.
            using (Pen borderPen = new Pen(Brushes.Black, 2))
            {
                e.Graphics.DrawLine(borderPen, GraphBounds.Left - 1, GraphBounds.Top, GraphBounds.Right + 2, GraphBounds.Top); // Top horizontal line
                e.Graphics.DrawLine(borderPen, GraphBounds.Left - 1, GraphBounds.Bottom, GraphBounds.Right + 2, GraphBounds.Bottom); // Bottom horizontal line
                e.Graphics.DrawLine(borderPen, GraphBounds.Right + 1, GraphBounds.Top - 1, GraphBounds.Right + 1, GraphBounds.Bottom + 1); // Right vertical line
            }

            StringFormat sf = new StringFormat();
            StringFormat v = new StringFormat();
            sf.Alignment = StringAlignment.Near;

            // Calc PPU's
            ppu_x = (double)GraphBounds.Width / x_max;

            // X-axis
            int index = 0;
            for (int x = 0; x < x_max; x++)
            {
                double xPoint = GraphBounds.Left + x * ppu_x;
                Brush brush = Brushes.Black;
                // Ticks use a strict test so the tick at x_max - x_invalid, the border with the
                // last enabled slot, stays black while its label turns gray; with 20 slots and 2
                // disabled, tick 18 is black with a gray "18" and tick 19 is gray.
                if (x > x_max - x_invalid)
                {
                    brush = Brushes.Gray;
                }
                
                using (Pen tickPen = new Pen(brush, 2))
                    e.Graphics.DrawLine(tickPen, (int)xPoint, GraphBounds.Bottom, (int)xPoint, GraphBounds.Bottom + 12);
                if (x >= x_max - x_invalid) brush = Brushes.Gray;
                // Each label sits at the left edge of its slot, just below the bottom line,
                // numbered from 0.
                e.Graphics.DrawString(index.ToString(), defaultFont, brush, (float)xPoint, GraphBounds.Bottom + 1, sf);

                index++;
            }
            // Centered horizontally under the grid.
            e.Graphics.DrawString("Slot", defaultFont, Brushes.Black, GraphBounds.Left + (GraphBounds.Right - GraphBounds.Left) / 2, GraphBounds.Bottom + 15, new StringFormat() { Alignment = StringAlignment.Center });

            v.LineAlignment = StringAlignment.Center;
            v.Alignment = StringAlignment.Far;
            // Y-axis
            e.Graphics.DrawString("0", defaultFont, Brushes.Black, GraphBounds.Left - 10, GraphBounds.Bottom, v);
            ppu_y = (double)GraphBounds.Height / y_max;
            // Ticks start at the bottom edge and step up one row at a time, ending at the lower
            // border of the top row; only "0" and the top row number get labels.
            for (double i = GraphBounds.Bottom; i > GraphBounds.Top + ppu_y - 2; i -= (ppu_y)) // Seems there may be some issue with adding or subtracting doubles to get close to a limit
            {
                e.Graphics.DrawLine(Pens.Black, GraphBounds.Left - 8, (int)i, GraphBounds.Left, (int)i);
            }
            // The top row's number sits on that row's lower border, just as "0" sits on row 0's
            // lower border.
            e.Graphics.DrawString((y_max - 1).ToString(), defaultFont, Brushes.Black, GraphBounds.Left - 10, (float)(GraphBounds.Top + ppu_y), v);

            // Internal lines
            double ppu_x_symbols = ppu_x / x_symbols;

            // Each slot gets a 2-pixel border line and x_symbols - 1 thinner symbol lines; with
            // 28.8 pixels per slot and 7 symbols they are about 4.11 pixels apart.
            for (int x = 0; x < x_max; x++)
            {
                double xPoint = GraphBounds.Left + x * ppu_x;
                
                Brush penBrush = Brushes.Black;
                if (x > x_max - x_invalid)
                {
                    penBrush = Brushes.Gray;
                }
                using (Pen slotPen = new Pen(penBrush, 2))
                    e.Graphics.DrawLine(slotPen, (int)xPoint, GraphBounds.Top + 1, (int)xPoint, GraphBounds.Bottom - 1);

                // Same gray rule as the ticks: the slot's left border follows the strict test, its
                // symbol lines the inclusive one.
                if (x >= x_max - x_invalid)
                {
                    penBrush = Brushes.Gray;
                }
                for (int s = 1; s < x_symbols; s++)
                {
                    double xSymPoint = xPoint + s * ppu_x_symbols;
                    using (Pen symbolPen = new Pen(penBrush, 1))
                        e.Graphics.DrawLine(symbolPen, (int)xSymPoint, GraphBounds.Top + 1, (int)xSymPoint, GraphBounds.Bottom - 2);
                }
            }

            // Row lines run from the bottom edge upward to the lower border of the top row; the
            // top edge itself comes from the border pen.
            for (int y = 0; y < y_max; y++)
            {
                double yPoint = GraphBounds.Bottom - y * ppu_y;
                
                e.Graphics.DrawLine(Pens.Black, GraphBounds.Left, (int)yPoint, GraphBounds.Right, (int)yPoint);
               
            }

            // Draw Reference Symbols
            if (this.reference_symbol > 0)
            {
                // One red cross per row in the reference symbol column of every enabled slot;
                // Slots returns x_max.
                for (int x = 0; x < this.Slots - x_invalid; x++)
                {
                    for (int y = 0; y < this.y_max; y++)
                    {
                        // With reference_symbol 3 and 7 symbols the cross spans the fourth symbol
                        // column; the 1-pixel insets keep it off the grid lines.
                        double x_draw1 = GraphBounds.Left + x * ppu_x + reference_symbol * ppu_x_symbols;
                        double x_draw2 = GraphBounds.Left + x * ppu_x + (reference_symbol + 1) * ppu_x_symbols;
                        double y_draw1 = GraphBounds.Bottom - (y + 1) * ppu_y;
                        double y_draw2 = GraphBounds.Bottom - (y) * ppu_y;

                        e.Graphics.DrawLine(Pens.Red, (int)x_draw1 + 1, (int)y_draw1 + 1, (int)x_draw2 - 1, (int)y_draw2 - 1);
                        e.Graphics.DrawLine(Pens.Red, (int)x_draw2 - 1, (int)y_draw1 + 1, (int)x_draw1 + 1, (int)y_draw2 - 1);
                    }
                }
            }
        }
        #endregion

        #region Mouse Events
        private void ResourceMap_MouseDown(object sender, MouseEventArgs e)
        {
            // Presses with other buttons or outside GraphBounds start no drag.
            if (e.Button == MouseButtons.Left && GraphBounds.Within(e.X, e.Y))
            {
                this.mouseDown = new Point(e.X, e.Y);
                this.mouseNow = this.mouseDown;

                // Pixel to cell conversion: with ppu_x 28.8, e.X = 100 gives (100 - 30) / 28.8 =
                // 2.43, slot 2; rows count upward, so a point 25 pixels above the bottom gives 25
                // / 10.64 = 2.35, row 2.
                int eventX = (int)((e.X - GraphBounds.Left) / ppu_x);
                int eventY = (int)((-e.Y + GraphBounds.Bottom) / ppu_y);
                // A press on a disabled slot clears all drag state so neither Paint nor the timer
                // acts on it.
                if (eventX >= (x_max - x_invalid))
                {
                    this.mouseDown = Point.Empty;
                    this.mouseNow = Point.Empty;
                    dragStart = Point.Empty;
                    dragEnd = Point.Empty;
                    return;
                }
                dragStart = new Point(eventX, eventY);
                dragEnd = new Point(eventX, eventY);
                Invalidate();
            }
        }

        private void ResourceMap_MouseMove(object sender, MouseEventArgs e)
        {
            // Only moves during a drag that MouseDown accepted update the end cell.
            if (e.Button == MouseButtons.Left && mouseDown != Point.Empty)
            {
                mouseNow = new Point(e.X, e.Y);
                int eventX = (int)((e.X - GraphBounds.Left) / ppu_x);
                int eventY = (int)((-e.Y + GraphBounds.Bottom) / ppu_y);

                // The end slot is clamped into the enabled range, so with 20 slots and 2 disabled
                // any pointer past slot 17 ends the drag at 17; the row is stored unclamped.
                if (eventX >= x_max - x_invalid)
                {
                    dragEnd = new Point(x_max - x_invalid - 1, eventY);
                }
                else if (eventX < 0)
                {
                    dragEnd = new Point(0, eventY);
                }
                else
                {
                    dragEnd = new Point(eventX, eventY);
                }

                Console.WriteLine("Drag End - Slot: " + eventX + ", RB: " + eventY);
                Invalidate();
            }
        }

        private void ResourceMap_MouseUp(object sender, MouseEventArgs e)
        {
            // The commit is deferred to the timer so a following double-click can replace it with
            // opening the properties.
            if (e.Button == MouseButtons.Left)
            {
                // Enabling starts the timer; its tick disables it again so it acts once per wait.
                this.timer_doubleMouseUp.Interval = (int)GetDoubleClickTime();
                this.timer_doubleMouseUp.Enabled = true;
            }
            else if (e.Button == MouseButtons.Right)
            {
                // The right button opens the payload menu at the pointer.
                PayloadRightClick(e.X, e.Y);
            }
        }

        private void ResourceMap_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Read and cleared by the next timer tick.
            this.wasDoubleClick = true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each of these setters only stores the value and repaints; none checks ranges, and a new
        /// scale reaches the mouse handlers only after Paint has run.
        /// </summary>
        [Browsable(true)]
        public int Slots
        {
            get
            {
                return this.x_max;
            }
            set
            {
                this.x_max = value;
                this.Invalidate();
            }
        }

        [Browsable(true)]
        public int DisabledSlots
        {
            get
            {
                return this.x_invalid;
            }
            set
            {
                this.x_invalid = value;
                Invalidate();
            }
        }

        [Browsable(true)]
        public int ResourceBlocks
        {
            get
            {
                return this.y_max;
            }
            set
            {
                this.y_max = value;
                Invalidate();
            }
        }

        [Browsable(true)]
        public int Symbols
        {
            get
            {
                return this.x_symbols;
            }
            set
            {
                this.x_symbols = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Aspect ratio of one symbol cell, its width over its height, less 3 and 2 border pixels;
        /// with 576 by 266 and the defaults, (573 / 20 / 7) / (264 / 25) = 4.093 / 10.56 ≈ 0.388.
        /// </summary>
        [Browsable(true)]
        public double DisplayXYRatio
        {
            get
            {
                return ((double)(GraphBounds.Width - 3) / this.x_max / this.x_symbols) / ((double)(GraphBounds.Height - 2) / this.y_max);
            }
        }

        [Browsable(true)]
        public int ReferenceSymbol
        {
            get { return reference_symbol; }
            set { reference_symbol = value; Invalidate(); }
        }

        /// <summary>
        /// Hidden from the designer; the setter takes the caller's list object itself, which mouse
        /// editing then changes in place.
        /// </summary>
        [Browsable(false)]
        internal List<Payload> Payloads
        {
            set
            {
                this.payloads = value;
                Invalidate();
            }
            get
            {
                return this.payloads;
            }
        }
        #endregion

        /// <summary>
        /// Keeps 40 pixels of width for the left axis and right margin and 50 of height for the
        /// axes; at the designer size of 703 by 314 the grid becomes 663 by 264.
        /// </summary>
        private void ResourceMap_SizeChanged(object sender, EventArgs e)
        {
            this.GraphBounds.Width = this.Width - 40;
            this.GraphBounds.Height = this.Height - 50;
            this.Invalidate();
        }

        #region Payload Adding, Edditing, Deleting
        /// <summary>
        /// Mouse up event kicks off this timer which first checks whether a double click followed
        /// Then adds the payload or shows the properties of the payload
        /// </summary>
        private void timer_doubleMouseUp_Tick(object sender, EventArgs e)
        {
            int baseID = 0;

            // Stopping the timer first makes each release commit at most once.
            this.timer_doubleMouseUp.Enabled = false;

            // A double-click during the wait opens properties and adds nothing; PayloadDoubleClick
            // clears the drag state itself.
            if (this.wasDoubleClick)
            {
                PayloadDoubleClick();
            }
            else
            {
                // Nothing is added when no drag is pending, as after a right click or a press on a
                // disabled slot.
                if (!this.mouseDown.IsEmpty && !this.mouseNow.IsEmpty)
                {

                    // Find next unique payload ID in list
                    foreach (Payload p in this.payloads)
                    {
                        // The next ID is one past the highest existing ID, or 0 for an empty list;
                        // IDs 0 and 4 give 5, and a drag over three free slots then adds IDs 5, 6
                        // and 7.
                        if (p.ID >= baseID)
                            baseID = p.ID + 1;
                    }

                    // Same four cases as Paint; each builds one single-slot payload per column,
                    // spanning the rows the preview showed.
                    if (this.dragEnd.X >= this.dragStart.X)
                    {
                        if (this.dragEnd.Y <= this.dragStart.Y) // 2nd Qudrant
                        {
                            for (int slot = this.dragStart.X; slot <= this.dragEnd.X; slot++)
                            {
                                // Rows are passed lower first, then upper; a downward drag from
                                // row 6 to row 3 passes 3 and 6.
                                Payload n = new Payload(baseID, slot, this.dragEnd.Y, this.dragStart.Y);
                                bool alreadyExists = false;
                                // A candidate is dropped if any existing payload reports an
                                // overlap with it; the other slots of the same drag are still
                                // tried.
                                foreach (Payload p in this.payloads)
                                {
                                    if (p.Overlaps(n))
                                    {
                                        alreadyExists = true;
                                    }
                                }
                                if (!alreadyExists)
                                {
                                    this.payloads.Add(n);
                                    // The ID advances only when a payload is added, so skipped
                                    // slots leave no gaps in the numbering.
                                    baseID++;
                                }
                            }
                        }
                        else // 4th Qudrant
                        {
                            for (int slot = this.dragStart.X; slot <= this.dragEnd.X; slot++)
                            {
                                // Upward drag: the row under the pointer is excluded, matching the
                                // preview, so from row 2 up to row 5 gives rows 2 to 4.
                                Payload n = new Payload(baseID, slot, this.dragStart.Y, this.dragEnd.Y - 1);
                                bool alreadyExists = false;
                                foreach (Payload p in this.payloads)
                                {
                                    if (p.Overlaps(n))
                                    {
                                        alreadyExists = true;
                                    }
                                }
                                if (!alreadyExists)
                                {
                                    this.payloads.Add(n);
                                    baseID++;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (this.dragEnd.Y <= this.dragStart.Y) // 1st Quadrant
                        {
                            // Leftward drags loop from the end slot up to the start slot, so
                            // payloads are added in ascending slot order.
                            for (int slot = this.dragEnd.X; slot <= this.dragStart.X; slot++)
                            {
                                Payload n = new Payload(baseID, slot, this.dragEnd.Y, this.dragStart.Y);
                                bool alreadyExists = false;
                                foreach (Payload p in this.payloads)
                                {
                                    if (p.Overlaps(n))
                                    {
                                        alreadyExists = true;
                                    }
                                }
                                if (!alreadyExists)
                                {
                                    this.payloads.Add(n);
                                    baseID++;
                                }
                            }
                        }
                        else // 3rd Quadrant
                        {
                            for (int slot = this.dragEnd.X; slot <= this.dragStart.X; slot++)
                            {
                                Payload n = new Payload(baseID, slot, this.dragStart.Y, this.dragEnd.Y - 1);
                                bool alreadyExists = false;
                                foreach (Payload p in this.payloads)
                                {
                                    if (p.Overlaps(n))
                                    {
                                        alreadyExists = true;
                                    }
                                }
                                if (!alreadyExists)
                                {
                                    this.payloads.Add(n);
                                    baseID++;
                                }
                            }
                        }
                    }

                    // Clearing the drag state ends the preview and keeps a later tick from adding
                    // the same area again.
                    this.dragStart = Point.Empty;
                    this.dragEnd = Point.Empty;
                    this.mouseDown = Point.Empty;
                    this.mouseNow = Point.Empty;
                    this.Invalidate();
                }
            }
            // Reset on every tick so the next release is judged on its own.
            wasDoubleClick = false;
        }

        /// <summary>
        /// Opens Payload Properties
        /// </summary>
        private void PayloadDoubleClick()
        {
            // Uses the cell of the latest accepted press, which for a double-click is the second
            // press, or the right-clicked cell when called from the menu.
            int eX = this.dragStart.X;
            int eY = this.dragStart.Y;

            // Reset after first click
            this.dragStart = Point.Empty;
            // Clears the drag so the preview from the first press disappears and the timer finds
            // nothing to add.
            this.dragEnd = Point.Empty;
            this.mouseDown = Point.Empty;
            this.mouseNow = Point.Empty;
            Invalidate();

            // Opens the first payload whose slot matches and whose StartRB to EndRB range holds
            // the row; an empty cell opens nothing.
            foreach (Payload p in this.payloads)
            {
                if (eX == p.Slot && eY >= p.StartRB && eY <= p.EndRB)
                {
                    // Shown modally, owned by this control, and disposed once closed.
                    using (PayloadProperties pp = new PayloadProperties(p))
                        pp.ShowDialog(this);
                    return;
                }
            }
        }

        /// <summary>
        /// opens context menu for right clicking
        /// </summary>
        private void PayloadRightClick(int mouseX, int mouseY)
        {
            // Outside the grid no cell is stored and no menu opens.
            if (GraphBounds.Within(mouseX, mouseY))
            {
                int eventX = (int)((mouseX - GraphBounds.Left) / ppu_x);
                int eventY = (int)((-mouseY + GraphBounds.Bottom) / ppu_y);

                // The cell is kept in dragStart for the menu's Opening, Properties and Delete
                // handlers.
                dragStart = new Point(eventX, eventY);
                this.contextMenuStrip_payload.Show(this, mouseX, mouseY);
            }

            // Clears any pending left drag so the timer tick finds nothing to commit.
            this.mouseDown = Point.Empty;
            this.mouseNow = Point.Empty;
        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Properties reuses the double-click path, which reads the cell stored by the right
            // click.
            PayloadDoubleClick();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Removes only the first payload covering the stored cell.
            foreach (Payload p in this.payloads)
            {
                if (this.dragStart.X == p.Slot && this.dragStart.Y >= p.StartRB && this.dragStart.Y <= p.EndRB)
                {
                    this.payloads.Remove(p);
                    this.Invalidate();
                    // Returning right after Remove keeps the foreach from continuing over the
                    // changed list, which List<T> would reject with an exception.
                    return;
                }
            }
        }

        private void contextMenuStrip_payload_Opening(object sender, CancelEventArgs e)
        {
            // Cancelling the opening suppresses the menu when the right-clicked cell holds no
            // payload, so its items are shown only with a payload to act on.
            bool foundPayload = false;
            foreach (Payload p in this.payloads)
            {
                if (this.dragStart.X == p.Slot && this.dragStart.Y >= p.StartRB && this.dragStart.Y <= p.EndRB)
                {
                    foundPayload = true;
                    break;
                }
            }

            // If not found
            if (!foundPayload)
                e.Cancel = true;
        }
        #endregion
    }
}
