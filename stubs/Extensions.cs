// Stand-in for the chart host (a commercial control that no registry serves): the interfaces it
// hands to its extensions, written from what the annotation extension calls.
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public enum AttachOperation { Resize, Paint }

	public enum HitType { Annotation }

	public enum UIValue { Link, Parent }

	public enum UIString { Name }

	public interface IContainerX
	{
		/// <summary>Resize turns the pixel (x, y) into data; Paint turns the data back into pixels.</summary>
		bool SolveAttach(AttachOperation op, ref int x, ref int y, ref double dataX, ref double dataY);
		object Window { get; }
		Rectangle PlotArea { get; }
		Graphics CreateGraphics();
		void Invalidate(Rectangle rc);
		Color[] GetPaletteColors();
		Font DefaultFont();
		void AddBar(ToolBar bar, bool visible);
		void RemoveBar(ToolBar bar);
		CommandCollection Commands { get; }
		void NavigateToHyperlink(ILink link, bool newWindow);
		IPersistBase CreateBinaryWriter(Stream stream);
		IPersistBase CreateBinaryReader(Stream stream);
	}

	public class ExtensionInfo
	{
		public string Name;
		public int Version;
	}

	public interface IExtensionX
	{
		bool Attach(IContainerX parent);
		ExtensionInfo ExtensionInfo { get; }
		bool InitializeCommands(CommandCollection commands);
		IUIObject GetUIObjectFromString(string[] args);
	}

	public interface IPaintX
	{
		bool PaintBackground(IGraphicsEx g, Rectangle clientRect, bool fast, int seriesDataNum, int seriesTotal);
		bool PaintBefore(IGraphicsEx g, Rectangle clientRect, bool fast, int seriesDataNum, int seriesTotal);
		bool PaintAfter(IGraphicsEx g, Rectangle clientRect, bool fast, int seriesDataNum, int seriesTotal);
		bool PaintRecalc(IGraphicsEx g, Rectangle clientRect, bool fast);
	}

	public interface IMouseX
	{
		bool MouseDown(MouseEventArgs e);
		bool MouseUp(MouseEventArgs e);
		bool MouseMove(MouseEventArgs e);
	}

	public interface IKeyboardX
	{
		bool KeyDown(KeyEventArgs e);
		bool KeyUp(KeyEventArgs e);
		bool SetFocus(bool on);
	}

	public interface IHitTestElement
	{
		HitType HitType { get; }
		object ContextData { get; }
	}

	public interface IUIObject : IHitTestElement
	{
		object GetValue(UIValue value);
		int GetCommandMenu();
		string GetString(UIString type);
		bool MouseTrack(int x, int y);
		void OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled);
	}

	public interface ILinkHost
	{
	}

	public interface ILink
	{
		bool IsEmpty { get; }
	}

	/// <summary>A hyperlink of a chart element: the URL the user sets, or a post-back to the element.</summary>
	public class Link : ILink, IPersistable
	{
		public string Url;
		public bool PostBack;

		/// <summary>The stand-in's links follow no owner or host: the chart raises its event for them.</summary>
		public void Init(object owner, ILinkHost host)
		{
		}

		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(Url); }
		}

		void IPersistable.Serialize(bool saving, IPersistBase pers)
		{
			pers.Serialize("Url", ref Url);
			pers.Serialize("PostBack", ref PostBack, false);
		}
	}
}
