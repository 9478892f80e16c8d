/*
 * Builds an annotation toolbar and its command collection, and keeps them in step with the
 * annotations' list and selection. The constructor calls CreateToolBar, and InitCommands there
 * hooks OnCommand and the owner-draw and measure handlers. OnCommand first asks DispatchCommand
 * whether built-in handling should run, then acts on the list or its selection.
 * UpdateCommandStates sets enabled, checked and selected states from the Enable levels of the
 * selected objects. AttachToContainer and DetachFromContainer add and remove the bar and the
 * toggle command; the container must be attached before colour swatches are drawn or the context
 * menu is shown.
 */
namespace DravoTec.WinForms.Annotation
{
    using DravoTec.WinForms;
    using DravoTec.WinForms.Internal;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Windows.Forms;
    using ToolBar = DravoTec.WinForms.ToolBar;

    internal class AnnotationToolBarController
    {
        /// <summary>
        /// Bar shown in the container; SerializeLayout may replace it with a loaded instance.
        /// </summary>
        private ToolBar toolBar;
        /// <summary>
        /// Backs the toolbar items and the context menu; the ids used with it are AnnCommandID
        /// values.
        /// </summary>
        private CommandCollection commands;
        private Annotations annotations;
        /// <summary>
        /// Set by AttachToContainer and cleared by DetachFromContainer; supplies palette colours,
        /// the command collection and the menu window.
        /// </summary>
        private IContainerX container;
        /// <summary>
        /// Id reserved in the container's collection by AddToggleCommand; zero means no toggle
        /// command is registered, and AttachToContainer only syncs the check mark when it is
        /// non-zero.
        /// </summary>
        private int toggleCommandId;
        /// <summary>
        /// Object type per tool button: OnCommand indexes it by nID2 and UpdateCommandStates maps
        /// index i to command Selector + i.
        /// </summary>
        private Type[] objectTypes;

        /// <summary>
        /// toggleCommandId stays zero until AddToggleCommand runs.
        /// </summary>
        public AnnotationToolBarController(Annotations annotations)
        {
            this.annotations = annotations;
            this.CreateToolBar();
            this.toggleCommandId = 0;
        }

        /// <summary>
        /// Checks the clipboard only while EnableUI is on; any exception from clipboard access is
        /// swallowed and counts as no data.
        /// </summary>
        private bool CanPaste()
        {
            bool present = false;
            try
            {
                if (this.annotations.EnableUI)
                {
                    present = Clipboard.GetDataObject().GetDataPresent(typeof(AnnotationClipboardData));
                }
            }
            catch
            {
            }
            // Paste is enabled or disabled as a side effect, even when the UI is off, so Copy
            // calls this method only to refresh that state.
            this.commands[(int) AnnCommandID.Paste].Enabled = present;
            return present;
        }

        /// <summary>
        /// Owner-draws one border width or style item; a negative SubIndex means no item, so
        /// nothing is drawn.
        /// </summary>
        internal void DrawBorderSample(DrawItemCmdEventArgs e, AnnCommandID id)
        {
            if (e.SubIndex < 0)
            {
                return;
            }
            Rectangle bounds = e.Bounds;
            // In the combo edit area the sample is clipped to a square of the bounds' height.
            if ((e.State & DrawItemState.ComboBoxEdit) != 0)
            {
                bounds.Width = bounds.Height;
            }
            // For width, item n gets a pen n + 1 pixels wide, so item 0 draws a 1-pixel line;
            // styles use a 2-pixel pen whose DashStyle is SubIndex, so item order follows the
            // DashStyle enum.
            Pen pen = (id == AnnCommandID.BorderWidth) ? new Pen(Color.Black, e.SubIndex + 1) : new Pen(Color.Black, 2f);
            if (id != AnnCommandID.BorderWidth)
            {
                pen.DashStyle = (DashStyle) e.SubIndex;
            }
            // Vertical midpoint: bounds with Y 10 and Bottom 26 give y 18, and the line is inset 2
            // pixels at each end.
            int y = (bounds.Y + bounds.Bottom) / 2;
            e.Graphics.DrawLine(pen, bounds.X + 2, y, bounds.Right - 2, y);
            pen.Dispose();
        }

        /// <summary>
        /// A null sender skips DispatchCommand and runs the built-in action directly; otherwise a
        /// false result from DispatchCommand ends handling.
        /// </summary>
        private void OnCommand(object sender, CommandsEventArgs e)
        {
            if ((sender != null) && !this.DispatchCommand(e))
            {
                return;
            }
            switch ((AnnCommandID) e.nID)
            {
                case AnnCommandID.FirstCommand:
                    // nID2 selects the drawing tool; 0 gives a null type.
                    this.annotations.List.AnnotationType = this.objectTypes[e.nID2];
                    return;

                case AnnCommandID.FillColor:
                case AnnCommandID.BorderColor:
                    if (e.nNotify == CommandEventNotify.Execute)
                    {
                        // The second argument is true only for FillColor, which separates the fill
                        // colour from the border colour.
                        this.annotations.List.SetPaletteColor(e.nID2, e.nID == (int) AnnCommandID.FillColor);
                    }
                    return;

                case AnnCommandID.Cut:
                    // Copies first, so the deleted objects are still on the clipboard.
                    this.annotations.List.CopyToClipboard();
                    this.annotations.List.DeleteSelected();
                    this.annotations.OnSelectionDeleted();
                    this.UpdateCommandStates();
                    return;

                case AnnCommandID.Copy:
                    this.annotations.List.CopyToClipboard();
                    this.UpdateCommandStates();
                    // Refreshes the Paste command now that the clipboard holds annotation data.
                    this.CanPaste();
                    return;

                case AnnCommandID.Paste:
                    // The clipboard is checked again, since it may have changed since the Paste
                    // button was enabled.
                    if (this.CanPaste())
                    {
                        this.annotations.List.PasteFromClipboard();
                        this.annotations.OnSelectionChanged();
                        this.UpdateCommandStates();
                    }
                    return;

                case AnnCommandID.BringToFront:
                    this.annotations.List.BringSelectionToFront();
                    return;

                case AnnCommandID.SendToBack:
                    this.annotations.List.SendSelectionToBack();
                    return;

                case AnnCommandID.Group:
                    this.annotations.List.GroupSelected();
                    this.annotations.OnSelectionChanged();
                    this.UpdateCommandStates();
                    return;

                case AnnCommandID.Ungroup:
                    this.annotations.List.UngroupSelected();
                    this.annotations.OnSelectionChanged();
                    this.UpdateCommandStates();
                    return;

                case AnnCommandID.FlipVertical:
                    // InvalidateSelection is called before and after the flip, so the area covered
                    // both before and after the change is repainted; the rotate cases follow the
                    // same order.
                    this.annotations.List.InvalidateSelection(true);
                    this.annotations.List.Selection.FlipAll(false, -1);
                    this.annotations.List.InvalidateSelection(false);
                    return;

                case AnnCommandID.FlipHorizontal:
                    this.annotations.List.InvalidateSelection(true);
                    this.annotations.List.Selection.FlipAll(true, -1);
                    this.annotations.List.InvalidateSelection(false);
                    return;

                case AnnCommandID.RotateRight:
                    this.annotations.List.InvalidateSelection(true);
                    this.annotations.List.Selection.RotateAll(true, Point.Empty);
                    this.annotations.List.InvalidateSelection(false);
                    return;

                case AnnCommandID.RotateLeft:
                    this.annotations.List.InvalidateSelection(true);
                    this.annotations.List.Selection.RotateAll(false, Point.Empty);
                    this.annotations.List.InvalidateSelection(false);
                    return;

                case AnnCommandID.Detach:
                    // The sub-item index is taken as the AttachMode value itself.
                    this.annotations.List.Selection.SetAttachMode((AttachMode) e.nID2);
                    return;

                case AnnCommandID.Lock:
                    {
                        // When Lock is checked, Move is cleared and only Modify kept;
                        // UpdateCommandStates reads a missing Move as locked. Otherwise both
                        // levels are set again.
                        LevelKind enable = this.commands[(int) AnnCommandID.Lock].Checked ? LevelKind.Modify : (LevelKind.Move | LevelKind.Modify);
                        this.annotations.List.Selection.SetAttribute(StdAttr.Enable, 0, enable);
                        this.UpdateCommandStates();
                        return;
                    }

                case AnnCommandID.Delete:
                    this.annotations.List.DeleteSelected();
                    this.annotations.OnSelectionDeleted();
                    this.UpdateCommandStates();
                    return;

                case AnnCommandID.BorderWidth:
                    if (e.nNotify == CommandEventNotify.Execute)
                    {
                        // Sub-items are zero-based, so item 2 sets a border width of 3;
                        // UpdateCommandStates maps back with Width - 1.
                        this.annotations.List.Selection.SetAttribute(StdAttr.BorderWidth, 0, e.nID2 + 1);
                        this.annotations.List.InvalidateSelection(true);
                    }
                    else if (e.nNotify == CommandEventNotify.GetSize)
                    {
                        e.size = new Size(5, 1);
                    }
                    return;

                case AnnCommandID.BorderStyle:
                    if (e.nNotify == CommandEventNotify.Execute)
                    {
                        // The sub-item index is cast straight to DashStyle, matching the drawn
                        // samples.
                        this.annotations.List.Selection.SetAttribute(StdAttr.BorderStyle, 0, (DashStyle) e.nID2);
                        this.annotations.List.InvalidateSelection(true);
                    }
                    else if (e.nNotify == CommandEventNotify.GetSize)
                    {
                        e.size = new Size(5, 1);
                    }
                    return;

                case AnnCommandID.ChangeFont:
                    try
                    {
                        // Casts the first selected object; an empty selection or a non-text object
                        // throws, and the empty catch turns that into no action.
                        AnnotationText text = (AnnotationText) this.annotations.List.Selection[0];
                        FontDialog dialog = new FontDialog();
                        dialog.ShowColor = true;
                        // The dialog opens with the object's current colour and font, and both are
                        // written back only on OK.
                        dialog.Color = text.TextColor;
                        dialog.Font = text.Font;
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            text.Font = dialog.Font;
                            text.TextColor = dialog.Color;
                            text.Refresh();
                        }
                    }
                    catch
                    {
                    }
                    return;

                case AnnCommandID.LoadPicture:
                    try
                    {
                        // As with ChangeFont, a selection that is not a picture throws and is
                        // silently ignored.
                        AnnotationPicture picture = (AnnotationPicture) this.annotations.List.Selection[0];
                        OpenFileDialog fileDialog = new OpenFileDialog();
                        fileDialog.Filter = this.annotations.GetString("PictureFilter");
                        if (fileDialog.ShowDialog() == DialogResult.OK)
                        {
                            // Refreshed before and after loading, so the old and the new picture
                            // areas are both repainted.
                            picture.Refresh();
                            Stream stream = fileDialog.OpenFile();
                            picture.LoadFromStream(stream);
                            // In Original mode the object is resized to fit the loaded image.
                            if (picture.Mode == AnnImageMode.Original)
                            {
                                picture.SizeToFit();
                            }
                            picture.Refresh();
                        }
                    }
                    catch
                    {
                    }
                    return;
            }
        }

        /// <summary>
        /// Widens the border width and style drop-down items to 90 pixels; other ids keep their
        /// measured width.
        /// </summary>
        internal void OnMeasureCommandItem(object sender, MeasureItemCmdEventArgs e)
        {
            switch (((AnnCommandID) e.Index))
            {
                case AnnCommandID.BorderWidth:
                case AnnCommandID.BorderStyle:
                    e.ItemWidth = 90;
                    return;
            }
        }

        /// <summary>
        /// Draws a palette swatch; a negative SubIndex falls back to palette entry 0.
        /// </summary>
        internal void DrawColorSwatch(DrawItemCmdEventArgs e, AnnCommandID id)
        {
            Rectangle bounds = e.Bounds;
            int subIndex = e.SubIndex;
            Color[] paletteColors = this.container.GetPaletteColors();
            Color color = paletteColors[(subIndex >= 0) ? subIndex : 0];
            // The swatch is a square of the bounds' height before the two layouts below adjust it.
            bounds.Width = bounds.Height;
            if ((e.State & DrawItemState.ComboBoxEdit) == 0)
            {
                // In the drop-down list the square is inset by 3 pixels on each side.
                bounds.Inflate(-3, -3);
            }
            else
            {
                // In the edit area it becomes a 5-pixel strip along the bottom: bounds 0,0,20,20
                // become X 2, Y 15, width 16, height 5.
                bounds.X += 2;
                bounds.Y = bounds.Bottom - 5;
                bounds.Width -= 4;
                bounds.Height = 5;
            }
            Brush brush = new SolidBrush(color);
            e.Graphics.FillRectangle(brush, bounds);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds);
            brush.Dispose();
        }

        /// <summary>
        /// Routes owner-draw requests for the colour and border commands; other ids are not drawn
        /// here.
        /// </summary>
        internal void OnDrawCommandItem(object sender, DrawItemCmdEventArgs e)
        {
            switch (((AnnCommandID) e.Index))
            {
                case AnnCommandID.FillColor:
                case AnnCommandID.BorderColor:
                    this.DrawColorSwatch(e, (AnnCommandID) e.Index);
                    return;

                case AnnCommandID.BorderWidth:
                case AnnCommandID.BorderStyle:
                    this.DrawBorderSample(e, (AnnCommandID) e.Index);
                    return;
            }
        }

        /// <summary>
        /// Adds a checkbox command for showing the toolbar to another collection and lists it under
        /// the command with id 0x7326.
        /// </summary>
        internal void AddToggleCommand(CommandCollection collection)
        {
            ICommandCollection commandCollection = collection;
            this.toggleCommandId = commandCollection.ReserveCommands(1);
            Command item = new Command(this.toggleCommandId);
            collection.Add(item);
            item.Text = this.annotations.GetString("Toolbar");
            item.Style = CommandStyles.CheckBox;
            item.ImageIndex = -1;
            // The check mark starts in step with the bar's visibility.
            item.Checked = this.toolBar.Visible;
            collection[0x7326].SubCommands.Add(this.toggleCommandId);
            // DetachFromContainer removes the entry and the handler through the container's
            // Commands, so the collection passed here should be that one.
            commandCollection.CommandEvent += new CommandEventHandler(this.OnToggleCommand);
        }

        /// <summary>
        /// The handler sits on a shared collection, so it reacts only to Execute of its own id and
        /// flips visibility.
        /// </summary>
        internal void OnToggleCommand(object sender, CommandsEventArgs e)
        {
            if (e.nNotify != CommandEventNotify.Execute)
            {
                return;
            }
            if (e.nID == this.toggleCommandId)
            {
                this.toolBar.Visible = !this.toolBar.Visible;
            }
        }

        /// <summary>
        /// Adds the bar to the container, syncs the toggle check mark if one is registered, then
        /// refreshes all command states.
        /// </summary>
        internal void AttachToContainer(IContainerX container)
        {
            if (((ICommandCollection) this.commands).DelayedInit(true))
            {
                ((IDockableBar) this.toolBar).BarEvent(BarEvent.ChildFocus, null);
            }
            this.container = container;
            this.container.AddBar(this.toolBar, false);
            if (this.toggleCommandId != 0)
            {
                container.Commands[this.toggleCommandId].Checked = this.toolBar.Visible;
            }
            this.UpdateCommandStates();
        }

        /// <summary>
        /// Returns whether built-in handling should run; non-Execute notifications such as GetSize
        /// always pass through.
        /// </summary>
        private bool DispatchCommand(CommandsEventArgs e)
        {
            if (e.nNotify != CommandEventNotify.Execute)
            {
                return true;
            }
            int nID = e.nID;
            // A positive sub-item index is added to the id: nID 100 with nID2 3 is reported as
            // 103, while nID2 0 keeps 100.
            if (e.nID2 > 0)
            {
                nID += e.nID2;
            }
            AnnotationCommandEventArgs args = new AnnotationCommandEventArgs(nID);
            // Ids below FirstCommand go only to OnUserCommand and never reach the built-in switch.
            if (e.nID < (int) AnnCommandID.FirstCommand)
            {
                this.annotations.OnUserCommand(args);
                return false;
            }
            this.annotations.OnInternalCommand(args);
            // Built-in handling goes ahead unless the internal command handler set args.Handled.
            return !args.Handled;
        }

        /// <summary>
        /// Recomputes every command state from the current tool and selection; the Enable levels of
        /// all selected objects are combined with AND.
        /// </summary>
        internal void UpdateCommandStates()
        {
            // objectTypes[0] is null, so a null current type checks the first button, Selector.
            int typeIndex = ((IList) this.objectTypes).IndexOf(this.annotations.List.AnnotationType);
            if (typeIndex >= 0)
            {
                this.commands[(int) AnnCommandID.Selector + typeIndex].Checked = true;
            }
            LevelKind enable = LevelKind.Move | LevelKind.Modify;
            bool hasSelection = this.annotations.List.HasSelection();
            if (hasSelection)
            {
                foreach (AnnotationObject obj in this.annotations.List.Selection)
                {
                    LevelKind objectEnable = (LevelKind) obj.GetAttribute(StdAttr.Enable, 0);
                    // Example: one object with Move and Modify and another with only Modify leave
                    // Modify, and Lock shows checked below.
                    enable &= objectEnable;
                    // A selected object without Modify disables all selection-dependent commands.
                    if ((objectEnable & LevelKind.Modify) == 0)
                    {
                        hasSelection = false;
                    }
                }
            }
            // Two id ranges are toggled by selection alone; the per-object commands get further
            // checks below for a single selection.
            for (int i = (int) AnnCommandID.BringToFront; i <= (int) AnnCommandID.AttachElastic; i++)
            {
                this.commands[i].Enabled = hasSelection;
            }
            for (int i = (int) AnnCommandID.Delete; i <= (int) AnnCommandID.LoadPicture; i++)
            {
                this.commands[i].Enabled = hasSelection;
            }
            this.commands[(int) AnnCommandID.Delete].Enabled = hasSelection;
            this.commands[(int) AnnCommandID.Cut].Enabled = hasSelection;
            this.commands[(int) AnnCommandID.Copy].Enabled = hasSelection;
            // With nothing selected enable stays Move and Modify, so colour commands remain usable
            // for new objects.
            bool colorsEnabled = (enable & LevelKind.Modify) != 0;
            this.commands[(int) AnnCommandID.FillColor].Enabled = colorsEnabled;
            this.commands[(int) AnnCommandID.BorderColor].Enabled = colorsEnabled;
            bool multipleSelected = this.annotations.List.HasMultipleSelected();
            // With several objects selected the palette selections are left as they are.
            if (!hasSelection || !multipleSelected)
            {
                Color fillColor;
                Color borderColor;
                if (hasSelection)
                {
                    AnnotationObject first = this.annotations.List.Selection[0];
                    fillColor = first.Color;
                    borderColor = first.Border.Color;
                }
                else
                {
                    fillColor = this.annotations.List.FillColor;
                    borderColor = this.annotations.List.BorderColor;
                }
                // Before AttachToContainer there is no palette to match against.
                if (this.container != null)
                {
                    Color[] paletteColors = this.container.GetPaletteColors();
                    int index = Array.IndexOf(paletteColors, fillColor);
                    // A colour missing from the palette leaves the previous selected index in
                    // place.
                    if (index >= 0)
                    {
                        this.commands[(int) AnnCommandID.FillColor].SubCommands.SelectedIndex = index;
                    }
                    index = Array.IndexOf(paletteColors, borderColor);
                    if (index >= 0)
                    {
                        this.commands[(int) AnnCommandID.BorderColor].SubCommands.SelectedIndex = index;
                    }
                }
            }
            // Without a usable selection the group, lock and per-object states keep their old
            // values and no change notification is sent.
            if (!hasSelection)
            {
                return;
            }
            // Ungroup is enabled, and Group checked, from CanEditSingleSelection.
            bool groupSelected = this.annotations.List.CanEditSingleSelection();
            this.commands[(int) AnnCommandID.Group].Enabled = multipleSelected;
            this.commands[(int) AnnCommandID.Ungroup].Enabled = groupSelected;
            this.commands[(int) AnnCommandID.Group].Checked = groupSelected;
            this.commands[(int) AnnCommandID.Lock].Checked = (enable & LevelKind.Move) == 0;
            if (!multipleSelected)
            {
                AnnotationObject selected = this.annotations.List.Selection[0];
                int attachedPosition = (int) selected.AttachedPosition;
                // Attach positions map one-to-one onto consecutive command ids starting at Detach.
                this.commands[(int) AnnCommandID.Detach + attachedPosition].Checked = true;
                // Inverse of the BorderWidth handler's nID2 + 1.
                this.commands[(int) AnnCommandID.BorderWidth].SubCommands.SelectedIndex = selected.Border.Width - 1;
                this.commands[(int) AnnCommandID.BorderStyle].SubCommands.SelectedIndex = (int) selected.Border.Style;
                this.commands[(int) AnnCommandID.ChangeFont].Enabled = selected is AnnotationText;
                this.commands[(int) AnnCommandID.LoadPicture].Enabled = selected is AnnotationPicture;
            }
            ((ICommandCollection) this.commands).OnCommandChange(null, -1, -1, -1, -1);
        }

        /// <summary>
        /// Detaches before disposing, so the bar and toggle entry leave the container while the
        /// commands are still live.
        /// </summary>
        internal void Shutdown()
        {
            this.DetachFromContainer();
            if (this.commands != null)
            {
                this.commands.Dispose();
            }
        }

        /// <summary>
        /// Undoes AttachToContainer and AddToggleCommand; with no container attached it does
        /// nothing.
        /// </summary>
        internal void DetachFromContainer()
        {
            if (this.container == null)
            {
                return;
            }
            CommandCollection containerCommands = this.container.Commands;
            ICommandCollection commandCollection = containerCommands;
            // Dirty tracking is suppressed while the entry and bar are removed, then restored to
            // its previous value rather than forced off.
            bool ignoreDirty = commandCollection.IgnoreDirty;
            commandCollection.IgnoreDirty = true;
            Command parent = containerCommands[0x7326];
            int index = parent.SubCommands.IndexOf(this.toggleCommandId);
            if (index >= 0)
            {
                parent.SubCommands.RemoveAt(index);
            }
            this.container.RemoveBar(this.toolBar);
            commandCollection.IgnoreDirty = ignoreDirty;
            this.container = null;
            commandCollection.CommandEvent -= new CommandEventHandler(this.OnToggleCommand);
            // Reset so a later AttachToContainer does not touch a removed command.
            this.toggleCommandId = 0;
        }

        /// <summary>
        /// Can run more than once, from CreateToolBar and from SerializeLayout, on the same or a
        /// new collection.
        /// </summary>
        private void InitCommands()
        {
            ICommandCollection commandCollection = this.commands;
            // A collection set up again keeps one subscription of each handler.
            commandCollection.CommandEvent -= new CommandEventHandler(this.OnCommand);
            commandCollection.CommandEvent += new CommandEventHandler(this.OnCommand);
            // Commands come from the "Commands" resource set for the FirstCommand to LastCommand
            // range; the link host is null unless the container is attached and implements
            // ILinkHost.
            commandCollection.Init(this.annotations.LoadResourceSet("Commands", null), 0x10, (int) AnnCommandID.FirstCommand, (int) AnnCommandID.LastCommand, (int) AnnCommandID.Reserved, this.container as ILinkHost);
            commandCollection.DrawItem -= new DrawItemCmdEventHandler(this.OnDrawCommandItem);
            commandCollection.DrawItem += new DrawItemCmdEventHandler(this.OnDrawCommandItem);
            commandCollection.MeasureItem -= new MeasureItemCmdEventHandler(this.OnMeasureCommandItem);
            commandCollection.MeasureItem += new MeasureItemCmdEventHandler(this.OnMeasureCommandItem);
            commandCollection.Interactive = false;
        }

        /// <summary>
        /// States are refreshed first so the menu reflects the current selection; the container
        /// must be attached, since its window hosts the menu.
        /// </summary>
        internal void ShowContextMenu(Point point, ExecutionPhase phase)
        {
            this.UpdateCommandStates();
            ((ICommandCollection) this.commands).ShowCommandMenu(null, 0x1C, this.container.Window, point, null, CommandMenuFlags.None, null);
        }

        /// <summary>
        /// The collection is built and initialised before the bar, because the bar takes it before
        /// its items are set.
        /// </summary>
        private void CreateToolBar()
        {
            this.commands = new CommandCollection();
            this.InitCommands();
            this.toolBar = new ToolBar();
            ((IToolBar) this.toolBar).Commands = this.commands;
            this.InitToolBarItems();
            // The bar starts hidden; showing it later turns on EnableUI through
            // OnToolBarVisibleChanged.
            this.toolBar.Visible = false;
            this.toolBar.VisibleChanged += new EventHandler(this.OnToolBarVisibleChanged);
            // Nine entries follow the first nine toolbar ids in order; entry 0 stays null for the
            // Selector tool.
            this.objectTypes = new Type[9];
            this.objectTypes[1] = typeof(AnnotationRectangle);
            this.objectTypes[2] = typeof(AnnotationCircle);
            this.objectTypes[3] = typeof(AnnotationArrow);
            this.objectTypes[4] = typeof(AnnotationArc);
            this.objectTypes[5] = typeof(AnnotationPicture);
            this.objectTypes[6] = typeof(AnnotationText);
            this.objectTypes[7] = typeof(AnnotationBalloon);
            this.objectTypes[8] = typeof(AnnotationPolygon);
        }

        /// <summary>
        /// Lays out the bar's buttons; each -1 sits between groups of related commands.
        /// </summary>
        private void InitToolBarItems()
        {
            int[] items = new int[] { 
                (int) AnnCommandID.Selector, (int) AnnCommandID.NewRectangle, (int) AnnCommandID.NewCircle, (int) AnnCommandID.NewArrow,
                (int) AnnCommandID.NewArc, (int) AnnCommandID.NewPicture, (int) AnnCommandID.NewText, (int) AnnCommandID.NewBalloon,
                (int) AnnCommandID.NewPolygon, -1, (int) AnnCommandID.FillColor, (int) AnnCommandID.BorderColor, -1,
                (int) AnnCommandID.Copy, (int) AnnCommandID.Paste, -1, (int) AnnCommandID.BringToFront, (int) AnnCommandID.SendToBack, -1,
                (int) AnnCommandID.Group, (int) AnnCommandID.Ungroup, -1, (int) AnnCommandID.FlipVertical, (int) AnnCommandID.FlipHorizontal,
                (int) AnnCommandID.RotateRight, (int) AnnCommandID.RotateLeft
             };
            ((IToolBar) this.toolBar).Init(items);
        }

        internal CommandCollection GetCommands()
        {
            return this.commands;
        }

        internal ToolBar GetToolBar()
        {
            return this.toolBar;
        }

        /// <summary>
        /// Showing the bar turns the annotations' UI on; hiding it leaves EnableUI unchanged.
        /// </summary>
        private void OnToolBarVisibleChanged(object sender, EventArgs e)
        {
            if (this.toolBar.Visible)
            {
                this.annotations.EnableUI = true;
            }
        }

        /// <summary>
        /// Saves or loads the bar through persist, which returns the instance to keep; on save, or
        /// when loading yields no bar, nothing else changes.
        /// </summary>
        internal void SerializeLayout(bool save, IPersistBase persist)
        {
            this.toolBar = 
                (ToolBar)persist.Serialize("ToolBar", this.toolBar, null, 0);
            if (save || (this.toolBar == null))
            {
                return;
            }
            // A loaded bar without items adopts its own command collection and gets the standard
            // items rebuilt.
            if (!((IToolBar) this.toolBar).HasItems)
            {
                CommandCollection previous = this.commands;
                this.commands = this.toolBar.Commands;
                if (this.commands != null)
                {
                    // InitCommands is skipped only when bit value 1 of persist.Flags is set and
                    // the collection is unchanged.
                    if ((((int) persist.Flags) & 1) == 0 || previous != this.commands)
                    {
                        this.InitCommands();
                    }
                }
                this.InitToolBarItems();
            }
            // The loaded bar is a different object from the one CreateToolBar subscribed, so the
            // handler is attached again.
            this.toolBar.VisibleChanged += new EventHandler(this.OnToolBarVisibleChanged);
        }
    }
}
