using System.Drawing;
using System.Drawing.Drawing2D;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Provides an annotation based on vector geometrics
	/// </summary>
	/// <remarks>
	/// Use this annotation to display shapes created using GDI+ graphics path data.
	/// </remarks>
	public sealed class AnnotationPath : AnnotationObject
	{
		/// <summary>
		/// Creates a new instance of the <see cref="AnnotationPath"/> class.
		/// </summary>
		public AnnotationPath()
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="AnnotationPath"/> class.
		/// </summary>
		/// <param name="path">A <see cref="GraphicsPath"/> object that represents the path routine for the shape to display</param>
		public AnnotationPath(GraphicsPath path)
		{
			this.m_path  = path;
			CalcBounds();
			this.ReapplyBounds();
		}
		
		private GraphicsPath m_path;
		private Rectangle    m_orgbounds;
		
		private void CalcBounds()
		{
			RectangleF bounds = this.m_path.GetBounds();
			ObjectRect = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
			m_orgbounds = ObjectRect;
		}

		internal override HitFlag HitTest(System.Drawing.Point p)
		{
			return HitFlag.NoHit;
		}
		
		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			Rectangle pb = ObjectRect;
			Rectangle gb = m_orgbounds;

			// These ratios scale the path from its original bounds to the current object bounds.
			// An original width of 50 stretched to 100 gives 2.
			float scaleX = (float)pb.Width  / gb.Width;
			float scaleY = (float)pb.Height / gb.Height;

			// A zero ratio, or a zero original width or height, means nothing drawable, so
			// painting is skipped.
			if (scaleX == 0) return;
			if (scaleY == 0) return;
			if ((gb.Width == 0) || (gb.Height == 0)) return;
			
			Matrix mx = gx.Transform;
			// The appended transforms move the path's origin to zero, scale it, and then move it
			// to the object position. The earlier transform is restored afterwards.
			gx.TranslateTransform(-gb.X, -gb.Y, MatrixOrder.Append);
			gx.ScaleTransform(scaleX, scaleY, MatrixOrder.Append);
			gx.TranslateTransform(pb.X, pb.Y, MatrixOrder.Append);
		   
			gx.FillPath(FillBrush, this.m_path);
			gx.DrawPath(BorderPen, this.m_path);
			
			gx.Transform = mx;
		}
		
		protected override void Serialize(bool saving,
			IPersistBase pers) {
			float xp, yp;
			short tp;
			int npoints = 0;
			PointF[] points = null;
			byte[] types = null;

			if (saving) {
				npoints = this.m_path.PointCount;
				points = this.m_path.PathPoints;
				types = this.m_path.PathTypes;
			}
			// The point count is written first, so the arrays can be sized before the loop reads
			// each point.
			pers.Serialize("Count", ref npoints, 0);
			if (!saving) {
				points = new PointF[npoints];
				types = new byte[npoints];
			}

			xp = 0;
			yp = 0;
			tp = 0;

			for (int i = 0; i < npoints; i++) {
				if (saving) {
					xp = points[i].X;
					yp = points[i].Y;
					tp = types[i];
				}
				// Each point is stored as X, then Y, then its type as a short. Loading depends on
				// this exact order.
				pers.Serialize("", ref xp, 0);
				pers.Serialize("", ref yp, 0);
				pers.Serialize("", ref tp, 0);
				if (!saving) {
					points[i].X = xp;
					points[i].Y = yp;
					types[i] = (byte)tp;
				}
			}
			if (!saving) {
				// Rebuilding the path resets the original bounds to the loaded geometry before the
				// base state is read.
				this.m_path = new GraphicsPath(points, types);
				CalcBounds();
			}
			
			base.Serialize(saving, pers);
		}
	}
}
