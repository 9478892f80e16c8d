using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// A rectangle filled with the fill colour or pattern and outlined with the border.
	/// </summary>
	public sealed class AnnotationRectangle : AnnotationObject
	{
		public AnnotationRectangle()
		{
		}

		protected override void IntPaint( IGraphicsEx gx, bool hitTest, Rectangle r )
		{
			Rectangle bounds = NormalizeRect( r );
			gx.FillRectangle( FillBrush, bounds );
			gx.DrawRectangle( BorderPen, bounds );
		}
	}
}
