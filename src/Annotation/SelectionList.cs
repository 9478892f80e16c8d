using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation {
	/// <summary>
	/// Maintains a list of annotations that are currently selected in an <see cref="Annotations"/> collection.
	/// </summary>
	public class SelectionList : AnnotationListBase{
		public SelectionList(Annotations annotations) : base(annotations) {}

		internal void CommitAll() {
			foreach (AnnotationObject annotation in this) {
				annotation.InvalidateArea();
			}
		}
		
		internal object GetAttribute(StdAttr annotationType, int dummy) {
			// Only the first selected item is read, so the list must not be empty.
			AnnotationObject item = this[0];
			return item.GetAttribute(annotationType, dummy);
		}

		internal void SetAttribute(StdAttr annotationType, int dummy, object o) {
			foreach (AnnotationObject annotation in this) {
				annotation.SetAttribute(annotationType, dummy, o);
			}
		}

		internal void SetExternalUIObject(IUIObject obj) {
			foreach (AnnotationObject annotation in this) {
				annotation.ExternalUIObject = obj;
			}
		}

		internal Rectangle GetBounds() {
			Rectangle bounds;
			// Empty rectangles are not combined in the union. An invisible-only or empty selection
			// returns Rectangle.Empty.
			Rectangle nullRect = Rectangle.Empty;
			foreach (AnnotationObject annotation in this) {
				if (annotation.Visible) {
					bounds = annotation.Bounds;
					if (nullRect.IsEmpty) {
						nullRect = bounds;
					}
					else {
						nullRect = Rectangle.Union(nullRect, bounds);
					}
				}
			}
			return nullRect;
		}
		
		internal void MoveAll(int dx, int dy, bool bPercent, bool bDrag) {
			foreach (AnnotationObject annotation in this) {
				annotation.MoveBy(dx, dy, bPercent, bDrag);
			}
		}
		
		internal void DrawAll(IGraphicsEx gx) {
			foreach (AnnotationObject annotation in this) {
				annotation.DrawObject(gx);
			}
		}
		
		internal  void PaintAll(IGraphicsEx gx) {
			// A security exception while drawing drag frames is swallowed, so any remaining frames
			// are skipped silently.
			try {
				foreach (AnnotationObject annotation in this) {
					annotation.DrawDragFrame(gx);
				}
			}
			catch (System.Security.SecurityException) {
			}
		}
		
		internal void ApplyState(bool v, int dummy) {
			foreach (AnnotationObject annotation in this) {
				annotation.FlipBounds(v, dummy);
			}
		}

		internal void ApplyPoint(bool v, Point p) {
			foreach (AnnotationObject annotation in this) {
				annotation.RotateBounds(v, p);
			}
		}

		internal void HitTestAll(int dummy, int vrty, bool bDragHandles,
		  HitFlag pick) {
			foreach (AnnotationObject annotation in this) {
				annotation.ResizeBy(dummy, vrty, bDragHandles, pick);
			}
		}

		internal void SetAttachMode(AttachMode am) {
			foreach (AnnotationObject annotation in this) {
				// Every selected annotation gets the same attach mode, with no target object.
				annotation.SetAttach(am, null);
			}
		}
	}
} // namespace
