using UnityEngine;

// The debug log UIAnchor writes to: a format string and its arguments, printed through Debug.Log.
public static class log
{
	public static void debug(string format, params object[] args)
	{
		Debug.Log(args.Length > 0 ? string.Format(format, args) : format);
	}
}
