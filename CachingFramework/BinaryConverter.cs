using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace CachingFramework
{
    /// <summary>
    /// Values to bytes and back: numbers little-endian as BitConverter writes them, strings as
    /// UTF-8, other serializable objects with the BinaryFormatter. The methods also serve as
    /// extensions, e.g. stream.write(count.toByte()) and stream.readInt().
    /// </summary>
    public static class BinaryConverter
    {
        public static void write(this Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        public static byte[] toByte(this int value) { return BitConverter.GetBytes(value); }
        public static byte[] toByte(this uint value) { return BitConverter.GetBytes(value); }
        public static byte[] toByte(this ushort value) { return BitConverter.GetBytes(value); }
        public static byte[] toByte(this long value) { return BitConverter.GetBytes(value); }
        public static byte[] toByte(this byte value) { return new[] { value }; }
        public static byte[] toByte(this bool value) { return BitConverter.GetBytes(value); }
        public static byte[] toByte(this string value) { return Encoding.UTF8.GetBytes(value ?? ""); }

        public static byte[] objectToByte(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads exactly length bytes into buffer (a new one when it is null or of another size)
        /// and returns it; throws EndOfStreamException when the stream ends first.
        /// </summary>
        public static byte[] read(this Stream stream, ref byte[] buffer, int length)
        {
            if (buffer == null || buffer.Length != length)
                buffer = new byte[length];
            int done = 0;
            while (done < length)
            {
                int n = stream.Read(buffer, done, length - done);
                if (n <= 0)
                    throw new EndOfStreamException();
                done += n;
            }
            return buffer;
        }

        private static byte[] read(Stream stream, int length)
        {
            byte[] buffer = null;
            return read(stream, ref buffer, length);
        }

        public static int readInt(this Stream stream) { return BitConverter.ToInt32(read(stream, 4), 0); }
        public static uint readUInt(this Stream stream) { return BitConverter.ToUInt32(read(stream, 4), 0); }
        public static ushort readUShort(this Stream stream) { return BitConverter.ToUInt16(read(stream, 2), 0); }
        public static long readLong(this Stream stream) { return BitConverter.ToInt64(read(stream, 8), 0); }
        public static byte readByte(this Stream stream) { return read(stream, 1)[0]; }
        public static bool readBool(this Stream stream) { return BitConverter.ToBoolean(read(stream, 1), 0); }

        public static string readString(this Stream stream, int length) { return readString(read(stream, length)); }
        public static string readString(byte[] bytes) { return Encoding.UTF8.GetString(bytes); }

        public static object readObject(this Stream stream, int length, Type type) { return readObject(read(stream, length), type); }

        /// <summary>
        /// Deserializes what objectToByte wrote; throws InvalidCastException when it is no type.
        /// </summary>
        public static object readObject(byte[] bytes, Type type)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                object value = new BinaryFormatter().Deserialize(stream);
                if (value != null && !type.IsInstanceOfType(value))
                    throw new InvalidCastException(value.GetType() + " is no " + type);
                return value;
            }
        }
    }
}
