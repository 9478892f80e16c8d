using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AnnotationExample;
using DravoTec.WinForms;
using DravoTec.WinForms.Annotation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example's form, shown, with mouse and key input handed to its chart as the window system
/// hands it, and its paint rendered into a bitmap.
/// </summary>
sealed class Host : IDisposable
{
	public readonly ExampleForm Form;

	public Host(string file = null)
	{
		Form = new ExampleForm(file);
		Form.Show();
		Application.DoEvents();
	}

	public Chart Chart { get { return Form.Chart; } }
	public Annotations Ann { get { return Form.Annotations; } }
	public AnnotationList List { get { return Ann.List; } }

	public T Add<T>(T annotation, int x, int y, int width, int height) where T : AnnotationObject
	{
		List.Add(annotation);
		annotation.ObjectBounds = new Rectangle(x, y, width, height);
		return annotation;
	}

	void Call(string method, object args)
	{
		typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null)
			.Invoke(Chart, new[] { args });
		Application.DoEvents();
	}

	public void Move(int x, int y, MouseButtons buttons = MouseButtons.None) { Call("OnMouseMove", new MouseEventArgs(buttons, 0, x, y, 0)); }
	public void Down(int x, int y, MouseButtons button = MouseButtons.Left, int clicks = 1) { Call("OnMouseDown", new MouseEventArgs(button, clicks, x, y, 0)); }
	public void Up(int x, int y, MouseButtons button = MouseButtons.Left) { Call("OnMouseUp", new MouseEventArgs(button, 1, x, y, 0)); }
	public void Key(Keys keys) { Call("OnKeyDown", new KeyEventArgs(keys)); }

	/// <summary>A click; with Shift held it goes the way the chart's mouse handlers take it.</summary>
	public void Click(int x, int y, MouseButtons button = MouseButtons.Left, bool shift = false)
	{
		Move(x, y);
		if (shift)
		{
			Ann.HandleLeftButtonDown(x, y, Keys.Shift);
			Ann.HandleLeftButtonUp(x, y, Keys.Shift);
			return;
		}
		Down(x, y, button);
		Up(x, y, button);
	}

	public void Drag(int x1, int y1, int x2, int y2)
	{
		Move(x1, y1);
		Down(x1, y1);
		Move((x1 + x2) / 2, (y1 + y2) / 2, MouseButtons.Left);
		Move(x2, y2, MouseButtons.Left);
		Up(x2, y2);
	}

	public Bitmap Render()
	{
		Bitmap bitmap = new Bitmap(Chart.ClientSize.Width, Chart.ClientSize.Height);
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			g.Clear(Chart.BackColor);
			Call("OnPaint", new PaintEventArgs(g, Chart.ClientRectangle));
		}
		return bitmap;
	}

	/// <summary>The toolbar button with that text, clicked.</summary>
	public void Button(string text)
	{
		Ann.ToolBar.Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();
		Application.DoEvents();
	}

	/// <summary>Cell i of the toolbar drop-down with that text, clicked.</summary>
	public void Cell(string text, int index)
	{
		var dropDown = (ToolStripDropDownItem)Ann.ToolBar.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
		dropDown.DropDownItems[index].PerformClick();
		Application.DoEvents();
	}

	public void Dispose()
	{
		Form.Close();
		Form.Dispose();
	}

	public static int Argb(Bitmap b, int x, int y) { return b.GetPixel(x, y).ToArgb(); }

	/// <summary>The dark pixels of r, such as text or a black line.</summary>
	public static int Dark(Bitmap b, Rectangle r)
	{
		int n = 0;
		for (int x = r.Left; x < r.Right; x++)
			for (int y = r.Top; y < r.Bottom; y++)
				if (b.GetPixel(x, y).GetBrightness() < 0.5f)
					n++;
		return n;
	}

	/// <summary>The pixel of a data point.</summary>
	public Point Pixel(double dataX, double dataY)
	{
		int x = 0, y = 0;
		Chart.SolveAttach(DravoTec.WinForms.Internal.AttachOperation.Paint, ref x, ref y, ref dataX, ref dataY);
		return new Point(x, y);
	}
}
