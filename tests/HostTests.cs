/*
 * Drives the example form through Host and checks the painted bitmap, the chart's cursor, the
 * annotation list and the events it raises. Every test builds its own Host and disposes it, which
 * closes the form. Colours are read pixel by pixel from Host.Render, and text or thin lines are
 * measured by counting dark pixels in a rectangle. Some tests also touch the clipboard,
 * Console.Out and the real screen cursor, and the assembly runs the tests one at a time.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Internal;
using Xunit;

// The chart host stand-in drawing, handing on input to, and placing the annotations.
public class HostTests
{
	[Fact]
	public void EveryShapeIsDrawnWithItsFillAndBorder()
	{
		using (var h = new Host())
		{
			h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 40, 40);
			h.Add(new AnnotationCircle { Color = Color.Lime }, 160, 100, 40, 40);
			var arrow = h.Add(new AnnotationArrow(), 220, 100, 40, 40);
			arrow.Border.Color = Color.Blue;
			arrow.Border.Width = 3;
			h.Add(new AnnotationArc { Color = Color.Yellow }, 280, 100, 40, 40);
			var image = new Bitmap(10, 10);
			using (Graphics g = Graphics.FromImage(image))
				g.Clear(Color.Magenta);
			h.Add(new AnnotationPicture(image) { Mode = AnnImageMode.Stretch }, 340, 100, 40, 40);
			h.Add(new AnnotationBalloon { Color = Color.Cyan }, 400, 100, 80, 60);
			// The polygon takes its bounds from its vertices. The path is added through the list,
			// so its bounds are set afterwards on the last entry; this stretches its 10 by 10
			// square over 580..620, and its middle at 600, 120 is purple.
			h.List.Add(new AnnotationPolygon(new[] { new Point(500, 100), new Point(560, 100), new Point(530, 150) }) { Color = Color.Orange });
			var path = new GraphicsPath();
			path.AddRectangle(new Rectangle(0, 0, 10, 10));
			h.List.Add(new AnnotationPath(path) { Color = Color.Purple });
			h.List[h.List.Count - 1].ObjectBounds = new Rectangle(580, 100, 40, 40);
			h.Add(new AnnotationText("Text"), 100, 200, 60, 30);
			var hatch = h.Add(new AnnotationRectangle { Color = Color.White, Pattern = HatchStyle.Cross }, 200, 200, 40, 40);
			var dashed = h.Add(new AnnotationRectangle(), 260, 200, 80, 40);
			dashed.Border.Style = DashStyle.Dash;
			var wide = h.Add(new AnnotationRectangle(), 360, 200, 40, 40);
			wide.Border.Color = Color.Green;
			wide.Border.Width = 5;

			Bitmap b = h.Render();
			Assert.Equal(Color.Red.ToArgb(), Host.Argb(b, 120, 120));
			Assert.Equal(Color.Lime.ToArgb(), Host.Argb(b, 180, 120));
			// 162, 102 lies in a corner of the circle's 160..200 square, outside the ellipse, so
			// it is not lime.
			Assert.NotEqual(Color.Lime.ToArgb(), Host.Argb(b, 162, 102));
			Assert.Equal(Color.Blue.ToArgb(), Host.Argb(b, 240, 120));
			Assert.Equal(Color.Yellow.ToArgb(), Host.Argb(b, 300, 110));
			// In the same way, 283, 138 sits in a corner of the arc's box that the arc does not
			// paint yellow.
			Assert.NotEqual(Color.Yellow.ToArgb(), Host.Argb(b, 283, 138));
			Assert.Equal(Color.Magenta.ToArgb(), Host.Argb(b, 360, 120));
			Assert.Equal(Color.Cyan.ToArgb(), Host.Argb(b, 460, 140));
			Assert.Equal(Color.Orange.ToArgb(), Host.Argb(b, 530, 110));
			Assert.Equal(Color.Purple.ToArgb(), Host.Argb(b, 600, 120));
			Assert.True(Host.Dark(b, new Rectangle(102, 202, 56, 26)) > 10);
			// The cross hatch marks only some of the 900 pixels in this 30 by 30 area, so the test
			// checks a range and not a full count.
			Assert.InRange(Host.Dark(b, new Rectangle(205, 205, 30, 30)), 50, 800);
			// The one-pixel row along the dashed top edge holds 78 pixels. Between 20 and 70 dark
			// ones means the dashes leave gaps.
			Assert.InRange(Host.Dark(b, new Rectangle(261, 200, 78, 1)), 20, 70);
			Assert.Equal(Color.Green.ToArgb(), Host.Argb(b, 361, 220));
		}
	}

	[Fact]
	public void PaintBeforeIsUnderTheChartAndPlotAreaOnlyIsClipped()
	{
		using (var h = new Host())
		{
			// Pixel maps the data point (5, 85) to chart pixels. The assertions below expect the
			// chart's own SteelBlue drawing at that spot.
			Point marker = h.Pixel(5, 85);
			var under = h.Add(new AnnotationRectangle { Color = Color.Red, PaintBefore = true }, marker.X - 20, marker.Y - 20, 40, 40);
			Rectangle plot = h.Chart.PlotArea;
			h.Add(new AnnotationRectangle { Color = Color.Red, PlotAreaOnly = true }, plot.Left - 30, 300, 60, 20);

			Bitmap b = h.Render();
			// Painted before the chart, the red square lies under the SteelBlue at its centre and
			// shows only 10 pixels away from it.
			Assert.Equal(Color.SteelBlue.ToArgb(), Host.Argb(b, marker.X, marker.Y));
			Assert.Equal(Color.Red.ToArgb(), Host.Argb(b, marker.X + 10, marker.Y + 10));
			// The square spans plot.Left - 30 to plot.Left + 30. Its half left of the plot edge is
			// clipped and stays white.
			Assert.Equal(Color.White.ToArgb(), Host.Argb(b, plot.Left - 20, 310));
			Assert.Equal(Color.Red.ToArgb(), Host.Argb(b, plot.Left + 20, 310));

			under.PaintBefore = false;
			Assert.Equal(Color.Red.ToArgb(), Host.Argb(h.Render(), marker.X, marker.Y));
		}
	}

	[Fact]
	public void TextIsRotatedWrappedAndClipped()
	{
		using (var h = new Host())
		{
			const string words = "one two three four five six";
			h.Add(new AnnotationText(words) { WordWrap = true }, 100, 100, 60, 100);
			h.Add(new AnnotationText(words) { WordWrap = false }, 300, 100, 60, 30);
			h.Add(new AnnotationText(words) { WordWrap = false, Clip = false }, 300, 200, 60, 30);
			h.Add(new AnnotationText("upwards") { Orientation = 1 }, 500, 100, 30, 120);

			Bitmap b = h.Render();
			// Wrapped in a 60 wide box, the words go onto further lines, so the band 28..44 pixels
			// below the top holds text.
			Assert.True(Host.Dark(b, new Rectangle(102, 128, 56, 16)) > 20);
			// Unwrapped, the single line fills only the top of the 30 high box, which leaves
			// 116..128 empty.
			Assert.Equal(0, Host.Dark(b, new Rectangle(302, 116, 56, 12)));
			// Clipping cuts the line at the box's right edge, 360, so nothing reaches x 362 or
			// beyond.
			Assert.Equal(0, Host.Dark(b, new Rectangle(362, 102, 40, 26)));
			Assert.True(Host.Dark(b, new Rectangle(362, 200, 60, 30)) > 20);
			// Orientation 1 makes the text run up the tall, narrow box, so its letters land in
			// both bands, 170..190 and 195..215.
			Assert.True(Host.Dark(b, new Rectangle(502, 170, 26, 20)) > 10);
			Assert.True(Host.Dark(b, new Rectangle(502, 195, 26, 20)) > 10);

			// Painted for a device of half the screen's resolution, a note on the chart's font
			// has that font again afterwards.
			var note = h.Add(new AnnotationText("Note"), 100, 300, 60, 30);
			// This calls PaintAfter directly through IPaintX onto a 10 by 10 bitmap, with 48 for
			// both resolution arguments. A null Font afterwards means no scaled font was left on
			// the note.
			using (Graphics g = Graphics.FromImage(new Bitmap(10, 10)))
				((IPaintX)h.Ann).PaintAfter(new GraphicsEx(g), h.Chart.ClientRectangle, false, 48, 48);
			Assert.Null(note.Font);
		}
	}

	[Fact]
	public void ShapesAndPolygonsAreDrawnWithTheMouse()
	{
		using (var h = new Host())
		{
			int created = 0;
			h.Ann.ObjectCreated += (s, e) => created++;
			h.Ann.NewObjectType = typeof(AnnotationArrow);
			// With NewObjectType set, the drag creates an arrow whose bounds run from the press to
			// the release. The type is then cleared, so one drag makes one object.
			h.Drag(100, 100, 180, 160);
			Assert.Equal(Rectangle.FromLTRB(100, 100, 180, 160), h.List[0].ObjectBounds);
			Assert.Null(h.Ann.NewObjectType);

			h.Ann.NewObjectType = typeof(AnnotationPolygon);
			h.Click(300, 300);
			h.Click(400, 300);
			h.Click(350, 400);
			// Each of the three clicks adds a vertex. The double click on the last vertex ends the
			// polygon without adding a fourth.
			h.Down(350, 400, clicks: 2);
			h.Up(350, 400);
			var polygon = Assert.IsType<AnnotationPolygon>(h.List[1]);
			Assert.Equal(new[] { new Point(300, 300), new Point(400, 300), new Point(350, 400) }, polygon.Vertices.Cast<Point>());
			// One ObjectCreated for the arrow and one for the polygon; the single vertices raise
			// none.
			Assert.Equal(2, created);
			Assert.Null(h.Ann.NewObjectType);
		}
	}

	[Fact]
	public void ClicksSelectAddAndClearAndTheCursorFollows()
	{
		using (var h = new Host())
		{
			int changed = 0;
			h.Ann.SelectionChanged += (s, e) => changed++;
			var a = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 40, 40);
			var b = h.Add(new AnnotationRectangle { Color = Color.Blue }, 200, 100, 40, 40);

			// Over the inside of an unselected square the cursor is SizeAll. Once the square is
			// selected, its right edge at 140 gives SizeWE.
			h.Move(120, 120);
			Assert.Equal(Cursors.SizeAll, h.Chart.Cursor);
			h.Click(120, 120);
			h.Click(220, 120, shift: true);
			Assert.Equal(new[] { a, b }, h.Ann.SelectionList.Cast<AnnotationObject>());
			h.Move(140, 120);
			Assert.Equal(Cursors.SizeWE, h.Chart.Cursor);
			h.Click(120, 120, shift: true);
			Assert.Equal(new[] { b }, h.Ann.SelectionList.Cast<AnnotationObject>());
			h.Click(400, 300);
			Assert.Empty(h.Ann.SelectionList);
			Assert.Equal(Cursors.Arrow, h.Chart.Cursor);
			// Four changes: select a, add b, remove a, then clear on the empty spot.
			Assert.Equal(4, changed);

			h.Ann.NewObjectType = typeof(AnnotationCircle);
			h.Move(400, 300);
			Assert.Equal(Cursors.Cross, h.Chart.Cursor);
		}
	}

	[Fact]
	public void InsertDeleteAndEscapeKeys()
	{
		using (var h = new Host())
		{
			int deleted = 0;
			h.Ann.SelectionDeleted += (s, e) => deleted++;
			h.Ann.NewObjectType = typeof(AnnotationRectangle);
			// The screen cursor is put over chart point 300, 200 before Insert. The test then
			// checks only the 50 by 50 size and that the new object is selected.
			Cursor.Position = h.Chart.PointToScreen(new Point(300, 200));
			h.Key(Keys.Insert);
			var inserted = Assert.IsType<AnnotationRectangle>(h.List[0]);
			Assert.Equal(new Size(50, 50), inserted.ObjectBounds.Size);
			Assert.Same(inserted, h.Ann.SelectionList[0]);

			h.Key(Keys.Delete);
			Assert.Empty(h.List);
			Assert.Equal(1, deleted);

			var r = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 40, 40);
			h.Move(120, 120);
			h.Down(120, 120);
			h.Move(160, 170, MouseButtons.Left);
			// Escape while the button is still down cancels the drag, so after the release the
			// square is back at its starting bounds.
			h.Key(Keys.Escape);
			h.Up(160, 170);
			Assert.Equal(new Rectangle(100, 100, 40, 40), r.ObjectBounds);
		}
	}

	[Fact]
	public void TextIsEditedInPlace()
	{
		using (var h = new Host())
		{
			var text = h.Add(new AnnotationText("Old"), 100, 100, 120, 40);
			// A click inside the text activates it and parents its edit box to the chart. A click
			// on empty chart then ends editing and keeps the box's text.
			h.Click(130, 115);
			Assert.True(text.Active);
			Assert.Same(h.Chart, text.editBox.Parent);
			text.editBox.Text = "New text";
			h.Click(400, 300);
			Assert.False(text.Active);
			Assert.Equal("New text", text.Text);
		}
	}

	[Fact]
	public void LinksAreFollowedWithEditingOff()
	{
		using (var h = new Host())
		{
			var r = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 40, 40);
			r.Link.Url = "http://example.org/a";
			h.Ann.EnableUI = false;
			// Console.Out is swapped for a StringWriter to capture what following the link writes.
			// It is restored in finally, so a failed assertion still puts it back.
			TextWriter console = Console.Out;
			var output = new StringWriter();
			Console.SetOut(output);
			try
			{
				// Moving over the link shows the hand; only the click follows it.
				h.Move(120, 120);
				Assert.Equal(Cursors.Hand, h.Chart.Cursor);
				// The click at 300, 300 misses the square. The expected output holds exactly one
				// line, from the click on the square.
				h.Click(300, 300);
				h.Down(120, 120);
				h.Up(120, 120);
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Equal("Hyperlink: http://example.org/a" + Environment.NewLine, output.ToString());
		}
	}

	[Fact]
	public void AnchoredObjectsFollowTheChartsEdges()
	{
		using (var h = new Host())
		{
			var right = h.Add(new AnnotationRectangle { Anchor = AnchorStyles.Right }, 600, 100, 40, 40);
			var both = h.Add(new AnnotationRectangle { Anchor = AnchorStyles.Left | AnchorStyles.Right }, 100, 100, 200, 40);
			var none = h.Add(new AnnotationRectangle { Anchor = AnchorStyles.None }, 300, 300, 40, 40);
			var inPlot = h.Add(new AnnotationRectangle { PlotAreaOnly = true }, 100, 200, 40, 40);
			var outside = h.Add(new AnnotationRectangle(), 200, 200, 40, 40);
			h.Render();
			// The assertions imply the chart grows 100 wide and 60 high. The right-anchored square
			// moves 100, the left-and-right one widens from 200 to 300, and the unanchored one
			// moves half the growth, 50 and 30.
			h.Form.ClientSize = new Size(900, 560);
			Application.DoEvents();
			h.Render();
			Assert.Equal(700, right.Left);
			Assert.Equal(new Rectangle(100, 100, 300, 40), both.ObjectBounds);
			Assert.Equal(new Point(350, 330), none.ObjectBounds.Location);

			int plotTop = h.Chart.PlotArea.Top;
			// Hiding the toolbar changes the plot area's top. The plot-area-only object moves by
			// the same amount; the ordinary one stays at 200.
			h.Ann.ToolBar.Visible = false;
			Application.DoEvents();
			h.Render();
			Assert.Equal(200 + h.Chart.PlotArea.Top - plotTop, inPlot.Top);
			Assert.Equal(200, outside.Top);
		}
	}

	[Fact]
	public void AttachedObjectsKeepTheirPlaceInData()
	{
		using (var h = new Host())
		{
			var point = h.Add(new AnnotationRectangle(), 0, 0, 40, 20);
			// With two numbers, Attach pins the object's centre on that data point. With four, it
			// stretches the object between two data corners, as the later ObjectBounds check
			// shows.
			point.Attach(5, 50);
			var elastic = h.Add(new AnnotationRectangle(), 0, 0, 10, 10);
			elastic.Attach(2, 80, 4, 60);
			h.Ann.NewObjectType = typeof(AnnotationCircle);
			h.Drag(100, 300, 140, 340);
			var drawn = h.List[2];
			// An object drawn with the mouse starts attached at a point, so its centre leaves 120,
			// 320 when the chart is resized.
			Assert.Equal(AttachMode.Point, drawn.AttachedPosition);
			h.Render();
			Assert.Equal(h.Pixel(5, 50), new Point(point.Left + 20, point.Top + 10));

			h.Form.ClientSize = new Size(1000, 600);
			Application.DoEvents();
			h.Render();
			Assert.Equal(h.Pixel(5, 50), new Point(point.Left + 20, point.Top + 10));
			Assert.Equal(Rectangle.FromLTRB(h.Pixel(2, 80).X, h.Pixel(2, 80).Y, h.Pixel(4, 60).X, h.Pixel(4, 60).Y), elastic.ObjectBounds);
			Assert.NotEqual(new Point(120, 320), new Point(drawn.Left + 20, drawn.Top + 20));

			h.Click(drawn.Left + 20, drawn.Top + 20);
			// The commands run by id on the selection the click just made. The first leaves the
			// object unattached; the second makes it elastic.
			h.Ann.Commands.Execute(h.Ann.Commands[0x6517], -1);
			Assert.Equal(AttachMode.None, drawn.AttachedPosition);
			h.Ann.Commands.Execute(h.Ann.Commands[0x6519], -1);
			Assert.Equal(AttachMode.Elastic, drawn.AttachedPosition);
		}
	}

	[Fact]
	public void TheChartsMenuTogglesTheToolbar()
	{
		using (var h = new Host())
		{
			// A right click on empty chart opens the chart's menu. While one collection is linked,
			// it holds only the toolbar toggle.
			h.Click(400, 300, MouseButtons.Right);
			var toggle = (ToolStripMenuItem)h.Chart.Commands.ShownMenu.Items.Cast<ToolStripItem>().Single();
			Assert.Equal("Annotation Toolbar", toggle.Text);
			Assert.True(toggle.Checked);
			toggle.PerformClick();
			Assert.False(h.Ann.ToolBar.Visible);
			h.Click(400, 300, MouseButtons.Right);
			h.Chart.Commands.ShownMenu.Items[0].PerformClick();
			Assert.True(h.Ann.ToolBar.Visible);
		}
	}

	[Fact]
	public void LinkingOwnsEarlierObjectsAndUnlinkingTakesTheBarAway()
	{
		using (var h = new Host())
		{
			var second = new Annotations { EnableUI = true };
			var r = new AnnotationRectangle();
			second.List.Add(r);
			Assert.Null(r.Container);
			// Setting Chart links the second collection: its objects take the chart as container,
			// its toolbar joins the chart's controls, and the menu gains a second item. Setting
			// Chart to null undoes all three.
			second.Chart = h.Chart;
			Assert.Same(h.Chart, r.Container);
			Assert.Contains(second.ToolBar, h.Chart.Controls.Cast<Control>());
			h.Click(400, 300, MouseButtons.Right);
			Assert.Equal(2, h.Chart.Commands.ShownMenu.Items.Count);

			second.Chart = null;
			Assert.Null(r.Container);
			Assert.DoesNotContain(second.ToolBar, h.Chart.Controls.Cast<Control>());
			h.Click(400, 300, MouseButtons.Right);
			Assert.Single(h.Chart.Commands.ShownMenu.Items);
		}
	}

	[Fact]
	public void ObjectsAnswerTheChartAsUIObjects()
	{
		using (var h = new Host())
		{
			h.Add(new AnnotationRectangle(), 100, 100, 40, 40);
			var linked = h.Add(new AnnotationRectangle(), 200, 100, 40, 40);
			linked.Link.Url = "http://example.org/b";
			h.Render();
			IExtensionX extension = h.Ann;
			// The string is the list index, so "1" answers the second rectangle, which also gives
			// that index as its name.
			IUIObject ui = extension.GetUIObjectFromString(new[] { "1" });
			Assert.Same(linked, ui);
			Assert.Equal("1", ui.GetString(UIString.Name));
			Assert.Same(linked.Link, ui.GetValue(UIValue.Link));
			Assert.Same(h.Ann, ui.GetValue(UIValue.Parent));
			Assert.Equal("Annotation", extension.ExtensionInfo.Name);
		}
	}
}
