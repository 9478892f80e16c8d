using System.Drawing;
using System.Drawing.Drawing2D;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// An ellipse inside the object rectangle, filled and outlined like a rectangle.
	/// </summary>
	public sealed class AnnotationCircle : AnnotationObject
	{
		public AnnotationCircle()
		{
		}

		protected override void IntPaint( IGraphicsEx gx, bool hitTest, Rectangle r )
		{
			GraphicsPath path = new GraphicsPath();
			path.AddEllipse( NormalizeRect( r ) );
			gx.FillPath( FillBrush, path );
			gx.DrawPath( BorderPen, path );
			path.Dispose();
		}
	}
}
