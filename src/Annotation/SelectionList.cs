/*
 * Applies one operation to the selected annotations as a unit, so a selection can be moved,
 * resized, flipped, rotated, drawn, re-attached or given an attribute together. Most methods walk
 * the list and forward to the matching AnnotationObject member for each item; the class keeps no
 * state of its own beyond the base list.
 */
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Annotation {
	/// <summary>
	/// Maintains a list of annotations that are currently selected in an <see cref="Annotations"/> collection.
	/// </summary>
	public class SelectionList : AnnotationListBase{
		public SelectionList(Annotations annotations) : base(annotations) {}

		internal void InvalidateAll() {
			foreach (AnnotationObject annotation in this) {
				annotation.InvalidateArea();
			}
		}
		
		internal object GetAttribute(StdAttr attr, int index) {
			// Only the first selected annotation is read, so its value stands for the whole
			// selection.
			AnnotationObject item = this[0];
			return item.GetAttribute(attr, index);
		}

		internal void SetAttribute(StdAttr attr, int index, object value) {
			foreach (AnnotationObject annotation in this) {
				annotation.SetAttribute(attr, index, value);
			}
		}

		internal void SetExternalUIObject(IUIObject obj) {
			foreach (AnnotationObject annotation in this) {
				annotation.ExternalUIObject = obj;
			}
		}

		/// <summary>
		/// Hidden annotations are skipped; an empty list or one with nothing visible returns
		/// Rectangle.Empty.
		/// </summary>
		internal Rectangle GetBounds() {
			Rectangle bounds;
			Rectangle union = Rectangle.Empty;
			foreach (AnnotationObject annotation in this) {
				if (annotation.Visible) {
					bounds = annotation.Bounds;
					// The first visible bounds replace the empty start value instead of being
					// unioned with it, so the origin is not pulled in: one item at (50,50,10,10)
					// yields (50,50,10,10), not (0,0,60,60).
					if (union.IsEmpty) {
						union = bounds;
					}
					else {
						union = Rectangle.Union(union, bounds);
					}
				}
			}
			return union;
		}
		
		internal void MoveAll(int dx, int dy, bool reAttach, bool repaint) {
			foreach (AnnotationObject annotation in this) {
				annotation.MoveBy(dx, dy, reAttach, repaint);
			}
		}
		
		internal void DrawAll(IGraphicsEx gx) {
			foreach (AnnotationObject annotation in this) {
				annotation.DrawObject(gx);
			}
		}
		
		internal  void DrawDragFrames(IGraphicsEx gx) {
			// A SecurityException stops the remaining drag frames from being drawn but is not
			// passed on to the caller.
			try {
				foreach (AnnotationObject annotation in this) {
					annotation.DrawDragFrame(gx);
				}
			}
			catch (System.Security.SecurityException) {
			}
		}
		
		internal void FlipAll(bool horizontal, int pivot) {
			foreach (AnnotationObject annotation in this) {
				annotation.FlipBounds(horizontal, pivot);
			}
		}

		internal void RotateAll(bool clockWise, Point pivot) {
			foreach (AnnotationObject annotation in this) {
				annotation.RotateBounds(clockWise, pivot);
			}
		}

		internal void ResizeAll(int dx, int dy, bool reAttach,
		  HitFlag boundary) {
			foreach (AnnotationObject annotation in this) {
				annotation.ResizeBy(dx, dy, reAttach, boundary);
			}
		}

		internal void SetAttachMode(AttachMode am) {
			foreach (AnnotationObject annotation in this) {
				// The null second argument is passed for every item.
				annotation.SetAttach(am, null);
			}
		}
	}
} // namespace
