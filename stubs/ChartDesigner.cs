// Stand-in for the chart host (a commercial control that no registry serves): its designer, which
// the annotation extension's designer calls by reflection after linking or unlinking a chart.
using System.Windows.Forms.Design;

namespace DravoTec.WinForms.Internal
{
	public class ChartDesigner : ControlDesigner
	{
		/// <summary>The real designer rebuilds its smart-tag actions here; the stand-in has none.</summary>
		public void RefreshActionList()
		{
		}
	}
}
