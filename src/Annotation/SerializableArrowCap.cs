/*
 * Saves and restores the settings of a GDI+ adjustable arrow cap through the persistence
 * interface, one named value at a time. The same Serialize method serves both directions: each
 * property is copied into a local, passed to the persister, then written back to the cap.
 */
using System.Drawing.Drawing2D;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Wraps an AdjustableArrowCap so that it can be serialized.
	/// </summary>
	public sealed class SerializableArrowCap : DravoTec.WinForms.Internal.IPersistable
	{
		internal AdjustableArrowCap arrowCap;


		#region ctor

		public SerializableArrowCap()
		{
		}

		public SerializableArrowCap(AdjustableArrowCap adjustableArrow)
		{
			this.arrowCap = adjustableArrow;
		}

		#endregion


		#region	DravoTec.WinForms.Internal.IPersistable Members

		void DravoTec.WinForms.Internal.IPersistable.Serialize(bool saving, DravoTec.WinForms.Internal.IPersistBase pers)
		{
			// A cap built with the parameterless constructor has none yet, so a filled 5 by 5 cap
			// is created before any property is read.
			if (arrowCap == null)
			{
				this.arrowCap = new System.Drawing.Drawing2D.AdjustableArrowCap (5, 5, true);
			}

			// Enum properties use the overload that returns the value instead of taking a
			// reference.
			this.arrowCap.BaseCap = (LineCap)pers.Serialize("BaseCap", this.arrowCap.BaseCap, LineCap.Triangle);

			float baseInset = this.arrowCap.BaseInset;
			pers.Serialize("BaseInset", ref baseInset, 1.0f);
			this.arrowCap.BaseInset = baseInset;

			bool filled = this.arrowCap.Filled;
			pers.Serialize("Filled", ref filled, true);
			this.arrowCap.Filled = filled;

			float height = this.arrowCap.Height;
			pers.Serialize("Height", ref height, 5.0f);
			this.arrowCap.Height = height;
			
			float width = this.arrowCap.Width;
			pers.Serialize("Width", ref width, 5.0f);
			this.arrowCap.Width = width;

			float middleInset = this.arrowCap.MiddleInset;
			pers.Serialize("MiddleInset", ref middleInset, 0.0f);
			this.arrowCap.MiddleInset = middleInset;

			this.arrowCap.StrokeJoin = (LineJoin)pers.Serialize("StrokeJoin", this.arrowCap.StrokeJoin, LineJoin.Miter);

			float widthScale = this.arrowCap.WidthScale;
			pers.Serialize("WidthScale", ref widthScale, 1.0f);
			this.arrowCap.WidthScale = widthScale;
		}

		#endregion
	}

}
