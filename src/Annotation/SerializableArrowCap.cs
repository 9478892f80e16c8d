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
			// A cap with no wrapped arrow gets a 5x5 filled cap first, so loading always has an
			// object to write into.
			if (arrowCap == null)
			{
				this.arrowCap = new System.Drawing.Drawing2D.AdjustableArrowCap (5, 5, true);
			}

			this.arrowCap.BaseCap = (LineCap)pers.Serialize("BaseCap", this.arrowCap.BaseCap, LineCap.Triangle);

			// Each property is copied into a local and then written back, because properties
			// cannot be passed by ref. The write-back also applies the loaded value.
			float ba = this.arrowCap.BaseInset;
			pers.Serialize("BaseInset", ref ba, 1.0f);
			this.arrowCap.BaseInset = ba;

			bool ac = this.arrowCap.Filled;
			pers.Serialize("Filled", ref ac, true);
			this.arrowCap.Filled = ac;

			float ae = this.arrowCap.Height;
			pers.Serialize("Height", ref ae, 5.0f);
			this.arrowCap.Height = ae;
			
			float ag = this.arrowCap.Width;
			pers.Serialize("Width", ref ag, 5.0f);
			this.arrowCap.Width = ag;

			float ah = this.arrowCap.MiddleInset;
			pers.Serialize("MiddleInset", ref ah, 0.0f);
			this.arrowCap.MiddleInset = ah;

			this.arrowCap.StrokeJoin = (LineJoin)pers.Serialize("StrokeJoin", this.arrowCap.StrokeJoin, LineJoin.Miter);

			float an = this.arrowCap.WidthScale;
			pers.Serialize("WidthScale", ref an, 1.0f);
			this.arrowCap.WidthScale = an;
		}

		#endregion
	}

}
