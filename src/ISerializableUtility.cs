/*
 * Extension methods that move an ISerializable between its BinaryWriter/BinaryReader methods and
 * byte arrays.
 */
using System.IO;


	public static class ISerializableUtility {
		public static byte[] ToByteArray(this ISerializable item)
		{
			var stream = new MemoryStream();
			var writer = new BinaryWriter (stream);
			item.WriteTo(writer);
			int length = (int)stream.Length;
			var data = new byte[length];
			// Writing leaves the position at the end, so the stream is rewound before its contents
			// are copied out.
			stream.Seek(0, SeekOrigin.Begin);
			stream.Read(data, 0, length);
			return data;
		}

		public static void ReadFrom<T>(this T item, byte[] bytes) where T : class, ISerializable {
			item.ReadFrom(new BinaryReader(new MemoryStream(bytes)));
		}
	}
