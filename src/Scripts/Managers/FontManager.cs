// The files behind each font id the UI names: the texture sheet the font's toolkit loads, the font's texture in it and the font's glyph file.
public class FontManager
{
	static FontManager m_Instance;

	public static FontManager Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = new FontManager();
			}
			return m_Instance;
		}
	}

	public string GetTextureSheetFilename(string fontID)
	{
		return fontID;
	}

	public string GetTextureFileName(string fontID)
	{
		return fontID + ".png";
	}

	public string GetFontFileName(string fontID)
	{
		return fontID + ".fnt";
	}
}
