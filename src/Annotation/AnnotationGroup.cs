/*
 * Lets several annotation objects act as one by holding them in selectedObjects and passing each
 * operation on to them. Add clears a member's own Selected flag, and RecalcBounds sets the group's
 * ObjectRect to the union of the members' DisplayRects. Painting and hit testing go only through
 * the members. Move, attribute, owner and dispose calls apply to the group and then to each
 * member. Flip and rotate transform the members and then recompute the bounds, and resize maps
 * each member onto the new rectangle.
 */
using System.Collections;
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Several annotations that are drawn, hit, moved, resized, flipped, rotated, saved and copied as
	/// one. The group's rectangle is the union of its members.
	/// </summary>
	public sealed class AnnotationGroup : AnnotationObject
	{
		/// <summary>
		/// The members, in the order they are drawn and hit-tested; on load, Serialize replaces
		/// this list with the one it reads.
		/// </summary>
		internal ArrayList selectedObjects = new ArrayList();

		public AnnotationGroup()
		{
		}

		public void Add( AnnotationObject annotation )
		{
			// Members are not selected on their own; the group is.
			annotation.Selected = false;
			selectedObjects.Add( annotation );
		}

		public void RecalcBounds()
		{
			Rectangle bounds = Rectangle.Empty;

			foreach( AnnotationObject annotation in selectedObjects )
			{
				// The first member's rectangle is taken as it is, because a union with Empty at
				// 0,0 would stretch to the origin: Empty with (10,10,5,5) would give (0,0,15,15).
				// With no members the bounds stay Empty.
				bounds = bounds.IsEmpty ? annotation.DisplayRect : Rectangle.Union( bounds, annotation.DisplayRect );
			}

			ObjectRect = bounds;
			ReapplyBounds();
		}

		internal override bool AllowsEditing()
		{
			return( true );
		}

		protected override void IntPaint( IGraphicsEx gx, bool hitTest, Rectangle r )
		{
			foreach( AnnotationObject annotation in selectedObjects )
			{
				annotation.DrawObject( gx );
			}
		}

		internal override HitFlag HitTestPixel( Point p )
		{
			if( !VisibleFlag )
				return( HitFlag.NoHit );

			foreach( AnnotationObject annotation in selectedObjects )
			{
				// The first member hit decides, but the resulting flags come from the group's
				// EnableFlags, not from that member's.
				if( annotation.HitTestPixel( p ) > 0 )
				{
					HitFlag retval = HitFlag.Inside;

					if( ( EnableFlags & LevelKind.Move ) == LevelKind.Move )
						retval |= HitFlag.Move | HitFlag.CursorSizeAll;

					if( ( EnableFlags & LevelKind.Modify ) == LevelKind.Modify )
						retval |= HitFlag.Modify;

					return( retval );
				}
			}

			return( HitFlag.NoHit );
		}

		internal override void MoveBy( int dx, int dy, bool reAttach, bool repaint )
		{
			base.MoveBy( dx, dy, reAttach, repaint );

			foreach( AnnotationObject annotation in selectedObjects )
			{
				annotation.MoveBy( dx, dy, reAttach, repaint );
			}
		}

		/// <summary>
		/// Once the new rectangle is committed, each member is mapped from the old rectangle to it.
		/// </summary>
		internal override void ResizeBy( int dx, int dy, bool reAttach, HitFlag boundary, bool repaint )
		{
			// Taken before base.ResizeBy, so members are mapped from the rectangle as it was
			// before this resize.
			Rectangle before = CommittedRect;

			base.ResizeBy( dx, dy, reAttach, boundary, repaint );

			// Members are rescaled only when reAttach is set, and a zero width or height is
			// skipped to avoid dividing by zero.
			if( !reAttach || before.Width == 0 || before.Height == 0 )
				return;

			foreach( AnnotationObject annotation in selectedObjects )
			{
				Rectangle r = annotation.Rectangle;
				// Maps each edge proportionally, and integer division truncates. Example: before
				// (0,0,100,50) and new width 200, a member spanning 10..30 becomes 20..60.
				annotation.SetRectangle( Rectangle.FromLTRB(
					ObjectRect.Left + ( r.Left - before.Left ) * ObjectRect.Width / before.Width,
					ObjectRect.Top + ( r.Top - before.Top ) * ObjectRect.Height / before.Height,
					ObjectRect.Left + ( r.Right - before.Left ) * ObjectRect.Width / before.Width,
					ObjectRect.Top + ( r.Bottom - before.Top ) * ObjectRect.Height / before.Height ), true );
			}
		}

		/// <summary>
		/// Each member is flipped in place and then moved to its mirrored place in the group.
		/// </summary>
		internal override void FlipBounds( bool horizontal, int pivot )
		{
			Rectangle group = DisplayRect;
			// sum is twice the mirror axis, and a pivot of -1 means the group's own centre. With
			// Top 0 and Bottom 100, sum is 100, so a member spanning 10..30 moves by 100-30-10 =
			// 60 to 70..90.
			int sum = pivot != -1 ? pivot : horizontal ? group.Top + group.Bottom : group.Left + group.Right;

			foreach( AnnotationObject annotation in selectedObjects )
			{
				Rectangle r = annotation.DisplayRect;
				// r is read before the flip; each member flips about its own centre and is then
				// moved.
				annotation.FlipBounds( horizontal, -1 );

				if( horizontal )
					annotation.MoveBy( 0, sum - r.Bottom - r.Top );
				else
					annotation.MoveBy( sum - r.Right - r.Left, 0 );
			}

			RecalcBounds();
		}

		internal override void RotateBounds( bool clockWise, Point pivot )
		{
			if( pivot.IsEmpty )
			{
				// An empty pivot means the group's centre, rounded up: Left 0 and Right 11 give X
				// 6. A real pivot at 0,0 cannot be asked for.
				pivot.X = ( ObjectRect.Left + ObjectRect.Right + 1 ) / 2;
				pivot.Y = ( ObjectRect.Top + ObjectRect.Bottom + 1 ) / 2;
			}

			foreach( AnnotationObject annotation in selectedObjects )
			{
				annotation.RotateBounds( clockWise, pivot );
			}

			RecalcBounds();
		}

		internal override void SetAttribute( StdAttr attr, int index, object oValue )
		{
			base.SetAttribute( attr, index, oValue );

			foreach( AnnotationObject annotation in selectedObjects )
			{
				annotation.SetAttribute( attr, index, oValue );
			}
		}

		internal override void SetOwner( Annotations pann )
		{
			base.SetOwner( pann );

			foreach( AnnotationObject annotation in selectedObjects )
			{
				annotation.SetOwner( pann );
			}
		}

		protected override void Serialize( bool saving, IPersistBase pers )
		{
			// Members are read or written under "Objects" before the group's own fields.
			selectedObjects = (ArrayList) pers.Serialize( "Objects", selectedObjects, null, ObjFlags.None );
			base.Serialize( saving, pers );
		}

		protected override void Dispose( bool disposing )
		{
			// The group disposes its members before its own base.
			foreach( AnnotationObject annotation in selectedObjects )
			{
				annotation.Dispose();
			}

			base.Dispose( disposing );
		}
	}
}
