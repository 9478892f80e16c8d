/*
 * Base class for a drawable, movable annotation shown over a host control. It keeps four
 * rectangles: ObjectRect is the working rectangle that drags and transforms edit, CommittedRect is
 * the last accepted copy, DisplayRect is its normalized form used for public geometry and
 * invalidation, and StartRect saves the rectangle before a scale. Edits go through MoveBy,
 * ResizeBy, RotateBounds, FlipBounds or SetRectangle, then CommitBounds, which can first re-solve
 * the attachment through the container. Painting and pixel hit testing both create temporary
 * brushes in the FillBrush and BorderPen fields, call the subclass's IntPaint, and dispose the
 * brushes afterward. Point or elastic attachment keeps offsets in AttachInfo that
 * Container.SolveAttach works with in both directions.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

#pragma warning disable 1591

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Subclasses supply only IntPaint and must draw with the FillBrush and BorderPen fields as set
	/// by the caller. DrawObject and HitTestPixel put different brushes there, one for visible
	/// output and one for a black hit mask.
	/// </summary>
	[ System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Usage", "CA2229:ImplementSerializationConstructors" ) ]
	public abstract class AnnotationObject : MarshalByRefObject, IPersistable, IDisposable, IUIObject
	{
		/// <summary>
		/// Half the side of a selection handle: each handle square is 2 * 3 = 6 pixels wide and
		/// centred on its point.
		/// </summary>
		protected const int HandleSize = 3;

		/// <summary>
		/// Can have a negative width or height after a flip, rotate or resize past the opposite
		/// edge. While it differs from CommittedRect, DrawObject also draws a drag frame.
		/// </summary>
		internal Rectangle ObjectRect;      // rectangle to be painted in
		internal Rectangle DisplayRect;     // normalized rectangle
		/// <summary>
		/// MoveBy and ResizeBy start from this rectangle, so offsets during a drag are measured
		/// from the committed state.
		/// </summary>
		internal Rectangle CommittedRect;   // saved rectangle
		internal Rectangle StartRect;       // rectangle before a drag
		internal bool Selected;             // is annotation selected
		internal bool VisibleFlag;          // this annotation is visible

		/// <summary>
		/// Set together in SetOwner. Container is null while unowned, and then InvalidateArea does
		/// nothing and CommitBounds skips attachment.
		/// </summary>
		internal Annotations Owner;
		internal IContainerX Container;		// back-pointer to the container of Annotations

		internal object TagData;
		internal Link LinkValue;		// a link

		internal LevelKind EnableFlags;     // bit array of capabilites
		internal Color BackColor;     // transparent color
		internal Line BorderLine;
		/// <summary>
		/// -1 selects a solid fill. Any other value is used as a HatchStyle.
		/// </summary>
		internal int PatternStyle;
		internal bool PaintBeforeFlag;
		internal bool PlotAreaOnlyFlag;
		internal AnchorStyles AnchorValue;
		/// <summary>
		/// These brushes exist only during DrawObject or HitTestPixel. They are null at all other
		/// times.
		/// </summary>
		internal Brush FillBrush;
		internal Pen BorderPen;

		// for attach
		internal double[] AttachInfo;
		/// <summary>
		/// AttachInfo holds two offsets for Point mode, four (top-left pair then bottom-right pair)
		/// for Elastic mode, and is null for None.
		/// </summary>
		internal AttachMode AttachModeValue;       // how, if any, we are attached
		internal StringAlignment HorizontalAlignment;   // how we are horizontally attached
		internal StringAlignment VerticalAlignment;     // how we are vertically attached

		/// <summary>
		/// When set, it answers the IUIObject queries in place of this object and becomes
		/// gx.CurrentObject during DrawObject.
		/// </summary>
		private IUIObject m_UIObject = null;
		/// <summary>
		/// Captured from the owner in DrawObject and returned by IUIObject.GetString for
		/// UIString.Name.
		/// </summary>
		private string m_Name;
		/// <summary>
		/// Prevents DrawDragFrame from calling control.Refresh from within a paint, which would
		/// start another paint.
		/// </summary>
		private bool m_Painting;	// DrawObject is drawing the drag frame, inside a paint

		/// <summary>
		/// hitTest is true when called from HitTestPixel. r is CommittedRect and may have negative
		/// width or height.
		/// </summary>
		protected abstract void IntPaint( IGraphicsEx gx, bool hitTest, Rectangle r );

		protected AnnotationObject()
		{
			Selected = false;
			AttachInfo = null;
			EnableFlags = LevelKind.Move | LevelKind.Modify;
			BackColor = Color.Transparent;
			BorderLine = new Line( ElementColor.Line );
			BorderLine.Color = Color.Black;
			AttachModeValue = AttachMode.None;
			VisibleFlag = true;

			PatternStyle = -1;
			AnchorValue = AnchorStyles.Left | AnchorStyles.Top;
			VerticalAlignment = HorizontalAlignment = StringAlignment.Center;
		}

		/// <summary>
		/// The rectangle is stored as given. ReapplyBounds then fills CommittedRect and
		/// DisplayRect; no container exists yet, so attachment is not resolved.
		/// </summary>
		protected AnnotationObject( Rectangle rc ) : this( )
		{
			ObjectRect = rc;
			ReapplyBounds();
		}

		// the common orthogonal properties...

		public virtual Line Border
		{
			get{ return ( BorderLine ); }
			set{ BorderLine = value; }
		}

		/// <summary>
		/// Color.Transparent means no fill: CreateFillBrush uses Color.Empty for it, and
		/// HitTestPixel widens the hit outline instead of filling.
		/// </summary>
		public virtual System.Drawing.Color Color
		{
			get{ return ( BackColor ); }
			set{ BackColor = value; }
		}

		public int Left
		{
			get{ return( DisplayRect.Left ); }
			// The property setters move or resize by the difference from the current display
			// rectangle and commit without repainting; a flipped rectangle keeps its displayed left
			// or top edge by sizing from its stored one.
			set{ MoveBy( value - DisplayRect.Left, 0, true, false ); }
		}

		public int Top
		{
			get{ return( DisplayRect.Top ); }
			set{ MoveBy( 0, value - DisplayRect.Top, true, false ); }
		}

		public int Width
		{
			get{ return( DisplayRect.Width ); }
			// Example: committed X=100, Width=-50 gives a displayed X of 50 and Width of 50.
			// Setting Width=70 gives dx=20 and uses SizeLeft, so X becomes 120 and Width -70,
			// which displays as X=50, Width=70.
			set{ ResizeBy( value - DisplayRect.Width, 0, true, CommittedRect.Width < 0 ? HitFlag.SizeLeft : HitFlag.SizeRight, false ); }
		}

		public int Height
		{
			get{ return( DisplayRect.Height ); }
			set{ ResizeBy( 0, value - DisplayRect.Height, true, CommittedRect.Height < 0 ? HitFlag.SizeUp : HitFlag.SizeDown, false ); }
		}

		public object Tag
		{
			get{ return( TagData ); }
			set{ TagData = value; }
		}

		public bool AllowMove
		{
			// Move also gates HitTest: with Move off, no resize handle is ever reported.
			get { return ( ( EnableFlags & LevelKind.Move ) == LevelKind.Move ); }
			set { EnableFlags = AnnotationHelper.Update( EnableFlags, LevelKind.Move, value ); }
		}

		public bool AllowModify
		{
			get { return ( ( EnableFlags & LevelKind.Modify ) == LevelKind.Modify ); }
			set { EnableFlags = AnnotationHelper.Update( EnableFlags, LevelKind.Modify, value ); }
		}

		public virtual System.Drawing.Drawing2D.HatchStyle Pattern
		{
			// While a solid fill is in use, the getter returns the raw value -1 cast to
			// HatchStyle.
			get { return ( (HatchStyle) PatternStyle ); }
			set { PatternStyle = (int) value; }
		}

		public virtual bool Visible
		{
			get { return( VisibleFlag ); }
			set { VisibleFlag = value; }
		}

		public void Rotate( bool clockWise )
		{
			// Point.Empty makes RotateBounds use the rectangle's centre as the pivot.
			RotateBounds( clockWise, Point.Empty );
		}

		public void Flip( bool horizontal )
		{
			// A pivot of -1 makes FlipBounds swap the rectangle's edges in place.
			FlipBounds( horizontal, -1 );
		}

		public virtual Link Link
		{
			get
			{ 
				// Created on first access and bound to Container as an ILinkHost. SetOwner binds
				// it again when the owner changes.
				if( LinkValue == null )
				{
                    LinkValue = new Link();
					LinkValue.Init( this, Container as ILinkHost );
				}

				return( LinkValue ); 
			}
		}

		public bool PlotAreaOnly
		{
			get { return( PlotAreaOnlyFlag ); }
			set { PlotAreaOnlyFlag = value; }
		}

        public AnchorStyles Anchor
        {
            get { return AnchorValue; }
            // Setting an anchor always removes any point or elastic attachment.
            set { AnchorValue = value; Detach(); }
        }

		[ System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never ) ]
		[ System.ComponentModel.Browsable( false ) ]
		public virtual IUIObject ExternalUIObject
		{
			get{ return( m_UIObject ); }
			set{ m_UIObject = value; }
		}


		public void Detach()
		{
			// AttachInfo becomes null and CommitBounds(false) keeps the current rectangle
			// unchanged.
			SetAttach( AttachMode.None, null );
		}

		public void Attach( StringAlignment horizontalAlignment, double dx, StringAlignment verticalAlignment, double dy )
		{
			HorizontalAlignment = horizontalAlignment;
			VerticalAlignment = verticalAlignment;

			// The alignments choose which point of the rectangle is pinned. Because coords are
			// supplied, SetAttach commits without ResolveAttachment and keeps dx and dy as given.
			SetAttach( AttachMode.Point, new double[2] { dx, dy } );
		}

		public void Attach( double dx, double dy )
		{
			VerticalAlignment = HorizontalAlignment = StringAlignment.Center;

			SetAttach( AttachMode.Point, new double[2] { dx, dy } );
		}

		public void Attach( double dxLeft, double dyTop, double dxRight, double dyBottom )
		{
			// Pins both corners, so the rectangle stretches with the container. The alignment
			// fields are not used in this mode.
			SetAttach( AttachMode.Elastic, new double[4] { dxLeft, dyTop, dxRight, dyBottom } );
		}

		public void Refresh()
		{
			// ApplyScale with equal points does no scaling. It recomputes ObjectRect from the
			// elastic attachment, unless a drag is pending.
			if( AttachModeValue == AttachMode.Elastic )
			{
				ApplyScale( new Point(0,0), new Point(0,0) );
			}

			InvalidateArea();
		}


		// internal

		internal Size Size
		{
			// Always non-negative, because DisplayRect is normalized.
			get { return ( new Size( DisplayRect.Right - DisplayRect.Left, DisplayRect.Bottom - DisplayRect.Top ) ); }
		}

		internal Point Position
		{
			get { return( new Point( DisplayRect.Left, DisplayRect.Top ) ); }
		}

		/// <summary>
		/// Sends the current pixel anchor point(s) to the container with the Resize operation,
		/// passing the AttachInfo entries by reference. Callers must have a Container and an
		/// AttachInfo sized for the mode.
		/// </summary>
		internal void ResolveAttachment()
		{
			int x = 0, y = 0;

			switch( AttachModeValue )
			{
				case AttachMode.None:
						break;

				case AttachMode.Point:
					{
						StringAlignment ha = HorizontalAlignment;

						switch( ha )
						{
						case StringAlignment.Near: 
							x = ObjectRect.X;
							break;

						case StringAlignment.Center: 
							// Example: ObjectRect (10,20,100,40) with Center/Center gives
							// x=(10+110)/2=60 and y=(20+60)/2=40.
							x = ( ObjectRect.X + ObjectRect.Right ) / 2;
							break;

						case StringAlignment.Far: 
							x = ObjectRect.Right;
							break;
						}

						switch( VerticalAlignment )
						{
							case StringAlignment.Near: 
								y = ObjectRect.Y;
								break;

							case StringAlignment.Center: 
								y = ( ObjectRect.Y + ObjectRect.Bottom ) / 2;
								break;

							case StringAlignment.Far: 
								y = ObjectRect.Bottom;
								break;
						}

						if( !Container.SolveAttach(  AttachOperation.Resize, ref x, ref y, ref AttachInfo[0], ref AttachInfo[1] ) )
						{
							// A rejected attachment is dropped quietly: the mode becomes None, but
							// AttachInfo is kept.
							AttachModeValue = AttachMode.None;
							return;
						}
						break;
					}

				case AttachMode.Elastic: 

					x = ObjectRect.Left;
					y = ObjectRect.Top;

					// Elastic uses pairs 0-1 for the top-left corner and 2-3 for the bottom-right.
					// If the second call fails, the first pair keeps whatever the container wrote.
					if( !Container.SolveAttach(  AttachOperation.Resize, ref x, ref y, ref AttachInfo[0], ref AttachInfo[1] ) )
					{
						AttachModeValue = AttachMode.None;
						return;
					}

					x = ObjectRect.Right;
					y = ObjectRect.Bottom;

					if( !Container.SolveAttach(  AttachOperation.Resize, ref x, ref y, ref AttachInfo[2], ref AttachInfo[3] ) )
					{
						AttachModeValue = AttachMode.None;
						return;
					}
					break;
			}
		}

		/// <summary>
		/// Asks the container (Paint operation) for pixel positions and places adjust around them.
		/// It returns adjust unchanged for None or on failure, and unlike ResolveAttachment it
		/// never changes the mode.
		/// </summary>
		internal Rectangle ComputeAnchoredRect( Rectangle adjust )
		{
			int left = 0, top = 0, right = 0, bottom = 0;

			switch( AttachModeValue )
			{
				case AttachMode.None:
						break;

				case AttachMode.Point:
					{
						if( !Container.SolveAttach(  AttachOperation.Paint, ref left, ref top, ref AttachInfo[0], ref AttachInfo[1] ) )
						{
							break;
						}

						StringAlignment ha = HorizontalAlignment;

						switch( ha )
						{
						case StringAlignment.Near: 
							adjust.X = left;
							break;

						case StringAlignment.Center: 
							adjust.X = left - adjust.Width / 2;
							break;

						case StringAlignment.Far: 
							// Example: Width 80 with Far alignment and a container left of 200
							// gives X=120.
							adjust.X = left - adjust.Width;
							break;
						}

						switch( VerticalAlignment )
						{
							case StringAlignment.Near: 
								adjust.Y = top;
								break;

							case StringAlignment.Center: 
								adjust.Y = top - adjust.Height / 2;
								break;

							case StringAlignment.Far: 
								adjust.Y = top - adjust.Height;
								break;
						}

						break;
					}

				case AttachMode.Elastic: 

					if( !Container.SolveAttach(  AttachOperation.Paint, ref left, ref top, ref AttachInfo[0], ref AttachInfo[1] ) )
					{
						break;
					}

					if( !Container.SolveAttach(  AttachOperation.Paint, ref right, ref bottom, ref AttachInfo[2], ref AttachInfo[3] ) )
					{
						break;
					}

					adjust.X = left;
					adjust.Y = top;
					// The resulting width or height is negative if the container puts the right
					// point left of the left point.
					adjust.Width = right - left;
					adjust.Height = bottom - top;
					break;

				default:
					break;
			}

			return ( adjust );
		}

		internal void SwapInts( ref int a, ref int b )
		{
			int tmp = b;
			b = a;
			a = tmp;
		}

		internal void DrawHandles( IGraphicsEx gx, System.Drawing.Rectangle r )
		{
			DrawHandles( gx, r, HandleSize );
		}

		/// <summary>
		/// Draws eight black squares clockwise from the top-left corner: top-middle, top-right,
		/// right-middle, bottom-right, bottom-middle, bottom-left, left-middle. For odd sizes,
		/// adjust adds the remainder so the steps add up to the full width; for example, width 7
		/// gives steps of 3 and 4.
		/// </summary>
		internal void DrawHandles( IGraphicsEx gx, System.Drawing.Rectangle r, int side )
		{
			int xadjust = r.Width / 2;
			int yadjust = r.Height / 2;
			int adjust = xadjust + r.Width % 2;
			int radjust = yadjust + r.Height % 2;

			r.Y = r.Top - side;
			r.X = r.Left - side;
			r.Width = 2 * side;
			r.Height = 2 * side;

			gx.FillRectangle( Brushes.Black, r );
			r.Offset( xadjust, 0 );
			gx.FillRectangle( Brushes.Black, r );
			r.Offset( adjust, 0 );
			gx.FillRectangle( Brushes.Black, r );
			r.Offset( 0, yadjust );
			gx.FillRectangle( Brushes.Black, r );
			r.Offset( 0, radjust );
			gx.FillRectangle( Brushes.Black, r );
			r.Offset( -adjust, 0 );
			gx.FillRectangle( Brushes.Black, r );
			r.Offset( -xadjust, 0 );
			gx.FillRectangle( Brushes.Black, r );
			r.Offset( 0, -radjust );
			gx.FillRectangle( Brushes.Black, r );
		}


		internal void ReapplyBounds()
		{
			CommitBounds( true );
		}

		/// <summary>
		/// With reAttach, an attached object with a container first has its offsets recomputed from
		/// ObjectRect. Overrides must still set CommittedRect and DisplayRect, because every move
		/// and resize starts from CommittedRect.
		/// </summary>
		protected virtual void CommitBounds( bool reAttach )
		{
			if( reAttach )
			{
				if( AttachModeValue != AttachMode.None )
				{
					if( Container != null )
					{
						ResolveAttachment();
					}
				}
			}

			CommittedRect = ObjectRect;
			DisplayRect = NormalizeRect( ObjectRect );
		}

		/// <summary>
		/// Flips negative sizes to positive while keeping the covered area; for example, X=100,
		/// Width=-30 becomes X=70, Width=30.
		/// </summary>
		internal Rectangle NormalizeRect( Rectangle r )
		{
			int tmp;

			if( r.Width < 0 )
			{
				tmp = r.Width;
				r.Width = -tmp;
				r.X += tmp;
			}

			if( r.Height < 0 )
			{
				tmp = r.Height;
				r.Height = -tmp;
				r.Y += tmp;
			}

			return( r );
		}

		/// <summary>
		/// The caller owns the brush. A hatch uses the border colour as foreground and BackColor as
		/// background; Transparent maps to Color.Empty for a solid fill.
		/// </summary>
		internal Brush CreateFillBrush()
		{
			Color backColor;

			if( PatternStyle == -1 )
			{
				if( BackColor == Color.Transparent )
					backColor = Color.Empty;
				else
					backColor = BackColor;

				return( new SolidBrush( backColor ) );
			}

			return( new HatchBrush( (HatchStyle) PatternStyle, BorderLine.Color, BackColor ) );
		}


		internal Pen CreateBorderPen()
		{
			if( BorderLine.Color == Color.Transparent )
			{
				return( new Pen( Color.Transparent ) );
			}

			Pen p = BorderLine.CreatePen( Color.Empty );

			// Inset keeps a wide border inside the rectangle instead of centring it on the edge.
			p.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;

			return( p ); 
		}

		/// <summary>
		/// repaint is passed to CommitBounds as its reAttach flag. A new zeroed array is attached
		/// through ResolveAttachment from the current rectangle, while supplied coords are kept
		/// unchanged. None always discards coords.
		/// </summary>
		internal void SetAttach( AttachMode amd, double[] coords )
		{
			bool repaint = false;

			if( amd == AttachMode.None )
			{
				coords = null;
			}
			else if( coords == null )
			{
				if( amd == AttachMode.Point )
				{
					coords = new double[2];
				}
				else if( amd == AttachMode.Elastic )
				{
					coords = new double[4];
				}

				repaint = true;
			}

			AttachInfo = coords;
			AttachModeValue = amd;
			
			CommitBounds( repaint );
		}

		public System.Drawing.Rectangle ObjectBounds
		{
			get { return( ObjectRect ); }
			// Stores the rectangle as given, which may be unnormalized, and commits it with
			// attachment resolution.
			set { ObjectRect = value; ReapplyBounds(); }
		}

		public bool PaintBefore
		{
			get{ return( PaintBeforeFlag ); }
			set { PaintBeforeFlag = value; }
		}

		protected virtual AttachMode ObjectAttachMode
		{
			get{ return( AttachModeValue ); }
		}

		protected virtual double[] GetObjectAttachInfo( )
		{
			return( AttachInfo );
		}

		/// <summary>
		/// index is not used. The border sub-attributes and Attach return null, and Pattern returns
		/// the raw int, including -1.
		/// </summary>
		internal virtual object GetAttribute( StdAttr attr, int index ) 
		{
			object o = null;

			switch( attr )
			{
				case StdAttr.Color:
					o = BackColor;
					break;

				case StdAttr.Border:
					o = BorderLine;
					break;

				case StdAttr.BorderColor:
				case StdAttr.BorderWidth:
				case StdAttr.BorderStyle:
				case StdAttr.Attach:
					o = null;
					break;

				case StdAttr.Visible:
					o = VisibleFlag;
					break;

				case StdAttr.Link:
					o = LinkValue;
					break;

				case StdAttr.Pattern:
					o = PatternStyle;
					
					break;

				case StdAttr.Enable:
					o = EnableFlags;
				
					break;
			}

			return( o );
		}

		/// <summary>
		/// The value must be of the exact type for its attribute, or the cast throws. The border
		/// attributes change the shared BorderLine object in place, and Attach is ignored.
		/// </summary>
		internal virtual void SetAttribute( StdAttr attr, int index, object oValue ) 
		{
			switch( attr )
			{
				case StdAttr.Link:
						LinkValue = (Link) oValue;
						break;

				case StdAttr.BorderStyle:
						BorderLine.Style = (DashStyle) oValue;
						break;

				case StdAttr.Color:
						BackColor = (Color) oValue;
						break;

				case StdAttr.Visible:
						VisibleFlag = (bool) oValue;
						break;

				case StdAttr.Pattern:
					PatternStyle = (int) oValue;
					break;

				case StdAttr.Enable:
					EnableFlags = (LevelKind) oValue;
					break;

				case StdAttr.Border:
					BorderLine = (Line) oValue;
					break;

				case StdAttr.BorderColor:
					BorderLine.Color = (Color) oValue;
					break;

				case StdAttr.BorderWidth:
					BorderLine.Width = (int) oValue;
					break;

				case StdAttr.Attach:
					break;
			}
		}

		/// <summary>
		/// Quick rejection uses Bounds. A hit is then found by drawing the object into a white 1x1
		/// bitmap, translated so that p falls on pixel (0,0); any non-white result counts. Filled
		/// objects are drawn as a black fill with their own border width. Unfilled objects get no
		/// fill and a border at least 5 pixels wide, so thin outlines remain easy to hit.
		/// </summary>
		internal virtual HitFlag HitTestPixel( Point p )
		{
			HitFlag retval = HitFlag.NoHit;

			if( VisibleFlag && Bounds.Contains( p ) )
			{
				Bitmap    pixel = new Bitmap( 1, 1 );
				pixel.SetPixel( 0, 0, Color.White );

				Graphics g = Graphics.FromImage( pixel );
				g.TranslateTransform( -p.X, -p.Y );
				IGraphicsEx gx = new GraphicsEx( g );

				int penWidth;

				if( BackColor != Color.Transparent )
				{
					penWidth = BorderLine.Width;

					FillBrush = new SolidBrush( Color.Black );
				}
				else
				{
					penWidth = Math.Max( BorderLine.Width, 5 );

					FillBrush = new SolidBrush( Color.Transparent );
				}

				BorderPen = new Pen( Color.Black, penWidth );

				IntPaint( gx, true, CommittedRect );

				Color c = pixel.GetPixel( 0, 0 );

				bool hit = c.R != 255 || c.G != 255 || c.B != 255;

				FillBrush.Dispose();
				FillBrush = null;

				BorderPen.Dispose();
				BorderPen = null;

				pixel.Dispose();

				((IDisposable) gx).Dispose();

				if( !hit )
				{
					return( HitFlag.NoHit );
				}

				retval = HitFlag.Inside;

				// Move and Modify flags are added only after a pixel hit, according to
				// EnableFlags.
				if( ( EnableFlags & LevelKind.Move ) == LevelKind.Move )
				{ 
					retval |= HitFlag.Move | HitFlag.CursorSizeAll;
				}

				if( ( EnableFlags & LevelKind.Modify ) == LevelKind.Modify )
				{
					retval |= HitFlag.Modify;
				}
			}

			return( retval );
		}

		/// <summary>
		/// Checks the eight handle squares in the same clockwise order as DrawHandles, placed from
		/// ObjectRect with integer half sizes. The first match wins, so for a zero-size rectangle
		/// every point in the handles reports the top-left one.
		/// </summary>
		internal virtual HitFlag HitTest( Point p )
		{
			if( !VisibleFlag || !Selected )
			{
				return( HitFlag.NoHit );
			}

			if( ( EnableFlags & LevelKind.Move ) != LevelKind.Move )
			{
				return( HitFlag.NoHit );
			}

			Rectangle r = Rectangle.Empty;
			int halfWidth = ( ObjectRect.Right - ObjectRect.Left ) / 2;
			int halfHeight = ( ObjectRect.Bottom - ObjectRect.Top ) / 2;
			int nwCursor = (int) HitFlag.CursorSizeNWSE;
			int neCursor = (int) HitFlag.CursorSizeNESW;

			// When exactly one dimension is negative, the stored corners are mirrored on screen,
			// so the two diagonal cursors are swapped to match the displayed corner.
			if( ( halfWidth < 0 && halfHeight > 0 ) || ( halfWidth > 0 && halfHeight < 0 ) )
			{
				SwapInts( ref nwCursor, ref neCursor );
			}

			r.Y = ObjectRect.Top - HandleSize;
			r.X = ObjectRect.Left - HandleSize;
			r.Width = 2 * HandleSize;
			r.Height = 2 * HandleSize;

			if( r.Contains( p ) )
			{
				return( HitFlag.Size | HitFlag.SizeUp | HitFlag.SizeLeft | (HitFlag) nwCursor );
			}

			r.Offset( halfWidth, 0 );

			if( r.Contains( p ) )
			{
				return( HitFlag.Size | HitFlag.SizeUp | HitFlag.CursorSizeNS );
			}

			r.Offset( halfWidth, 0 );

			if( r.Contains( p ) )
			{
				return( HitFlag.Size | HitFlag.SizeUp | HitFlag.SizeRight | (HitFlag) neCursor );
			}

			r.Offset( 0, halfHeight );

			if( r.Contains( p ) )
			{
				return( HitFlag.Size | HitFlag.SizeRight | HitFlag.CursorSizeWE );
			}

			r.Offset( 0, halfHeight );

			if( r.Contains( p ) )
			{
				return( HitFlag.Size | HitFlag.SizeDown | HitFlag.SizeRight | (HitFlag) nwCursor );
			}

			r.Offset( -halfWidth, 0 );

			if( r.Contains( p ) )
			{
				return( HitFlag.Size | HitFlag.SizeDown | HitFlag.CursorSizeNS );
			}

			r.Offset( -halfWidth, 0 );

			if( r.Contains( p ) )
			{
				return( HitFlag.Size | HitFlag.SizeDown | HitFlag.SizeLeft | (HitFlag) neCursor );
			}

			r.Offset( 0, -halfHeight );

			if( r.Contains( p ) )
			{
				return( HitFlag.Size | HitFlag.SizeLeft | HitFlag.CursorSizeWE );
			}

			return( HitFlag.NoHit );
		}

		internal virtual System.Drawing.Rectangle Bounds
		{
			get
			{
				System.Drawing.Rectangle r = DisplayRect;

				if( Selected )
				{
					// The 4-pixel margin covers the selection handles, which extend HandleSize (3)
					// pixels beyond the edges.
					r.Inflate( 4, 4 );
				}

				return( r );
			}
		}

		internal virtual void DrawObject( IGraphicsEx gx )
		{
			if( VisibleFlag == false )
				return;

			object bck = null;
			bool restore = false;

			// The current object is changed only when a link, UI object or owner event could use
			// it, and the previous value is restored at the end.
			if( LinkValue != null || m_UIObject != null || Owner.HasEvent )
			{
				m_Name = Owner.GetCurrentObjectIndexText();

				bck = gx.CurrentObject;

				IUIObject uip = m_UIObject == null ? this /* default hit test owner is me */: m_UIObject;

				gx.CurrentObject = uip; // this is important for the container to know who is on the hit list

				restore = true;
			}

			FillBrush = CreateFillBrush();
			BorderPen = CreateBorderPen();

			IntPaint( gx, false, CommittedRect );

			FillBrush.Dispose();
			FillBrush = null;

			BorderPen.Dispose();
			BorderPen = null;

			// A pending, uncommitted ObjectRect means a drag is in progress, so its frame is drawn
			// over the committed painting.
			if( !ObjectRect.Equals( CommittedRect ) )
			{
				m_Painting = true;
				DrawDragFrame( gx );
				m_Painting = false;
			}

			if( restore )
			{
				gx.CurrentObject = bck;
			}
		}

		/// <summary>
		/// The frame is clipped to the control's client area and nothing is drawn when it lies
		/// outside. Container.Window must be a Control.
		/// </summary>
		internal virtual void DrawDragFrame( IGraphicsEx gx )
		{
			if( !VisibleFlag )
				return;

			Rectangle rect = NormalizeRect( ObjectRect );

			Control control = Container.Window as Control;
			Color backColor = control.BackColor;
 			Rectangle rectClient = new Rectangle( 0, 0, control.Bounds.Width, control.Bounds.Height );
			Rectangle rectContainer = Rectangle.Intersect( rect, rectClient );

			if( AnnotationHelper.IsEmpty( rectContainer ) )
				return;

			// On Windows Vista and later a plain black frame is drawn, after a refresh of the
			// control when this is not already a paint (the refresh paints the frames through
			// DrawObject); older systems get an XOR screen frame with one edge per visible side.
			if( Environment.OSVersion.Version.Major >= 6 )
			{
				if( !m_Painting )
					control.Refresh();
				gx.DrawRectangle( Pens.Black, rect );
				return;
			}

			// Reversible lines use screen coordinates, and drawing the same line twice removes it.
			// A side is drawn only when that edge of the frame lies inside the client area.
			rectContainer = control.RectangleToScreen( rectContainer );

			if( rect.X >= rectClient.X )
				ControlPaint.DrawReversibleLine( new Point( rectContainer.X, rectContainer.Top ), new Point( rectContainer.X, rectContainer.Bottom ), backColor );

			if( rect.Right <= rectClient.Right )
				ControlPaint.DrawReversibleLine( new Point( rectContainer.Right, rectContainer.Top ), new Point( rectContainer.Right, rectContainer.Bottom ), backColor ); 

			if( rect.Y >= rectClient.Y )
				ControlPaint.DrawReversibleLine( new Point( rectContainer.Left, rectContainer.Y ), new Point( rectContainer.Right, rectContainer.Y ), backColor );

			if( rect.Bottom <= rectClient.Bottom )
				ControlPaint.DrawReversibleLine( new Point( rectContainer.Left, rectContainer.Bottom ), new Point( rectContainer.Right, rectContainer.Bottom ), backColor );
		}

		internal virtual void DrawSelectionHandles( IGraphicsEx gx )
		{
			DrawHandles( gx, ObjectRect );
		}

		internal virtual void OnSelectedChanged( bool selected )
		{
		}

		internal virtual bool IsSelected()
		{
			return( Selected );
		}

		/// <summary>
		/// Bounds depends on Selected, so both the old area (before the change) and the new area
		/// (through Refresh) are invalidated.
		/// </summary>
		internal virtual void SetSelected( bool select ) 
		{
			if( select != Selected )
			{
				InvalidateArea();

				Selected = select;

				Refresh();
			}
		}

		internal virtual bool AllowsEditing( )
		{
			return( false );
		}

		internal void MoveBy( int dx, int dy, bool reAttach )
		{
			MoveBy( dx, dy, reAttach, true );
		}

		/// <summary>
		/// The offset is always applied to CommittedRect, not added up. With committed X=10,
		/// MoveBy(5) and then MoveBy(8) give X=18. With reAttach false, only ObjectRect changes,
		/// leaving a drag frame.
		/// </summary>
		internal virtual void MoveBy( int dx, int dy, bool reAttach, bool repaint )
		{
			ObjectRect = CommittedRect;
			ObjectRect.Offset( dx, dy );

			if( reAttach )
			{
				CommitBounds( repaint );
			}
		}

		internal virtual void MoveBy( int dx, int dy )
		{
			// Commits without re-solving the attachment, so the stored offsets stay unchanged.
			MoveBy( dx, dy, true, false );
		}

		internal void ResizeBy( int dx, int dy, bool reAttach, HitFlag boundary )
		{
			ResizeBy( dx, dy, reAttach, boundary, true );
		}

		/// <summary>
		/// The boundary flags choose which edges move. For example, committed (10,10,100,50) with
		/// SizeLeft and dx=20 gives X=30, Width=80. Dragging past the opposite edge leaves a
		/// negative size.
		/// </summary>
		internal virtual void ResizeBy( int dx, int dy, bool reAttach, HitFlag boundary, bool repaint )
		{
			ObjectRect = CommittedRect;

			if( ( boundary & HitFlag.SizeLeft ) == HitFlag.SizeLeft )
			{
				ObjectRect.X += dx;
				ObjectRect.Width -= dx;
			}

			if( ( boundary & HitFlag.SizeRight ) == HitFlag.SizeRight )
			{
				ObjectRect.Width += dx;
			}

			if( ( boundary & HitFlag.SizeUp ) == HitFlag.SizeUp )
			{
				ObjectRect.Y += dy;
				ObjectRect.Height -= dy;
			}

			if( ( boundary & HitFlag.SizeDown ) == HitFlag.SizeDown )
			{
				ObjectRect.Height += dy;
			}

			if( reAttach )
			{
				CommitBounds( repaint );
			}
		}

		/// <summary>
		/// Rotates 90 degrees about the pivot, and Point.Empty selects the rounded-up centre.
		/// Example: L0 T0 R100 B40 has pivot (50,20); clockwise rotation gives L70 T-30 R30 B70, a
		/// width of -40 that is normalized to X=30, W=40, Y=-30, H=100.
		/// </summary>
		internal virtual void RotateBounds( bool clockWise, Point pivot )
		{
			if( pivot.IsEmpty )
			{
				pivot.X = ( ObjectRect.Left + ObjectRect.Right + 1 ) / 2;
				pivot.Y = ( ObjectRect.Top + ObjectRect.Bottom + 1 ) / 2;
			}

			ObjectRect.Offset( -pivot.X, -pivot.Y );

			if( clockWise )
				ObjectRect = Rectangle.FromLTRB( -ObjectRect.Top, ObjectRect.Left, -ObjectRect.Bottom, ObjectRect.Right );
			else
				ObjectRect = Rectangle.FromLTRB( ObjectRect.Top, -ObjectRect.Left, ObjectRect.Bottom, -ObjectRect.Right );

			ObjectRect.Offset( pivot.X, pivot.Y );

			ReapplyBounds();
		}

		/// <summary>
		/// horizontal=false swaps left and right, and true swaps top and bottom. With pivot -1, the
		/// edges are reversed in place, so the size stays the same and IntPaint receives a mirrored
		/// rectangle. With a pivot, positions are mirrored: pivot 200 with L10 R50 gives L150 R190.
		/// </summary>
		internal virtual void FlipBounds( bool horizontal, int pivot )
		{
			if( pivot != -1 )
			{
				if( !horizontal )
					ObjectRect = Rectangle.FromLTRB( pivot - ObjectRect.Right, ObjectRect.Top, pivot - ObjectRect.Left, ObjectRect.Bottom );
				else
					ObjectRect = Rectangle.FromLTRB( ObjectRect.Left, pivot - ObjectRect.Bottom, ObjectRect.Right, pivot - ObjectRect.Top );
			}
			else
			{
				if( !horizontal )
					ObjectRect = Rectangle.FromLTRB( ObjectRect.Right, ObjectRect.Top, ObjectRect.Left, ObjectRect.Bottom );
				else
					ObjectRect = Rectangle.FromLTRB( ObjectRect.Left, ObjectRect.Bottom, ObjectRect.Right, ObjectRect.Top );
			}

			ReapplyBounds();
		}

		internal virtual void SetRectangle( Rectangle rect, bool reApply )
		{
			// Without reApply, the rectangle stays pending and is drawn as a drag frame until
			// committed.
			ObjectRect = rect;

			if( reApply )
			{
				ReapplyBounds();
			}
		}

		internal virtual System.Drawing.Rectangle Rectangle
		{
			get{ return( CommittedRect ); }
		}

		internal virtual void InvalidateArea()
		{
			if( Container == null )
				return;

			// The border width is added on each side of Bounds.
			Rectangle r = Bounds;
			r.Inflate( BorderLine.Width, BorderLine.Width );

			Container.Invalidate( r );
		}

		/// <summary>
		/// StartRect saves the rectangle for ResetBounds. A pending drag returns at once without
		/// changes. In Point mode, the size is scaled by from.X/to.X about the centre; for example,
		/// width 100 with from.X 200 and to.X 400 becomes 50. The commit keeps the stored offsets.
		/// </summary>
		internal virtual bool ApplyScale( Point from, Point to )
		{
			StartRect = ObjectRect;

			bool scaled = ( from.X != to.X ) || ( from.Y != to.Y );

			if( !ObjectRect.Equals( CommittedRect ) )
			{
				return ( scaled );
			}

			if( AttachModeValue == AttachMode.None )
			{
				if( scaled )
				{
					AnnotationHelper.TranslateCoords( ref ObjectRect, from, to );
					CommitBounds( false );
				}

				return ( scaled );
			}

			ObjectRect = ComputeAnchoredRect( ObjectRect );

			if( scaled && AttachModeValue != AttachMode.Elastic )
			{
				int newWidth = ( ObjectRect.Width * from.X ) / to.X;
				int newHeight = ( ObjectRect.Height * from.X ) / to.X;

				int pivotX = ( ObjectRect.Right + ObjectRect.Left ) / 2;
				int pivotY = ( ObjectRect.Bottom + ObjectRect.Top ) / 2;

				ObjectRect.X = pivotX - newWidth / 2;
				ObjectRect.Width = newWidth;

				ObjectRect.Y = pivotY - newHeight / 2;
				ObjectRect.Height = newHeight;
			}

			CommitBounds( false );

			return ( scaled );
		}

		internal virtual void ResetBounds()
		{
			// Undoes a scale by going back to the rectangle saved at the start of ApplyScale.
			CommittedRect = ObjectRect = StartRect;
			DisplayRect = NormalizeRect( ObjectRect );
		}

		internal virtual AttachMode AttachedPosition
		{
			get { return( AttachModeValue ); }
		}

		/// <summary>
		/// A null owner clears Container. An existing link is bound again to the new host, or to
		/// null.
		/// </summary>
		internal virtual void SetOwner( Annotations pann )
		{
			Owner = pann;

			if( pann == null )
			{
				Container = null;
			}
			else
			{
				Container = pann.Container;
			}

			if( LinkValue != null )
			{
				LinkValue.Init( this, Container as ILinkHost );
			}
		}

		internal virtual HitFlag HitTestExtra( int x, int y )
		{
			return( HitFlag.NoHit );
		}

		// custom Annotations...
		internal virtual int ProcessCustomCommand( object sender, object e, AnnObjCustCmd cmd )
		{
			return ( -1 );
		}

		void IPersistable.Serialize( bool saving, IPersistBase pers )
		{
			Serialize( saving, pers );
		}

		/// <summary>
		/// The same code both saves and loads. On load, AttachInfo is first replaced by an empty
		/// array and the stored array comes back as the result. It is dropped when the mode is
		/// None. Loading ends with ReapplyBounds, which resolves the attachment only if a Container
		/// is already set.
		/// </summary>
		protected virtual void Serialize( bool saving, IPersistBase pers )
		{
			AnnotationHelper.SerializeRect( saving, pers, string.Empty, ref ObjectRect );

			AttachModeValue = (AttachMode ) pers.Serialize( "Attached", AttachModeValue, AttachMode.None );	

			if( AttachModeValue != AttachMode.None )
			{
				if( !saving )
				{
					AttachInfo = new double[0];
				}

				AttachInfo = (double[]) pers.Serialize( "LogicalPosition", AttachInfo,
					null, ObjFlags.Compatibility );
			}
			else
			{
				AttachInfo = null;
			}

			pers.Serialize( "BackColor", ref BackColor );

			BorderLine = (Line) pers.Serialize( "Border", BorderLine );
			EnableFlags = (LevelKind) pers.Serialize( "Enable", EnableFlags, LevelKind.Move | LevelKind.Modify );
			LinkValue = (Link) pers.Serialize( "Link", LinkValue );
			pers.Serialize( "Visible", ref VisibleFlag, true );
			pers.Serialize( "PaintBefore", ref PaintBeforeFlag, false );
			pers.Serialize( "PlotAreaOnly", ref PlotAreaOnlyFlag, false );

			AnchorValue = (AnchorStyles) pers.Serialize( "Anchor", AnchorValue, AnchorStyles.Left | AnchorStyles.Top );	

			HorizontalAlignment = (StringAlignment) pers.Serialize( "AttachHorizontal", HorizontalAlignment, StringAlignment.Center );	
			VerticalAlignment = (StringAlignment) pers.Serialize( "AttachVertical", VerticalAlignment, StringAlignment.Center );	

			if( !saving )
			{
				ReapplyBounds();
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose( true );
			GC.SuppressFinalize( this );
		}

		#endregion

		protected virtual void Dispose( bool disposing )
		{
			// Frees any brush or pen still held. Outside a paint or hit test, both are normally
			// null.
			if( FillBrush != null )
			{
				FillBrush.Dispose();
			}

			if( BorderPen != null )
			{
				BorderPen.Dispose();
			}
		}

		#region IHitTestElement Members

		HitType DravoTec.WinForms.Internal.IHitTestElement.HitType
		{
			get { return ( HitType.Annotation ); }
		}

		object DravoTec.WinForms.Internal.IHitTestElement.ContextData
		{
			get { return ( null ); }
		}

		#endregion

		#region IUIObject Members

		object IUIObject.GetValue( UIValue valueToGet )
		{
			if( m_UIObject != null )
			{
				return( m_UIObject.GetValue( valueToGet ) ); 
			}

			switch( valueToGet )
			{
				case UIValue.Link: 
					{
						// A new PostBack link is built on each call and never stored, so owner
						// events can be reported for objects without their own link.
						if( LinkValue == null && Owner.HasEvent )
						{
							Link lnk = new Link();
							lnk.Init( this, Container as ILinkHost );
							lnk.PostBack = true;

							return( lnk ); 
						}

						return( LinkValue );
					}

				case UIValue.Parent:
					return( Owner );
			}

			return( null );
		}

		int IUIObject.GetCommandMenu()
		{
			return ( -1 );
		}

		string IUIObject.GetString(UIString type)
		{
			if( m_UIObject != null )
			{
				return ( m_UIObject.GetString( type ) );
			}

			// Null until a DrawObject call that sets the current object has run.
			if( type == UIString.Name )
				return ( m_Name );

			return ( null );
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return ( false );
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool retval )
		{
			// Only command id -1 is handled: it raises Owner.OnClick and reports the command as
			// handled.
			if( e.nID == -1 )
			{
				Owner.OnClick( new AnnotationEventArgs( this ) );

				retval = true;
			}
		}
		#endregion
	}
}

#pragma warning restore 1591
