using System;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Carries the annotation object an event is about.
	/// </summary>
	public class AnnotationEventArgs : EventArgs
	{
		private readonly AnnotationObject annotation;

		public AnnotationEventArgs(AnnotationObject annotation)
		{
			this.annotation = annotation;
		}

		public AnnotationObject Annotation
		{
			get { return annotation; }
		}
	}

	/// <summary>
	/// Carries the id of a command; a handler that sets <see cref="Handled"/> stops the built-in action.
	/// </summary>
	public class AnnotationCommandEventArgs : EventArgs
	{
		private readonly int commandId;

		public AnnotationCommandEventArgs(int commandId)
		{
			this.commandId = commandId;
		}

		public int CommandId
		{
			get { return commandId; }
		}

		public bool Handled { get; set; }
	}
}
