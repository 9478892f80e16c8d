/*
 * Draws a rounded-rectangle balloon annotation. The pointer is either a notched tail cut from one
 * corner of the body or, when UseArrow is set, a separate line drawn with the border pen that ends
 * in an arrow cap. The tail corner is remapped when the shape is resized past zero, rotated or
 * flipped. Moves, resizes, flips and rectangle changes call UpdateArrow, which stretches m_arrow
 * from its stored start point back to the body. ApplyScale snapshots radius, shadow and arrow into
 * the temp fields, and ResetBounds restores them, so ResetBounds is meaningful only after an
 * ApplyScale.
 */
namespace DravoTec.WinForms.Annotation
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using DravoTec.WinForms;
	using DravoTec.WinForms.Internal;

	public sealed class AnnotationBalloon: AnnotationText
	{
		public AnnotationBalloon()
		{
			this.m_tailFactor = 12; 
			this.m_cornerRadius = 5;
			this.m_shadow = 3;
			this.m_arrow.X = 0; 
			this.m_arrow.Y = 0;
			this.m_tailCorner = BalloonTailCorner.TopLeft;
			this.m_arrowCap = new SerializableArrowCap(new AdjustableArrowCap(5,5,true));
			// The call returns at once, because m_useArrow still holds its default false here.
			this.UpdateArrow();
			this.m_useArrow = false;
		}

		/// <summary>
		/// The tail takes 1/TailFactor of the width and height. Keep it above 1 while the tail is
		/// drawn: TextRect and CutTail divide by it, and SizeToFit divides by it minus one.
		/// </summary>
		public int TailFactor
		{
			get
			{
				return this.m_tailFactor;
			}
			set
			{
				this.m_tailFactor = value;
			}
		}

		public int CornerRadius
		{
			get
			{
				return this.m_cornerRadius;
			}
			set
			{
				this.m_cornerRadius = value;
			}
		}

		public int Shadow
		{
			get
			{
				return this.m_shadow;
			}
			set
			{
				this.m_shadow = value;
			}
		}

		/// <summary>
		/// ArrowX and ArrowY set only the arrow's start point, where the cap is drawn. The arrow's
		/// extent is recomputed by UpdateArrow on the next bounds change or load.
		/// </summary>
		public int ArrowX
		{
			get
			{
				return this.m_arrow.X;
			}
			set
			{
				this.m_arrow.X = value;
			}
		}
		public int ArrowY
		{
			get
			{
				return this.m_arrow.Y;
			}
			set
			{
				this.m_arrow.Y = value;
			}
		}

		public BalloonTailCorner TailCorner
		{
			get
			{
				return this.m_tailCorner;
			}
			set
			{
				this.m_tailCorner = value;
			}
		}
		public AdjustableArrowCap ArrowCap
		{
			get
			{
				return this.m_arrowCap.arrowCap;
			}
			set
			{
				this.m_arrowCap = new SerializableArrowCap(value);
			}
		}

		public bool UseArrow
		{
			get
			{
				return this.m_useArrow;
			}
			set
			{
				this.m_useArrow = value;
			}
		}

		/// <summary>
		/// Example with ObjectRect 120x60, border 1, shadow 3, factor 12, radius 5 and tail
		/// TopLeft: the insets give 112x52. The tail deltas are 9 and 4, giving 103x48 shifted by
		/// (9,4). The radius inset then leaves a 95x40 text area.
		/// </summary>
		protected override Rectangle TextRect 
		{
			get
			{
				Rectangle rint = this.ObjectRect;
				rint.Inflate(-this.BorderLine.Width,-this.BorderLine.Width);
				rint.Inflate(-this.m_shadow,-this.m_shadow);
				rint = this.NormalizeRect(rint);
				int deltax = 0, deltay = 0;

				if(!this.m_useArrow) 
				{
					deltax = rint.Width/this.m_tailFactor;
					deltay = rint.Height/this.m_tailFactor;
					rint.Width -= deltax; rint.Height -= deltay;
					// Shrinking the width and height already frees the right and bottom strips.
					// Only tails on the left or top need the origin moved away from them.
					switch(this.m_tailCorner)
					{
						case BalloonTailCorner.TopLeft:
							rint.X += deltax; rint.Y += deltay;
							break;

						case BalloonTailCorner.TopRight:
							rint.Y += deltay;
							break;

						case BalloonTailCorner.BottomRight:
							break;

						case BalloonTailCorner.BottomLeft:
							rint.X += deltax;
							break;

					}
				}
				rint.Inflate(-(this.m_cornerRadius-1),-(this.m_cornerRadius-1));
				return rint;
			}
		}

		/// <summary>
		/// UpdateArrow runs after the base commit so the arrow meets the committed ObjectRect.
		/// </summary>
		protected override void CommitBounds(bool reAttach)
		{
			base.CommitBounds (reAttach);
			this.UpdateArrow();
		}

		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r )
		{
			// The arrow is drawn before the body so the body covers its root. The line runs from
			// Right/Bottom to Left/Top, so the end cap lands on the stored start point. The cap is
			// cleared afterwards so later strokes with the same pen get no arrowhead.
			if (this.m_useArrow)
			{
				if (this.m_arrowCap != null)
				{
					this.BorderPen.CustomEndCap = this.m_arrowCap.arrowCap;
				}
				gx.DrawLine(this.BorderPen,this.m_arrow.Right, this.m_arrow.Bottom, this.m_arrow.Left, this.m_arrow.Top);
				this.BorderPen.EndCap = LineCap.NoAnchor;
			}

			r.Inflate(-this.m_shadow,-this.m_shadow);
			r = this.NormalizeRect(r);

			// The shadow is half-transparent black, offset down-right by the shadow size. It is
			// drawn with no pen, and it is skipped while hit testing or when the background is
			// transparent.
			if (!hitTest && (this.m_shadow > 0) && (this.BackColor != Color.Transparent))
			{
				Color c = Color.FromArgb(128,0,0,0);
				Brush b = new SolidBrush(c);
				this.Draw(gx, b, null, new Rectangle(r.X+this.m_shadow,r.Y+this.m_shadow,r.Width,r.Height), m_cornerRadius, m_cornerRadius);
				b.Dispose();
			}

			this.Draw(gx, this.FillBrush, this.BorderPen, r, this.m_cornerRadius, this.m_cornerRadius);

			if (!hitTest && this.text != null)
			{
				this.Paint(gx);
			}
		}

		protected override void SizeToFit(Graphics gr)
		{
			base.SizeToFit (gr);
			Rectangle r = this.ObjectRect;
			r.Inflate(m_cornerRadius, m_cornerRadius);
			r.Inflate(m_shadow, m_shadow);
			if (!this.m_useArrow)
			{
				// Multiplying by f/(f-1) undoes the tail cut that TextRect applies. For example,
				// with f=12 a width of 110 becomes ceil(110*12/11)=120, and 120-120/12 gives back
				// 110.
				r.Width = (int)Math.Ceiling(r.Width * ((double)m_tailFactor/(m_tailFactor-1)));
				r.Height = (int)Math.Ceiling(r.Height * ((double)m_tailFactor/(m_tailFactor-1)));
			}
			this.ObjectRect = r;
			CommitBounds(false);
		}

		internal override void InvalidateArea()
		{
			base.InvalidateArea();
			// The arrow can reach outside the body, so its rectangle is invalidated separately.
			if (this.m_useArrow)
			{
				if (this.Container != null)
				{
					this.Container.Invalidate(this.m_arrow);
				}
			}
		}

		internal override bool ApplyScale(Point from, Point to)
		{
			// The values are saved before scaling, so ResetBounds can restore them whether or not
			// the base accepts the scale.
			this.m_tempCornerRadius = this.m_cornerRadius;
			this.m_tempShadow = this.m_shadow;
			this.m_tempArrow = this.m_arrow;
			if (base.ApplyScale (from, to))
			{
				// Values scale by from/to with integer truncation, so to.X and to.Y must be
				// nonzero. For example, a radius of 5 with from.Y=3 and to.Y=4 becomes 15/4=3.
				this.m_cornerRadius = this.m_cornerRadius * from.Y / to.Y;
				this.m_shadow = this.m_shadow * from.Y / to.Y;
				int newLeft = this.m_arrow.X * from.X / to.X;
				// Only the start point scales; the size absorbs the change so the far end stays
				// fixed. For example, X=100 scaled by 1/2 gives 50, and Width grows by 50 so Right
				// does not move.
				int deltaLeft = newLeft - this.m_arrow.X;
				this.m_arrow.X = newLeft;
				this.m_arrow.Width -= deltaLeft;
				int newTop = this.m_arrow.Y * from.Y / to.Y;
				int deltaTop = newTop - this.m_arrow.Y;
				this.m_arrow.Y = newTop;
				this.m_arrow.Height -= deltaTop;

				return true;
			}
			return false;
		}

		internal override void ResetBounds()
		{
			this.m_cornerRadius = m_tempCornerRadius;
			this.m_shadow = this.m_tempShadow;
			this.m_arrow = this.m_tempArrow;
			base.ResetBounds ();
		}
		internal override void MoveBy(int deltaX, int deltaY, bool reAttach, bool repaint)
		{
			base.MoveBy (deltaX, deltaY, reAttach, repaint);
			if (!reAttach) 
			{
				this.UpdateArrow();
			}
		}

		/// <summary>
		/// This overload shifts the whole arrow, start point included, so it moves rigidly with the
		/// body. The four-argument overload instead keeps the start point and re-stretches the
		/// arrow.
		/// </summary>
		internal override void MoveBy(int deltaX, int deltaY)
		{
			base.MoveBy (deltaX, deltaY);
			this.m_arrow.Offset(deltaX, deltaY);
		}

		internal override void ResizeBy(int deltaX, int deltaY, bool reAttach, HitFlag boundary, bool repaint)
		{
			base.ResizeBy (deltaX, deltaY, reAttach, boundary, repaint);
			if (reAttach)
			{
				// The tail follows the rectangle's origin corner (X,Y). A negative width puts X on
				// the right edge and a negative height puts Y on the bottom.
				if (!this.m_useArrow)
				{
					if (this.ObjectRect.Width < 0)
					{
						if (this.ObjectRect.Height < 0)
						{
							this.m_tailCorner = BalloonTailCorner.BottomRight; 
						}
						else
						{
							this.m_tailCorner = BalloonTailCorner.TopRight;
						}
					}
					else
					{
						if (this.ObjectRect.Height < 0)
						{
							this.m_tailCorner = BalloonTailCorner.BottomLeft;
						}
						else
						{
							this.m_tailCorner = BalloonTailCorner.TopLeft;
						}
					}
				}
			}
			else
			{
				this.UpdateArrow();
			}
		}
		internal override void RotateBounds(bool clockwise, Point pivot)
		{
			base.RotateBounds(clockwise, pivot);
			if (clockwise)
			{
				// This assumes the four BalloonTailCorner values are numbered 0 to 3 in clockwise
				// order, the same order as the arcs in Draw. Adding 3 instead of subtracting 1
				// keeps the modulo from going negative.
				this.m_tailCorner = (BalloonTailCorner)(((int)this.m_tailCorner + 1)%4);
			}
			else
			{
				this.m_tailCorner = (BalloonTailCorner)(((int)this.m_tailCorner + 4 - 1)%4);
			}
		}

		internal override void FlipBounds(bool vertical, int pivot)
		{
			base.FlipBounds (vertical, pivot);
			// A vertical flip swaps top and bottom, and a horizontal flip swaps left and right.
			switch(this.m_tailCorner)
			{
				case BalloonTailCorner.TopLeft:
					this.m_tailCorner = vertical? BalloonTailCorner.BottomLeft : BalloonTailCorner.TopRight;
					break;
				case BalloonTailCorner.TopRight:
					this.m_tailCorner = vertical? BalloonTailCorner.BottomRight : BalloonTailCorner.TopLeft;
					break;
				case BalloonTailCorner.BottomRight:
					this.m_tailCorner = vertical? BalloonTailCorner.TopRight : BalloonTailCorner.BottomLeft;
					break;
				case BalloonTailCorner.BottomLeft:
					this.m_tailCorner = vertical? BalloonTailCorner.TopLeft : BalloonTailCorner.BottomRight;
					break;
			}
			this.UpdateArrow();
		}

		internal override void SetRectangle(Rectangle rect, bool reApply)
		{
			base.SetRectangle (rect, reApply);
			if (!reApply)
			{
				this.UpdateArrow();
			}
		}


		internal override Rectangle Bounds
		{
			get 
			{
				Rectangle r = base.Bounds;
				if (this.m_useArrow)
				{
					// The arrow is normalized because its width and height may be negative. The
					// bounds then grow by the cap size (truncated to int) so the arrowhead is
					// included.
					Rectangle arrow = this.NormalizeRect(this.m_arrow);
					r = Rectangle.Union(r, arrow);
					if (this.m_arrowCap != null)
					{
						r.Inflate((int)this.m_arrowCap.arrowCap.Width, (int)this.m_arrowCap.arrowCap.Height);
					}
				}
				return r;
			}
		}

		/// <summary>
		/// Keeps m_arrow's start and sets its size so the far end is inset by the radius on the
		/// body. For example, with r=(10,20,100,50), radius 5, TopLeft and start (0,0), the size is
		/// 105x25 and the end is (105,25). The deltas flip sign for a rectangle with negative
		/// extent.
		/// </summary>
		void UpdateArrow()
		{
			if (!this.m_useArrow)
			{
				return;
			}

			Rectangle r = this.ObjectRect;
			int deltaX=this.m_cornerRadius * (r.Width<0? -1: 1);
			int deltaY=this.m_cornerRadius * (r.Height<0? -1: 1);

			switch(m_tailCorner)
			{
				case BalloonTailCorner.TopLeft:
					this.m_arrow.Width = r.Right - this.m_arrow.X - deltaX;
					this.m_arrow.Height = r.Y - this.m_arrow.Y + deltaY;
					break;

				case BalloonTailCorner.TopRight:
					this.m_arrow.Width = r.X - this.m_arrow.X + deltaX;
					this.m_arrow.Height = r.Y - this.m_arrow.Y + deltaY;
					break;

				case BalloonTailCorner.BottomRight:
					this.m_arrow.Width = r.X - this.m_arrow.X + deltaX;
					this.m_arrow.Height = r.Bottom - this.m_arrow.Y - deltaY;
					break;

				case BalloonTailCorner.BottomLeft:
				default:
					this.m_arrow.Width = r.Right - this.m_arrow.X - deltaX;
					this.m_arrow.Height = r.Bottom - this.m_arrow.Y - deltaY;
					break;
			}
		}

		struct ArcSegment
		{
			Rectangle r;
			int m_start, m_end;

			public ArcSegment(int x, int y, int width, int height, int start, int end)
			{
				this.r = new Rectangle(x,y,width,height);
				this.m_start = start;
				this.m_end = end;
			}
			/// <summary>
			/// This avoids asking AddArc for an arc with zero width or height; a zero-length line
			/// adds the corner point instead. m_end is passed as the sweep angle, so each arc spans
			/// 90 degrees.
			/// </summary>
			public void AppendTo(GraphicsPath p)
			{
				if (r.Width == 0 || r.Height == 0)
				{
					p.AddLine(r.Location, r.Location);
				}
				else
				{
					p.AddArc(r, this.m_start, this.m_end);
				}
			}
		}
		/// <summary>
		/// The path runs clockwise. In tail mode it starts with the three tail points and then adds
		/// the arcs of the three corners after the tail corner. CloseFigure joins the last arc back
		/// to the first tail point.
		/// </summary>
		void Draw(IGraphicsEx gr, Brush b, Pen p, Rectangle r, int dx, int dy)
		{
			GraphicsPath path = new GraphicsPath();
			path.StartFigure();

			if (!this.m_useArrow)
			{
				// CutTail shrinks r by reference, so the arcs below fit the body without the tail
				// strip.
				Point[] points = this.CutTail(ref r);

				for (int i = 1; i < points.Length; i++)
				{
					path.AddLine(points[i-1], points[i]);
				}
			}

			ArcSegment[] arcs = new ArcSegment[4];

			arcs[0] = new ArcSegment(r.Left,	    r.Top,		dx*2,dy*2,180, 90);
			arcs[1] = new ArcSegment(r.Right-2*dx, r.Top,		dx*2,dy*2,270, 90);
			arcs[2] = new ArcSegment(r.Right-dx*2, r.Bottom-dy*2,dx*2,dy*2, 0, 90);
			arcs[3] = new ArcSegment(r.Left,	  r.Bottom-dy*2,dx*2,dy*2, 90, 90);

			int count;
			int corner;
			if(this.m_useArrow)
			{
				count = 4;
				corner = 0;
			}
			else
			{
				count = 3;
				corner = (int)this.m_tailCorner;
			}

			// The index advances before use. For example, a TopLeft tail (0) yields arcs 1, 2 and
			// 3, while arrow mode yields arcs 1, 2, 3 and 0.
			for (int i =  0; i < count; i++)
			{
				corner = (corner + 1)%4;
				arcs[corner].AppendTo(path);
			}

			path.CloseFigure();
			if (b != null)
			{
				gr.FillPath(b, path);
			}
			if (p != null)
			{
				gr.DrawPath(p, path);
			}

			path.Dispose();
		}

		/// <summary>
		/// The tail sizes come from the unshrunk rectangle. points[1] is the tip at the original
		/// corner, and the other two points sit a radius along the shrunk body's edges. For
		/// example, r=(0,0,120,60) with factor 12 and radius 5 gives tip (0,0), r=(10,5,110,55) and
		/// points (10,10) and (15,5).
		/// </summary>
		Point[] CutTail(ref Rectangle r)
		{
			int deltax = this.m_cornerRadius * (r.Width<0? -1: 1);
			int deltay = this.m_cornerRadius * (r.Height<0? -1: 1);
			int tailX = (r.Right - r.Left) / this.m_tailFactor;
			int tailY = (r.Bottom - r.Top) / this.m_tailFactor;

			Point[] points = new Point[3];

			switch(m_tailCorner)
			{
				case BalloonTailCorner.TopLeft:
					points[1].X = r.Left;
					points[1].Y = r.Top;
					r.X += tailX; r.Width -= tailX; r.Y += tailY; r.Height -= tailY;
					points[0].X = r.Left; points[0].Y = r.Top + deltay;
					points[2].X = r.Left + deltax; points[2].Y = r.Top;
					break;

				case BalloonTailCorner.TopRight:
					points[1].X = r.Right;
					points[1].Y = r.Top;
					r.Width -= tailX; r.Y += tailY; r.Height -= tailY;
					points[2].X = r.Right; 
					points[2].Y = r.Top + deltay;
					points[0].X = r.Right - deltax; points[0].Y = r.Top;
					break;

				case BalloonTailCorner.BottomRight:
				default:
					points[1].X = r.Right;
					points[1].Y = r.Bottom;
					r.Width -= tailX; r.Height -= tailY;
					points[0].X = r.Right; points[0].Y = r.Bottom - deltay;
					points[2].X = r.Right - deltax; points[2].Y = r.Bottom;
					break;

				case BalloonTailCorner.BottomLeft:
					points[1].X = r.Left;
					points[1].Y = r.Bottom;
					r.X += tailX; r.Width -= tailX; r.Height -= tailY;
					points[2].X = r.Left;  points[2].Y = r.Bottom - deltay;
					points[0].X = r.Left + deltax; points[0].Y = r.Bottom;
					break;
			}
			return points;
		}
		/// <summary>
		/// One method both saves and loads. Ref values are written when saving and replaced when
		/// loading, and the defaults match the constructor.
		/// </summary>
		protected override void Serialize(bool saving, IPersistBase pers)
		{
			int ax = 0, ay = 0;
			base.Serialize (saving, pers);
			pers.Serialize("TailFactor", ref this.m_tailFactor, 12);
			pers.Serialize("CornerRadius", ref this.m_cornerRadius, 5);
			pers.Serialize("Shadow", ref this.m_shadow, 3);
			pers.Serialize("UseArrow", ref this.m_useArrow, false);
			this.m_tailCorner = (BalloonTailCorner) pers.Serialize("TailCorner", this.m_tailCorner, BalloonTailCorner.TopLeft);

			// Rectangle.X and Y are properties and cannot be passed by ref, so locals carry them.
			// Only the start point is stored. On load the extent is rebuilt by UpdateArrow, after
			// the flags and tail corner have been read.
			if (saving)
			{
				ax = this.m_arrow.X;
				ay = this.m_arrow.Y;
			}

			pers.Serialize("ArrowX", ref ax, 0);
			pers.Serialize("ArrowY", ref ay, 0);

			if (!saving)
			{
				this.m_arrow.X = ax; 
				this.m_arrow.Y = ay;
				this.UpdateArrow();
			}

			// The cap may load as null, and IntPaint and Bounds both check for that.
			this.m_arrowCap = (SerializableArrowCap) pers.Serialize("ArrowCap", this.m_arrowCap, null, ObjFlags.None);
		}

		int m_cornerRadius;
		/// <summary>
		/// The temp fields hold the snapshot taken by ApplyScale for ResetBounds.
		/// </summary>
		int m_tempCornerRadius;
		int m_shadow;
		int m_tempShadow;
		int m_tailFactor;
		/// <summary>
		/// Location is the capped start point, and the size reaches to the body. Width and height
		/// may be negative.
		/// </summary>
		Rectangle m_arrow;
		Rectangle m_tempArrow;
		bool m_useArrow;
		BalloonTailCorner m_tailCorner;
		SerializableArrowCap m_arrowCap;
	}
}
