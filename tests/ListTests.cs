/*
 * Exercises the annotation list through Host. It covers objects added in code or drawn from
 * toolbar buttons, click selection, moving and resizing with handles, grouping, and the events and
 * dirty flag that edits raise. Each drag's expected bounds are the start bounds shifted by the
 * drag's delta.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms.Annotation;
using Xunit;

// The list, the rectangle and circle, groups, hit testing and dragging, events.
public class ListTests
{
	[Fact]
	public void ObjectsAddedFromCodeAreOwnedDrawnAndFound()
	{
		using (var h = new Host())
		{
			var r = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 60, 40);
			Assert.Same(h.Ann, r.Owner);
			Assert.Equal(Color.Red.ToArgb(), Host.Argb(h.Render(), 130, 120));
			Assert.Same(r, h.Ann.HitTest(130, 120));
			Assert.Null(h.Ann.HitTest(300, 300));
			// Adding from code leaves IsDirty false. The later drag sets it, and the setter clears
			// it again.
			Assert.False(h.Ann.IsDirty);

			h.Click(130, 120);
			Assert.Same(r, h.Ann.SelectionList[0]);
			h.Drag(130, 120, 140, 130);
			Assert.True(h.Ann.IsDirty);
			h.Ann.IsDirty = false;
			Assert.False(h.Ann.IsDirty);
		}
	}

	[Fact]
	public void RectangleAndCircleAreDrawnFromTheirButtons()
	{
		using (var h = new Host())
		{
			h.Ann.DefaultFillColor = Color.Blue;
			h.Button("Rectangle");
			Assert.Equal(typeof(AnnotationRectangle), h.Ann.NewObjectType);
			h.Move(100, 100);
			h.Down(100, 100);
			h.Move(200, 180, MouseButtons.Left);
			// While it is drawn, the chart paints it framed.
			Assert.Equal(Color.Black.ToArgb(), Host.Argb(h.Render(), 150, 180));
			h.Up(200, 180);
			h.Button("Circle");
			h.Drag(300, 100, 400, 180);

			Assert.IsType<AnnotationRectangle>(h.List[0]);
			Assert.Equal(new Rectangle(100, 100, 100, 80), h.List[0].ObjectBounds);
			Assert.IsType<AnnotationCircle>(h.List[1]);
			Bitmap b = h.Render();
			Assert.Equal(Color.Blue.ToArgb(), Host.Argb(b, 105, 105));
			Assert.Equal(Color.Blue.ToArgb(), Host.Argb(b, 350, 140));
			// 305, 105 is a corner of the circle's box, outside its ellipse.
			Assert.NotEqual(Color.Blue.ToArgb(), Host.Argb(b, 305, 105));
		}
	}

	[Fact]
	public void GroupActsAsOneAndUngroupGivesTheMembersBack()
	{
		using (var h = new Host())
		{
			var red = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 40, 40);
			var blue = h.Add(new AnnotationRectangle { Color = Color.Blue }, 200, 150, 40, 40);
			h.Click(120, 120);
			h.Click(220, 170, shift: true);
			Assert.Equal(2, h.Ann.SelectionList.Count);

			h.Button("Group");
			var group = Assert.IsType<AnnotationGroup>(h.List.Cast<AnnotationObject>().Single());
			// The group's bounds are the union of its members: x 100..240 and y 100..190 give 140
			// by 90.
			Assert.Equal(new Rectangle(100, 100, 140, 90), group.ObjectBounds);
			Bitmap b = h.Render();
			Assert.Equal(Color.Red.ToArgb(), Host.Argb(b, 120, 120));
			Assert.Equal(Color.Blue.ToArgb(), Host.Argb(b, 220, 170));
			Assert.Same(group, h.Ann.HitTest(220, 170));
			// Hit testing finds the group only through a member. The gap at 220, 120 between them
			// finds nothing.
			Assert.Null(h.Ann.HitTest(220, 120));

			h.Drag(120, 120, 130, 130);
			Assert.Equal(new Point(110, 110), red.ObjectBounds.Location);
			Assert.Equal(new Point(210, 160), blue.ObjectBounds.Location);

			// Mirrored left to right inside the group's 110..250, then turned about its centre.
			h.Button("Flip Vertical");
			// Mirroring within 110..250 moves red's 110..150 to 210..250 and blue's 210..250 to
			// 110..150.
			Assert.Equal(110, blue.Left);
			Assert.Equal(210, red.Left);
			h.Button("Rotate Right");
			Assert.Equal(new Size(90, 140), group.ObjectBounds.Size);

			// A Fill cell given to the group colours its members.
			h.Cell("Fill", 7);
			Assert.Equal(Color.Green.ToArgb(), Host.Argb(h.Render(), blue.Left + 20, blue.Top + 20));

			h.Button("Ungroup");
			Assert.Equal(new[] { red, blue }, h.List.Cast<AnnotationObject>());
			// Ungroup returns the members in their old order and leaves both selected.
			Assert.Equal(new[] { red, blue }, h.Ann.SelectionList.Cast<AnnotationObject>());
			Assert.Equal(Color.Green.ToArgb(), Host.Argb(h.Render(), red.Left + 20, red.Top + 20));
		}
	}

	[Fact]
	public void ClickSelectsDragMovesAndLockedObjectsStay()
	{
		using (var h = new Host())
		{
			var r = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 60, 40);
			h.Drag(130, 120, 150, 150);
			Assert.True(r.IsSelected());
			// A drag that starts on an unselected object selects and moves it. The delta of 20, 30
			// takes 100, 100 to 120, 130.
			Assert.Equal(new Rectangle(120, 130, 60, 40), r.ObjectBounds);

			r.AllowMove = false;
			h.Drag(150, 150, 200, 200);
			Assert.Equal(new Rectangle(120, 130, 60, 40), r.ObjectBounds);
		}
	}

	[Fact]
	public void HandlesResizeFromTheEdgeGrabbed()
	{
		using (var h = new Host())
		{
			var r = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 60, 40);
			h.Click(130, 120);
			// Dragging the right edge handle at x 160 by 30 widens the square to 90 and keeps its
			// height. The top-left corner then moves both left and top. The bottom edge at 140
			// moves only the bottom, to 160.
			h.Drag(160, 120, 190, 150);
			Assert.Equal(new Rectangle(100, 100, 90, 40), r.ObjectBounds);
			h.Drag(100, 100, 110, 90);
			Assert.Equal(Rectangle.FromLTRB(110, 90, 190, 140), r.ObjectBounds);
			h.Drag(150, 140, 150, 160);
			Assert.Equal(Rectangle.FromLTRB(110, 90, 190, 160), r.ObjectBounds);
		}
	}

	[Fact]
	public void ArrowEndsAndPolygonVerticesMoveAlone()
	{
		using (var h = new Host())
		{
			var arrow = h.Add(new AnnotationArrow(), 100, 100, 100, 50);
			h.Click(150, 125);
			// Each arrow end moves alone. The start goes from 100, 100 to 120, 90 while the end
			// stays at 200, 150.
			h.Drag(100, 100, 120, 90);
			Assert.Equal(Rectangle.FromLTRB(120, 90, 200, 150), arrow.ObjectBounds);
			h.Drag(200, 150, 250, 160);
			Assert.Equal(Rectangle.FromLTRB(120, 90, 250, 160), arrow.ObjectBounds);

			var polygon = new AnnotationPolygon(new[] { new Point(300, 100), new Point(400, 100), new Point(350, 200) }) { Color = Color.Green };
			h.List.Add(polygon);
			h.Click(350, 130);
			h.Drag(400, 100, 420, 130);
			Assert.Equal(new[] { new Point(300, 100), new Point(420, 130), new Point(350, 200) }, polygon.Vertices.Cast<Point>());
			Assert.Equal(Rectangle.FromLTRB(300, 100, 420, 200), polygon.ObjectBounds);
			// Flipped in place, about the centre of its bounds.
			h.Button("Flip Vertical");
			// The bounds' centre is x 360, so each x becomes 720 minus x: 300, 420 and 350 become
			// 420, 300 and 370. The y values stay.
			Assert.Equal(new[] { new Point(420, 100), new Point(300, 130), new Point(370, 200) }, polygon.Vertices.Cast<Point>());

			var empty = new AnnotationPolygon(new Point[0]);
			h.List.Add(empty);
			h.Render();
			// A polygon with no vertices still renders and keeps empty bounds.
			Assert.Equal(Rectangle.Empty, empty.ObjectBounds);
		}
	}

	[Fact]
	public void DraggingTheBorderOfATextMovesIt()
	{
		using (var h = new Host())
		{
			var text = h.Add(new AnnotationText("Note"), 100, 100, 80, 40);
			text.ObjectBounds = new Rectangle(100, 100, 80, 40);
			// 99, 112 is one pixel left of the box, on its border. The 20, 20 drag moves the text
			// and does not start editing.
			h.Drag(99, 112, 119, 132);
			Assert.Equal(new Rectangle(120, 120, 80, 40), text.ObjectBounds);
			Assert.False(text.Active);
		}
	}

	[Fact]
	public void EventsCarryTheirObjectAndCommandId()
	{
		using (var h = new Host())
		{
			AnnotationObject created = null;
			var ids = new System.Collections.Generic.List<int>();
			h.Ann.ObjectCreated += (s, e) => created = e.Annotation;
			h.Ann.InternalCommand += (s, e) => ids.Add(e.CommandId);

			h.Button("Circle");
			h.Drag(100, 100, 150, 150);
			Assert.Same(h.List[0], created);
			h.Button("Copy");
			// These are the only two command ids raised, in order, for the Circle and Copy
			// buttons. Drawing the circle adds none.
			Assert.Equal(new[] { 0x6502, 0x650C }, ids);
		}
	}
}
