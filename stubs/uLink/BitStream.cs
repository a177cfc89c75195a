// Replacement for the uLink networking library (uLink): BitStream, which really encodes values to bytes
// (little endian, strings as UTF-8 with a length), and BitStreamCodec, the table of the types it knows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace uLink
{
	public class BitStream
	{
		byte[] buffer;
		int length;
		int position;
		readonly bool writing;

		/// <summary>A stream to write to (isWriting). isTypeSafe is kept for uLink's signature.</summary>
		public BitStream(bool isTypeSafe = false)
		{
			buffer = new byte[32];
			writing = true;
		}

		/// <summary>A stream reading the given bytes.</summary>
		public BitStream(byte[] data, bool isTypeSafe = false)
		{
			buffer = data ?? new byte[0];
			length = buffer.Length;
			writing = false;
		}

		public bool isWriting { get { return writing; } }

		/// <summary>Bytes not read yet.</summary>
		public int bytesRemaining { get { return length - position; } }

		/// <summary>Every byte written (or given), read or not.</summary>
		public byte[] GetDataByteArray()
		{
			byte[] data = new byte[length];
			Array.Copy(buffer, data, length);
			return data;
		}

		public void Write<T>(T value, params object[] codecOptions)
		{
			WriteObject(typeof(T), value, codecOptions);
		}

		public T Read<T>(params object[] codecOptions)
		{
			return (T)ReadObject(typeof(T), codecOptions);
		}

		/// <summary>Reads a T, or returns false and leaves the stream where it was.</summary>
		public bool TryRead<T>(out T value, params object[] codecOptions)
		{
			int start = position;
			try {
				value = Read<T>(codecOptions);
				return true;
			} catch (Exception) {
				position = start;
				value = default(T);
				return false;
			}
		}

		internal void WriteObject(Type type, object value, object[] codecOptions)
		{
			BitStreamCodec.Get(type).serializer(this, value, codecOptions ?? new object[0]);
		}

		internal object ReadObject(Type type, object[] codecOptions)
		{
			return BitStreamCodec.Get(type).deserializer(this, codecOptions ?? new object[0]);
		}

		/// <summary>Writes each value by its own type (null as a null string), as RPC arguments travel.</summary>
		internal void WriteValues(object[] values)
		{
			if (values == null)
				return;
			foreach (object value in values)
				WriteObject(value == null ? typeof(string) : value.GetType(), value, null);
		}

		internal static byte[] Encode(object[] values)
		{
			BitStream stream = new BitStream();
			stream.WriteValues(values);
			return stream.GetDataByteArray();
		}

		internal void WriteBytes(byte[] data, int count)
		{
			if (length + count > buffer.Length)
				Array.Resize(ref buffer, Math.Max(buffer.Length * 2, length + count));
			Array.Copy(data, 0, buffer, length, count);
			length += count;
		}

		internal byte[] ReadBytes(int count)
		{
			if (count < 0 || position + count > length)
				throw new EndOfStreamException("uLink.BitStream: reading " + count + " bytes with " + bytesRemaining + " left");
			byte[] data = new byte[count];
			Array.Copy(buffer, position, data, 0, count);
			position += count;
			return data;
		}
	}

	public static class BitStreamCodec
	{
		public delegate object Deserializer(BitStream stream, params object[] codecOptions);
		public delegate void Serializer(BitStream stream, object value, params object[] codecOptions);

		internal class Codec
		{
			public Deserializer deserializer;
			public Serializer serializer;
		}

		static readonly Dictionary<Type, Codec> codecs = new Dictionary<Type, Codec>();

		public static void Add<T>(Deserializer deserializer, Serializer serializer)
		{
			codecs[typeof(T)] = new Codec { deserializer = deserializer, serializer = serializer };
		}

		internal static Codec Get(Type type)
		{
			Codec codec;
			if (codecs.TryGetValue(type, out codec))
				return codec;
			if (type.IsEnum) {
				// An enum travels as its underlying type.
				Codec inner = Get(Enum.GetUnderlyingType(type));
				codec = new Codec {
					deserializer = (s, o) => Enum.ToObject(type, inner.deserializer(s, o)),
					serializer = (s, v, o) => inner.serializer(s, Convert.ChangeType(v, Enum.GetUnderlyingType(type)), o),
				};
				codecs[type] = codec;
				return codec;
			}
			throw new ArgumentException("uLink.BitStream: no codec for type " + type.FullName + " (add one with BitStreamCodec.Add)");
		}

		static void Bytes(BitStream s, byte[] b) { s.WriteBytes(b, b.Length); }

		static void Add<T>(int size, Func<byte[], T> read, Func<T, byte[]> write)
		{
			Add<T>((s, o) => read(s.ReadBytes(size)), (s, v, o) => Bytes(s, write((T)v)));
		}

		static float F(BitStream s) { return BitConverter.ToSingle(s.ReadBytes(4), 0); }
		static void F(BitStream s, float f) { Bytes(s, BitConverter.GetBytes(f)); }

		static BitStreamCodec()
		{
			if (!BitConverter.IsLittleEndian)
				throw new PlatformNotSupportedException("uLink.BitStream stand-in expects a little-endian machine");
			Add<bool>(1, b => b[0] != 0, v => new byte[] { (byte)(v ? 1 : 0) });
			Add<byte>(1, b => b[0], v => new byte[] { v });
			Add<short>(2, b => BitConverter.ToInt16(b, 0), BitConverter.GetBytes);
			Add<int>(4, b => BitConverter.ToInt32(b, 0), BitConverter.GetBytes);
			Add<long>(8, b => BitConverter.ToInt64(b, 0), BitConverter.GetBytes);
			Add<float>(4, b => BitConverter.ToSingle(b, 0), BitConverter.GetBytes);
			Add<double>(8, b => BitConverter.ToDouble(b, 0), BitConverter.GetBytes);
			Add<string>((s, o) => {
				int n = s.Read<int>();
				return n < 0 ? null : Encoding.UTF8.GetString(s.ReadBytes(n));
			}, (s, v, o) => {
				byte[] b = v == null ? null : Encoding.UTF8.GetBytes((string)v);
				s.Write<int>(b == null ? -1 : b.Length);
				if (b != null)
					Bytes(s, b);
			});
			Add<byte[]>((s, o) => s.ReadBytes(s.Read<int>()), (s, v, o) => {
				byte[] b = (byte[])v ?? new byte[0];
				s.Write<int>(b.Length);
				Bytes(s, b);
			});
			Add<Vector3>((s, o) => new Vector3(F(s), F(s), F(s)), (s, v, o) => {
				Vector3 a = (Vector3)v;
				F(s, a.x); F(s, a.y); F(s, a.z);
			});
			Add<Quaternion>((s, o) => new Quaternion(F(s), F(s), F(s), F(s)), (s, v, o) => {
				Quaternion q = (Quaternion)v;
				F(s, q.x); F(s, q.y); F(s, q.z); F(s, q.w);
			});
			Add<NetworkViewID>((s, o) => new NetworkViewID(s.Read<int>()), (s, v, o) => s.Write<int>(((NetworkViewID)v).id));
			Add<NetworkPlayer>((s, o) => new NetworkPlayer(s.Read<int>()), (s, v, o) => s.Write<int>(((NetworkPlayer)v).id));
		}
	}
}
