using System;
using System.IO;
using System.Windows.Forms;

namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Copied annotations on the clipboard: the bytes their writer produced. It is its own data
	/// object, answering its own type's format with itself, so the clipboard hands it back whole.
	/// </summary>
	[Serializable]
	public class AnnotationClipboardData : IDataObject
	{
		private static readonly string Format = typeof(AnnotationClipboardData).FullName;
		private readonly byte[] data;

		public AnnotationClipboardData(Stream stream)
		{
			MemoryStream copy = new MemoryStream();
			stream.Position = 0;
			stream.CopyTo(copy);
			data = copy.ToArray();
		}

		public Stream GetStream()
		{
			return new MemoryStream(data, false);
		}

		public object GetData(string format, bool autoConvert) { return GetDataPresent(format) ? this : null; }
		public object GetData(string format) { return GetData(format, false); }
		public object GetData(Type format) { return GetData(format.FullName, false); }
		public bool GetDataPresent(string format, bool autoConvert) { return format == Format; }
		public bool GetDataPresent(string format) { return format == Format; }
		public bool GetDataPresent(Type format) { return format.FullName == Format; }
		public string[] GetFormats(bool autoConvert) { return new string[] { Format }; }
		public string[] GetFormats() { return GetFormats(false); }

		// The data is fixed when it is copied; nothing else is stored in it.
		public void SetData(string format, bool autoConvert, object data) { }
		public void SetData(string format, object data) { }
		public void SetData(Type format, object data) { }
		public void SetData(object data) { }
	}
}
