/*
 * Draws the annotation as one quarter of an ellipse that fits the object's rectangle, and fills
 * the matching pie slice when the back color is not transparent.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Summary description for AnnotationArc.
	/// </summary>
	public sealed class AnnotationArc : AnnotationObject
	{
		public AnnotationArc()
		{
		}


        protected override void IntPaint(IGraphicsEx gx, bool hitTest, Rectangle r) 
        {
            // The sweep is always a quarter turn; the start angle picks the quarter.
            double startAngle = 90, sweepAngle = 90;
            if(AnnotationHelper.IsEmpty(r)) 
            {
                return;
            }

            Rectangle rc = NormalizeRect(r);
            int width = rc.Width, height = rc.Height;
            // The ellipse is twice the normalized size, so one of its quarters exactly fills r.
            rc.Width = 2 * width;
            rc.Height = 2 * height;
            
            // The signs of r's width and height choose the quarter. For example, r = (10,10,20,30)
            // gives rc = (10,-20,40,60), and the arc runs from 90 to 180 degrees inside r.
            if(r.Width < 0)
            {
                rc.X -= width;
                if(r.Height < 0) 
                {
                    startAngle = 270;
                }
                else
                {
                    rc.Y -= height;
                    startAngle = 0;
                }
            }
            else if(r.Height < 0)
            {
                startAngle = 180;
            }
            else
            {
                rc.Y -= height;
            }
    
            if(this.BackColor != Color.Transparent) 
            {
                gx.FillPie(this.FillBrush, rc, startAngle, sweepAngle);
            }
            gx.DrawArc(this.BorderPen, rc.X, rc.Y, rc.Width, rc.Height, startAngle, sweepAngle);
        }       
    }
}
