/*
 * Downloads images from URLs, turns each finished download into a texture, and hands it to a new
 * UIToolkit registered with the shared UI on a given layer. Callers use the singleton and call
 * Request with a name; reusing a name first tears down the earlier entry. Entries are value
 * structs kept in a list, so each helper takes an entry and returns a changed copy that the caller
 * must write back. Update polls every frame, moving entries from WaitingForTexture to
 * TextureLoaded to FullyLoaded. The callback gets the name on success or null on failure.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class RemoteTextureManager : MonoBehaviour
{
    private struct RemoteTexture
    {
        public string Name;
        public int Layer;
        public string URL;
        public WWW Request;
        public Texture2D texture;
		public UIToolkit Toolkit;
        public GameObject ToolkitGameObject;
        /// <summary>
        /// Only RemoveToolkit sets Closed, and only for entries that had reached FullyLoaded.
        /// </summary>
        public RemoteTextureState	State;
        public Action<string> Callback;
    }

	private enum RemoteTextureState
	{
		New,
		WaitingForTexture,
		TextureLoaded,
		FullyLoaded,
		Closed
	}
	
    private List<RemoteTexture> m_RemoteTextures = new List<RemoteTexture>();
    
    private static RemoteTextureManager _manager = null;
    /// <summary>
    /// Reuses the component on a root-level object named RemoteTextureManager if one exists, and
    /// creates that object only when no such component is found.
    /// </summary>
    public static RemoteTextureManager Instance
    {
        get
        {
            if (_manager==null)
            {
                GameObject gameObject = GameObject.Find("/RemoteTextureManager");
				if (gameObject != null)
				{
					_manager = gameObject.GetComponent<RemoteTextureManager>();
				}
                if (_manager == null)
                {
                    gameObject = new GameObject("RemoteTextureManager");
                    _manager = gameObject.AddComponent<RemoteTextureManager>();
                }
            }
            return _manager;
        }
    }

	public void Request(string name, int layer, string url, Action<string> callback)
    {
		// Remove the region if it was already open
		Remove(name);

		// setup the request
		RemoteTexture remote = new RemoteTexture();
		remote.Name = name;
		remote.Layer = layer;
		remote.URL = url;
		remote.Callback = callback;
		remote.State = RemoteTextureState.New;
		remote.Request = null;
		remote.texture = null;

		// make the remote texture request
		remote = RequestTexture(remote);

		// add the remote region to the array
		m_RemoteTextures.Add(remote);
    }
    
    public void Remove(string name)
    {
		// Stops at the first match; because Request removes before adding, a name normally appears
		// at most once.
		for (int i=0; i<m_RemoteTextures.Count; i++)
		{
			if (m_RemoteTextures[i].Name == name)
			{
				// Unity objects are destroyed only for FullyLoaded entries; entries in other
				// states are just dropped from the list.
				m_RemoteTextures[i] = RemoveToolkit(m_RemoteTextures[i]);
				m_RemoteTextures.RemoveAt(i);
				return;
			}
		}
    }

    private RemoteTexture RequestTexture(RemoteTexture remote)
    {
		// Only spaces are escaped, so "a b.png" becomes "a%20b.png" and every other character is
		// sent as given.
		remote.Request = new WWW(remote.URL.Replace(" ", "%20"));
		remote.State = RemoteTextureState.WaitingForTexture;
		return remote;
    }
    
    private void Update()
    {
		// see if any remote textures have loaded
		for (int i=0; i<m_RemoteTextures.Count; i++)
		{
			// Only entries whose download has finished while in WaitingForTexture pass, so each
			// entry is converted at most once.
			if (NeedTextureCreation(m_RemoteTextures[i]) == true)
			{
				m_RemoteTextures[i] = CreateTexture(m_RemoteTextures[i]);
				// A null texture here means the request reported an error, which CreateTexture
				// records by leaving the texture unset.
				if (m_RemoteTextures[i].texture == null)
				{
					// Couldn't load the texture, so make it not show up in the popup menu
					if (m_RemoteTextures[i].Callback != null)
					{
						m_RemoteTextures[i].Callback(null);
					}
					RemoveToolkit(m_RemoteTextures[i]);
				}
				else
				{
					m_RemoteTextures[i] = MakeToolkit(m_RemoteTextures[i]);
				}
			}
		}
    }

	private bool NeedTextureCreation(RemoteTexture remote)
	{
		if (remote.State == RemoteTextureState.WaitingForTexture &&
			remote.Request.isDone == true)
		{
			return true;
		}

		return false;
	}

    private RemoteTexture CreateTexture(RemoteTexture remote)
    {
		// make sure there are no pending loads
        if (remote.State == RemoteTextureState.WaitingForTexture &&
			remote.Request.isDone == true)
		{
			if (remote.Request.error != null)
			{
				// error loading the texture
				remote.texture = null;
				remote.Request = null;
				remote.State = RemoteTextureState.TextureLoaded;
			}
			else
			{
				// create the texture
				remote.texture = new Texture2D(4, 4, TextureFormat.DXT1, false);
				remote.texture.wrapMode = TextureWrapMode.Clamp;
				remote.Request.LoadImageIntoTexture(remote.texture);
				// The finished request is released, since nothing reads it after loading.
				remote.Request = null;
				remote.State = RemoteTextureState.TextureLoaded;
			}
		}

		return remote;
    }

    private RemoteTexture MakeToolkit(RemoteTexture remote)
    {
        // Guards against entries that are not yet loaded or are already turned into a toolkit.
        if (remote.State != RemoteTextureState.TextureLoaded)
        {
            return remote;
        }

        Texture2D texture = remote.texture;
        if (texture != null)
        {
            remote.ToolkitGameObject = new GameObject(remote.Name + "Toolkit");
            remote.ToolkitGameObject.transform.parent = UI.instance.transform;
            // The object stays inactive while the texture, name and material are set and the
            // toolkit is added to the UI. It is switched on only after that.
            remote.ToolkitGameObject.active = false;
            remote.Toolkit = remote.ToolkitGameObject.AddComponent<UIToolkit>();
            remote.Toolkit.overrideTexture = texture;
            remote.Toolkit.overrideName = remote.Name;
            remote.Toolkit.material = new Material(Shader.Find("UIToolkit/Alpha Enabled (Default)"));
            UI.instance.GetComponent<UI>().addToolkit(remote.Toolkit,
                LayerMask.LayerToName(remote.Layer));
            remote.ToolkitGameObject.active = true;

            if (remote.Callback != null)
            {
                remote.Callback(remote.Name);
            }

            // FullyLoaded tells RemoveToolkit that this entry owns a GameObject, material and
            // texture that must be destroyed.
            remote.State = RemoteTextureState.FullyLoaded;
        }

        return remote;
    }

    private RemoteTexture RemoveToolkit(RemoteTexture remote)
    {
        if (remote.State == RemoteTextureState.FullyLoaded)
        {
            // The UI may already be gone during teardown; the objects are destroyed either way.
            if (UI.instance != null)
            {
                UI.instance.removeToolkit(remote.Toolkit);
            }
            UnityEngine.Object.Destroy(remote.ToolkitGameObject);
            UnityEngine.Object.Destroy(remote.Toolkit.material);
            UnityEngine.Object.Destroy(remote.texture);
            remote.State = RemoteTextureState.Closed;
        }

        return remote;
    }
	
    protected void OnDestroy()
    {
        m_RemoteTextures = null;
        // Clearing the static lets the next Instance access find or create a fresh manager.
        _manager = null;
    }
}
