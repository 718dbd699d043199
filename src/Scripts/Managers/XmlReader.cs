using UnityEngine;
using System.Collections;
using System.Xml;

// Fetches an XML document from a URL through WWW and calls back with it, or with null when the request fails or the answer does not parse.
public class XmlReader : MonoBehaviour
{
	public System.Action<XmlDocument> onLoadCallback;

	public void Load(string url)
	{
		StartCoroutine(LoadRoutine(url));
	}

	private IEnumerator LoadRoutine(string url)
	{
		WWW www = new WWW(url);
		yield return www;

		XmlDocument xml = null;
		if (www.error == null)
		{
			xml = new XmlDocument();
			try
			{
				xml.LoadXml(www.text);
			}
			catch (XmlException)
			{
				xml = null;
			}
		}
		onLoadCallback(xml);
	}
}
