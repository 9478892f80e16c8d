// Stand-in for the chart host (a commercial control that no registry serves): its persistence
// interfaces and one binary writer/reader pair, written from what the annotation extension calls.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace DravoTec.WinForms.Internal
{
	public interface IPersistable
	{
		void Serialize(bool saving, IPersistBase pers);
	}

	[Flags]
	public enum ObjFlags
	{
		None = 0,
		Array = 1,
		Compatibility = 2,
		HasSize = 4,
		PersistElement = 8,
	}

	public interface IPersistBase
	{
		int FileVersion { get; set; }
		int Flags { get; }
		int FileContents { get; }
		void Serialize(string name, ref int value, int defaultValue);
		void Serialize(string name, ref float value, float defaultValue);
		void Serialize(string name, ref bool value, bool defaultValue);
		void Serialize(string name, ref short value, short defaultValue);
		void Serialize(string name, ref Color value);
		void Serialize(string name, ref string value);
		void Serialize(string name, ref Font value);
		void Serialize(string name, ref Image value);
		object Serialize(string name, object value, object defaultValue);
		object Serialize(string name, object value);
		object Serialize(string name, object value, object defaultValue, ObjFlags flags);
	}

	/// <summary>
	/// Writes values in call order, or reads them back in the same order. Objects are written with
	/// their type name: a non-null target is loaded in place (a list cleared and refilled), a null one
	/// is created from that name, arrays come back new and null stays null.
	/// </summary>
	public class BinaryPersister : IPersistBase
	{
		readonly BinaryWriter writer;
		readonly BinaryReader reader;

		public BinaryPersister(Stream stream, bool saving, int fileContents)
		{
			if (saving)
				writer = new BinaryWriter(stream);
			else
				reader = new BinaryReader(stream);
			FileContents = fileContents;
		}

		public int FileVersion { get; set; }
		public int Flags { get { return 0; } }
		public int FileContents { get; private set; }

		public void Serialize(string name, ref int value, int defaultValue)
		{
			if (writer != null) writer.Write(value); else value = reader.ReadInt32();
		}

		public void Serialize(string name, ref float value, float defaultValue)
		{
			if (writer != null) writer.Write(value); else value = reader.ReadSingle();
		}

		public void Serialize(string name, ref bool value, bool defaultValue)
		{
			if (writer != null) writer.Write(value); else value = reader.ReadBoolean();
		}

		public void Serialize(string name, ref short value, short defaultValue)
		{
			if (writer != null) writer.Write(value); else value = reader.ReadInt16();
		}

		public void Serialize(string name, ref Color value)
		{
			// Known colours keep their identity, so Color.Transparent compares equal after loading.
			if (writer != null)
			{
				writer.Write(value.IsEmpty ? 0 : value.IsKnownColor ? 1 : 2);
				writer.Write(value.IsKnownColor ? (int)value.ToKnownColor() : value.ToArgb());
				return;
			}
			int kind = reader.ReadInt32(), data = reader.ReadInt32();
			value = kind == 0 ? Color.Empty : kind == 1 ? Color.FromKnownColor((KnownColor)data) : Color.FromArgb(data);
		}

		public void Serialize(string name, ref string value)
		{
			if (writer != null)
			{
				writer.Write(value != null);
				if (value != null) writer.Write(value);
			}
			else
				value = reader.ReadBoolean() ? reader.ReadString() : null;
		}

		public void Serialize(string name, ref Font value)
		{
			if (writer != null)
			{
				writer.Write(value != null);
				if (value == null) return;
				writer.Write(value.FontFamily.Name);
				writer.Write(value.Size);
				writer.Write((int)value.Style);
				writer.Write((int)value.Unit);
			}
			else if (reader.ReadBoolean())
				value = new Font(reader.ReadString(), reader.ReadSingle(), (FontStyle)reader.ReadInt32(), (GraphicsUnit)reader.ReadInt32());
			else
				value = null;
		}

		public void Serialize(string name, ref Image value)
		{
			if (writer != null)
			{
				writer.Write(value != null);
				if (value == null) return;
				MemoryStream ms = new MemoryStream();
				value.Save(ms, ImageFormat.Png);
				writer.Write((int)ms.Length);
				writer.Write(ms.ToArray());
			}
			else if (reader.ReadBoolean())
				value = Image.FromStream(new MemoryStream(reader.ReadBytes(reader.ReadInt32())));
			else
				value = null;
		}

		public object Serialize(string name, object value, object defaultValue)
		{
			// Enumerations: the value's own type says what to make of the number read.
			if (writer != null)
			{
				writer.Write(Convert.ToInt64(value));
				return value;
			}
			return Enum.ToObject(value.GetType(), reader.ReadInt64());
		}

		public object Serialize(string name, object value)
		{
			return Serialize(name, value, null, ObjFlags.None);
		}

		public object Serialize(string name, object value, object defaultValue, ObjFlags flags)
		{
			if (writer != null)
			{
				writer.Write(value == null ? string.Empty : value.GetType().AssemblyQualifiedName);
				if (value != null)
					WriteBody(value);
				return value;
			}
			string typeName = reader.ReadString();
			if (typeName.Length == 0)
				return null;
			Type type = Type.GetType(typeName, true);
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), reader.ReadInt32());
				for (int i = 0; i < array.Length; i++)
					array.SetValue(ReadElement(type.GetElementType()), i);
				return array;
			}
			object target = value ?? Activator.CreateInstance(type, true);
			IPersistable persistable = target as IPersistable;
			if (persistable != null)
				persistable.Serialize(false, this);
			IList list = target as IList;
			if (list != null)
			{
				list.Clear();
				for (int n = reader.ReadInt32(); n > 0; n--)
					list.Add(Serialize(name, null, null, ObjFlags.None));
			}
			return target;
		}

		void WriteBody(object value)
		{
			Array array = value as Array;
			if (array != null)
			{
				writer.Write(array.Length);
				foreach (object element in array)
					WriteElement(element);
				return;
			}
			IPersistable persistable = value as IPersistable;
			if (persistable != null)
				persistable.Serialize(true, this);
			IList list = value as IList;
			if (list != null)
			{
				writer.Write(list.Count);
				foreach (object item in list)
					Serialize(string.Empty, item, null, ObjFlags.None);
			}
		}

		void WriteElement(object element)
		{
			if (element is Point)
			{
				writer.Write(((Point)element).X);
				writer.Write(((Point)element).Y);
			}
			else
				writer.Write(Convert.ToDouble(element));
		}

		object ReadElement(Type type)
		{
			if (type == typeof(Point))
				return new Point(reader.ReadInt32(), reader.ReadInt32());
			return Convert.ChangeType(reader.ReadDouble(), type);
		}
	}
}
