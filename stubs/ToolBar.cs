// Stand-in for the chart host (a commercial control that no registry serves): the toolbar it docks
// for an extension, built from the extension's commands.
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public class ToolBar : ToolStrip, IToolBar, IDockableBar, IPersistable
	{
		public ToolBar()
		{
			// Buttons wrap to further rows rather than overflow.
			LayoutStyle = ToolStripLayoutStyle.Flow;
		}

		public CommandCollection Commands { get; set; }

		bool visible = true;

		/// <summary>The bar's own visibility, whether or not its chart is on screen yet.</summary>
		public new bool Visible
		{
			get { return visible; }
			set { visible = value; base.Visible = value; }
		}

		void IToolBar.Init(int[] ids)
		{
			Items.Clear();
			foreach (int id in ids)
				Items.Add(Commands.CreateItem(id, false));
		}

		bool IToolBar.HasItems
		{
			get { return Items.Count > 0; }
		}

		void IDockableBar.BarEvent(BarEvent barEvent, object data)
		{
			// The stand-in's bars have no docking state to react to.
		}

		void IPersistable.Serialize(bool saving, IPersistBase pers)
		{
			bool visible = Visible;
			pers.Serialize("Visible", ref visible, false);
			if (!saving)
				Visible = visible;
		}
	}
}
