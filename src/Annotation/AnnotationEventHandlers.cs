/*
 * Delegate types for annotation command events and general annotation events.
 */
namespace DravoTec.WinForms.Annotation
{
	public delegate void AnnotationCommandEventHandler(object sender, AnnotationCommandEventArgs e);

	public delegate void AnnotationEventHandler(object sender, AnnotationEventArgs e);
}
