/*
 * Stores a polygon or open polyline annotation as a point array plus a count of used points. While
 * the shape is being drawn, HitTestExtra appends points through SetVertex and sets m_currIdx, and
 * ResizeBy drags that point until a reAttach call ends drawing. Editing works the same way:
 * HitTest picks a vertex and ResizeBy moves it. Move, rotate, flip and scale change the vertices
 * directly, and the bounds are rebuilt from them by EstimateBounds. ApplyScale keeps a copy of the
 * vertices that ResetBounds can put back.
 */
namespace DravoTec.WinForms.Annotation
{
    using DravoTec.WinForms.Internal;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Only the first m_numVertex entries of m_vertices are live, and every loop here stops at that
    /// count rather than at the array length.
    /// </summary>
    public sealed class AnnotationPolygon : AnnotationObject
    {
        /// <summary>
        /// Capacity grows in steps of this size. For example, 5 vertices give (5 + 3) / 4 * 4 = 8
        /// slots.
        /// </summary>
        private const int c_sizeVerticesInc = 4;
        private int m_numVertex;
        /// <summary>
        /// Index of the vertex that ResizeBy moves. A value of -1 means none is chosen.
        /// </summary>
        private int m_currIdx;
        /// <summary>
        /// Where the chosen vertex stood when it was picked. ResizeBy adds its deltas to this
        /// value, so the deltas are totals since the pick, not steps.
        /// </summary>
        private Point m_currVertexPos;
        /// <summary>
        /// Set by ResizeBy when there are no vertices yet, and cleared when reAttach ends drawing.
        /// While it is set, handles, hit testing and the closing edge are off.
        /// </summary>
        private bool m_drawing;
        /// <summary>
        /// Allocated length of m_vertices, which can be larger than m_numVertex.
        /// </summary>
        private int m_sizeVertices;
        private bool m_closed;
        private Point[] m_vertices;
        /// <summary>
        /// Copy of the vertices taken before a scale. ResetBounds restores it and then clears it.
        /// </summary>
        private Point[] m_undoBackup;

        public AnnotationPolygon()
        {
            this.m_currIdx = -1;
            this.m_numVertex = 0;
            this.m_vertices = null;
            this.m_sizeVertices = 0;
            this.m_closed = true;
        }

        /// <summary>
        /// The points are copied through the Vertices setter, so a null array throws there.
        /// </summary>
        public AnnotationPolygon(Point[] points) : this()
        {
            this.Vertices = points;
        }

        /// <summary>
        /// A hit needs the object to be visible and selected, not being drawn, and movable. The
        /// first vertex in index order whose handle holds the point wins.
        /// </summary>
        internal override HitFlag HitTest(Point point)
        {
            int idx;
            if (base.VisibleFlag)
            {
                if (base.Selected)
                {
                    if (!this.m_drawing)
                    {
                        if ((this.EnableFlags & LevelKind.Move) == LevelKind.Move)
                        {
                            idx = 0;
                            while (idx < this.m_numVertex)
                            {
                                // The box covers X-2 to X+1 because Contains leaves out the right
                                // and bottom edges. For vertex (10,10), points 8 to 11 on each
                                // axis hit.
                                Rectangle rect = new Rectangle(this.m_vertices[idx].X - 2, this.m_vertices[idx].Y - 2, 4, 4);
                                if (rect.Contains(point))
                                {
                                    this.m_currIdx = idx;
                                    this.m_currVertexPos = this.m_vertices[idx];
                                    // SizeRight and SizeDown make ResizeBy add both deltaX and
                                    // deltaY to the chosen vertex.
                                    return (HitFlag.Size | HitFlag.SizeRight | HitFlag.SizeDown | HitFlag.CursorCross);
                                }
                                idx++;
                            }
                        }
                    }
                }
            }
            return HitFlag.NoHit;
        }

        /// <summary>
        /// Draws the same 4x4 squares that HitTest checks, and none while the shape is being drawn.
        /// </summary>
        internal override void DrawSelectionHandles(IGraphicsEx gx)
        {
            if (!this.m_drawing)
            {
                for (int i = 0; i < this.m_numVertex; i++)
                {
                    Rectangle symbolRectangle = new Rectangle(this.m_vertices[i].X - 2, this.m_vertices[i].Y - 2, 4, 4);
                    gx.FillRectangle(Brushes.Black, symbolRectangle);
                }
            }
        }

        internal override void MoveBy(int deltaX, int deltaY, bool reAttach, bool repaint)
        {
            if (this.m_vertices != null)
            {
                Rectangle rectangle = this.ObjectRect;
                Rectangle actual = this.CommittedRect;
                // Offset that ObjectRect already has relative to CommittedRect, taken off the
                // delta. With deltaX 10 and left 3, each vertex moves 7.
                int left = rectangle.Left - actual.Left;
                int top = rectangle.Top - actual.Top;
                for (int i = 0; i < this.m_numVertex; i++)
                {
                    this.m_vertices[i].X += deltaX - left;
                    this.m_vertices[i].Y += deltaY - top;
                }
            }
            // The base move runs after the vertices are shifted.
            base.MoveBy(deltaX, deltaY, reAttach, repaint);
        }

        /// <summary>
        /// Appends a vertex at the cursor. When it is the first vertex, a second copy is added so
        /// there is a segment to drag. From empty this gives two vertices with m_currIdx 1, and the
        /// next call gives three with m_currIdx 2.
        /// </summary>
        internal override HitFlag HitTestExtra(int x, int y)
        {
            this.m_currVertexPos.X = x;
            this.m_currVertexPos.Y = y;
            this.SetVertex(this.m_numVertex, x, y);
            if (this.m_numVertex == 1)
            {
                this.SetVertex(this.m_numVertex, x, y);
            }
            this.m_currIdx = this.m_numVertex - 1;
            this.RecalcBounds();
            return HitFlag.Capture;
        }

        internal override void ResizeBy(int deltaX, int deltaY, bool reAttach, HitFlag boundary, bool repaint)
        {
            // This is set before the m_currIdx check, so it happens even when no vertex is chosen.
            if (this.m_numVertex == 0)
            {
                this.m_drawing = true;
            }
            if (this.m_currIdx < 0)
            {
                return;
            }
            // Putting the start position back first keeps repeated calls from adding up the
            // deltas.
            this.m_vertices[this.m_currIdx] = this.m_currVertexPos;
            if ((boundary & HitFlag.SizeUp) == HitFlag.SizeUp)
            {
                // SizeUp and SizeDown both add deltaY the same way, as SizeLeft and SizeRight both
                // do for deltaX.
                this.m_vertices[this.m_currIdx].Y += deltaY;
            }
            if ((boundary & HitFlag.SizeDown) == HitFlag.SizeDown)
            {
                this.m_vertices[this.m_currIdx].Y += deltaY;
            }
            if ((boundary & HitFlag.SizeLeft) == HitFlag.SizeLeft)
            {
                this.m_vertices[this.m_currIdx].X += deltaX;
            }
            if ((boundary & HitFlag.SizeRight) == HitFlag.SizeRight)
            {
                this.m_vertices[this.m_currIdx].X += deltaX;
            }
            // When reAttach is set and the shape is still being drawn, the trailing rubber-band
            // vertex is dropped and the array is trimmed to the exact count, which ends the
            // drawing phase.
            if (reAttach)
            {
                if (this.m_drawing)
                {
                    this.m_drawing = false;
                    this.m_numVertex--;
                    this.m_sizeVertices = this.m_numVertex;
                    Point[] destinationArray = new Point[this.m_sizeVertices];
                    Array.Copy(this.m_vertices, 0, destinationArray, 0, this.m_numVertex);
                    this.m_vertices = destinationArray;
                }
                // The bounds are rebuilt from the vertices and then committed, with or without a
                // repaint.
                this.EstimateBounds();
                this.CommitBounds(repaint);
            }
        }

        internal override void RotateBounds(bool clockWise, Point pivot)
        {
            Point vertex;
            // Point.IsEmpty is true only for (0,0), so a pivot at the origin also means the centre
            // of the rectangle. The centre rounds up: left 0 and right 5 give (0 + 5 + 1) / 2 = 3.
            if (pivot.IsEmpty)
            {
                Rectangle actual = this.ObjectRect;
                pivot.X = (actual.Left + actual.Right + 1) / 2;
                pivot.Y = (actual.Top + actual.Bottom + 1) / 2;
            }
            for (int i = 0; i < this.m_numVertex; i++)
            {
                vertex = this.m_vertices[i];
                // Turns each vertex a quarter turn about pivot; clockWise picks the direction. For
                // pivot (0,0) and vertex (2,1), the counter-clockwise branch gives (1,-2).
                this.m_vertices[i].X = pivot.X + (clockWise ? -(vertex.Y - pivot.Y) : (vertex.Y - pivot.Y));
                this.m_vertices[i].Y = pivot.Y - (clockWise ? -(vertex.X - pivot.X) : (vertex.X - pivot.X));
            }
            this.ReapplyBounds();
        }

        internal override void FlipBounds(bool horizontal, int pivot)
        {
            // The base flip runs first, so the centre below comes from ObjectRect after that flip.
            base.FlipBounds(horizontal, pivot);
            Point center = Point.Empty;
            // A non-negative pivot is used as both centre coordinates; a negative one mirrors about
            // the rectangle centre, as the base flip does in place.
            if (pivot >= 0)
            {
                center.X = center.Y = pivot;
            }
            else
            {
                Rectangle rectangle = this.ObjectRect;
                // Integer division with no rounding step. Left 0 and right 5 give centre 2, so x =
                // 5 becomes -1.
                center.X = (rectangle.Left + rectangle.Right) / 2;
                center.Y = (rectangle.Top + rectangle.Bottom) / 2;
            }
            for (int i = 0; i < this.m_numVertex; i++)
            {
                // horizontal mirrors the y coordinates and otherwise the x ones; x becomes
                // 2 * center - x.
                if (!horizontal)
                {
                    this.m_vertices[i].X = center.X - (this.m_vertices[i].X - center.X);
                }
                else
                {
                    this.m_vertices[i].Y = center.Y - (this.m_vertices[i].Y - center.Y);
                }
            }
        }

        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
        {
            // Fewer than two vertices paint nothing.
            if (this.m_numVertex > 1)
            {
                if (this.m_drawing)
                {
                    // During drawing only the segment ending at the dragged vertex is painted.
                    gx.DrawLine(this.BorderPen, this.m_vertices[this.m_currIdx - 1].X, this.m_vertices[this.m_currIdx - 1].Y, this.m_vertices[this.m_currIdx].X, this.m_vertices[this.m_currIdx].Y);
                    return;
                }
                if (this.m_closed && this.m_numVertex > 2)
                {
                    // Fill comes before outline so the border lies on top.
                    gx.FillPolygon(this.FillBrush, this.m_vertices);
                    gx.DrawPolygon(this.BorderPen, this.m_vertices);
                    return;
                }
                // For an open shape, or a closed one with only two vertices, count - 1 separate
                // segments are drawn.
                int last = this.m_numVertex - 1;
                for (int i = 0; i < last; i++)
                {
                    gx.DrawLine(this.BorderPen, this.m_vertices[i].X, this.m_vertices[i].Y, this.m_vertices[i + 1].X, this.m_vertices[i + 1].Y);
                }
            }
        }

        /// <summary>
        /// Draws reversible lines on the screen with ControlPaint.DrawReversibleLine. Drawing the
        /// same frame a second time removes it.
        /// </summary>
        internal override void DrawDragFrame(IGraphicsEx gx)
        {
            Point start;
            Point end;
            int last = this.m_numVertex - 1;
            Control window = (Control)this.Container.Window;
            // Every segment is turned into screen points and clipped to the window's client area
            // before it is drawn.
            Rectangle clipRect = window.RectangleToScreen(window.ClientRectangle);
            Color backColor = window.BackColor;
            for (int i = 0; i < last; i++)
            {
                start = window.PointToScreen(this.m_vertices[i]);
                end = window.PointToScreen(this.m_vertices[i + 1]);
                if (AnnotationHelper.ClipLine(ref start, ref end, ref clipRect))
                {
                    ControlPaint.DrawReversibleLine(start, end, backColor);
                }
            }
            // The closing edge from the last vertex to the first follows the same rules as the
            // filled shape in IntPaint.
            if (this.m_closed && (this.m_numVertex > 2) && !this.m_drawing)
            {
                start = window.PointToScreen(this.m_vertices[last]);
                end = window.PointToScreen(this.m_vertices[0]);
                if (AnnotationHelper.ClipLine(ref start, ref end, ref clipRect))
                {
                    ControlPaint.DrawReversibleLine(start, end, backColor);
                }
            }
        }

        private void EstimateBounds()
        {
            // The bounds start at the first vertex; with none they are empty.
            if (this.m_numVertex == 0)
            {
                this.ObjectRect = Rectangle.Empty;
                return;
            }
            int left = this.m_vertices[0].X;
            int right = left;
            int top = this.m_vertices[0].Y;
            int bottom = top;
            for (int i = 1; i < this.m_numVertex; i++)
            {
                left = Math.Min(left, this.m_vertices[i].X);
                right = Math.Max(right, this.m_vertices[i].X);
                top = Math.Min(top, this.m_vertices[i].Y);
                bottom = Math.Max(bottom, this.m_vertices[i].Y);
            }
            // FromLTRB gives width right - left, so one vertex, or vertices all on one line, give
            // a rectangle with zero width or height.
            this.ObjectRect = Rectangle.FromLTRB(left, top, right, bottom);
        }

        internal override bool ApplyScale(Point from, Point to)
        {
            // Taken before the base call, which can change ObjectRect.
            Rectangle previous = this.ObjectRect;
            bool scaled = base.ApplyScale(from, to);
            if (this.m_vertices != null)
            {
                if (scaled)
                {
                    // The copy has the full array length, slack slots included, so ResetBounds can
                    // use it as is.
                    this.m_undoBackup = new Point[this.m_vertices.Length];
                    this.m_vertices.CopyTo(this.m_undoBackup, 0);
                    for (int i = 0; i < this.m_numVertex; i++)
                    {
                        // Scales by from / to with integer division, so coordinates are
                        // truncated; a zero to.X or to.Y would throw.
                        this.m_vertices[i].X = (this.m_vertices[i].X * from.X) / to.X;
                        this.m_vertices[i].Y = (this.m_vertices[i].Y * from.Y) / to.Y;
                    }
                }
                else if (this.AttachModeValue != AttachMode.None)
                {
                    // When nothing is scaled but the object is attached, the vertices follow the
                    // change in ObjectRect's position. Previous X 10 and new X 15 shift each
                    // vertex by 5.
                    for (int i = 0; i < this.m_numVertex; i++)
                    {
                        this.m_vertices[i].X = this.m_vertices[i].X - previous.X + this.ObjectRect.X;
                        this.m_vertices[i].Y = this.m_vertices[i].Y - previous.Y + this.ObjectRect.Y;
                    }
                }
            }
            return scaled;
        }

        internal override void ResetBounds()
        {
            if (this.m_undoBackup != null)
            {
                base.ResetBounds();
                // The backup array itself becomes the vertex array, and m_numVertex is left as it
                // was.
                this.m_vertices = this.m_undoBackup;
            }
            else
            {
                Rectangle start = this.StartRect;
                Rectangle display = this.DisplayRect;
                // Without a backup, the object moves back by StartRect minus DisplayRect, with
                // reAttach set and no repaint.
                this.MoveBy(start.X - display.X, start.Y - display.Y, true, false);
            }
            // The backup is cleared in both cases, so a second reset takes the move path.
            this.m_undoBackup = null;
        }

        /// <summary>
        /// Writing past the count raises the count to i + 1. Any slots skipped over stay at (0,0).
        /// </summary>
        internal void SetVertex(int i, int x, int y)
        {
            if (i >= this.m_numVertex)
            {
                this.m_numVertex = i + 1;
                if (this.m_numVertex > this.m_sizeVertices)
                {
                    int length = this.m_sizeVertices;
                    // Capacity rounds up to a multiple of c_sizeVerticesInc. With 4 slots full,
                    // setting index 4 gives a count of 5 and 8 slots, and the old 4 are copied
                    // across.
                    this.m_sizeVertices = ((this.m_numVertex + c_sizeVerticesInc - 1) / c_sizeVerticesInc) * c_sizeVerticesInc;
                    if (this.m_vertices == null)
                    {
                        this.m_vertices = new Point[this.m_sizeVertices];
                    }
                    else
                    {
                        Point[] destinationArray = new Point[this.m_sizeVertices];
                        Array.Copy(this.m_vertices, 0, destinationArray, 0, length);
                        this.m_vertices = destinationArray;
                    }
                }
            }
            if (this.m_vertices != null)
            {
                this.m_vertices[i].X = x;
                this.m_vertices[i].Y = y;
            }
        }

        /// <summary>
        /// Count of live vertices, which can be less than the length of Vertices.
        /// </summary>
        public int NumVertex =>
            this.m_numVertex;

        public ICollection Vertices
        {
            // Returns the internal array itself, slack slots included.
            get => 
                this.m_vertices;
            set
            {
                // Any ICollection of Point is accepted. CopyTo throws if the elements are of
                // another type.
                this.m_vertices = new Point[value.Count];
                value.CopyTo(this.m_vertices, 0);
                // Count and capacity both become the length, so the copied array has no slack.
                this.m_numVertex = (this.m_sizeVertices = this.m_vertices.Length);
                this.RecalcBounds();
            }
        }

        /// <summary>
        /// Rebuilds ObjectRect from the vertices and then calls ReapplyBounds.
        /// </summary>
        public void RecalcBounds()
        {
            this.EstimateBounds();
            this.ReapplyBounds();
        }

        public bool Closed
        {
            get => 
                this.m_closed;
            // Setting this only stores the flag. It takes effect at the next paint or drag frame.
            set
            {
                this.m_closed = value;
            }
        }

        /// <summary>
        /// One method serves both saving and loading, keyed by the same names. Closed defaults to
        /// true, and the base data comes last.
        /// </summary>
        protected override void Serialize(bool saving, IPersistBase pers)
        {
            pers.Serialize("Closed", ref this.m_closed, true);
            if (!saving)
            {
                // On load, an empty Point array is passed in place of the current vertices.
                this.m_vertices = new Point[0];
            }
            this.m_vertices = (Point[]) pers.Serialize("Vertices", this.m_vertices, null, ObjFlags.Array);
            if (!saving)
            {
                // After loading, count and capacity both equal the loaded length.
                this.m_numVertex = this.m_sizeVertices = this.m_vertices.Length;
            }
            base.Serialize(saving, pers);
        }
    }
}
