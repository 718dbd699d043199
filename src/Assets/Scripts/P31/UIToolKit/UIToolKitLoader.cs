/*
 * Creates or reuses UIToolkit components described by ToolkitInfo entries, and registers the new
 * ones with UI.instance. LoadToolkits fills two lists: m_Toolkits holds every toolkit in input
 * order, and m_OwnedToolkits holds only those this loader added. UnloadToolkits removes and
 * destroys just the owned ones. m_OwnedToolkits also acts as the loaded flag, so a second
 * LoadToolkits does nothing until UnloadToolkits resets it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIToolKitLoader
{
	public struct ToolkitInfo
	{
		public string m_Name;
		public string m_FontName;
		public string m_Filename;
		public bool m_Alpha;
		public string m_Layer;
	}
	ToolkitInfo[] m_ToolkitsToLoad;
	List<UIToolkit> m_OwnedToolkits;
	List<UIToolkit> m_Toolkits;
	
	private UIToolKitLoader()
	{
	}
	
	public UIToolKitLoader(params ToolkitInfo[] toolkitsToLoad)
	{
		m_ToolkitsToLoad = toolkitsToLoad;
	}
	
	/// <summary>
	/// Returns null before LoadToolkits and after UnloadToolkits.
	/// </summary>
	public List<UIToolkit> GetToolkits()
	{
		return m_Toolkits;
	}
	
	public void LoadToolkits()
	{
		if(m_OwnedToolkits != null)
		{
			return;
		}
		
		m_OwnedToolkits = new List<UIToolkit>();
		m_Toolkits = new List<UIToolkit>();
		
		foreach(ToolkitInfo toolkitInfo in m_ToolkitsToLoad)
		{
			// A foreach variable over a struct array can't be modified, so the fields are changed
			// on a copy. m_ToolkitsToLoad keeps its original values.
			ToolkitInfo info = toolkitInfo;
			// A font entry takes its filename from the font's texture sheet, uses that filename as
			// the object name when none was given, and forces the alpha shader.
			if(info.m_FontName != null)
			{
				string txFilename = FontManager.Instance.GetTextureSheetFilename(info.m_FontName);
				if(info.m_Name == null)
				{
					info.m_Name = txFilename;
				}
				info.m_Filename = txFilename;
				info.m_Alpha = true;
			}
		
			// An existing object with this name is reused. Otherwise a new one is created under
			// the object named UI.
			GameObject go = GameObject.Find(info.m_Name);
			if(go == null)
			{
				GameObject uiRoot = GameObject.Find("UI");
				go = new GameObject(info.m_Name);
				go.transform.parent = uiRoot.transform;
			}
		
			// A toolkit already on the object is used but not owned, so UnloadToolkits leaves it
			// alone.
			UIToolkit tk = go.GetComponent<UIToolkit>();
			if(tk == null)
			{
				// Turn off while modifying
				go.active = false;
				tk = go.AddComponent<UIToolkit>();
				tk.texturePackerConfigName = info.m_Filename;
				string shaderName = info.m_Alpha ? 
														"UIToolkit/Alpha Enabled (Default)" : 
														"UIToolkit/No Alpha";
				tk.material = new Material(Shader.Find(shaderName));
				UI.instance.addToolkit(tk, info.m_Layer);
				// Turn back on
				go.active = true;
				
				m_OwnedToolkits.Add(tk);
			}
			
			m_Toolkits.Add(tk);
		}
	}
	
	public void UnloadToolkits()
	{
		if(m_OwnedToolkits == null)
		{
			return;
		}
		
		foreach(UIToolkit tk in m_OwnedToolkits)
		{
			if(tk != null)
			{
				UI.instance.removeToolkit(tk);
				GameObject.Destroy(tk.gameObject);
			}
		}
		
		m_OwnedToolkits = null;
		m_Toolkits = null;
	}
	
	/// <summary>
	/// Returns the name as it was passed in. For a font entry with no name, this stays null even
	/// after loading.
	/// </summary>
	public string getNameOfToolkitToLoad( int i )
	{
		return m_ToolkitsToLoad[i].m_Name;
	}
}
