using System.Collections;

namespace DravoTec.WinForms.Annotation {
	/// <summary>
	/// A list of annotation objects that belong to an <see cref="Annotations"/> extension.
	/// </summary>
	public class AnnotationListBase : CollectionBase {
		Annotations annotations;
		internal bool Dirty;

		public AnnotationListBase(Annotations annotations) {
			// The field is set directly: derived lists build their own parts after this constructor.
			this.annotations = annotations;
		}

		/// <summary>
		/// The owning extension; setting it re-owns every object of the list.
		/// </summary>
		internal virtual Annotations Annotations {
			get { return annotations; }
			set {
				annotations = value;
				foreach (AnnotationObject annotation in List)
					annotation.SetOwner(value);
			}
		}

		public AnnotationObject this[int index] {
			get { return (AnnotationObject)List[index]; }
		}

		public int Add(AnnotationObject annotation) {
			return List.Add(annotation);
		}

		public void Remove(AnnotationObject annotation) {
			List.Remove(annotation);
		}

		public bool Contains(AnnotationObject annotation) {
			return List.Contains(annotation);
		}

		protected override void OnInsertComplete(int index, object value) {
			if (annotations != null)
				((AnnotationObject)value).SetOwner(annotations);
		}
	}
}
