using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Rectangle, flag and persistence helpers shared by the annotation classes.
	/// </summary>
	internal static class AnnotationHelper
	{
		internal static LevelKind Update( LevelKind flags, LevelKind bit, bool on )
		{
			return( on ? flags | bit : flags & ~bit );
		}

		/// <summary>
		/// True when the width or height is zero; a negative size is a direction, not empty.
		/// </summary>
		internal static bool IsEmpty( Rectangle r )
		{
			return( r.Width == 0 || r.Height == 0 );
		}

		/// <summary>
		/// Scales r by a / b on each axis, for example from one resolution to another.
		/// </summary>
		internal static void TranslateCoords( ref Rectangle r, Point a, Point b )
		{
			r = new Rectangle( r.X * a.X / b.X, r.Y * a.Y / b.Y, r.Width * a.X / b.X, r.Height * a.Y / b.Y );
		}

		internal static void SerializeRect( bool saving, IPersistBase pers, string prefix, ref Rectangle r )
		{
			int x = r.X, y = r.Y, width = r.Width, height = r.Height;

			pers.Serialize( prefix + "X", ref x, 0 );
			pers.Serialize( prefix + "Y", ref y, 0 );
			pers.Serialize( prefix + "Width", ref width, 0 );
			pers.Serialize( prefix + "Height", ref height, 0 );

			if( !saving )
			{
				r = new Rectangle( x, y, width, height );
			}
		}

		/// <summary>
		/// Clips the segment p1-p2 to clip (Liang-Barsky); false when nothing of it is left.
		/// </summary>
		internal static bool ClipLine( ref Point p1, ref Point p2, ref Rectangle clip )
		{
			double t0 = 0, t1 = 1;
			double dx = p2.X - p1.X, dy = p2.Y - p1.Y;
			double[] p = { -dx, dx, -dy, dy };
			double[] q = { p1.X - clip.Left, clip.Right - p1.X, p1.Y - clip.Top, clip.Bottom - p1.Y };

			for( int i = 0; i < 4; i++ )
			{
				if( p[i] == 0 )
				{
					if( q[i] < 0 )
						return( false );
				}
				else if( p[i] < 0 )
					t0 = System.Math.Max( t0, q[i] / p[i] );
				else
					t1 = System.Math.Min( t1, q[i] / p[i] );
			}

			if( t0 > t1 )
				return( false );

			Point start = p1;
			p1 = new Point( (int)System.Math.Round( start.X + t0 * dx ), (int)System.Math.Round( start.Y + t0 * dy ) );
			p2 = new Point( (int)System.Math.Round( start.X + t1 * dx ), (int)System.Math.Round( start.Y + t1 * dy ) );
			return( true );
		}
	}
}
