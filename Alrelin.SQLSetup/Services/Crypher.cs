 /*
  * Encrypts strings with a DES provider whose key and IV are the ASCII bytes of two fixed
  * eight-character fields, through one lazily created shared instance. CodeString pads the input,
  * encrypts it, and passes the result to CodeSafeString, which turns it into a string of decimal
  * digits.
  */
 using System.IO;
 using System.Security.Cryptography;
 using System.Text;


namespace Alrelin.SQLSetup.Services
{
	internal class Crypher
	{
		readonly string iVstr = "IVPLACE0";
		readonly string keyStr ="KEYPLACE";

		DESCryptoServiceProvider des;
		ASCIIEncoding enc;

		private static Crypher _instance;
		private static object lockObj = new object();
		public static Crypher Instance
		{
			get {
				if (_instance == null)
				{
					lock (lockObj)
					{
						if (_instance == null)
							_instance = new Crypher();
					}
				}
				return _instance;
			}
		}
		private Crypher()
		{
			this.enc = new ASCIIEncoding();
			this.des = new DESCryptoServiceProvider
			{
				IV = this.enc.GetBytes(this.iVstr),
				Key = this.enc.GetBytes(this.keyStr)
			};
		}
		internal string CodeString(string str)
		{
			int length = str.Length;
			// Appends between one and eight '=': a 5-character input gets 3 and an 8-character
			// input gets a full 8, so the padded length is a multiple of eight.
			int num2 = 8 - (length % 8);
			StringBuilder builder = new StringBuilder(str);
			builder.Append('=', num2);
			MemoryStream stream = new MemoryStream();
			ICryptoTransform transform = this.des.CreateEncryptor(this.des.Key, this.des.IV);
			CryptoStream stream2 = new CryptoStream(stream, transform, CryptoStreamMode.Write);
			byte[] buffer = this.enc.GetBytes(builder.ToString());
			stream2.Write(buffer, 0, buffer.Length);
			int count = (int)stream.Position;
			byte[] bytes = new byte[count];
			stream.Position = 0L;
			stream.Read(bytes, 0, count);
			stream2.Close();
			return CodeSafeString(this.enc.GetString(bytes));
			

		}

		private static string CodeSafeString(string str)
		{
			byte[] bytes = new UTF7Encoding().GetBytes(str);
			StringBuilder builder = new StringBuilder();
			// Each byte is written as its decimal value with no separator, so bytes 65 and 7 give
			// "657".
			foreach (byte bit in bytes)
			{
				builder.Append(bit);
			} 
			return builder.ToString();
		}
	}

}
