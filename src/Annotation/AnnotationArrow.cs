/*
 * Draws an arrow annotation as a straight line across the object's rectangle, from its top-left to
 * its bottom-right corner, with optional arrow caps at either end. The caps are stored wrapped in
 * SerializableArrowCap so Serialize can save and load them, and the public properties wrap and
 * unwrap them. Selection works on the two line endpoints rather than a frame: HitTest and
 * DrawSelectionHandles use the same boxes around each endpoint. Bounds grows to include the caps.
 * While dragging, the line is drawn as a reversible screen line clipped to the window's client
 * area.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Summary description for AnnotationArrow.
	/// </summary>
	public sealed class AnnotationArrow : AnnotationObject
	{
		/// <summary>
		/// A null field means that end has no cap.
		/// </summary>
		private SerializableArrowCap startCap;
		private SerializableArrowCap endCap;

		public AnnotationArrow()
		{
            startCap = null;
			// By default there is no start cap and a filled 5 by 5 cap at the end.
			endCap = new SerializableArrowCap(new AdjustableArrowCap(5f, 5f, true));
		}

        /// <summary>
        /// The getter unwraps the stored cap, and the setter wraps a non-null value; null removes
        /// the cap.
        /// </summary>
        public AdjustableArrowCap StartCap
        {
            get
            {
                return (startCap != null ? startCap.arrowCap : null);
            }
            set
            {
                if(value != null)
                {
                    this.startCap = new SerializableArrowCap(value);
                }
                else
                {
                    this.startCap = null;
                }
            }
        }

        public AdjustableArrowCap EndCap
        {
            get
            {
                return (endCap != null ? endCap.arrowCap : null);
            }
            set
            {
                if(value != null)
                {
                    this.endCap = new SerializableArrowCap(value);
                }
                else
                {
                    this.endCap = null;
                }
            }
        }


        /// <param name="gx"></param>
        /// <param name="hitTest"></param>
        /// <param name="r"></param>
        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r) 
        {
            // Caps are put on BorderPen before drawing so that the line is drawn with them.
            if(this.startCap != null)
            {
                this.BorderPen.CustomStartCap = this.startCap.arrowCap;
            }
            if(this.endCap != null)
            {
                this.BorderPen.CustomEndCap = this.endCap.arrowCap;
            }
            // The end cap sits at (Right, Bottom), so the arrow points toward that corner of r.
            gx.DrawLine(this.BorderPen, r.Left, r.Top, r.Right, r.Bottom);
        }


        /// <summary>
        /// The endpoints are converted to screen coordinates and clipped to the control's client
        /// area on screen. Nothing is drawn when ClipLine returns false. A reversible line is
        /// erased by drawing it again at the same place.
        /// </summary>
        internal override void DrawDragFrame(IGraphicsEx gx)
        {
            Control cl = (Control) this.Container.Window;
            Color bck = cl.BackColor;
            Rectangle cr = cl.RectangleToScreen(cl.ClientRectangle);
            Rectangle r1 = this.ObjectRect;
            Point p1 = cl.PointToScreen(new Point(r1.Left, r1.Top));
            Point p2 = cl.PointToScreen(new Point(r1.Right, r1.Bottom));
        
            if(AnnotationHelper.ClipLine(ref p1, ref p2, ref cr))
            {
                ControlPaint.DrawReversibleLine(p1, p2, bck);
            }
        }
 

        /// <summary>
        /// Endpoints can only be grabbed while the arrow is visible, selected and enabled for
        /// Move. Each endpoint has a 6 by 6 box centred on it.
        /// </summary>
        internal override HitFlag HitTest(Point p)
        {
            // The start endpoint is tested first, so where the two boxes overlap on a short arrow,
            // HitEndpoint1 wins.
            Rectangle r = Rectangle.Empty;
            Rectangle r1;
            if(this.VisibleFlag && this.Selected &&
                (this.EnableFlags & LevelKind.Move) == LevelKind.Move) 
            {
                r1 = this.ObjectRect;
                r.Y = r1.Top - HandleSize;
                r.X = r1.Left - HandleSize;
                r.Width = 2 * HandleSize;
                r.Height = 2 * HandleSize;
                if(r.Contains(p))
                {			
                    return HitFlag.HitEndpoint1;
                }
                r.Y = r1.Bottom - HandleSize;
                r.X = r1.Right - HandleSize;
                r.Width = 2 * HandleSize;
                r.Height = 2 * HandleSize;
                if(r.Contains(p))
                {			
                    return HitFlag.HitEndpoint2;
                }
            }
            return HitFlag.NoHit;
        }


        internal override void DrawSelectionHandles(IGraphicsEx g)
        {
            // These are the same boxes HitTest checks, filled black at each endpoint.
            Rectangle r = Rectangle.Empty;
            Rectangle r1 = this.ObjectRect;
            r.Y = r1.Top - HandleSize;
            r.X = r1.Left - HandleSize;
            r.Width = 2 * HandleSize;
            r.Height = 2 * HandleSize;
            g.FillRectangle(Brushes.Black, r);
            r.Y = r1.Bottom - HandleSize;
            r.X = r1.Right - HandleSize;
            r.Width = 2 * HandleSize;
            r.Height = 2 * HandleSize;
            g.FillRectangle(Brushes.Black, r);
        }


        internal override System.Drawing.Rectangle Bounds 
        {
            get 
            {
                // The base bounds are inflated on every side by each cap's width and height, so a
                // drawn cap lies inside the bounds. For example, the default 5 by 5 end cap turns
                // a 100 by 50 bounds into 110 by 60.
                Rectangle r = base.Bounds;
                if(this.startCap != null)
                {
                    r.Inflate((int)this.startCap.arrowCap.Width, (int)this.startCap.arrowCap.Height);
                }
                if(this.endCap != null)
                {
                    r.Inflate((int)this.endCap.arrowCap.Width, (int)this.endCap.arrowCap.Height);
                }
                return r;
            }
        }



        #region Serialization


        /// <param name="pers"></param>
        protected override void Serialize(bool saving, IPersistBase pers) 
        {
            // One method both saves and loads: the result of pers.Serialize is written back to
            // each cap field, so on load the fields take the stored caps. A null default means
            // that end has no cap.
            base.Serialize(saving, pers);
            this.startCap = (SerializableArrowCap) pers.Serialize(
                "StartCap", this.startCap, null, ObjFlags.PersistElement);
            this.endCap = (SerializableArrowCap) pers.Serialize(
                "EndCap", this.endCap, null, ObjFlags.PersistElement);
        }

        #endregion Serialization
    }
}
