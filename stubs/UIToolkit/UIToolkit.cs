// Stand-in for UIToolkit's UIToolkit: one texture-packer atlas on a layer, the sprites made from it and its touchables; atlases are art, so every frame is a blank 64x64 placeholder.
using System;
using System.Collections.Generic;
using UnityEngine;

public struct UITextureInfo
{
	public Rect frame;
}

public class UIToolkit : MonoBehaviour
{
	internal const float placeholderFrameSize = 64f;

	public string texturePackerConfigName;
	public Material material;
	public Texture2D overrideTexture;
	public string overrideName;

	internal readonly List<UISprite> sprites = new List<UISprite>();
	internal readonly List<ITouchable> touchables = new List<ITouchable>();

	// A frame's size: the override texture's for its name, else the blank placeholder frame's.
	public UITextureInfo textureInfoForFilename(string filename)
	{
		UITextureInfo info = new UITextureInfo();
		if (overrideTexture != null && sameName(overrideName, filename))
			info.frame = new Rect(0f, 0f, overrideTexture.width, overrideTexture.height);
		else
			info.frame = new Rect(0f, 0f, placeholderFrameSize, placeholderFrameSize);
		return info;
	}

	// The part of the frame (in UV units, 0..1) that a width x height crop from its top-left corner shows.
	public Rect GetUVRect(string filename, float width, float height)
	{
		Rect f = textureInfoForFilename(filename).frame;
		return new Rect(0f, 0f, Mathf.Clamp01(width / f.width), Mathf.Clamp01(height / f.height));
	}

	public void addSprite(UISprite sprite)
	{
		sprite.toolkit = this;
		if (!sprites.Contains(sprite))
			sprites.Add(sprite);
		if (sprite is ITouchable)
			addTouchable((ITouchable)sprite);
	}

	public void removeSprite(UISprite sprite, bool updateMesh)
	{
		sprites.Remove(sprite);
		touchables.Remove(sprite as ITouchable);
	}

	public void addTouchable(ITouchable touchable)
	{
		((UIObject)touchable).toolkit = this;
		if (!touchables.Contains(touchable))
			touchables.Add(touchable);
	}

	// The UI camera that draws the layer: the 3D one for the UIToolkit3DLayer layers, else the 2D one.
	public static Camera GetRenderCamera(int layer)
	{
		UI ui = UI.instance;
		if (ui == null)
			return null;
		return (ui.UICamera3d.cullingMask & (1 << layer)) != 0 ? ui.UICamera3d : ui.uiCamera;
	}

	internal bool holds(string filename)
	{
		return sameName(texturePackerConfigName, filename) || sameName(overrideName, filename);
	}

	internal void forget(UIObject o)
	{
		if (o is UISprite)
			sprites.Remove((UISprite)o);
		if (o is ITouchable)
			touchables.Remove((ITouchable)o);
	}

	static bool sameName(string a, string b)
	{
		if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
			return false;
		return string.Equals(System.IO.Path.GetFileNameWithoutExtension(a), System.IO.Path.GetFileNameWithoutExtension(b), StringComparison.OrdinalIgnoreCase);
	}

	protected void OnDestroy()
	{
		if (UI.instance != null)
			UI.instance.removeToolkit(this);
	}
}
