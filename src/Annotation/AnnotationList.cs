/*
 * Keeps an ordered list of annotation objects drawn over a container, along with a selection list,
 * and turns painting, mouse input, stacking order, grouping and clipboard requests into changes on
 * them. The mouse path starts in HandleMouseMove, which hit-tests and sets the cursor when no
 * button is down. BeginDrag records the hit object, its flags and the drag origin. Later moves
 * redraw drag frames and move or resize the selection without reattaching. EndDrag applies the
 * final offset with reattachment or, on a plain click, updates the selection. PaintObjects shares
 * the last paint rectangles with the next paint call and with persistence, so anchored objects can
 * follow size changes.
 */
namespace DravoTec.WinForms.Annotation {
	using DravoTec.WinForms.Internal;
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	public class AnnotationList : AnnotationListBase, IPersistable {
		/// <summary>
		/// When non-null, the mouse does not hit-test and shows a cross cursor, and a captured drag
		/// end deletes the selection instead of reattaching it.
		/// </summary>
		internal System.Type AnnotationType;
		/// <summary>
		/// Fill and border colors given to objects made by CreateObject; SetPaletteColor changes
		/// them.
		/// </summary>
		internal Color FillColor;
		internal Color BorderColor;
		internal bool UIEnabled;
		/// <summary>
		/// Drag start; ComputeDragSize measures from here, so each mouse move yields the total
		/// offset since the drag began, not a per-move step.
		/// </summary>
		internal Point DragOrigin;
		internal Point LastPoint;
		/// <summary>
		/// Flags of the last hit test; the bits under HitFlag.Cursor index cursorArray, and Select,
		/// Activate, Multi, Move and Capture steer the drag methods.
		/// </summary>
		internal HitFlag HitState;
		internal AnnotationObject HitObject;
		/// <summary>
		/// The order of entries must match the cursor values in HitState, because HandleMouseMove
		/// indexes this array with them.
		/// </summary>
		Cursor[] cursorArray;
		Rectangle annLastArea;
		/// <summary>
		/// True once a drag has drawn frames, so the next move draws the old frames again before
		/// moving the selection.
		/// </summary>
		bool hasMoved;
		bool isMouseDown;
		/// <summary>
		/// Selection bounds at drag start, invalidated when the drag ends so the old position
		/// repaints.
		/// </summary>
		Rectangle selectionInvalidationRect;
		/// <summary>
		/// The clientRect of the last paint and the plot area relative to it; while the first is
		/// empty (no paint yet) no anchoring adjustment happens.
		/// </summary>
		Rectangle paintAreaRectangle;
		Rectangle drawAreaRectangle;
		/// <summary>
		/// Index of the object being painted; after painting it is Count - 1, or -1 for an empty
		/// list.
		/// </summary>
		int currentObjectIndex;

		internal SelectionList Selection;
		internal AnnotationObject ActiveObject;
		internal AttachMode CurrentAttachMode;

		public AnnotationList(Annotations annotations) : base(annotations) {
			FillColor = Color.Transparent;
			BorderColor = Color.Black;
			ActiveObject = null;
			HitObject = null;
			isMouseDown = false;
			AnnotationType = null;

			cursorArray = new Cursor[8];
			cursorArray[0] = Cursors.Arrow;
			cursorArray[1] = Cursors.SizeAll;
			cursorArray[2] = Cursors.SizeWE;
			cursorArray[3] = Cursors.SizeNS;
			cursorArray[4] = Cursors.SizeNWSE;
			cursorArray[5] = Cursors.SizeNESW;
			cursorArray[6] = Cursors.Cross;
			cursorArray[7] = Cursors.IBeam;

			Selection = new SelectionList(annotations);
			annLastArea = Rectangle.Empty;
			CurrentAttachMode = AttachMode.Point;
			UIEnabled = false;
		}
		/// <summary>
		/// With null annotations Container returns null, so painting, clipboard and mouse methods
		/// need Annotations set first.
		/// </summary>
		public AnnotationList() : this(null) { }

		IContainerX Container { 
			get {
				if (Annotations != null)
					return Annotations.Container;
				return null;
			}
		}

		/// <summary>
		/// The setter keeps the selection pointed at the same Annotations.
		/// </summary>
		internal override Annotations Annotations {
			get { return base.Annotations;}
			set { 
				base.Annotations = value; 
				Selection.Annotations = value;
			}
		}

		public int CurrentObjectIndex { get { return currentObjectIndex; } }

		/// <summary>
		/// With both dpi arguments nonzero, the rectangles are translated between the given dpi and
		/// the container's screen dpi; otherwise both come from e.Graphics and the translation
		/// changes nothing. Only objects whose PaintBefore equals paintBefore are drawn, and
		/// selection handles only when paintBefore is false.
		/// </summary>
		internal void PaintObjects(IGraphicsEx e, Rectangle clientRect, bool fast, bool paintBefore, int dpiX, int dpiY) {
			int fromX = 0, fromY = 0, toX = 0, toY = 0;
			if (dpiX != 0 && dpiY != 0) {
				Graphics g = Container.CreateGraphics();
				toX = (int)g.DpiX;
				toY = (int)g.DpiY;
				fromX = dpiX;
				fromY = dpiY;
				g.Dispose();
			} else {
				toX = fromX = (int)e.Graphics.DpiX;
				toY = fromY = (int)e.Graphics.DpiY;
			}

			// Numbers in current DPI
			Point pointFrom = new Point(fromX, fromY);
			Point pointTo = new Point(toX, toY);

			annLastArea = Rectangle.Empty;
			// An empty clientRect means a full repaint: every object is drawn without clipping
			// checks, and selection handles are drawn without intersecting the area.
			bool fullRepaint = clientRect.IsEmpty;

			Rectangle plotAreaRectangle = Container.PlotArea;

			Region oldClip = e.Clip;
			Region useClip = new Region(plotAreaRectangle);

			// On the first paint paintAreaRectangle is empty, so neither change is reported and
			// anchoring leaves objects alone.
			bool clipRectChanged = paintAreaRectangle.IsEmpty ? false : !clientRect.Equals(paintAreaRectangle);
			bool plotAreaChanged = paintAreaRectangle.IsEmpty ? false : !plotAreaRectangle.Equals(paintAreaRectangle);

			Rectangle areaToDraw = clientRect, plotToDraw = plotAreaRectangle, lastDraw = paintAreaRectangle, actualDraw = drawAreaRectangle;

			AnnotationHelper.TranslateCoords(ref areaToDraw, pointTo, pointFrom);
			AnnotationHelper.TranslateCoords(ref plotToDraw, pointTo, pointFrom);
			AnnotationHelper.TranslateCoords(ref lastDraw, pointTo, pointFrom);
			AnnotationHelper.TranslateCoords(ref actualDraw, pointTo, pointFrom);

			currentObjectIndex = -1;

			foreach (AnnotationObject ann in this) {
				currentObjectIndex++;
				if (ann.PaintBefore != paintBefore)
					continue;

				bool plotAreaOnly = ann.PlotAreaOnly;

				Rectangle drawArea;
				Rectangle currentArea;
				Rectangle previousArea;

				// Plot-only objects measure against the plot area shifted to the client origin and
				// against the plot rectangle saved last time.
				if (!plotAreaOnly) {
					drawArea = clientRect;
					currentArea = areaToDraw;
					previousArea = lastDraw;
				} else {
					drawArea = plotAreaRectangle;
					currentArea = plotToDraw;
					currentArea.Offset(-areaToDraw.X, -areaToDraw.Y);
					previousArea = actualDraw;
				}

				bool rectChanged = plotAreaOnly ? plotAreaChanged : clipRectChanged;

				// Unattached objects are the only ones to which anchoring and the area offset apply.
				if (ann.AttachModeValue == AttachMode.None) {
					AnchorStyles anchor = ann.Anchor;
					// Example: the area widens from 400 to 500. Anchor None moves Left by 50 and
					// keeps the object centred. Right alone moves Left by 100, and Left plus Right
					// adds 100 to Width.
					if (rectChanged) {
						if (anchor == AnchorStyles.None) {
							ann.Top += (currentArea.Height - previousArea.Height) / 2;
							ann.Left += (currentArea.Width - previousArea.Width) / 2;
						} else {
							if ((anchor & AnchorStyles.Right) != 0) {
								if ((anchor & AnchorStyles.Left) != 0)
									ann.Width += currentArea.Width - previousArea.Width;
								else
									ann.Left += currentArea.Width - previousArea.Width;
							}

							if ((anchor & AnchorStyles.Bottom) != 0) {
								if ((anchor & AnchorStyles.Top) != 0)
									ann.Height += currentArea.Height - previousArea.Height;
								else
									ann.Top += currentArea.Height - previousArea.Height;
							}

							// For plot-only objects a Left or Top anchor also follows a shift of
							// the plot area's origin.
							if (plotAreaOnly) {
								if ((anchor & AnchorStyles.Left) != 0)
									ann.Left += currentArea.Left - previousArea.Left;
								if ((anchor & AnchorStyles.Top) != 0)
									ann.Top += currentArea.Top - previousArea.Top;
							}
						}
					}
					// Unattached objects hold area-relative coordinates. This makes them absolute
					// for drawing, and the MoveBy after drawing must undo it, or the object drifts
					// on every paint.
					ann.MoveBy(areaToDraw.Left, areaToDraw.Top);
				}

				// A scale applied only for drawing is undone by ResetBounds after the object
				// has been drawn.
				bool scaled = ann.ApplyScale(pointFrom, pointTo);

				if (fullRepaint) {
					ann.DrawObject(e);
				} else {
					Rectangle annBounds = ann.Bounds;
					// Union of the bounds of all objects checked in a partial repaint.
					annLastArea = Rectangle.Union(annLastArea, annBounds);
					// Plot-only objects are clipped to the plot area only while they draw, then
					// the earlier clip is restored.
					if (plotAreaOnly)
						e.Clip = useClip;
					Rectangle intersect = Rectangle.Intersect(drawArea, annBounds);
					if (!AnnotationHelper.IsEmpty(intersect))
						ann.DrawObject(e);
					if (plotAreaOnly)
						e.Clip = oldClip;
				}

				if (scaled)
					ann.ResetBounds();

				if (ann.AttachModeValue == AttachMode.None)
					ann.MoveBy(-areaToDraw.X, -areaToDraw.Y);
			}

			if (oldClip != null)
				oldClip.Dispose();
			useClip.Dispose();

			if (paintBefore)
				return;

			// Handles are skipped in fast paints and when the editing UI is off.
			if (UIEnabled && !fast) {
				foreach (AnnotationObject ann in Selection) {
					if (fullRepaint) {
						ann.DrawSelectionHandles(e);
					} else {
						Rectangle annBounds = ann.Bounds;
						Rectangle intersect = Rectangle.Intersect(clientRect, annBounds);
						if (!AnnotationHelper.IsEmpty(intersect))
							ann.DrawSelectionHandles(e);
					}
				}
			}

			// The plot rectangle is saved relative to clientRect so the next call can compare it
			// with the translated actualDraw.
			plotAreaRectangle.Offset(-clientRect.X, -clientRect.Y);
			drawAreaRectangle = plotAreaRectangle;
			paintAreaRectangle = clientRect;
		}

		/// <summary>
		/// Returns null when type is null or has no public parameterless constructor. The object is
		/// added to the list before it is attached, moved and sized. The Move, Right and Bottom
		/// flags size it from its top-left corner, so width and height measure from (x, y).
		/// </summary>
		internal AnnotationObject CreateObject(Type type, int x, int y, int width, int height) {
			if (type == null)
				return null;

			ConstructorInfo ctor = type.GetConstructor(new Type[] { });
			if (ctor == null)
				return null;

			AnnotationObject ann = (AnnotationObject)ctor.Invoke(BindingFlags.Default, null, new object[] { }, CultureInfo.CurrentCulture);
			if (ann == null)
				return null;

			this.Add(ann);
			ann.SetAttach(CurrentAttachMode, null);
			this.Dirty = true;
			ann.MoveBy(x, y, true);
			ann.ResizeBy(width, height, true, HitFlag.Move | HitFlag.Right | HitFlag.Bottom);
			ann.Color = FillColor;
			ann.Border.Color = BorderColor;

			return ann;
		}

		internal bool HasMultipleSelected() {
			if (!HasSelection())
				return false;
			return Selection.Count > 1;
		}

		/// <summary>
		/// True only when exactly one object is selected and it allows editing.
		/// </summary>
		internal bool CanEditSingleSelection () {
			if (!HasSelection() || HasMultipleSelected ()) {
				return false;
			}
			return Selection[0].AllowsEditing();
		}

		internal void InvalidateSelection (bool invalidate) {
			// The invalidate flag is not used; the selection is always invalidated.
			Selection.InvalidateAll();
		}

		internal Rectangle GetSelectionBounds() {
			return Selection.GetBounds();
		}

		internal bool HasSelection() {
			return (Selection.Count != 0);
		}

		internal void ClearActiveObject() {
			this.UpdateSelection(null, false, false);
		}

		/// <summary>
		/// The previous active object is told it lost selection before the new one is told it
		/// gained it.
		/// </summary>
		internal void SetActiveObject(AnnotationObject act) {
			if (ActiveObject != null)
				ActiveObject.OnSelectedChanged(false);
			ActiveObject = act;
			if (ActiveObject != null)
				ActiveObject.OnSelectedChanged(true);
		}

		internal void MoveSelection(int dx, int dy, bool reAttach) {
			this.Dirty = true;
			Selection.MoveAll(dx, dy, reAttach, true);
		}

		/// <summary>
		/// A selected hit object is forgotten so a later drag cannot act on a removed object, and
		/// the selection is invalidated before removal so its area repaints.
		/// </summary>
		internal bool DeleteSelected() {
			if (!HasSelection())
				return false;
			this.Dirty = true;
			if (HitObject != null && HitObject.IsSelected()) {
				HitState = HitFlag.NoHit;
				HitObject = null;
			}
			InvalidateSelection(true);
			foreach (AnnotationObject ob in Selection)
				Remove(ob);
			Selection.Clear();
			return true;
		}

		internal void ResizeSelection(int dx, int dy, bool reAttach, HitFlag boundary) {
			this.Dirty = true;
			Selection.ResizeAll(dx, dy, reAttach, boundary);
		}

		/// <summary>
		/// Members are collected in list order, so the group keeps their stacking order. The
		/// originals are deleted, and the group goes to the end of the list as the only selection.
		/// </summary>
		internal void GroupSelected () {
			if (!HasMultipleSelected())
				return;
			Dirty = true;

			AnnotationGroup grp = new AnnotationGroup ();
			foreach (AnnotationObject value in this) {
				if (value.IsSelected ())
					grp.Add (value);
			}
			grp.RecalcBounds ();

			DeleteSelected ();

			Add(grp);
			UpdateSelection (grp, false, false);
		}

		/// <summary>
		/// The single selection is cast to AnnotationGroup, so callers must make sure it is a group
		/// or the cast throws. Its members end up selected and at the end of the list.
		/// </summary>
		internal void UngroupSelected () {
			if (!CanEditSingleSelection())
				return;
			this.Dirty = true;
			InvalidateSelection(true);
			AnnotationObject group = Selection[0];
			AnnotationGroup grp = (AnnotationGroup) group;
			ClearActiveObject();

			// The members go back into the selection, and AddSelectionToList then adds them to the
			// list and marks them selected.
			foreach (AnnotationObject value in grp.selectedObjects)
				Selection.Add (value);

			List.Remove(grp);
			InvalidateSelection(true);
			AddSelectionToList(true);
			InvalidateSelection(true);
		}

		/// <summary>
		/// Example: list A, B, C, D with selection [D, B] becomes A, C, D, B. The selected objects
		/// go last in selection order.
		/// </summary>
		internal void BringSelectionToFront() {
			ArrayList list = new ArrayList(Count);

			foreach (AnnotationObject value in List) {
				if (!Selection.Contains(value))
					list.Add (value);
			}

			List.Clear();
			foreach (object value in list)
				List.Add(value);

			foreach (object value in Selection)
				List.Add(value);

			InvalidateSelection(false);
		}

		/// <summary>
		/// Example: list A, B, C, D with selection [D, B] becomes D, B, A, C.
		/// </summary>
		internal void SendSelectionToBack() {
			ArrayList list = new ArrayList(Count);

			foreach (AnnotationObject value in List) {
				if (!Selection.Contains (value))
					list.Add (value);
			}

			List.Clear();
			foreach (object value in Selection)
				List.Add (value);

			foreach (object value in list)
				List.Add (value);

			InvalidateSelection(false);
		}

		/// <summary>
		/// imgIndex selects a container palette entry. The color becomes the default for new
		/// objects and is applied to every selected object.
		/// </summary>
		internal void SetPaletteColor(int imgIndex, bool fill) {
			this.Dirty = true;
			Color cl = Container.GetPaletteColors()[imgIndex];

			if (fill) {
				this.FillColor = cl;
				this.Selection.SetAttribute(StdAttr.Color, 0, cl);
			} else	{
				this.BorderColor = cl;
				this.Selection.SetAttribute(StdAttr.BorderColor, 0, cl);
			}
			InvalidateSelection (true);
		}

		/// <summary>
		/// Selected objects are tested first, newest selection first, with HitTest. Then all
		/// objects are tested from the top of the list down, pixel by pixel. When nothing hits,
		/// null is returned and flag holds the last test's result.
		/// </summary>
		internal AnnotationObject HitTest(Point p, ref HitFlag flag) {
			AnnotationObject ob;

			int i;

			for (i = Selection.Count - 1; i >= 0; i--) {
				ob = Selection[i];
				flag = ob.HitTest(p);
				if (flag > 0)
					return ob;
			}

			for (i = Count - 1; i >= 0; i--) {
				ob = this[i];
				flag = ob.HitTestPixel(p);
				if (flag > 0)
					return ob;
			}
			return null;
		}

		/// <summary>
		/// The selection is serialized into a memory stream, and any clipboard exception is
		/// swallowed.
		/// </summary>
		internal void CopyToClipboard() {
			IPersistBase pb;
			Stream stm = new MemoryStream();
			pb = Container.CreateBinaryWriter(stm);

			pb.Serialize("Selection", Selection, null, ObjFlags.HasSize);
			try {
				Clipboard.SetDataObject(new AnnotationClipboardData(stm), false);
			} catch { }
		}

		/// <summary>
		/// Any clipboard exception or missing data ends the paste quietly. Otherwise the
		/// deserialized list replaces Selection, and each object is added, shifted 10 pixels right
		/// and down from its copied position, and marked selected.
		/// </summary>
		internal void PasteFromClipboard() {
			object data = null;
			try {
				data = Clipboard.GetDataObject().GetData(typeof(AnnotationClipboardData));
			}
			catch { return; }
			AnnotationClipboardData p = data as AnnotationClipboardData;
			if (p == null)
				return;

			IPersistBase pb = Container.CreateBinaryReader(p.GetStream());
			ClearActiveObject ();
			Selection = (SelectionList) pb.Serialize("Selection", Selection, null, ObjFlags.HasSize);
			Selection.Annotations = Annotations;
			foreach (AnnotationObject ob in Selection) {
				Add(ob);
				ob.MoveBy(10, 10, true);
				ob.SetSelected (true);
			}
		}

		/// <summary>
		/// Returns false only when obj is already selected and selectOnly is set. A multi-select
		/// click on a selected object deselects just that one. A non-multi call clears the
		/// selection first, so null with isMulti false deselects everything.
		/// </summary>
		internal bool UpdateSelection(AnnotationObject obj, bool isMulti, bool selectOnly) {
			bool wasSelected = obj != null && obj.IsSelected();

			if (wasSelected && selectOnly)
				return false;

			if (obj != ActiveObject)
				SetActiveObject(null);

			if (wasSelected && isMulti) {
				if (Selection.Contains(obj))
					Selection.Remove(obj);
				obj.SetSelected(false);
				return true;
			}

			if (!isMulti) {
				foreach (AnnotationObject value in Selection)
					value.SetSelected(false);
				Selection.Clear();
			}

			if (obj != null) {
				Selection.Add(obj);
				obj.SetSelected(true);
			}
			return true;
		}

		internal void AddSelectionToList(bool select) {
			this.Dirty = true;
			foreach (AnnotationObject ann in Selection) {
				if (select)
					ann.SetSelected(true);
				Add(ann);
			}
		}

		/// <summary>
		/// If the hit object is already selected, UpdateSelection returns false and Select is
		/// cleared, so a click without movement later makes it the only selection. An Activate hit
		/// activates the object and starts no drag.
		/// </summary>
		internal bool BeginDrag(Point p, bool isMulti) {
			if (HitObject == null)
				return false;

			if ((HitState & HitFlag.Select) == HitFlag.Select) {
				if (!UpdateSelection(HitObject, isMulti, true))
					HitState &= ~HitFlag.Select;
			}

			if ((HitState & HitFlag.Activate) == HitFlag.Activate) {
				SetActiveObject(HitObject);
				return true;
			}

			if (isMulti)
				HitState |= HitFlag.Multi;

			isMouseDown = true;
			hasMoved = false;
			DragOrigin = LastPoint = p;
			selectionInvalidationRect = GetSelectionBounds();

			return true;
		}

		internal bool HandleMouseMove(Point p, bool isMulti) {
			GraphicsEx g = null;
			Size newSize = Size.Empty;
			Control window = (Control)Container.Window;

			if (isMouseDown) {
				window.Cursor = cursorArray[(int)(HitState & HitFlag.Cursor)];
				// A move with the multi-select modifier does not drag; the click is resolved in
				// EndDrag.
				if ((HitState & (HitFlag.Multi | HitFlag.Move)) == (HitFlag.Multi | HitFlag.Move))
					return true;
				// An unchanged mouse position skips redrawing.
				if (p.X == LastPoint.X && p.Y == LastPoint.Y)
					return true;

				g = new GraphicsEx(Container.CreateGraphics());
				if (hasMoved)
					Selection.DrawDragFrames(g);

				// the new size is indicated by the mouse position
				ComputeDragSize(ref newSize, p, HitState, isMulti);

				if ((HitState & HitFlag.Move) == HitFlag.Move)
					MoveSelection(newSize.Width, newSize.Height, false);
				else
					ResizeSelection(newSize.Width, newSize.Height, false, HitState);

				Selection.DrawDragFrames(g);
				g.Dispose();

				hasMoved = true;
				LastPoint = p;
				return true;
			}

			// While an annotation type is set, no hit testing happens.
			if (AnnotationType != null) {
				window.Cursor = Cursors.Cross;
				return true;
			}

			HitObject = HitTest (p, ref HitState);
			if (HitObject != null) {
				window.Cursor = cursorArray[(int)(HitState & HitFlag.Cursor)];
				return true;
			}
			window.Cursor = Cursors.Arrow;
			return false;
		}

		internal bool HandleMouseUp(Point p, bool isMulti) {
			return EndDrag(p, isMulti, false);
		}

		/// <summary>
		/// Returns false with no drag in progress, or when Capture is set; in that case the mouse
		/// stays down. Without movement the press becomes a selection click. Otherwise the final
		/// offset is applied with reattachment, and both the new and old selection areas are
		/// invalidated. A captured end draws the frames once more, then reattaches the selection in
		/// place or, when an annotation type is set, deletes it.
		/// </summary>
		internal bool EndDrag(Point p, bool isMulti, bool isCapture) {
			if (!isMouseDown)
				return false;

			if ((HitState & HitFlag.Capture) == HitFlag.Capture)
				return false;

			isMouseDown = false;

			if (!hasMoved) {
				UpdateSelection(HitObject, (HitState & HitFlag.Multi) == HitFlag.Multi, (HitState & HitFlag.Select) == HitFlag.Select);
				return true;
			}

			if (!isCapture) {
				// get the place where the selected objects should be displayed
				Size newSize = new Size(0, 0);
				ComputeDragSize(ref newSize, p, HitState, isMulti);

				if ((HitState & HitFlag.Move) == HitFlag.Move)
					MoveSelection(newSize.Width, newSize.Height, true);
				else
					ResizeSelection(newSize.Width, newSize.Height, true, HitState);

				InvalidateSelection(false);
				Container.Invalidate(selectionInvalidationRect);
				return true;
			}

			GraphicsEx g = new GraphicsEx(Container.CreateGraphics());
			Selection.DrawDragFrames(g);
			g.Dispose();

			if (AnnotationType == null)
				MoveSelection(0, 0, true);
			else
				DeleteSelected();
			return true;
		}

		// calculate the new sizes from the start-coordinates to the end-coordinates of the mouse
		internal void ComputeDragSize(ref Size size, Point p, HitFlag flag, bool useVisualGridResizing) {
			size.Width = p.X - DragOrigin.X;
			size.Height = p.Y - DragOrigin.Y;

			if (!useVisualGridResizing)
				return;

			int posXabs = System.Math.Abs(size.Width), posYabs = System.Math.Abs(size.Height);
			if (posXabs <= posYabs) {
				if ((HitState & HitFlag.Move) == 0)
					size.Width = size.Height;
				else
					size.Width = 0;
			} else {
				if ((HitState & HitFlag.Move) == 0)
					size.Height = size.Width;
				else
					size.Height = 0;
			}
		}
		#region IPersistable Members

		/// <summary>
		/// The last paint rectangles are saved and restored, so anchoring after a load compares
		/// against the area the objects were laid out in.
		/// </summary>
		void IPersistable.Serialize(bool serializing, IPersistBase pb) {
			AnnotationHelper.SerializeRect(serializing, pb, "Paint", ref paintAreaRectangle);
			AnnotationHelper.SerializeRect(serializing, pb, "Draw", ref drawAreaRectangle);
		}

		#endregion

		protected override void OnClear() {
			base.OnClear();
		}
	}


}
