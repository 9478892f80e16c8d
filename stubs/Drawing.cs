// Stand-in for the chart host (a commercial control that no registry serves): its drawing surface,
// text and line helpers, written from what the annotation extension calls. Each call is handed on
// to System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace DravoTec.WinForms.Internal
{
	public interface IGraphicsEx : IDisposable
	{
		Graphics Graphics { get; }
		/// <summary>The element being painted, so the host knows whom a pixel belongs to.</summary>
		object CurrentObject { get; set; }
		Region Clip { get; set; }
		Matrix Transform { get; set; }
		void FillRectangle(Brush brush, Rectangle rect);
		void FillRectangle(Brush brush, int x, int y, int width, int height);
		void DrawRectangle(Pen pen, Rectangle rect);
		void DrawRectangle(Pen pen, int x, int y, int width, int height);
		void FillPie(Brush brush, Rectangle rect, double startAngle, double sweepAngle);
		void DrawArc(Pen pen, int x, int y, int width, int height, double startAngle, double sweepAngle);
		void DrawLine(Pen pen, int x1, int y1, int x2, int y2);
		void FillPath(Brush brush, GraphicsPath path);
		void DrawPath(Pen pen, GraphicsPath path);
		void FillPolygon(Brush brush, Point[] points);
		void DrawPolygon(Pen pen, Point[] points);
		void TranslateTransform(float dx, float dy, MatrixOrder order);
		void ScaleTransform(float sx, float sy, MatrixOrder order);
		void DrawImage(Image image, Rectangle dest, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes);
	}

	public class GraphicsEx : IGraphicsEx
	{
		readonly Graphics g;

		public GraphicsEx(Graphics g)
		{
			this.g = g;
		}

		public Graphics Graphics { get { return g; } }
		public object CurrentObject { get; set; }
		public Region Clip { get { return g.Clip; } set { g.Clip = value; } }
		public Matrix Transform { get { return g.Transform; } set { g.Transform = value; } }

		public void FillRectangle(Brush brush, Rectangle rect) { g.FillRectangle(brush, rect); }
		public void FillRectangle(Brush brush, int x, int y, int width, int height) { g.FillRectangle(brush, x, y, width, height); }
		public void DrawRectangle(Pen pen, Rectangle rect) { g.DrawRectangle(pen, rect); }
		public void DrawRectangle(Pen pen, int x, int y, int width, int height) { g.DrawRectangle(pen, x, y, width, height); }
		public void FillPie(Brush brush, Rectangle rect, double startAngle, double sweepAngle) { g.FillPie(brush, rect, (float)startAngle, (float)sweepAngle); }
		public void DrawArc(Pen pen, int x, int y, int width, int height, double startAngle, double sweepAngle) { g.DrawArc(pen, x, y, width, height, (float)startAngle, (float)sweepAngle); }
		public void DrawLine(Pen pen, int x1, int y1, int x2, int y2) { g.DrawLine(pen, x1, y1, x2, y2); }
		public void FillPath(Brush brush, GraphicsPath path) { g.FillPath(brush, path); }
		public void DrawPath(Pen pen, GraphicsPath path) { g.DrawPath(pen, path); }
		public void FillPolygon(Brush brush, Point[] points) { g.FillPolygon(brush, points); }
		public void DrawPolygon(Pen pen, Point[] points) { g.DrawPolygon(pen, points); }
		public void TranslateTransform(float dx, float dy, MatrixOrder order) { g.TranslateTransform(dx, dy, order); }
		public void ScaleTransform(float sx, float sy, MatrixOrder order) { g.ScaleTransform(sx, sy, order); }

		public void DrawImage(Image image, Rectangle dest, int srcX, int srcY, int srcWidth, int srcHeight, GraphicsUnit unit, ImageAttributes attributes)
		{
			g.DrawImage(image, dest, srcX, srcY, srcWidth, srcHeight, unit, attributes);
		}

		public void Dispose()
		{
			g.Dispose();
		}
	}

	[Flags]
	public enum DrawTextStyles
	{
		None = 0,
		WordWrap = 1,
		NoClip = 2,
	}

	/// <summary>Draws a string in a layout rectangle, turned about its centre by an angle in tenths of a degree.</summary>
	public class DrawText : IDisposable
	{
		readonly SolidBrush brush;
		readonly StringFormat format;
		readonly int angleTenths;
		readonly bool antiAlias;

		public DrawText(Color color, StringAlignment align, StringAlignment lineAlign, DrawTextStyles styles, int angleTenths, bool antiAlias)
		{
			brush = new SolidBrush(color);
			format = new StringFormat();
			format.Alignment = align;
			format.LineAlignment = lineAlign;
			if ((styles & DrawTextStyles.WordWrap) == 0)
				format.FormatFlags |= StringFormatFlags.NoWrap;
			if ((styles & DrawTextStyles.NoClip) != 0)
				format.FormatFlags |= StringFormatFlags.NoClip;
			this.angleTenths = angleTenths;
			this.antiAlias = antiAlias;
		}

		public void DrawString(IGraphicsEx gx, Font font, string text, ref Rectangle rect)
		{
			Graphics g = gx.Graphics;
			GraphicsState state = g.Save();
			if (antiAlias)
				g.TextRenderingHint = TextRenderingHint.AntiAlias;
			float cx = rect.Left + rect.Width / 2f, cy = rect.Top + rect.Height / 2f;
			// Positive angles turn counter-clockwise on the screen, where y grows downwards.
			g.TranslateTransform(cx, cy);
			g.RotateTransform(-angleTenths / 10f);
			g.DrawString(text, font, brush, new RectangleF(rect.Left - cx, rect.Top - cy, rect.Width, rect.Height), format);
			g.Restore(state);
		}

		public void Dispose()
		{
			brush.Dispose();
			format.Dispose();
		}
	}

	public enum ElementColor { Line }

	/// <summary>The colour, width and dash style of a line or border.</summary>
	public class Line : IPersistable
	{
		public Color Color = Color.Black;
		public int Width = 1;
		public DashStyle Style = DashStyle.Solid;

		public Line(ElementColor element)
		{
		}

		/// <summary>A pen of this line; an empty colour stands for the line's own.</summary>
		public Pen CreatePen(Color color)
		{
			Pen pen = new Pen(color.IsEmpty ? Color : color, Width);
			pen.DashStyle = Style;
			return pen;
		}

		void IPersistable.Serialize(bool saving, IPersistBase pers)
		{
			pers.Serialize("Color", ref Color);
			pers.Serialize("Width", ref Width, 1);
			Style = (DashStyle)pers.Serialize("Style", Style, DashStyle.Solid);
		}
	}
}
