/*
 * Shifts each printable ASCII character (space to tilde) by an offset taken from the salt
 * character at the same position, wrapping within that range. Other characters pass through
 * unchanged. Decrypt subtracts the same per-position offsets and wraps back, which undoes Encrypt
 * for salt characters of space or above.
 */
using System.Text;

public static class Crypto
{
	const int MIN_TO_ENCRYPT = 32;
	const int MAX_TO_ENCRYPT = 126;
	const int COUNT = 95;
	static string m_Salt = "SALT_PLACEHOLDER";
	
	/// <summary>
	/// The salt repeats every m_Salt.Length positions. The offset is the salt character's code
	/// minus 32.
	/// </summary>
	static int GetSalt(int i)
	{
		return m_Salt[i%m_Salt.Length] - MIN_TO_ENCRYPT; 
	}
	
	static char Encrypt(char c, int i)
	{
		if(c >= ' ' && c <= '~')
		{
			int w = c;
			w += GetSalt(i);
			// Each wrap removes 95, the size of the range. With an offset of 5, '~' (126) becomes
			// 131 and then 36 ('$'). Decrypt takes 36 - 5 = 31 and adds 95 to get 126 back.
			while(w > MAX_TO_ENCRYPT)
			{
				w = (w - MAX_TO_ENCRYPT) + MIN_TO_ENCRYPT - 1; 
			}
			c = (char)w;
		}
		return c;
	}
	
	static char Decrypt(char c, int i)
	{
		if(c >= ' ' && c <= '~')
		{
			int w = c;
			w -= GetSalt(i);
			while(w < MIN_TO_ENCRYPT)
			{
				w = (w + MAX_TO_ENCRYPT) - MIN_TO_ENCRYPT + 1; 
			}
			c = (char)w;
		}
		return c;
	}
	
	public static string Encrypt(string str)
	{
		StringBuilder outstr = new StringBuilder(str);
		for(int i=0;i<outstr.Length;i++)
		{
			outstr[i] = Encrypt(outstr[i], i);
		}
		return outstr.ToString();
	}
	
	public static string Decrypt(string str)
	{
		StringBuilder outstr = new StringBuilder(str);
		for(int i=0;i<outstr.Length;i++)
		{
			outstr[i] = Decrypt(outstr[i], i);
		}
		return outstr.ToString();
	}
}
