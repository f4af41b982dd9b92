/*
 * Turns a resource stream into bytes. It reads a four-byte header and inverts the last byte into
 * flags, then may DES-decrypt the rest of the stream and may then deflate-decompress it. Both
 * stages write into two static MemoryStreams that every call shares. DecryptLocked therefore
 * serialises access under syncRoot, and Decrypt falls back to an unlocked call only when that
 * locked call throws HostProtectionException.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.IO.Compression;

namespace A
{
	internal class ResourceDecryptor
	{
		private static readonly object syncRoot;

		private static readonly int decryptCapacity;

		private static readonly int inflateCapacity;

		private static readonly MemoryStream decryptBuffer;

		private static readonly MemoryStream inflateBuffer;

		private static readonly byte seed;

		static ResourceDecryptor()
		{
			decryptBuffer = null;
			inflateBuffer = null;
			decryptCapacity = int.MaxValue;
			inflateCapacity = int.MinValue;
			decryptBuffer = new MemoryStream(Convert.ToInt32(0));
			inflateBuffer = new MemoryStream(Convert.ToInt32(0));
			syncRoot = new object();
		}

		public ResourceDecryptor()
		{
		}

		/// <summary>
		/// Returns the simple name, which is the text before the first comma of the full display
		/// name, or the whole name when there is no comma.
		/// </summary>
		private static string GetAssemblyName(Assembly assembly)
		{
			string fullName = assembly.FullName;
			int num = fullName.IndexOf(',');
			if (num >= 0)
			{
				fullName = fullName.Substring(0, num);
			}
			return fullName;
		}

		/// <summary>
		/// Parses the sixteen hex digits after the token marker into eight bytes in text order. For
		/// token 0123456789abcdef, long.Parse gives 0x0123456789ABCDEF, GetBytes yields EF down to
		/// 01 on a little-endian host, and Array.Reverse restores 01 23 … EF. Returns null when
		/// there is no marker, when the token text starts with n or N, or when parsing throws.
		/// </summary>
		private static byte[] GetPublicKeyToken(Assembly assembly)
		{
			try
			{
				string fullName = assembly.FullName;
				int num = fullName.IndexOf("PublicKeyToken=");
				if (num < 0)
				{
					num = fullName.IndexOf("publickeytoken=");
				}
				if (num < 0)
				{
					return null;
				}
				// 15 is the length of the marker, so num now points at the first character of the
				// token.
				num += 15;
				if (fullName[num] == 'n' || fullName[num] == 'N')
				{
					return null;
				}
				string s = fullName.Substring(num, 16);
				long value = long.Parse(s, NumberStyles.HexNumber);
				byte[] array = BitConverter.GetBytes(value);
				Array.Reverse(array);
				return array;
			}
			catch
			{
			}
			return null;
		}

		internal static byte[] DecryptLocked(Stream input)
		{
			lock (syncRoot)
			{
				return DecryptCore(97L, input);
			}
		}

		internal static byte[] Decrypt(long seed, Stream input)
		{
			try
			{
				// Tries the locked path first; the unlocked call in the catch runs only when that
				// attempt throws HostProtectionException.
				return DecryptLocked(input);
			}
			catch (HostProtectionException)
			{
				return DecryptCore(97L, input);
			}
		}

		internal static byte[] DecryptCore(long seed, Stream input)
		{
			Stream stream = input;
			MemoryStream memoryStream = null;
			int num;
			// Skips three header bytes; only the fourth one is used.
			for (num = 1; num < 4; num++)
			{
				int num2 = input.ReadByte();
			}
			// The fourth byte is inverted to give the flags. For example, 0xF5 becomes 0xFF0A,
			// which sets both 0x2 (decrypt) and 0x8 (inflate). At end of stream ReadByte returns
			// -1, which inverts to 0, so neither stage runs.
			ushort num3 = (ushort)input.ReadByte();
			num3 = (ushort)(~num3);
			if ((num3 & 0x2) != 0)
			{
				DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
				// The next sixteen bytes hold the IV and then the key.
				byte[] array = new byte[8];
				int num2 = input.Read(array, 0, 8);
				dESCryptoServiceProvider.IV = array;
				byte[] array2 = new byte[8];
				num2 = input.Read(array2, 0, 8);
				bool flag = true;
				byte[] array3 = array2;
				foreach (byte b in array3)
				{
					if (b != 0)
					{
						flag = false;
						break;
					}
				}
				// When all eight key bytes are zero, the key is taken from the executing
				// assembly's public key token instead.
				if (flag)
				{
					array2 = GetPublicKeyToken(Assembly.GetExecutingAssembly());
				}
				dESCryptoServiceProvider.Key = array2;
				if (decryptBuffer == null)
				{
					if (decryptCapacity == 2147483647)
					{
						decryptBuffer.Capacity = (int)input.Length;
					}
					else
					{
						decryptBuffer.Capacity = decryptCapacity;
					}
				}
				// Writing restarts at position zero of the shared buffer.
				decryptBuffer.Position = 0L;
				ICryptoTransform transform = dESCryptoServiceProvider.CreateDecryptor();
				int inputBlockSize = transform.InputBlockSize;
				_ = transform.OutputBlockSize;
				byte[] array4 = new byte[transform.OutputBlockSize];
				byte[] array5 = new byte[transform.InputBlockSize];
				int num4 = (int)input.Position;
				// Transforms whole blocks while more than one block remains past num4, which
				// leaves the last block, with its padding, for TransformFinalBlock. For example,
				// with length 44 and num4 at 20, it transforms 20–28 and 28–36, and 36+8 < 44
				// fails, so the final 8 bytes go to TransformFinalBlock.
				while (num4 + inputBlockSize < input.Length)
				{
					num = input.Read(array5, 0, inputBlockSize);
					int num5 = transform.TransformBlock(array5, 0, inputBlockSize, array4, 0);
					decryptBuffer.Write(array4, 0, num5);
					num4 += inputBlockSize;
				}
				int num6 = input.Read(array5, 0, (int)(input.Length - num4));
				byte[] array6 = transform.TransformFinalBlock(array5, 0, (int)(input.Length - num4));
				decryptBuffer.Write(array6, 0, array6.Length);
				// The rewound decrypted buffer becomes the source for the inflate stage.
				stream = decryptBuffer;
				stream.Position = 0L;
				memoryStream = decryptBuffer;
			}
			// Inflates the decrypted buffer or, when decryption was skipped, the raw input from
			// just after the header.
			if ((num3 & 0x8) != 0)
			{
				if (inflateBuffer == null)
				{
					if (inflateCapacity == -2147483648)
					{
						inflateBuffer.Capacity = (int)stream.Length * 2;
					}
					else
					{
						inflateBuffer.Capacity = inflateCapacity;
					}
				}
				inflateBuffer.Position = 0L;
				DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress);
				int num7 = Convert.ToInt32(1000);
				byte[] array7 = new byte[num7];
				int num5;
				// Reads chunks of 1000 bytes and stops after the first read that returns fewer
				// than that.
				do
				{
					num5 = deflateStream.Read(array7, 0, num7);
					if (num5 > 0)
					{
						inflateBuffer.Write(array7, 0, num5);
					}
				}
				while (num5 >= num7);
				memoryStream = inflateBuffer;
			}
			// When neither stage ran, the bytes remaining after the header are returned just as
			// they were read.
			if (memoryStream != null)
			{
				return memoryStream.ToArray();
			}
			byte[] array8 = new byte[input.Length - input.Position];
			num = input.Read(array8, 0, array8.Length);
			return array8;
		}
	}
}
