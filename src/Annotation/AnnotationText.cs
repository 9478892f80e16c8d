/*
 * Draws a filled, bordered box with text inside it and lets the user edit that text in place
 * through a WinForms TextBox laid over the box. Setting the text or font resizes the box to the
 * measured text through SizeToFit; without an owner, the resize waits in sizeToFitPending until
 * SetOwner runs. Orientation counts quarter turns: it swaps the measured width and height, rotates
 * the text rectangle in Paint and sets the drawing angle. Activation creates the edit box, and
 * deactivation copies its text back and disposes it. A scale that grows the height swaps in a
 * smaller pixel font, which ResetBounds undoes.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Drawing;
using System.Windows.Forms;


namespace DravoTec.WinForms.Annotation
{
	public class AnnotationText : AnnotationObject
	{
		/// <summary>
		/// The annotation's own font; when null, MyFont falls back to the container's default font.
		/// </summary>
		internal Font font;
		internal Font prevFont;
		internal bool fontScaled;

		/// <summary>
		/// Non-null exactly while in-place editing is active, which is what Active reports.
		/// </summary>
		internal TextBox editBox;
		internal string text;
		internal StringAlignment align;
		internal Color textColor;
		internal StringAlignment lineAlignment;
		/// <summary>
		/// Quarter turns, which RotateBounds keeps in 0..3; the Orientation setter stores any value
		/// unchanged.
		/// </summary>
		internal int orientation;

		private DrawTextStyles textStyles;
		/// <summary>
		/// Set when a resize was requested before an owner existed, and cleared by
		/// SizeToFit(Graphics) or a manual ResizeBy.
		/// </summary>
		internal bool sizeToFitPending;

		public AnnotationText()
		{
			editBox = null;
			textStyles = DrawTextStyles.WordWrap;
			orientation = 0;
			align = StringAlignment.Near;
			lineAlignment = StringAlignment.Near;
			text = "Text";
			textColor = Color.Black;
			sizeToFitPending = false;
		}

		public AnnotationText(string text)
			: this()
		{
			this.text = text;
			SizeToFit();
		}

		/// <summary>
		/// DisplayRect shrunk by the border width on every side, so a 100x40 box with a 2px border
		/// gives 96x36 starting 2px in.
		/// </summary>
		protected virtual Rectangle TextRect
		{
			get
			{
				Rectangle bounds = DisplayRect;
				bounds.Inflate(-BorderLine.Width, -BorderLine.Width);
				return bounds;
			}
		}

		/// <summary>
		/// Keeps an open edit box over the text area after every bounds change.
		/// </summary>
		protected override void CommitBounds(bool reAttach)
		{
			base.CommitBounds(reAttach);
			UpdateEditBox();
		}

		/// <summary>
		/// gx.CurrentObject is cleared while the text is drawn and restored afterwards, and left
		/// alone when it was already null.
		/// </summary>
		protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r)
		{
			Rectangle bounds = NormalizeRect(r);
			gx.FillRectangle(FillBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			gx.DrawRectangle(BorderPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);

			object prevObj = gx.CurrentObject;
			if (prevObj != null)
				gx.CurrentObject = null;

			Paint(gx);

			if (prevObj != null)
				gx.CurrentObject = prevObj;
		}

		/// <summary>
		/// SizeF.ToSize truncates, so with a 1px border a measurement of 50.4x14.2 gives 50+2+1 =
		/// 53 by 14+2+1 = 17; an odd orientation swaps the two first. Only the size changes, and
		/// the position stays.
		/// </summary>
		protected virtual void SizeToFit(Graphics g)
		{
			SizeF size = g.MeasureString(text, MyFont);
			Size tsize = size.ToSize();
			if ((orientation & 1) == 1)
			{
				int t = tsize.Width;
				tsize.Width = tsize.Height;
				tsize.Height = t;
			}
			Rectangle bounds = ObjectRect;
			bounds.Width = tsize.Width + BorderLine.Width * 2 + 1;
			bounds.Height = tsize.Height + BorderLine.Width * 2 + 1;
			ObjectRect = bounds;
			sizeToFitPending = false;
			CommitBounds(false);
		}

		/// <summary>
		/// Each pass maps the rectangle's corners (x,y) to (-y,x) about its center, so -10,-5,10,5
		/// becomes 5,-10,-5,10, whose width is negative; NormalizeRect fixes that after moving it
		/// back.
		/// </summary>
		internal void Paint(IGraphicsEx gx)
		{
			Rectangle textBounds = TextRect;
			Point center = new Point(
				(textBounds.Left + textBounds.Right + 1) / 2,
				(textBounds.Top + textBounds.Bottom + 1) / 2);
			textBounds.Offset(-center.X, -center.Y);

			for (int i = 0; i < orientation; i++)
				textBounds = Rectangle.FromLTRB(
					-textBounds.Top, textBounds.Left, -textBounds.Bottom, textBounds.Right);

			textBounds.Offset(center.X, center.Y);
			textBounds = NormalizeRect(textBounds);

			// The DrawText is disposed right after drawing; its angle is orientation times 900.
			DrawText format = new DrawText(textColor, align, lineAlignment, textStyles, orientation * 900, true);
			format.DrawString(gx, MyFont, text, ref textBounds);
			format.Dispose();
		}

		/// <summary>
		/// A manual resize cancels any pending auto-size so that SetOwner won't undo the user's
		/// size.
		/// </summary>
		internal override void ResizeBy(int deltaX, int deltaY, bool reAttach, HitFlag boundary, bool repaint)
		{
			base.ResizeBy(
				deltaX, deltaY, reAttach, boundary, repaint);
			sizeToFitPending = false;
		}

		internal void UpdateEditBox()
		{
			if (editBox != null)
			{
				Rectangle bounds = TextRect;
				editBox.Location = new Point(bounds.X, bounds.Y);
				editBox.Width = bounds.Width;
				editBox.Height = bounds.Height;
				editBox.Refresh();
			}
		}

		/// <summary>
		/// Focus and selection can throw SecurityException, which is ignored, leaving the box open
		/// without focus.
		/// </summary>
		internal void SelectAllInEditBox()
		{
			try
			{
				if (editBox != null)
				{
					editBox.Focus();
					editBox.SelectAll();
				}
			}
			catch (System.Security.SecurityException)
			{ }
		}

		/// <summary>
		/// Editing is closed and its text committed before the annotation is detached or given an
		/// owner without a Container. Only then is a deferred size applied, because measuring needs
		/// the owner's graphics.
		/// </summary>
		internal override void SetOwner(Annotations container)
		{
			if (container == null)
			{
				OnSelectedChanged(false);
			}
			else if (container.Container == null)
			{
				OnSelectedChanged(false);
			}
			base.SetOwner(container);

			if (sizeToFitPending)
				SizeToFit();
		}

		/// <summary>
		/// Can return null when no font is set and there is no container.
		/// </summary>
		protected Font MyFont
		{
			get
			{
				if (font != null)
					return font;
				else if (Container != null)
					return Container.DefaultFont();
				return null;
			}
		}

		/// <summary>
		/// Checks run in order: the base HitTest first, then the text area, then a margin of 3
		/// pixels around the box.
		/// </summary>
		internal override HitFlag HitTestPixel(Point pp)
		{
			if (!VisibleFlag)
				return HitFlag.NoHit;

			Rectangle tempBounds = Rectangle.Empty;
			HitFlag hitTest = HitTest(pp);
			if (hitTest > 0)
				return hitTest;

			// Clicks inside the text area are handled here only when the note is not being edited
			// and Modify is enabled.
			if (editBox == null && (EnableFlags & LevelKind.Modify) == LevelKind.Modify)
			{
				tempBounds = TextRect;
				if (tempBounds.Contains(pp))
					return HitFlag.Activate | HitFlag.Select | HitFlag.CursorIBeam;
			}

			tempBounds = DisplayRect;
			tempBounds.Inflate(3, 3);
			if (!tempBounds.Contains(pp))
				return HitFlag.NoHit;

			// Selection is always offered; Move adds both resize directions and Modify adds
			// Modify.
			hitTest = HitFlag.Select;
			if ((EnableFlags & LevelKind.Move) == LevelKind.Move)
				hitTest |= HitFlag.SizeHoriz | HitFlag.SizeVert;
			if ((EnableFlags & LevelKind.Modify) == LevelKind.Modify)
				hitTest |= HitFlag.Modify;

			return hitTest;
		}

		/// <summary>
		/// Toggles the in place editing and updates the text box within it.
		/// </summary>
		/// <param name="active">Whether the in place editing is active or not.</param>
		internal override void OnSelectedChanged(bool active)
		{
			// Opening requires Container to be set, since its Window becomes the box's parent. The
			// back colour is made opaque with the same RGB, and a transparent background becomes
			// white.
			if (active && editBox == null)
			{
				editBox = new System.Windows.Forms.TextBox();
				editBox.Font = MyFont;
				editBox.Location = new Point(0, 0);
				editBox.Text = text;
				editBox.BorderStyle = BorderStyle.None;
				editBox.AcceptsReturn = true;
				editBox.Multiline = true;
				editBox.BackColor =
					(this.BackColor == Color.Transparent) ?
					Color.White :
					Color.FromArgb(255, this.BackColor);
				if ((textStyles & DrawTextStyles.WordWrap) != 0)
					editBox.WordWrap = true;
				else
					editBox.ScrollBars = ScrollBars.Both;

				UpdateEditBox();
				editBox.Parent = (Control)Container.Window;
				editBox.Show();

				SelectAllInEditBox();
			}
			else if (!active && editBox != null)
			{
				// The text is read by selecting everything and taking SelectedText.
				editBox.SelectAll();
				text = editBox.SelectedText;
				try
				{
					editBox.Hide();
					editBox.Parent.Controls.Remove(editBox);
				}
				catch (System.Security.SecurityException)
				{ }

				editBox.Dispose();
				editBox = null;

				// Focus is handed to the parent of the container's window.
				if (Container != null)
				{
					try
					{
						Control wnd = Container.Window as Control;
						wnd.Parent.Focus();
					}
					catch (System.Security.SecurityException)
					{ }
				}
			}
			else
			{
				// Nothing changed, so nothing is repainted.
				return;
			}

			InvalidateArea();
		}

		internal override void RotateBounds(bool clockwise, Point center)
		{
			// Adding 3 equals subtracting 1 modulo 4: orientation 0 turned clockwise gives 3, and
			// 3 turned the other way gives 0.
			orientation = (orientation + (clockwise ? 3 : 1)) % 4;
			base.RotateBounds(clockwise, center);
		}

		internal override bool ApplyScale(Point from, Point to)
		{
			bool scaled = base.ApplyScale(from, to);
			if (scaled)
			{
				Font current = MyFont;
				// The font only shrinks when the height grows. Point sizes become pixels at 96/72,
				// then scale by from.Y/to.Y. For example, 12pt going from 20 to 40 gives
				// 16px * 0.5 = 8px.
				if ((current.Unit != System.Drawing.GraphicsUnit.Pixel) &&
					(from.Y < to.Y))
				{
					Font f = new Font(current.FontFamily,
						current.SizeInPoints * 96.0f / 72.0f * from.Y / to.Y,
						current.Style, GraphicsUnit.Pixel, current.GdiCharSet, current.GdiVerticalFont);
					// The replaced font, null for the owner's default, is kept so that ResetBounds
					// can bring it back and dispose of the scaled one.
					prevFont = font;
					font = f;
					fontScaled = true;
				}
			}
			return scaled;
		}

		internal override void ResetBounds()
		{
			base.ResetBounds();
			// The scaled font is disposed and replaced with the one kept in prevFont, and the
			// flag is cleared so a second reset does nothing.
			if (fontScaled)
			{
				font.Dispose();
				font = prevFont;
				prevFont = null;
				fontScaled = false;
			}
		}

		/// <summary>
		/// One method serves loading and saving; the third arguments are the defaults, matching the
		/// constructor's values.
		/// </summary>
		protected override void Serialize(bool saving, IPersistBase pers)
		{
			base.Serialize(saving, pers);
			pers.Serialize("Orientation", ref orientation, 0);
			textStyles = (DrawTextStyles)pers.Serialize(
				"TextStyle", textStyles, DrawTextStyles.WordWrap);
			pers.Serialize("Text", ref text);
			pers.Serialize("TextColor", ref textColor);
			pers.Serialize("Font", ref font);
			align = (StringAlignment)pers.Serialize("Align", align, StringAlignment.Near);
			lineAlignment = (StringAlignment)pers.Serialize(
				"LineAlignment", lineAlignment, StringAlignment.Near);
		}

		/// <summary>
		/// The annotation owns font, including one handed to the Font setter, and disposes it here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (font != null)
			{
				font.Dispose();
				font = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Changing the text resizes the box to fit, or defers that until an owner exists.
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				SizeToFit();
			}
		}

		public Font Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
				SizeToFit();
			}
		}

		public Color TextColor
		{
			get
			{
				return textColor;
			}
			set
			{
				textColor = value;
			}
		}

		public StringAlignment Align
		{
			get
			{
				return align;
			}
			set
			{
				align = value;
			}
		}


		public StringAlignment LineAlignment
		{
			get
			{
				return lineAlignment;
			}
			set
			{
				lineAlignment = value;
			}
		}

		/// <summary>
		/// Neither resizes nor repaints; callers that swap the axes may want SizeToFit.
		/// </summary>
		public int Orientation
		{
			get
			{
				return orientation;
			}
			set
			{
				orientation = value;
			}
		}

		public void SizeToFit()
		{
			// With no owner there is nothing to measure with, so the request is remembered in
			// sizeToFitPending instead.
			if (Owner != null)
				SizeToFit(Owner.MeasureGraphics);
			else
				sizeToFitPending = true;
		}


		public bool WordWrap
		{
			get
			{
				return (textStyles & DrawTextStyles.WordWrap) != 0;
			}
			set
			{
				if (value)
					textStyles |= DrawTextStyles.WordWrap;
				else
					textStyles &= ~DrawTextStyles.WordWrap;
			}
		}

		/// <summary>
		/// Stored inverted as the NoClip flag, so Clip is true when that flag is absent.
		/// </summary>
		public bool Clip
		{
			get
			{
				return (textStyles & DrawTextStyles.NoClip) == 0;
			}
			set
			{
				if (!value)
					textStyles |= DrawTextStyles.NoClip;
				else
					textStyles &= ~DrawTextStyles.NoClip;
			}
		}

		/// <summary>
		/// Setting the current value does nothing; otherwise it opens or closes the edit box.
		/// </summary>
		public bool Active
		{
			get
			{
				return editBox != null;
			}
			set
			{
				if (value != this.Active)
				{
					OnSelectedChanged(value);
				}
			}
		}
	}
}
