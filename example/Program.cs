// The start: a form that does the chart host's part and no more. The chart is the stand-in from
// stubs/; the annotation extension is linked to it with its toolbar shown.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Annotation;

namespace AnnotationExample
{
	public class ExampleForm : Form
	{
		public readonly Chart Chart = new Chart();
		public readonly Annotations Annotations = new Annotations();
		readonly string file;

		/// <summary>Loads file with the chart when it exists; it is saved there when the window closes.</summary>
		public ExampleForm(string file)
		{
			this.file = file;
			Text = "Annotations";
			ClientSize = new Size(800, 500);
			Chart.Dock = DockStyle.Fill;
			Controls.Add(Chart);
			Chart.HyperlinkClick += (sender, e) => Console.WriteLine("Hyperlink: " + e.LinkText);

			Annotations.EnableUI = true;
			Annotations.ToolBar.Visible = true;
			Annotations.Chart = Chart;

			if (file != null && File.Exists(file))
				using (Stream stream = File.OpenRead(file))
					Chart.Load(stream);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (file != null)
				using (Stream stream = File.Create(file))
					Chart.Save(stream);
			base.OnFormClosing(e);
		}

		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new ExampleForm(args.Length > 0 ? args[0] : null));
		}
	}
}
