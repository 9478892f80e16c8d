/*
 * Drives an annotation extension inside a test Host through clicks, drags, toolbar buttons,
 * palette cells and context menus, then checks the objects' colours, list order, bounds and flags
 * and the command collection's enabled, checked and selected states. Each test builds its own Host
 * in a using block, adds objects at pixel rectangles, selects them by clicking inside those
 * rectangles and only then runs commands, which act on that selection. Buttons and menu items are
 * found by their text, and commands in the collection by numeric id.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DravoTec.WinForms.Annotation;
using DravoTec.WinForms.Internal;
using Xunit;

// The toolbar, the context menu, command states and command events.
public class CommandTests
{
	/// <summary>
	/// Single throws when no entry or more than one entry matches, so a missing text fails the test
	/// at once, and so does the empty text that the separators share.
	/// </summary>
	static ToolStripItem Item(ToolStrip menu, string text)
	{
		return menu.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
	}

	[Fact]
	public void PaletteColoursApplyToTheSelectionAndBecomeTheDefaults()
	{
		using (var h = new Host())
		{
			var r = h.Add(new AnnotationRectangle { Color = Color.White }, 100, 100, 40, 40);
			h.Click(120, 120);
			// The click at (120, 120) lies inside the 40 by 40 square at (100, 100), so both picks
			// go to it. With this host's palette, Fill cell 4 must give Red and Border cell 9
			// Blue, replacing the white set above.
			h.Cell("Fill", 4);
			h.Cell("Border", 9);
			Assert.Equal(Color.Red, r.Color);
			Assert.Equal(Color.Blue, r.Border.Color);

			// A circle drawn after the picks lands at index 1 of the list and must take the same
			// fill and border. The command with id 0x6509 must still show cell 4 as selected.
			h.Button("Circle");
			h.Drag(300, 300, 340, 340);
			Assert.Equal(Color.Red, h.List[1].Color);
			Assert.Equal(Color.Blue, h.List[1].Border.Color);
			Assert.Equal(4, h.Ann.Commands[0x6509].SubCommands.SelectedIndex);
		}
	}

	[Fact]
	public void OrderFlipAndRotateCommandsActOnTheSelection()
	{
		using (var h = new Host())
		{
			var a = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 60, 20);
			var b = h.Add(new AnnotationArrow(), 200, 100, 100, 50);
			// (130, 110) is inside a, which spans 100..160 by 100..120, so only a is selected.
			// Bringing it to the front moves it to the end of the list, so the list's end is the
			// front.
			h.Click(130, 110);
			h.Button("Bring to Front");
			Assert.Equal(new AnnotationObject[] { b, a }, h.List.Cast<AnnotationObject>());
			h.Button("Send to Back");
			Assert.Equal(new AnnotationObject[] { a, b }, h.List.Cast<AnnotationObject>());
			// Turning a's 60 by 20 box about its centre (130, 110) swaps the sides: left 130 - 10
			// = 120, top 110 - 30 = 80, size 20 by 60.
			h.Button("Rotate Right");
			Assert.Equal(new Rectangle(120, 80, 20, 60), new Rectangle(a.Left, a.Top, a.Width, a.Height));

			h.Click(250, 125);
			// Flip Vertical is expected to swap the x edges of the arrow's bounds (200..300
			// becomes 300..200), and Flip Horizontal then swaps the y edges (100..150 becomes
			// 150..100), so ObjectBounds keeps each flip as reversed edges.
			h.Button("Flip Vertical");
			Assert.Equal(Rectangle.FromLTRB(300, 100, 200, 150), b.ObjectBounds);
			h.Button("Flip Horizontal");
			Assert.Equal(Rectangle.FromLTRB(300, 150, 200, 100), b.ObjectBounds);
			// Sized from code, the flipped arrow grows and keeps its shown left and top edges.
			b.Width = 120;
			b.Height = 70;
			Assert.Equal(new Rectangle(200, 100, 120, 70), new Rectangle(b.Left, b.Top, b.Width, b.Height));
			// Rotating left swaps the 120 by 70 size set from code into 70 by 120.
			h.Button("Rotate Left");
			Assert.Equal(new Size(70, 120), new Size(b.Width, b.Height));
		}
	}

	[Fact]
	public void ContextMenuActsOnTheObjectRightClicked()
	{
		using (var h = new Host())
		{
			var text = h.Add(new AnnotationText("Note"), 100, 100, 80, 40);
			// x = 99 is one pixel left of the text's edge at 100, yet the menu that opens acts on
			// the text, so a right-click counts as a hit just outside the object.
			h.Click(99, 120, MouseButtons.Right);
			ContextMenuStrip menu = h.Ann.Commands.ShownMenu;
			Assert.Equal(new[] { "Cut", "Copy", "Paste", "Delete", "", "Bring to Front", "Send to Back", "", "Group", "Ungroup", "",
				"Flip Vertical", "Flip Horizontal", "Rotate Right", "Rotate Left", "", "Attach", "Lock", "", "Border Width", "Border Style", "",
				"Change Font...", "Load Picture..." }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
			// Which items are enabled follows the object's type: a text allows the font dialog but
			// not the picture one, and Group stays off while a single object is selected.
			Assert.True(Item(menu, "Change Font...").Enabled);
			Assert.False(Item(menu, "Load Picture...").Enabled);
			Assert.False(Item(menu, "Group").Enabled);

			((ToolStripMenuItem)Item(menu, "Border Width")).DropDownItems[2].PerformClick();
			((ToolStripMenuItem)Item(menu, "Border Style")).DropDownItems[1].PerformClick();
			Item(menu, "Lock").PerformClick();
			// Drop-down item 2 gave width 3, and style item 1 gave DashStyle.Dash, whose value is
			// 1. Lock cleared AllowMove.
			Assert.Equal(3, text.Border.Width);
			Assert.Equal(DashStyle.Dash, text.Border.Style);
			Assert.False(text.AllowMove);

			var picture = h.Add(new AnnotationPicture { Color = Color.Red }, 300, 100, 40, 40);
			h.Click(320, 120, MouseButtons.Right);
			menu = h.Ann.Commands.ShownMenu;
			Assert.False(Item(menu, "Change Font...").Enabled);
			Assert.True(Item(menu, "Load Picture...").Enabled);
			// Lock is shown for each object on its own: the picture was never locked and shows it
			// unchecked, though the text is locked.
			Assert.False(((ToolStripMenuItem)Item(menu, "Lock")).Checked);
			Item(menu, "Delete").PerformClick();
			Assert.DoesNotContain(picture, h.List.Cast<AnnotationObject>());
		}
	}

	[Fact]
	public void CommandStatesFollowTheSelection()
	{
		using (var h = new Host())
		{
			CommandCollection c = h.Ann.Commands;
			var a = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 40, 40);
			var b = h.Add(new AnnotationRectangle { Color = Color.Blue }, 200, 100, 40, 40);
			// Choosing a type to draw checks that type's command and unchecks the others. With
			// nothing selected, the four commands asserted below must all be disabled.
			h.Ann.NewObjectType = typeof(AnnotationCircle);
			Assert.True(c[0x6502].Checked);
			Assert.False(c[0x6500].Checked);
			h.Ann.NewObjectType = null;
			Assert.False(c[0x650B].Enabled || c[0x650C].Enabled || c[0x651B].Enabled || c[0x650E].Enabled);

			// The border is set before the click, so the states read on selection must show width
			// 4 and Dot.
			a.Border.Width = 4;
			a.Border.Style = DashStyle.Dot;
			h.Click(120, 120);
			Assert.True(c[0x650B].Enabled && c[0x650C].Enabled && c[0x651B].Enabled && c[0x650E].Enabled);
			Assert.False(c[0x6510].Enabled);
			Assert.True(c[0x6517].Checked);
			// Width 4 is expected as selected index 3, and Dot as an index equal to its own
			// DashStyle value.
			Assert.Equal(3, c[0x651D].SubCommands.SelectedIndex);
			Assert.Equal((int)DashStyle.Dot, c[0x651E].SubCommands.SelectedIndex);

			// Shift-click adds b to the selection. With two objects 0x6510 becomes enabled, while
			// 0x6511 stays off until the group exists.
			h.Click(220, 120, shift: true);
			Assert.True(c[0x6510].Enabled);
			Assert.False(c[0x6511].Enabled);
			h.Button("Group");
			Assert.True(c[0x6511].Enabled);
			Assert.True(c[0x6510].Checked);

			h.Button("Ungroup");
			h.Click(120, 120);
			// Each flag change is followed by a fresh click on a before the states are checked.
			a.AllowMove = false;
			h.Click(120, 120);
			Assert.True(c[0x651A].Checked);
			a.AllowModify = false;
			h.Click(120, 120);
			// With AllowModify off, 0x650B is disabled, and so is 0x6509, the command whose
			// sub-commands the Fill cells select.
			Assert.False(c[0x650B].Enabled || c[0x6509].Enabled);
		}
	}

	[Fact]
	public void CommandEventsComeFirstAndHandledStopsTheBuiltInAction()
	{
		using (var h = new Host())
		{
			var r = h.Add(new AnnotationRectangle { Color = Color.Red }, 100, 100, 40, 40);
			int internalId = 0, userId = 0;
			// Records every internal command but marks only 0x651B handled, so the palette pick
			// below runs normally while 0x651B is stopped.
			h.Ann.InternalCommand += (s, e) => { internalId = e.CommandId; e.Handled = e.CommandId == 0x651B; };
			h.Ann.UserCommand += (s, e) => userId = e.CommandId;
			h.Click(120, 120);
			h.Cell("Fill", 7);
			// The cell's command reaches the handler as 0x6509 + 7, the base id plus the cell
			// index.
			Assert.Equal(0x6509 + 7, internalId);
			h.Ann.Commands.Execute(h.Ann.Commands[0x651B], -1);
			Assert.Equal(0x651B, internalId);
			// The handler set Handled for this command, so r must still be the first object in the
			// list.
			Assert.Same(r, h.List[0]);

			var user = new Command(0x6400);
			h.Ann.Commands.Add(user);
			// A command added by the user raises UserCommand with its own id, and InternalCommand
			// is not raised, so internalId keeps 0x651B.
			h.Ann.Commands.Execute(user, -1);
			Assert.Equal(0x6400, userId);
			Assert.Equal(0x651B, internalId);
		}
	}
}
