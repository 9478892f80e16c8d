/*
 * Round-trips each kind of annotation through the example's file and a memory stream, and tests
 * copy, cut and paste through the system clipboard. The first test fills one Host, whose disposal
 * saves the file on close. A second Host then opens the same file, and the test compares every
 * object's properties in list order. The group is formed from the last two squares, so it comes
 * last and its members no longer appear on their own.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms.Annotation;
using Xunit;

// Saving and loading through the chart, and the clipboard.
public class PersistenceTests
{
	[Fact]
	public void TheExampleSavesItsFileOnCloseAndLoadsItAtStart()
	{
		// GetTempFileName creates the file, so it is deleted at once and the first Host starts
		// with no file to load. The finally block removes the saved file.
		string file = Path.GetTempFileName();
		File.Delete(file);
		try
		{
			var image = new Bitmap(8, 6);
			image.SetPixel(2, 3, Color.Red);
			using (var h = new Host(file))
			{
				var rect = h.Add(new AnnotationRectangle { Color = Color.Red }, 10, 20, 30, 40);
				rect.Border.Color = Color.Green;
				rect.Border.Width = 3;
				rect.Border.Style = DashStyle.Dot;
				rect.Link.Url = "http://example.org/r";
				h.Add(new AnnotationCircle { Anchor = AnchorStyles.Right, PlotAreaOnly = true }, 50, 60, 70, 80);
				var arrow = h.Add(new AnnotationArrow { StartCap = new AdjustableArrowCap(3, 4, false) }, 90, 100, -20, 30);
				arrow.Attach(5, 50);
				h.Add(new AnnotationArc { AllowMove = false }, 110, 120, 40, 50);
				h.Add(new AnnotationPicture(image) { Mode = AnnImageMode.Tile }, 130, 140, 50, 60);
				h.Add(new AnnotationText("Saved") { TextColor = Color.Blue, Font = new Font(FontFamily.GenericSerif, 14, FontStyle.Bold), Orientation = 1, WordWrap = false }, 150, 160, 70, 80);
				h.Add(new AnnotationBalloon { Text = "Hi", TailCorner = BalloonTailCorner.BottomLeft, UseArrow = true, ArrowX = 5, ArrowY = 6, PaintBefore = true }, 170, 180, 90, 100);
				h.List.Add(new AnnotationPolygon(new[] { new Point(1, 2), new Point(30, 4), new Point(5, 60) }) { Closed = false });
				var path = new GraphicsPath();
				path.AddEllipse(0, 0, 20, 10);
				h.List.Add(new AnnotationPath(path));
				var a = h.Add(new AnnotationRectangle { Color = Color.Yellow }, 300, 300, 20, 20);
				var b = h.Add(new AnnotationCircle { Color = Color.Blue }, 340, 300, 20, 20);
				// Both squares are selected through UpdateSelection, so Group joins just those
				// two.
				h.List.UpdateSelection(a, true, false);
				h.List.UpdateSelection(b, true, false);
				h.Button("Group");
				h.Ann.DefaultFillColor = Color.Orange;
			}

			using (var h = new Host(file))
			{
				AnnotationObject[] o = h.List.Cast<AnnotationObject>().ToArray();
				Assert.Equal(new[] { typeof(AnnotationRectangle), typeof(AnnotationCircle), typeof(AnnotationArrow), typeof(AnnotationArc),
					typeof(AnnotationPicture), typeof(AnnotationText), typeof(AnnotationBalloon), typeof(AnnotationPolygon), typeof(AnnotationPath),
					typeof(AnnotationGroup) }, o.Select(x => x.GetType()));
				Assert.Equal(new Rectangle(10, 20, 30, 40), o[0].ObjectBounds);
				Assert.Equal(Color.Red, o[0].Color);
				Assert.Equal(new object[] { Color.Green, 3, DashStyle.Dot }, new object[] { o[0].Border.Color, o[0].Border.Width, o[0].Border.Style });
				Assert.Equal("http://example.org/r", o[0].Link.Url);
				// The circle had no colour set, so Transparent comes back. It had no link either,
				// so LinkValue is null.
				Assert.Equal(Color.Transparent, o[1].Color);
				Assert.Null(o[1].LinkValue);
				Assert.True(o[1].PlotAreaOnly);
				Assert.Equal(AnchorStyles.Right, o[1].Anchor);
				var arrow = (AnnotationArrow)o[2];
				Assert.Equal(AttachMode.Point, arrow.AttachedPosition);
				Assert.Equal(new[] { 5.0, 50.0 }, arrow.AttachInfo);
				Assert.Equal(new[] { 3f, 4f }, new[] { arrow.StartCap.Width, arrow.StartCap.Height });
				Assert.False(arrow.StartCap.Filled);
				Assert.NotNull(arrow.EndCap);
				Assert.False(o[3].AllowMove);
				var picture = (AnnotationPicture)o[4];
				Assert.Equal(AnnImageMode.Tile, picture.Mode);
				Assert.Equal(new Size(8, 6), picture.Picture.Size);
				Assert.Equal(Color.Red.ToArgb(), ((Bitmap)picture.Picture).GetPixel(2, 3).ToArgb());
				var text = (AnnotationText)o[5];
				Assert.Equal(new object[] { "Saved", Color.Blue, 1, false }, new object[] { text.Text, text.TextColor, text.Orientation, text.WordWrap });
				Assert.Equal(new object[] { 14f, FontStyle.Bold }, new object[] { text.Font.Size, text.Font.Style });
				Assert.Equal(new Rectangle(150, 160, 70, 80), text.ObjectBounds);
				var balloon = (AnnotationBalloon)o[6];
				Assert.Equal(new object[] { "Hi", BalloonTailCorner.BottomLeft, true, 5, 6, true },
					new object[] { balloon.Text, balloon.TailCorner, balloon.UseArrow, balloon.ArrowX, balloon.ArrowY, balloon.PaintBefore });
				var polygon = (AnnotationPolygon)o[7];
				Assert.False(polygon.Closed);
				Assert.Equal(new[] { new Point(1, 2), new Point(30, 4), new Point(5, 60) }, polygon.Vertices.Cast<Point>());
				Assert.Equal(new Rectangle(0, 0, 20, 10), o[8].ObjectBounds);
				var group = (AnnotationGroup)o[9];
				Assert.Equal(new[] { typeof(AnnotationRectangle), typeof(AnnotationCircle) }, group.selectedObjects.Cast<object>().Select(x => x.GetType()));
				Assert.Same(h.Ann, ((AnnotationObject)group.selectedObjects[1]).Owner);
				// Member x ranges 300..320 and 340..360 give the group 300, 300, 60, 20. Loaded
				// members also get the collection as their Owner.
				Assert.Equal(new Rectangle(300, 300, 60, 20), group.ObjectBounds);
				Assert.Equal(Color.Orange, h.Ann.DefaultFillColor);
				Assert.True(h.Ann.EnableUI);
				Assert.True(h.Ann.ToolBar.Visible);
				Assert.Equal(Color.Yellow.ToArgb(), Host.Argb(h.Render(), 310, 310));

				// Loaded into a bar with no items, the commands are set up again and run once.
				h.Ann.ToolBar.Items.Clear();
				using (var stream = new MemoryStream())
				{
					h.Chart.Save(stream);
					stream.Position = 0;
					h.Chart.Load(stream);
				}
				h.Click(25, 40);
				h.Button("Flip Vertical");
				// The click at 25, 40 selects the first rectangle, 10..40 by 20..60. The flip
				// swaps left and right, so FromLTRB(40, 20, 10, 60) means X 40 with width -30.
				Assert.Equal(Rectangle.FromLTRB(40, 20, 10, 60), h.List[0].ObjectBounds);
			}
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void CopyCutAndPasteGoThroughTheClipboard()
	{
		using (var h = new Host())
		{
			int deleted = 0;
			h.Ann.SelectionDeleted += (s, e) => deleted++;
			var r = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 40, 40);
			h.Click(120, 120);
			h.Key(Keys.Control | Keys.C);
			h.Key(Keys.Control | Keys.V);
			var copy = Assert.IsType<AnnotationRectangle>(h.List[1]);
			// A paste lands 10 pixels right and down of what was copied, so 100, 100 becomes 110,
			// 110. The pasted copy becomes the only selection.
			Assert.Equal(new Rectangle(110, 110, 40, 40), copy.ObjectBounds);
			Assert.Equal(Color.Red, copy.Color);
			Assert.Equal(new[] { copy }, h.Ann.SelectionList.Cast<AnnotationObject>());

			h.Key(Keys.Control | Keys.X);
			Assert.Equal(new[] { r }, h.List.Cast<AnnotationObject>());
			Assert.Equal(1, deleted);
			h.Button("Paste");
			// The cut put the copy at 110, 110 on the clipboard, so this paste lands at 120, 120.
			Assert.Equal(new Rectangle(120, 120, 40, 40), h.List[1].ObjectBounds);

			h.Click(140, 140, MouseButtons.Right);
			// Right-clicking the pasted square opens the annotations' own menu. Its first item
			// deletes the square and raises SelectionDeleted.
			h.Ann.Commands.ShownMenu.Items[0].PerformClick();
			Assert.Single(h.List);
			Assert.Equal(2, deleted);

			Clipboard.SetText("plain text");
			h.Button("Paste");
			Assert.Single(h.List);
			// With only text on the clipboard, paste adds nothing and command 0x650D stays
			// disabled until a Copy puts an annotation back.
			Assert.False(h.Ann.Commands[0x650D].Enabled);
			h.Click(120, 120);
			h.Button("Copy");
			Assert.True(h.Ann.Commands[0x650D].Enabled);
		}
	}
}
