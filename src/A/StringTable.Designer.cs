using System.IO;
using System.Reflection;
using System.Text;

namespace A
{
	internal class StringTable
	{
		internal static readonly byte[] Data;

		static StringTable()
		{
			if (Data == null)
			{
				byte[] bytes = System.Convert.FromBase64String("VmlydHVhbEtleWJvYXJkQ3JlYXRvciQ=");
				string text = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(text);
				Data = ResourceDecryptor.Decrypt(97L, manifestResourceStream);
			}
		}

		internal static string Get(int offset)
		{
			int num = 0;
			if ((Data[offset] & 128) == 0)
			{
				num = Data[offset];
				offset++;
			}
			else if ((Data[offset] & 0x40) == 0)
			{
				num = (Data[offset] & -129) << 8;
				num |= Data[offset + 1];
				offset += 2;
			}
			else
			{
				num = (Data[offset] & -193) << 24;
				num |= Data[offset + 1] << 16;
				num |= Data[offset + 2] << 8;
				num |= Data[offset + 3];
				offset += 4;
			}
			if (num < 1)
			{
				return string.Empty;
			}
			string a = Encoding.Unicode.GetString(Data, offset, num);
			return string.Intern(a);
		}
	}
}
