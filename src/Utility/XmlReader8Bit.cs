/*
 * Scans a string for plain <name> tags. ReadToFollowing moves a cursor just past the next match,
 * and the read methods return text up to its closing tag, or empty, without moving the cursor.
 */
using System;


public class XmlReader8Bit
{

	string m_Data;
	int    m_Index;
	string m_Current;

	private XmlReader8Bit()
	{
	}

	public XmlReader8Bit(string str)
	{
		m_Data = str;
		m_Index = 0;
	}
	
	public bool ReadToFollowing(string name)
	{
		// Tags carrying attributes or extra spaces never match.
		int found = m_Data.IndexOf("<" + name + ">", m_Index);
		if(found < 0){
			return false;
		}
		m_Index = found + ("<" + name + ">").Length;
		m_Current = name;
		return true;
	}
	
	public string ReadElementContentAsString()
	{
		int found = m_Data.IndexOf("</" + m_Current + ">", m_Index);
		if(found >= 0){
			return m_Data.Substring(m_Index, found-m_Index);
		}
		return string.Empty;
	}
	
	public string ReadInnerXml()
	{
		return ReadElementContentAsString();
	}
}
