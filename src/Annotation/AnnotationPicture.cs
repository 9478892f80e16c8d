using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation {
	/// <summary>
	/// Provides an annotation that displays a bitmap image
	/// </summary>
	public sealed class AnnotationPicture : AnnotationObject {
		/// <summary>
		/// Creates a new instance of the <see cref="AnnotationPicture"/> class.
		/// </summary>
		public AnnotationPicture() : base() {
			m_iMode = AnnImageMode.Original;
		}

		/// <summary>
		/// Creates a new instance of the <see cref="AnnotationPicture"/> class.
		/// </summary>
		/// <param name="pic">A bitmap image to display in the annotation</param>
		public AnnotationPicture(Image pic) : this() {
			Picture = pic;
			SizeToFit();
		}

		private Image m_pic;
		private Stream m_stream;
		private int originalWidth;
		private int originalHeight;

		private AnnImageMode m_iMode;

		/// <summary>
		/// Gets or sets the display mode of the bitmap image
		/// </summary>
		public AnnImageMode Mode {
			get { return m_iMode; }
			set { m_iMode = value; }
		}

		/// <summary>
		/// Gets or sets the bitmap image
		/// </summary>
		public Image Picture {
			get { return m_pic; }
			set {
				// Setting a new picture disposes the previous image and closes its stream. A
				// caller must not keep using an image it replaced.
				FreePicture();
				m_pic = value;
				if (value != null)
				{
					originalWidth = this.m_pic.Width;
					originalHeight = this.m_pic.Height;
				}
			}
		}

		/// <summary>
		/// Changes the size of the annotation to fit the bitmap image.
		/// </summary>
		/// <remarks>
		/// You can call this method from the designer to set the size of the object at design time.
		/// </remarks>
		public void SizeToFit() {
			Rectangle bounds = ObjectRect;
			// The border is added on both sides, so a 100x50 image with a border of 2 gives bounds
			// of 104x54.
			bounds.Width  = originalWidth + BorderLine.Width * 2;
			bounds.Height = originalHeight + BorderLine.Width * 2;
			ObjectRect = bounds;
			ReapplyBounds();
		}

		internal void LoadFromStream(Stream strm){
			this.Picture = Image.FromStream(strm);
			// The stream stays open for the image's lifetime, because GDI+ needs the source stream
			// of an image created from a stream. It is closed only when the picture is replaced or
			// disposed.
			m_stream = strm;
		}

		protected override void IntPaint(IGraphicsEx gx,
			bool hitTest, Rectangle r) {
			Rectangle bounds = NormalizeRect(r);
		  
			if (hitTest) {
				// hit test bitmap: solid black area
				gx.FillRectangle(Brushes.Black, bounds);
			}
			else {
				// paint bitmap
				gx.FillRectangle(FillBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
				gx.DrawRectangle(BorderPen, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
				if (m_pic == null) return;

				int dw = 0, dh = 0;
				int sw = 0, sh = 0;
				bool isTiled = false;
				double xpm = 0, ypm = 0;

				Graphics ggx = gx.Graphics;
				Size size = Size;
				Color backColor = BorderLine.Color;
				
				// With a visible border colour, the drawable size shrinks by twice the border
				// width minus one. A border of 2 takes 3 pixels off each dimension.
				if (backColor.A != 0){
					int m = BorderLine.Width * 2 - 1;
					size.Width -= m; size.Height -= m;
				}
				
				switch (m_iMode) {
					case AnnImageMode.Stretch:
						dw = size.Width; dh = size.Height;
						sw = this.originalWidth;
						sh = this.originalHeight;
						break;
					default:
						isTiled = (m_iMode == AnnImageMode.Tile);
						// Original and Tile modes convert device pixels to hundredths of a
						// millimetre: at 96 DPI, xpm is about 0.0378, so a 100-pixel width gives
						// sw of about 2645.
						xpm = (0.01 / 25.4) * ggx.DpiX;
						ypm = (0.01 / 25.4) * ggx.DpiY;
						dw = this.originalWidth;
						dh = this.originalHeight;
						dw = Math.Min(dw, size.Width);
						dh = Math.Min(dh, size.Height);
						sw = (int)(dw / xpm);
						sh = (int)(dh / ypm);
						break;
				}

				bool fFlipX = r.Left > r.Right;
				bool fFlipY = r.Top  > r.Bottom;
			  
				int x2 = bounds.Left + BorderLine.Width;
				int y2 = bounds.Top  + BorderLine.Width;

				// Without tiling, the loop runs once. With tiling, it steps across each row of
				// DisplayRect and then down, and it ends once y2 reaches the bottom edge.
				while (true) {
					int srcWidth = (m_iMode == AnnImageMode.Stretch) ? sw : dw;
					int srcHeight = (m_iMode == AnnImageMode.Stretch) ? sh : dh;
					// A flipped rectangle draws from the far edge of the image with a negative
					// source extent, so the picture is mirrored instead of moved.
					gx.DrawImage(m_pic, new Rectangle(x2, y2, dw, dh),
						(fFlipX ? originalWidth : 0),	//	srcX
						(fFlipY ? originalHeight : 0),	//	srcY
						(fFlipX ? -srcWidth : srcWidth),	//	srcWidth
						(fFlipY ? -srcHeight : srcHeight),	//	srcHeight
						GraphicsUnit.Pixel, null);

					if (!isTiled)
						return;

					x2 += dw;
					Rectangle cb = DisplayRect;
					if (x2 >= cb.Right) {
						x2 = cb.Left;
						y2 += dh;
						if (y2 >= cb.Bottom)
							return;
					}

					dw = originalWidth;
					// Edge tiles are clipped to the space left in DisplayRect, so the last tile in
					// a row or column can be narrower than the image.
					dw = Math.Min(dw, cb.Right - x2);
					sw = (int)(dw / xpm);

					dh = originalHeight;
					dh = Math.Min(dh, cb.Bottom - y2);
					sh = (int)(dh / ypm);
				}
			}
		}
		
		protected override void Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase pers) {
			base.Serialize(saving, pers);
			m_iMode = (AnnImageMode)pers.Serialize("Mode", m_iMode, AnnImageMode.Original);
			pers.Serialize("Picture", ref m_pic);
			// Loading sets the picture field directly, so the original size has to be recaptured
			// here for sizing and painting.
			if (!saving && m_pic != null) {
				originalWidth = this.m_pic.Width;
				originalHeight = this.m_pic.Height;
			}
		}

		private void FreePicture() {
			if (m_pic != null) {
				m_pic.Dispose();
				m_pic = null;
			}
			if (m_stream != null) {
				m_stream.Close();
				m_stream = null;
			}
		}

		protected override void Dispose(bool disposing) {
			FreePicture();
			base.Dispose(disposing);
		}
	}
}
