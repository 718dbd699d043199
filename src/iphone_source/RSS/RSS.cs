/*
 * Downloads a feed with WWW, turns its item elements into FeedItem records, pulls body text and an
 * image URL out of each item's description HTML, and exposes one current item through a cursor.
 * Callers construct it with a URL and call Update every frame. The finished download triggers
 * Parse, a later Update runs the HTML pass, and only then do isLoaded and the getters report data.
 * Images are requested from RemoteTextureManager under the single key "RSSImage".
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RSS
{
	private RSS() {}
	public RSS(string url)
	{
		m_WWW = new WWW(url);
	}
	
	/// <summary>
	/// Loading counts as done when the last item's HTML is parsed, because the HTML pass in Update
	/// marks every item in one loop. An empty parsed feed also counts as loaded. While m_Feed is
	/// null, including after a failed download, it returns false.
	/// </summary>
	public bool isLoaded()
	{
		if (m_Feed == null)
			return false;
		else if (m_Feed.Count == 0)
			return true;
		
		return m_Feed[m_Feed.Count-1].htmlParsed;
	}
	
	private void OnDestroy()
	{
		RemoteTextureManager.Instance.Remove("RSSImage");
	}
	
	/// <summary>
	/// m_WWW is dropped once it finishes, whether or not it failed, so a download is parsed at most
	/// once.
	/// </summary>
	public void Update()
	{
		if (!isLoaded())
		{
		   if (m_WWW != null && m_WWW.isDone )
		   {
		       if (m_WWW.error == null)
		       {
		           Parse();
		       }
		       m_WWW = null;
		  }
		  else if (m_Feed != null && m_Feed.Count > 0 && !m_Feed[m_Feed.Count-1].htmlParsed)
		  {
			foreach (FeedItem item in m_Feed)
			{
				if (!item.htmlParsed)
				{
					item.htmlParsed = true;
					if (item.html != null)
					{
						// Walks each <p>...</p> pair. A paragraph with <img gives the item the URL
						// in its first src attribute, and a later one replaces it. A paragraph
						// holding a link is ignored, and any other is appended to the body with
						// two trailing spaces. The next search starts just after the current <p>,
						// so an unclosed paragraph is passed over.
						int idx = item.html.IndexOf("<p>");
						while (idx >= 0)
						{
							idx += "<p>".Length;	// skip over prefix
							
							int end = item.html.IndexOf("</p>",idx);
							if (end >= 0)
							{
								string content = item.html.Substring(idx,end-idx);
								if (content.Contains("<img"))
								{
									// retrieve body image
									int imageStart = content.IndexOf("src=\"");
									if (imageStart >= 0)
									{
										imageStart += "src=\"".Length;
										int imageEnd = content.IndexOf("\"",imageStart);
										if (imageEnd >= 0)
										{
											item.image = content.Substring(imageStart,imageEnd-imageStart);
										}
									}
								}
								else if (content.Contains("<a href="))
								{
									// ignore
								}
								else
								{
									string innerText = content.Replace("<br>"," ").Sanitize();
									item.body += innerText + "  ";
								}
							}
							
							idx = item.html.IndexOf("<p>", idx);
						}
					}
				}
			}
		  }
		}
		else if (HasFeed())
		{
			m_Feed[m_CurrentIndex].Update();
		}
	}
	
	public bool HasFeed()
	{
		return isLoaded() && m_Feed.Count > 0;
	}
	
	bool firstRun = true;
	
	/// <summary>
	/// The first call only clears firstRun, so index 0 from Parse is shown first. Later calls wrap,
	/// so with 3 items index 2 goes to 0.
	/// </summary>
	public void Next()
	{
		if (firstRun)
		{
			firstRun = false;
			return;
		}
		
		if (HasFeed())
			m_CurrentIndex = (m_CurrentIndex + 1) % m_Feed.Count;
	}
	
	public string GetTitle()
	{
		if (HasFeed())
			return m_Feed[m_CurrentIndex].title;

		return null;
	}
	
	public string GetLink()
	{
		if (HasFeed())
			return m_Feed[m_CurrentIndex].link;
		
		return null;
	}
	
	public string GetBody()
	{
		if (HasFeed())
		{
			// Screens wider than 900 pixels get the shorter limit. An over-long body is cut at the
			// last space within the limit and gets "...": with limit 200 and the last space at
			// 195, 195 characters plus "..." are returned. An empty body becomes one space.
			int len = 200;
			if (Screen.width > 900)
				len = 170;
			
			string body = m_Feed[m_CurrentIndex].body;
			if (body.Length > len)
			{
				string shortstr = body.Substring(0,len);
				int lastSpace = shortstr.LastIndexOf(' ');
				if (lastSpace >= 0)
					body = shortstr.Substring(0,lastSpace) + "...";
				else
					body = shortstr + "...";
			}
			else if (body.Length == 0)
				body = " ";
			
			return body;
		}
		return null;
	}
	
	public void FetchTexture()
	{
		if (HasFeed())
			m_Feed[m_CurrentIndex].FetchImage();
	}
	
	public bool HasTexture()
	{
		return (HasFeed() && !m_Feed[m_CurrentIndex].IsFetching());
	}
	
	public string GetImageName()
	{
		if (HasFeed())
			return m_Feed[m_CurrentIndex].GetImageName();
		return string.Empty;
	}
	
	public void ClearTexture()
	{
		if (HasFeed())
			m_Feed[m_CurrentIndex].Clear();
	}
	
	#region Feed Item

	/// <summary>
	/// FetchImage sets fetching only when the HTML pass found an image URL, and the ImageComplete
	/// callback stores the returned name and clears the flag. Clear removes the texture only once a
	/// name has arrived.
	/// </summary>
	private class FeedItem
	{
		public FeedItem() {}
		
		public void ImageComplete(string name)
		{
			imageName = name;
			fetching = false;
		}
		
		public void FetchImage()
		{
			if (image != null)
			{
				fetching = true;
				int layer = LayerMask.NameToLayer("UIToolkitLayer+2");
				RemoteTextureManager.Instance.Request("RSSImage", layer, image, ImageComplete);
			}
		}
		
		public void Clear()
		{
			if (imageName != null)
				RemoteTextureManager.Instance.Remove("RSSImage");
			imageName = null;
			fetching = false;
		}
		
		public bool IsFetching()
		{
			return fetching;
		}
		
		public void Update()
		{
		}
		
		public string GetImageName()
		{
			return imageName;
		}
		
		public string title;
		public string html;
		public string body;
		public string image;
		public bool htmlParsed;
		public string link;
		private bool fetching;
		private string imageName;
	};
	#endregion
	
	private WWW m_WWW;
	private List<FeedItem> m_Feed;
	private int m_CurrentIndex = -1;
	
	#region Parsing methods
	private void Parse()
	{	
		m_Feed = new List<FeedItem>();
		
		// Newlines become spaces before reading. ReadToFollowing searches forward for title, then
		// description, then link, and an item missing any of them, or with an empty title, is not
		// added.
		string rawtext = m_WWW.text.Replace('\n',' ');
		
		XmlReader8Bit xml = new XmlReader8Bit(rawtext);
				
		while (xml.ReadToFollowing("item"))
		{
			FeedItem item = new FeedItem();
			item.body = string.Empty;
			
			if (xml.ReadToFollowing("title"))
			{
				item.title = xml.ReadElementContentAsString().Sanitize();
			}
			if (string.IsNullOrEmpty(item.title))
				continue;

			
			if (xml.ReadToFollowing("description"))
			{
				// Description field keeps html inside tags

				string inner = xml.ReadInnerXml();
				int s = inner.IndexOf("<![CDATA[");
				int e = inner.IndexOf("]]>");
				if (s >= 0 && e >= 0)
				{
					s += "<![CDATA[".Length;
					item.html = inner.Substring(s, e-s);
					item.htmlParsed = false;
				}
			}
			else
				continue;

			if (xml.ReadToFollowing("link"))
			{
				item.link = xml.ReadElementContentAsString();
			}
			else
				continue;
			
			
			m_Feed.Add(item);
		}
		
	  if (m_Feed.Count > 0)
	  {
		m_CurrentIndex = 0;
	  }
	}
	#endregion
	
	#region url
	public string getURLforTitle(string title)
	 {
		foreach (FeedItem feed in m_Feed)
		{
			if (feed.title == title)
				return feed.link;
		}
		
		return null;
	}
	#endregion
	
}
