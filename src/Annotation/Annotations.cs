using System;
using System.ComponentModel;
using System.Globalization;
using System.Security;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Extension that allows the user to insert decorative objects on the surface of the chart.
	/// </summary>
	[ToolboxItem(false)]
	[DefaultProperty("Chart")]
	[Designer(typeof(LinkedExtensionDesigner))]
	public class Annotations : Component, IExtensionX, IPaintX, IPersistable, IMouseX, IKeyboardX, ILinkedExtension
	{
		private const int version = 0;

		private AnnotationList list;					// Annotation list
        private AnnotationToolBarController m_toolBar;
		private ResourceSet resources;					// resource for loading drawing tool box from resource
		private Chart m_chart;						// parent chart for this part
		private Bitmap m_measureBitmap;					// 1x1 bitmap used for obtaining graphics
		private Graphics m_measureGraphics;				// graphics used for measuring strings inside objects (for text objects only)

		/// <summary>
		/// Initializes a new instance of the <see cref="Annotations"/> class.
		/// </summary>
		public Annotations()
		{
            list = new AnnotationList( this );
            m_toolBar = new AnnotationToolBarController( this );
		}

		/// <summary>
		/// Releases the unmanaged resources used and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Objects are disposed before the list and the selection are cleared, so no object is
			// dropped without being disposed.
			if (disposing)
			{
				foreach (IDisposable o in list)
				{
					o.Dispose();
				}
				list.Clear();
				list.Selection.Clear();
				if (resources != null)
					resources.Dispose();
                // The toolbar is shut down and the field cleared so later calls into it fail fast
                // instead of acting on a torn-down toolbar.
                if ( m_toolBar != null )
                {
                    m_toolBar.Shutdown();
                    m_toolBar = null;
                }
				if (m_measureGraphics != null)
				{
					m_measureGraphics.Dispose();
					m_measureGraphics = null;
				}
				if (m_measureBitmap != null)
				{
					m_measureBitmap.Dispose();
					m_measureBitmap = null;
				}
				m_chart = null;
			}
			base.Dispose(disposing);
		}

    void IPersistable.Serialize(bool isWriting, IPersistBase fileMap)
    {
      int saveVersion=0, callerVersion= fileMap.FileVersion;
      // The save-version field is written or read only when bit 2 of the flags is clear; otherwise
      // saveVersion stays 0 and the list is serialized under file version 0.
      if (((int)fileMap.Flags & 2) == 0)
        fileMap.Serialize("_Build", ref saveVersion, saveVersion);
      fileMap.FileVersion = saveVersion;
      // The list itself is replaced only when bit 512 of the file contents is set; otherwise the
      // existing list is kept and only the default colors, the enabled flag and the toolbar layout
      // go through the file map.
      if ( ((int)fileMap.FileContents & 512) != 0 )
        list = (AnnotationList)fileMap.Serialize("List", list, null, (ObjFlags)580);
      // These fields are passed by ref into whichever list is current after the step above, so on
      // load they land in the newly read list.
      fileMap.Serialize("DefaultFillColor", ref list.FillColor);
      fileMap.Serialize("DefaultBorderColor", ref list.BorderColor);
      fileMap.Serialize("Enabled", ref list.UIEnabled, false);
      m_toolBar.SerializeLayout(isWriting, fileMap);
      // The caller's file version is put back before returning, so the fields serialized after
      // this extension are unaffected by the version used here.
      fileMap.FileVersion = callerVersion;
      // A list read from the file has no owner yet, so it is pointed back at this extension after
      // loading.
      if ( !isWriting )
      {
        list.Annotations = this;
      }
    }

		internal Graphics MeasureGraphics
		{
			get
			{
				// The 1x1 bitmap and its Graphics are created together on first use and kept until
				// Dispose, which releases the Graphics before the bitmap it draws on.
				if (m_measureGraphics == null)
				{
					m_measureBitmap = new Bitmap(1, 1);
					m_measureGraphics = Graphics.FromImage(m_measureBitmap);
				}
				return m_measureGraphics;
			}
		}

		/// <summary>
		/// Returns debug string.
		/// </summary>
		/// <returns>Debug string.</returns>
		internal string GetCurrentObjectIndexText()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}", list.CurrentObjectIndex);
		}

		bool IExtensionX.Attach(IContainerX parent)
		{
			if (parent != null)
			{
                m_toolBar.AttachToContainer(parent);
			}
			else
			{
                m_toolBar.DetachFromContainer();
			}
			// The chart is taken with "as", so a container that is not a Chart leaves m_chart null
			// and Container returns null.
			m_chart = parent as Chart;
            // Every object is re-owned on each attach or detach, including detach, when the parent
            // is null.
            foreach ( AnnotationObject o in list )
                o.SetOwner( this );
			// Returns true only when detaching.
			return parent == null;
		}

		ExtensionInfo IExtensionX.ExtensionInfo
		{
			get
			{
				ExtensionInfo ei = new ExtensionInfo();
				ei.Name = "Annotation";
				ei.Version = version;
				return ei;
			}
		}

		bool IExtensionX.InitializeCommands(CommandCollection privateColl)
		{
			if (m_chart != null)
			{
				if (list.UIEnabled)
				{
                    m_toolBar.AddToggleCommand(privateColl);
				}
			}
			return false;
		}

		#region Persistency
		IUIObject IExtensionX.GetUIObjectFromString(string[] args)
		{
			// Only a single argument is accepted; int.Parse throws on text that is not an integer,
			// and an index out of range fails in the list indexer.
			if (args.Length != 1)
				return null;
			int i = int.Parse(args[0]);
			return List[i];
		}

		#endregion


		#region IPaintX members
		bool IPaintX.PaintBackground(IGraphicsEx g, Rectangle clientRect, bool fast, int seriesDataNum, int seriesTotal)
		{
			return false;
		}
        bool IPaintX.PaintBefore(IGraphicsEx g, Rectangle clientRect, bool fast, int seriesDataNum, int seriesTotal )
		{
            // The objects are painted in two passes, before the chart is drawn (true) and after it
            // (false).
            list.PaintObjects(g, clientRect, fast, true, seriesDataNum, seriesTotal );
			return false;
		}
        bool IPaintX.PaintAfter(IGraphicsEx g, Rectangle clientRect, bool fast, int seriesDataNum, int seriesTotal )
		{
            list.PaintObjects(g, clientRect, fast, false, seriesDataNum, seriesTotal);
			return false;
		}
		bool IPaintX.PaintRecalc(IGraphicsEx g, Rectangle clientRect, bool fast)
		{
			return false;
		}
		#endregion
		#region IMouseX members
		bool IMouseX.MouseDown(MouseEventArgs e)
		{
			// With editing off, only a left click is handled, and only to follow the hyperlink of
			// the object under the cursor.
			if (!list.UIEnabled)
			{
				if (e.Button == MouseButtons.Left)
				{
					AnnotationObject o = HitTest(e.X, e.Y);
					return this.HitTestNavigateToHyperlink(o, false);
				}
				return false;
			}
	
			OnMouseDown(e);
			Keys shiftState = Control.ModifierKeys;
			bool result=false;
			// A double click goes to HandleLeftDoubleClick or HandleRightDoubleClick; a single click
			// goes to HandleLeftButtonDown or HandleRightButtonDown.
			if (e.Clicks > 1)
			{
				if (e.Button == MouseButtons.Left)
					result = this.HandleLeftDoubleClick(e.X, e.Y, shiftState);
				else if (e.Button == MouseButtons.Right)
					result = this.HandleRightDoubleClick(e.X, e.Y, shiftState);
			}
			else if (e.Button == MouseButtons.Left)
			{
				result = this.HandleLeftButtonDown(e.X, e.Y, shiftState);
			}
			else if (e.Button == MouseButtons.Right)
				result = this.HandleRightButtonDown(e.X, e.Y, shiftState);
			return result;
		}
		bool IMouseX.MouseUp(MouseEventArgs e)
		{
			if (!list.UIEnabled)
				return false;
			Keys shiftState = Control.ModifierKeys;
			bool result = false;
			OnMouseUp(e);
			if (e.Button == MouseButtons.Left)
			{
				result = this.HandleLeftButtonUp(e.X, e.Y, shiftState);
			}
			else if (e.Button == MouseButtons.Right)
			{
				result = this.HandleRightButtonUp(e.X, e.Y, shiftState);
			}
			return result;
		}
		bool IMouseX.MouseMove(MouseEventArgs e)
		{
			AnnotationObject found = HitTest(e.X, e.Y);
			// The edit path runs when nothing is under the cursor or the object under it may be
			// moved or modified; locked objects fall through to hyperlink handling.
			if (list.UIEnabled && (found == null || found.AllowModify || found.AllowMove))
			{
				OnMouseMove(e);
				Keys keyData = Control.ModifierKeys;
				Point point = new Point(0, 0);
				point.X = e.X;
				point.Y = e.Y;
				if (!list.HandleMouseMove(point, (keyData & Keys.Shift) == Keys.Shift))
					return false;
				return true;
			}
			// The hand cursor is set only when a non-empty hyperlink was found; it is not followed.
			if (!this.HitTestNavigateToHyperlink(found, true))
				return false;
			SetHandCursor( );
			return true;
		}

		private void SetHandCursor( )
		{
			// Setting the cursor can be refused under partial trust; the SecurityException is
			// swallowed and the cursor stays unchanged.
			try
			{
				((Control)this.Container.Window).Cursor = Cursors.Hand;
			}
			catch (SecurityException)
			{
			}
		}
		/// <summary>
		/// Handles a single left click: continues a captured drag, starts creating a new object or begins dragging the selection.
		/// </summary>
		internal bool HandleLeftButtonDown(int X, int Y, Keys shiftState)
		{
            Point point = new Point( X, Y );
			AnnotationObject found = null;

			// During a captured operation each click adds a point to the hit object instead of
			// starting a new selection.
			if ( list.HitObject != null && (list.HitState & HitFlag.Capture) == HitFlag.Capture )
			{
				list.HitObject.HitTestExtra(X, Y);
				list.DragOrigin = point;
				list.LastPoint = point;
				return true;
			}

			// CreateObject returns null when no object type is chosen (Select mode), so the click
			// then acts on the current hit object.
			found = list.CreateObject(list.AnnotationType, X, Y, 0, 0);
			if (found != null )
			{
				list.HitObject = found;
				list.HitState = HitFlag.Select | HitFlag.SizeRight | HitFlag.SizeDown | HitFlag.CursorCross;
				list.HitState |= list.HitObject.HitTestExtra(X, Y);
			}
			else
			{
				AnnotationObject current = list.HitObject;
				// An object that can be neither modified nor moved only reacts by following its
				// hyperlink.
				if ( current != null && !current.AllowModify && !current.AllowMove )
				{
					if ( this.HitTestNavigateToHyperlink( current, false ) )
						return true;
				}
			}

            // BeginDrag receives true only when Shift is the only modifier held.
            if ( list.BeginDrag( point, shiftState == Keys.Shift ) )
				return true;

			// A click on empty space clears the selection unless Shift is held, letting
			// Shift-clicks extend it.
			if ( (shiftState & Keys.Shift) != Keys.Shift )
			{
				list.ClearActiveObject();
				OnSelectionChanged();
				m_toolBar.UpdateCommandStates();
			}
			return false;
		}

		/// <summary>
		/// Handles the left button release: finishes a pending creation or move.
		/// </summary>
        internal bool HandleLeftButtonUp(int X, int Y, Keys shiftState )
        {
            Point point = new Point( X, Y );
            // Nothing is reported unless HandleMouseUp completed an operation.
            if ( !list.HandleMouseUp( point, shiftState == Keys.Shift ) )
                return false;
            // ObjectCreated fires only while a creation type is set; the type is then reset to
            // null, returning to Select mode after one object.
            if ( list.AnnotationType != null )
                OnObjectCreated( new AnnotationEventArgs( list.HitObject ) );
            OnSelectionChanged();
            list.AnnotationType = null;
            m_toolBar.UpdateCommandStates();
            return true;
        }
        
        /// <summary>
		/// Handles the right button release: shows the context menu for the modified object.
		/// </summary>
		internal bool HandleRightButtonUp(int X, int Y, Keys shiftState)
		{
            Point point = Point.Empty;
            if ( list.HitObject == null )
				return false;
			// The context menu is shown only for an object that is in modify state.
			if ( (list.HitState & HitFlag.Modify) == 0 )
				return false;
            point.X = X; point.Y = Y;
            m_toolBar.ShowContextMenu( point, ExecutionPhase.Phase9 );
            m_toolBar.UpdateCommandStates();
            return true;
		}

		/// <summary>
		/// Handles a single right click: updates the selection with the object under modification.
		/// </summary>
		internal bool HandleRightButtonDown(int X, int Y, Keys shiftState)
		{
			if ( list.HitObject == null )
				return false;
			if ( (list.HitState & HitFlag.Modify) != HitFlag.Modify )
				return false;
			list.UpdateSelection( list.HitObject, (shiftState & Keys.Shift) == Keys.Shift, true );
			OnSelectionChanged();
			return true;
		}

		/// <summary>
		/// Handles a left double click: ends a captured operation or navigates to the object's hyperlink.
		/// </summary>
		internal bool HandleLeftDoubleClick(int X, int Y, Keys shiftState)
		{
			// A double click during capture clears that single flag bit and completes the creation
			// through the normal mouse-up path.
			if ((list.HitState & HitFlag.Capture) == HitFlag.Capture)
			{
				list.HitState &= ~HitFlag.Capture;
				this.HandleLeftButtonUp(X, Y, shiftState);
				return true;
			}
			return this.HitTestNavigateToHyperlink(list.HitObject, false);
		}

		/// <summary>
		/// Handles a right double click.
		/// </summary>
		internal bool HandleRightDoubleClick(int X, int Y, Keys shiftState)
		{
			if ( list.HitObject != null )
				return true;
			return false;
		}

		#endregion

		private  bool HitTestNavigateToHyperlink(AnnotationObject hitObject, bool hitTestOnly)
		{
			Link l = null;
			if (hitObject != null)
			{
				l = hitObject.Link;
			}
			// The cast to object forces a reference comparison with null.
			if ((object)l != null)
			{
				// An empty link returns false, so the caller does not treat the click as handled.
				if (!((ILink)l).IsEmpty)
				{
					if (!hitTestOnly)
						Container.NavigateToHyperlink((ILink)l, false);
				}
				else
					return false;
				return true;
			}

			return false;
		}

		#region IKeyboardX members
		bool IKeyboardX.KeyDown(KeyEventArgs e)
		{
            if ( list.UIEnabled )
            {
			    Keys keydata = e.KeyData;								// full data
			    Keys keycode = e.KeyCode;								// just key
			    bool ctrlPressed = false;
                AnnotationObject created;

			    Point mousePoint = Point.Empty;

			    // Any combination that includes Ctrl counts, so Ctrl+Shift+C also copies.
			    if ((keydata & Keys.Control) != 0)
				    ctrlPressed = true;

			    switch( keycode )
			    {
				    case Keys.Insert:		// INSERT
					    // Need to convert to client corrds in case we're in seperate window.
					    Control control = (Control)this.Container.Window;
					    mousePoint = control.PointToClient(Control.MousePosition);

					    // Keyboard insertion uses a fixed 50x50 size, since there is no drag to
					    // give the size.
					    if ((created = list.CreateObject(list.AnnotationType, mousePoint.X, mousePoint.Y, 50, 50)) != null)
					    {
						    OnObjectCreated( new AnnotationEventArgs( created ) );
						    list.UpdateSelection( created, false, false );
						    OnSelectionChanged();
						    m_toolBar.UpdateCommandStates();
					    }
					    return true;
				    case Keys.Delete: // DELETE
					    if ( list.DeleteSelected() )
					    {
						    // Notify about selection deletion
						    OnSelectionDeleted();
						    m_toolBar.UpdateCommandStates();
						    return true;
					    }
					    return false;
				    case Keys.Escape:	// ESCAPE
					    // Escape ends the drag at the origin with a cancel flag; the point itself
					    // is not meaningful here.
					    mousePoint.X = mousePoint.Y = 0;
					    if ( list.EndDrag( mousePoint, false, true ) )
						    return true;
					    return false;
				    case Keys.C:		// CTRL+C
					    if (ctrlPressed)
						    list.CopyToClipboard();
					    // Clipboard keys return false, so the key is still passed on.
					    return false;
				    case Keys.V:		// CTRL+V
					    if (ctrlPressed)
						    list.PasteFromClipboard();
					    return false;
				    case Keys.X:		// CTRL+X
					    if (ctrlPressed)
					    {
						    list.CopyToClipboard();
						    // Cut raises SelectionDeleted even when nothing was selected, unlike
						    // Delete, which raises it only when something was removed.
						    list.DeleteSelected();
						    OnSelectionDeleted();
					    }
					    return false;
			    }
			    return false;
            }
			return false;
		}
		bool IKeyboardX.KeyUp(KeyEventArgs e)
		{
			return false;
		}
		/// <summary>
		/// Called when keyboard input focus is changed
		/// </summary>
		bool IKeyboardX.SetFocus(bool On)
		{
			return false;
		}
		#endregion

		#region Internal routines for resources access
		internal static string GetQualifiedResourceName( string typeName )
		{
			// Resource names are qualified with this class's namespace, so resource files must be
			// embedded under it.
			return typeof(Annotations).Namespace + "." + typeName;
		}
		internal static ResourceManager CreateResourceManager( string name, Type instance )
		{
			return new ResourceManager( GetQualifiedResourceName( name ), typeof( Annotations ).Assembly, instance);
		}
		internal ResourceSet LoadResourceSet( string name, Type instance )
		{
			ResourceManager resourceManager= CreateResourceManager(name, instance);
			// Missing culture resources fall back to parent cultures, down to the neutral
			// resources.
			return resourceManager.GetResourceSet( CultureInfo.CurrentUICulture, true, true);
		}

		internal void EnsureResources()
		{
			if (resources == null)
				resources = LoadResourceSet("Strings", null);
		}
		internal string GetString(string name)
		{
			// Resources load lazily on first lookup.
			if (resources == null)
				EnsureResources();
			return resources.GetString(name);
		}
		#endregion

		#region General properties
		internal IContainerX Container
		{
			get { return m_chart; }
		}
		internal bool HasEvent
		{
			get { return Click != null; }
		}

		/// <summary>
		/// Gets or sets the chart that created this object.
		/// </summary>
		/// <value>The chart.</value>
		[Browsable(false)]
		public Chart Chart
		{
			get { return m_chart; } 
			set 
			{ 
				// Assigning the same chart again does nothing; otherwise the extension is moved
				// out of the old chart's extension list and into the new one's.
				if (m_chart != value)
				{
					if (m_chart != null)
					{
						m_chart.Extensions.Remove(this);
					}
					if (value != null)
					{
						value.Extensions.Add(this);
					}
				}
			}
		}

		/// <summary>
		/// Returns current object type when mode is Object. Returns null when in Select mode.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Type NewObjectType
		{
            get { return list.AnnotationType; }
			set 
			{ 
                list.AnnotationType = value; 
                // Toolbar states are refreshed after each property change so toggles show the
                // current mode and colors.
                m_toolBar.UpdateCommandStates(); 
			}
		}
		/// <summary>
		/// Gets the main annotation list.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AnnotationList List
		{
            get { return list; }
		}
		
		/// <summary>
		/// Gets annotation list of selected objects.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AnnotationListBase SelectionList
		{
            get { return list.Selection; }
		}
		
		/// <summary>
		/// Gets or sets whether user can edit the annotations. Default value is false.
		/// </summary>
		[DefaultValue(false)]
		public bool EnableUI
		{
            get { return list.UIEnabled; }
			set 
			{ 
                list.UIEnabled = value;
                m_toolBar.UpdateCommandStates();
			}
		}

		/// <summary>
		/// Gets the tool bar that is automatically created.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ToolBar ToolBar
		{
            get { return this.m_toolBar.GetToolBar(); }
		}

		/// <summary>
		/// Gets the command collection.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]		
		public CommandCollection Commands
		{
			get { return m_toolBar.GetCommands(); }
		}

		/// <summary>
		/// Gets or sets default fill color for new annotations.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Color DefaultFillColor
		{
            get { return list.FillColor; }
            set { list.FillColor = value; m_toolBar.UpdateCommandStates(); }
		}
		/// <summary>
		/// Gets or sets default border color for new annotations.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Color DefaultBorderColor
		{
            get { return list.BorderColor; }
            set { list.BorderColor = value; m_toolBar.UpdateCommandStates(); }
		}
		/// <summary>
		/// Gets or sets whether this part is dirty.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDirty
		{
			get { return list.Dirty; }
			set { list.Dirty = value; }
		}
		/// <summary>
		/// Returns object hitted by point coordinates.
		/// </summary>
		/// <param name="x">X coordinate of the hit point.</param>
		/// <param name="y">Y coordinate of the hit point.</param>
		/// <returns>Hitted object.</returns>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AnnotationObject HitTest(int x, int y)
		{
			HitFlag hf = HitFlag.NoHit;
			return List.HitTest(new Point(x,y), ref hf);
		}
   		#endregion
		#region Events

		/// <summary>
		/// Occurs when the client aplication processes mouse down event.
		/// </summary>
		public event MouseEventHandler MouseDown;

		/// <summary>
		/// Occurs when the client aplication processes mouse up event.
		/// </summary>
		public event MouseEventHandler MouseUp;

		/// <summary>
		/// Occurs when the client aplication processes mouse move event.
		/// </summary>
		public event MouseEventHandler MouseMove;

		/// <summary>
		/// Occurs when the user creates an object.
		/// </summary>
		public event AnnotationEventHandler ObjectCreated;

		/// <summary>
		/// Occurs when the selection for edition is changed.
		/// </summary>
		public event EventHandler SelectionChanged;
		
		/// <summary>
		/// Occurs when the selection is deleted (caused by DEL or CTRL+X).
		/// </summary>
		public event EventHandler SelectionDeleted;

        private event AnnotationEventHandler Click;

        /// <summary>
		/// Occurs when there is called an internal command.
		/// </summary>
		public event AnnotationCommandEventHandler InternalCommand;

		/// <summary>
		/// Occurs when a user command is activated.
		/// </summary>
		public event AnnotationCommandEventHandler UserCommand;

		/// <summary>
		/// Triggers <see cref="MouseDown"/> event.
		/// </summary>
		/// <param name="e">The event parameters.</param>
		protected internal virtual void OnMouseDown(MouseEventArgs e)
		{
			if (MouseDown != null)
				MouseDown(this, e);
		}

		/// <summary>
		/// Triggers <see cref="MouseUp"/> event.
		/// </summary>
		/// <param name="e">The event parameters.</param>
		protected internal virtual void OnMouseUp(MouseEventArgs e)
		{
			if (MouseUp != null)
				MouseUp(this, e);
		}

		/// <summary>
		/// Triggers <see cref="MouseMove"/> event.
		/// </summary>
		/// <param name="e">The event parameters.</param>
		protected internal virtual void OnMouseMove(MouseEventArgs e)
		{
			if (this.MouseMove != null)
				this.MouseMove(this, e);
		}

		/// <summary>
		/// Triggers <see cref="ObjectCreated"/> event.
		/// </summary>
		/// <param name="e">The event parameters.</param>
		protected internal virtual void OnObjectCreated(AnnotationEventArgs e)
		{
			if (ObjectCreated != null)
				ObjectCreated(this, e);
		}

		/// <summary>
		/// Triggers <see cref="SelectionChanged"/> event.
		/// </summary>
		/// <param name="e">The event parameters.</param>
		protected internal virtual void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}
		/// <summary>
		/// Triggers <see cref="SelectionChanged"/> event.
		/// </summary>
		protected internal virtual void OnSelectionChanged()
		{
			OnSelectionChanged(EventArgs.Empty);
		}
		/// <summary>
		/// Triggers <see cref="SelectionDeleted"/> event.
		/// </summary>
		/// <param name="e">The event parameters.</param>
		protected internal virtual void OnSelectionDeleted(EventArgs e)
		{
			if (SelectionDeleted != null)
				SelectionDeleted(this, e);
		}
		/// <summary>
		/// Triggers <see cref="SelectionDeleted"/> event.
		/// </summary>
		protected internal virtual void OnSelectionDeleted()
		{
			OnSelectionDeleted(EventArgs.Empty);
		}

		/// <summary>
		/// Triggers <see cref="InternalCommand"/> event.
		/// </summary>
		/// <param name="e">The event parameters.</param>
		protected internal virtual void OnInternalCommand(AnnotationCommandEventArgs e)
		{
			if (InternalCommand != null)
				InternalCommand(this, e);
		}

		/// <summary>
		/// Triggers <see cref="UserCommand"/> event.
		/// </summary>
		/// <param name="e">The event parameters.</param>
		protected internal virtual void OnUserCommand(AnnotationCommandEventArgs e)
		{
			if (UserCommand != null)
				UserCommand(this, e);
		}

		/// <summary>
		/// Triggers the click event of an annotation.
		/// </summary>
		/// <param name="e">The event parameters.</param>
		protected internal virtual void OnClick(AnnotationEventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}
		#endregion
	}
}
