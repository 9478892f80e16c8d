// Stand-in for the chart host (a commercial control that no registry serves): its commands, the
// toolbar and the context menus built from them, written from what the annotation extension calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace DravoTec.WinForms.Internal
{
	public enum CommandEventNotify { Execute, GetSize }

	[Flags]
	public enum CommandStyles { None = 0, CheckBox = 1 }

	public enum CommandMenuFlags { None }

	public enum BarEvent { ChildFocus }

	/// <summary>nID is the command, nID2 the item of a group or drop-down; GetSize asks for size.</summary>
	public class CommandsEventArgs : EventArgs
	{
		public int nID;
		public int nID2;
		public CommandEventNotify nNotify;
		public Size size;
	}

	public delegate void CommandEventHandler(object sender, CommandsEventArgs e);

	public class DrawItemCmdEventArgs : EventArgs
	{
		public int Index;
		public int SubIndex;
		public Rectangle Bounds;
		public DrawItemState State;
		public Graphics Graphics;
	}

	public delegate void DrawItemCmdEventHandler(object sender, DrawItemCmdEventArgs e);

	public class MeasureItemCmdEventArgs : EventArgs
	{
		public int Index;
		public int ItemWidth;
	}

	public delegate void MeasureItemCmdEventHandler(object sender, MeasureItemCmdEventArgs e);

	public interface ICommandCollection
	{
		int ReserveCommands(int count);
		event CommandEventHandler CommandEvent;
		event DrawItemCmdEventHandler DrawItem;
		event MeasureItemCmdEventHandler MeasureItem;
		bool DelayedInit(bool init);
		void Init(ResourceSet resources, int imageSize, int firstId, int lastId, int reservedId, ILinkHost host);
		bool Interactive { get; set; }
		bool IgnoreDirty { get; set; }
		void OnCommandChange(object sender, int id, int id2, int first, int last);
		void ShowCommandMenu(object sender, int menuId, object window, Point point, object parent, CommandMenuFlags flags, object data);
	}

	public interface IToolBar
	{
		CommandCollection Commands { set; }
		void Init(int[] ids);
		bool HasItems { get; }
	}

	public interface IDockableBar
	{
		void BarEvent(BarEvent barEvent, object data);
	}

	public class Command
	{
		internal readonly int ID;
		internal CommandCollection Owner;
		internal readonly List<ToolStripItem> Views = new List<ToolStripItem>();
		// From the resource: the group the command reports under, its drop-down cells and sub-menu.
		internal int Group;
		internal int Items;
		internal int[] Subs;
		string text;
		bool enabled = true;
		bool isChecked;

		public Command(int id)
		{
			ID = id;
			SubCommands = new SubCommandCollection(this);
		}

		public CommandStyles Style;
		public int ImageIndex;
		public SubCommandCollection SubCommands { get; private set; }

		public string Text
		{
			get { return text; }
			set { text = value; Update(); }
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; Update(); }
		}

		/// <summary>Checking one command of a group unchecks the others.</summary>
		public bool Checked
		{
			get { return isChecked; }
			set
			{
				isChecked = value;
				if (value && Group != 0 && Owner != null)
					foreach (Command other in Owner.All)
						if (other != this && other.Group == Group && other.isChecked)
						{
							other.isChecked = false;
							other.Update();
						}
				Update();
			}
		}

		internal void Update()
		{
			foreach (ToolStripItem view in Views)
			{
				view.Text = text;
				view.Enabled = enabled;
				ToolStripButton button = view as ToolStripButton;
				if (button != null)
					button.Checked = isChecked;
				view.Invalidate();
			}
		}
	}

	public class SubCommandCollection
	{
		readonly Command owner;
		readonly List<int> ids = new List<int>();
		int selectedIndex = -1;

		internal SubCommandCollection(Command owner)
		{
			this.owner = owner;
		}

		internal IEnumerable<int> Ids { get { return ids; } }
		public void Add(int id) { ids.Add(id); }
		public int IndexOf(int id) { return ids.IndexOf(id); }
		public void RemoveAt(int index) { ids.RemoveAt(index); }

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set { selectedIndex = value; owner.Update(); }
		}
	}

	/// <summary>
	/// Commands by id. Init reads them from a resource set of plain strings: "XXXX" (hex id) is the
	/// text, "XXXX.Style" CheckBox, "XXXX.Group" the id the command reports under with its offset as
	/// nID2, "XXXX.Items" the cells of its drop-down, "XXXX.Sub" the ids of its sub-menu, and "MenuN"
	/// (hex) the ids of menu N, "-" a separator.
	/// </summary>
	public class CommandCollection : ICommandCollection, IDisposable
	{
		readonly Dictionary<int, Command> commands = new Dictionary<int, Command>();
		ResourceSet resources;
		int nextReserved = 0x8000;
		internal ContextMenuStrip ShownMenu;

		public event CommandEventHandler CommandEvent;
		public event DrawItemCmdEventHandler DrawItem;
		public event MeasureItemCmdEventHandler MeasureItem;
		public bool Interactive { get; set; }
		public bool IgnoreDirty { get; set; }

		public Command this[int id]
		{
			get { Command c; commands.TryGetValue(id, out c); return c; }
		}

		internal IEnumerable<Command> All { get { return commands.Values; } }

		public void Add(Command command)
		{
			command.Owner = this;
			commands[command.ID] = command;
		}

		public int ReserveCommands(int count)
		{
			int id = nextReserved;
			nextReserved += count;
			return id;
		}

		public bool DelayedInit(bool init)
		{
			// Init builds everything at once, so nothing is left for later.
			return false;
		}

		public void Init(ResourceSet resources, int imageSize, int firstId, int lastId, int reservedId, ILinkHost host)
		{
			this.resources = resources;
			for (int id = firstId; id < lastId; id++)
			{
				string key = id.ToString("X4");
				string text = resources.GetString(key);
				if (text == null)
					continue;
				Command command = new Command(id);
				command.Text = text;
				if (resources.GetString(key + ".Style") == "CheckBox")
					command.Style = CommandStyles.CheckBox;
				string group = resources.GetString(key + ".Group");
				command.Group = group == null ? 0 : int.Parse(group, NumberStyles.HexNumber);
				command.Items = int.Parse(resources.GetString(key + ".Items") ?? "0");
				command.Subs = ParseIds(resources.GetString(key + ".Sub"));
				Add(command);
			}
		}

		public void OnCommandChange(object sender, int id, int id2, int first, int last)
		{
			foreach (Command command in commands.Values)
				command.Update();
		}

		public void ShowCommandMenu(object sender, int menuId, object window, Point point, object parent, CommandMenuFlags flags, object data)
		{
			ShowMenu(ParseIds(resources.GetString("Menu" + menuId.ToString("X"))), (Control)window, point);
		}

		internal void ShowMenu(IEnumerable<int> ids, Control window, Point point)
		{
			if (ShownMenu != null)
				ShownMenu.Dispose();
			ShownMenu = new ContextMenuStrip();
			foreach (int id in ids)
				ShownMenu.Items.Add(CreateItem(id, true));
			if (ShownMenu.Items.Count > 0)
				ShownMenu.Show(window, point);
		}

		/// <summary>A toolbar button or menu item for a command; -1 makes a separator.</summary>
		internal ToolStripItem CreateItem(int id, bool inMenu)
		{
			if (id < 0)
				return new ToolStripSeparator();
			Command command = this[id];
			if (!inMenu && command.Items == 0)
			{
				ToolStripButton button = new ToolStripButton(command.Text);
				button.Click += delegate { Execute(command, -1); };
				command.Views.Add(button);
				command.Update();
				return button;
			}
			ToolStripDropDownItem item = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem(command.Text) : new PaletteButton(this, command);
			item.Enabled = command.Enabled;
			if (inMenu)
				((ToolStripMenuItem)item).Checked = command.Checked;
			if (command.Subs != null)
				foreach (int sub in command.Subs)
					item.DropDownItems.Add(CreateItem(sub, true));
			else if (command.Items > 0)
				for (int i = 0, count = ItemCount(command); i < count; i++)
					item.DropDownItems.Add(new CellItem(this, command, i));
			else
				item.Click += delegate { Execute(command, -1); };
			if (!inMenu)
				command.Views.Add(item);
			return item;
		}

		int ItemCount(Command command)
		{
			CommandsEventArgs e = new CommandsEventArgs();
			e.nID = command.ID;
			e.nNotify = CommandEventNotify.GetSize;
			Raise(e);
			return e.size.IsEmpty ? command.Items : e.size.Width * e.size.Height;
		}

		/// <summary>
		/// Runs a command as a click does: a check box flips first, a group member checks itself and
		/// reports as its group, a drop-down cell becomes the selected one.
		/// </summary>
		internal void Execute(Command command, int cell)
		{
			CommandsEventArgs e = new CommandsEventArgs();
			e.nID = command.ID;
			e.nNotify = CommandEventNotify.Execute;
			if ((command.Style & CommandStyles.CheckBox) != 0)
				command.Checked = !command.Checked;
			if (command.Group != 0)
			{
				command.Checked = true;
				e.nID = command.Group;
				e.nID2 = command.ID - command.Group;
			}
			if (cell >= 0)
			{
				command.SubCommands.SelectedIndex = cell;
				e.nID2 = cell;
			}
			Raise(e);
		}

		void Raise(CommandsEventArgs e)
		{
			if (CommandEvent != null)
				CommandEvent(this, e);
		}

		/// <summary>Has the owner draw cell subIndex of a command in an item of that size.</summary>
		internal void Draw(Command command, int subIndex, DrawItemState state, Size size, Graphics graphics)
		{
			DrawItemCmdEventArgs e = new DrawItemCmdEventArgs();
			e.Index = command.ID;
			e.SubIndex = subIndex;
			e.Bounds = new Rectangle(Point.Empty, size);
			e.State = state;
			e.Graphics = graphics;
			if (DrawItem != null)
				DrawItem(this, e);
		}

		internal int Measure(Command command, int width)
		{
			MeasureItemCmdEventArgs e = new MeasureItemCmdEventArgs();
			e.Index = command.ID;
			e.ItemWidth = width;
			if (MeasureItem != null)
				MeasureItem(this, e);
			return e.ItemWidth;
		}

		static int[] ParseIds(string list)
		{
			if (list == null)
				return null;
			string[] parts = list.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			return Array.ConvertAll(parts, p => p == "-" ? -1 : int.Parse(p, NumberStyles.HexNumber));
		}

		public void Dispose()
		{
			if (ShownMenu != null)
				ShownMenu.Dispose();
			foreach (Command command in commands.Values)
				command.Views.Clear();
		}
	}

	/// <summary>An owner-drawn cell of a drop-down, such as a palette colour or a line width.</summary>
	class CellItem : ToolStripMenuItem
	{
		readonly CommandCollection owner;
		readonly Command command;
		readonly int index;

		public CellItem(CommandCollection owner, Command command, int index)
		{
			this.owner = owner;
			this.command = command;
			this.index = index;
			AutoSize = false;
			Size = new Size(owner.Measure(command, 40), 20);
			Click += delegate { owner.Execute(command, index); };
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			owner.Draw(command, index, Selected ? DrawItemState.Selected : DrawItemState.None, Size, e.Graphics);
		}
	}

	/// <summary>A toolbar drop-down that shows its selected cell under its text.</summary>
	class PaletteButton : ToolStripDropDownButton
	{
		readonly CommandCollection owner;
		readonly Command command;

		public PaletteButton(CommandCollection owner, Command command) : base(command.Text)
		{
			this.owner = owner;
			this.command = command;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			owner.Draw(command, command.SubCommands.SelectedIndex, DrawItemState.ComboBoxEdit, Size, e.Graphics);
		}
	}
}
