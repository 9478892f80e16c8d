// Stand-in for the chart host (a commercial control that no registry serves): a plain chart that
// loads extensions, paints them around its own plot, hands them mouse and keyboard input, and saves
// and loads them. It shows a linear X range of 0 to 10 and Y range of 0 to 100 on its plot area.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	[Designer(typeof(ChartDesigner))]
	public class Chart : Control, IContainerX, ILinkHost
	{
		const double MinX = 0, MaxX = 10, MinY = 0, MaxY = 100;
		internal const int ChartMenu = 0x7326;
		static readonly double[] Values = { 20, 45, 30, 70, 55, 85, 60, 40, 75, 90, 65 };
		static readonly Color[] Palette = {
			Color.Transparent, Color.Black, Color.White, Color.Gray, Color.Red, Color.Orange, Color.Yellow, Color.Green,
			Color.Cyan, Color.Blue, Color.Purple, Color.Magenta, Color.Brown, Color.Pink, Color.LightGreen, Color.LightBlue };

		readonly CommandCollection commands = new CommandCollection();

		public Chart()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Selectable, true);
			BackColor = Color.White;
			Extensions = new ExtensionCollection(this);
			Command menu = new Command(ChartMenu);
			menu.Text = "Chart";
			commands.Add(menu);
		}

		public ExtensionCollection Extensions { get; private set; }

		public CommandCollection Commands
		{
			get { return commands; }
		}

		/// <summary>Raised when a hyperlink of an element is followed.</summary>
		public event LinkClickedEventHandler HyperlinkClick;

		public object Window
		{
			get { return this; }
		}

		public Rectangle PlotArea
		{
			get
			{
				// Margins around the plot, below the bars docked at the top.
				int top = 0;
				foreach (Control bar in Controls)
					if (bar.Visible && bar.Dock == DockStyle.Top)
						top = Math.Max(top, bar.Bottom);
				Rectangle r = Rectangle.FromLTRB(50, top + 20, ClientSize.Width - 20, ClientSize.Height - 30);
				return r.Width > 0 && r.Height > 0 ? r : Rectangle.Empty;
			}
		}

		public bool SolveAttach(AttachOperation op, ref int x, ref int y, ref double dataX, ref double dataY)
		{
			Rectangle plot = PlotArea;
			if (plot.IsEmpty)
				return false;
			if (op == AttachOperation.Resize)
			{
				dataX = MinX + (x - plot.Left) * (MaxX - MinX) / plot.Width;
				dataY = MinY + (plot.Bottom - y) * (MaxY - MinY) / plot.Height;
			}
			else
			{
				x = plot.Left + (int)Math.Round((dataX - MinX) * plot.Width / (MaxX - MinX));
				y = plot.Bottom - (int)Math.Round((dataY - MinY) * plot.Height / (MaxY - MinY));
			}
			return true;
		}

		public Color[] GetPaletteColors()
		{
			return Palette;
		}

		Font IContainerX.DefaultFont()
		{
			return Font;
		}

		public void AddBar(ToolBar bar, bool visible)
		{
			bar.Dock = DockStyle.Top;
			// Shown or hidden, the bar moves the plot: all of the chart is drawn again.
			bar.VisibleChanged += delegate { Invalidate(); };
			Controls.Add(bar);
		}

		public void RemoveBar(ToolBar bar)
		{
			Controls.Remove(bar);
		}

		public void NavigateToHyperlink(ILink link, bool newWindow)
		{
			if (HyperlinkClick != null)
				HyperlinkClick(this, new LinkClickedEventArgs(((Link)link).Url));
		}

		public IPersistBase CreateBinaryWriter(Stream stream)
		{
			return new BinaryPersister(stream, true, 0);
		}

		public IPersistBase CreateBinaryReader(Stream stream)
		{
			return new BinaryPersister(stream, false, 0);
		}

		/// <summary>Saves every extension that persists itself, with its objects (FileContents 512).</summary>
		public void Save(Stream stream)
		{
			Serialize(new BinaryPersister(stream, true, 512), true);
		}

		public void Load(Stream stream)
		{
			Serialize(new BinaryPersister(stream, false, 512), false);
			Invalidate();
		}

		void Serialize(IPersistBase pers, bool saving)
		{
			foreach (IExtensionX extension in Extensions)
			{
				IPersistable persistable = extension as IPersistable;
				if (persistable != null)
					persistable.Serialize(saving, pers);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			GraphicsEx gx = new GraphicsEx(e.Graphics);
			Dispatch<IPaintX>(p => p.PaintBefore(gx, ClientRectangle, false, 0, 0));
			DrawPlot(e.Graphics);
			Dispatch<IPaintX>(p => p.PaintAfter(gx, ClientRectangle, false, 0, 0));
		}

		void DrawPlot(Graphics g)
		{
			Rectangle plot = PlotArea;
			if (plot.IsEmpty)
				return;
			g.DrawRectangle(Pens.Gray, plot);
			Point[] points = new Point[Values.Length];
			for (int i = 0; i < points.Length; i++)
			{
				int x = 0, y = 0;
				double dataX = i * (MaxX - MinX) / (Values.Length - 1), dataY = Values[i];
				SolveAttach(AttachOperation.Paint, ref x, ref y, ref dataX, ref dataY);
				points[i] = new Point(x, y);
				g.FillRectangle(Brushes.SteelBlue, x - 2, y - 2, 5, 5);
			}
			g.DrawLines(Pens.SteelBlue, points);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			Dispatch<IMouseX>(m => m.MouseDown(e));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Dispatch<IMouseX>(m => m.MouseMove(e));
		}

		/// <summary>A right click that no extension takes shows the chart's own menu.</summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!Dispatch<IMouseX>(m => m.MouseUp(e)) && e.Button == MouseButtons.Right)
				commands.ShowMenu(commands[ChartMenu].SubCommands.Ids, this, e.Location);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			e.Handled = Dispatch<IKeyboardX>(k => k.KeyDown(e));
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			e.Handled = Dispatch<IKeyboardX>(k => k.KeyUp(e));
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Dispatch<IKeyboardX>(k => k.SetFocus(true));
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Dispatch<IKeyboardX>(k => k.SetFocus(false));
		}

		/// <summary>Offers a call to each extension of that kind until one takes it.</summary>
		bool Dispatch<T>(Func<T, bool> call) where T : class
		{
			foreach (IExtensionX extension in Extensions)
			{
				T target = extension as T;
				if (target != null && call(target))
					return true;
			}
			return false;
		}
	}

	public class ExtensionCollection : IEnumerable
	{
		readonly Chart chart;
		readonly List<IExtensionX> items = new List<IExtensionX>();

		internal ExtensionCollection(Chart chart)
		{
			this.chart = chart;
		}

		public void Add(IExtensionX extension)
		{
			items.Add(extension);
			extension.Attach(chart);
			extension.InitializeCommands(chart.Commands);
			chart.Invalidate();
		}

		public void Remove(IExtensionX extension)
		{
			if (items.Remove(extension))
			{
				extension.Attach(null);
				chart.Invalidate();
			}
		}

		public IEnumerator GetEnumerator()
		{
			return items.ToArray().GetEnumerator();
		}
	}
}
