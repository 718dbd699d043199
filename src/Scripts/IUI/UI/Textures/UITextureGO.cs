/*
 * Creates a UITexture for the named image at start and binds it to this object's UIElementGO. When
 * a UIResizer is present, the texture is sized by it and then either cropped to that size or
 * measured for stretch. setImage moves the sprite to the toolkit for a new image and resizes it.
 * Resize is also what UIResizer.RefreshResize calls.
 */
using UnityEngine;

public class UITextureGO : MonoBehaviour, IUI
{
    private bool _IsCreated = false;

    public bool IsCreated
    {
        get { return _IsCreated; }
    }

    public UITexture texture;
    #region Dependencies
    public string filename;
    public int pixelsExtruded;
    public bool croppingEnabled;
    public Color color = Color.white;
    public bool centerize = true;

    #endregion

    protected void Start()
    {
        Create();
        Utility.transformZeroing(transform);
    }

    public void Create()
    {
        if (UI.instance == null)
        {
            return;
        }

        UIToolkit toolkit = UI.instance.getToolkit(filename, gameObject.layer);
		
        UIResizer resizer = GetComponent<UIResizer>();
        if (resizer != null)
        {
            texture = UITexture.create(toolkit, filename, 0, 0, resizer.width, resizer.height, 0, pixelsExtruded);
            // Cropping sets the UV frame from GetUVRect for the resizer size instead of recording
            // stretch.
            if (croppingEnabled)
            {
                crop(resizer);
            }
            else
            {
                resizer.TestStretching(toolkit.textureInfoForFilename(filename), texture);
            }

        }
        else
        {
            texture = UITexture.create(toolkit, filename, 0, 0, 0);
        }

        //"hide" this texture until the Update computes correct translation for it.
        texture.hidden = true;
        texture.color = color;

        texture.ChangeClient(UIElementGO.GO2UIElementGO(this.gameObject));

        if (centerize)
            texture.centerize();

		_IsCreated = true;
    }

    public void setImage(string name)   //not support crop/resize
    {
        if (texture == null) 
            return;
        // The parent at entry is saved and set back once the sprite has changed toolkits.
        Transform transform = this.transform.parent;
        UIToolkit toolkit = UI.instance.getToolkit(name, gameObject.layer);

        if (toolkit != null)
        {
            // The sprite leaves its old toolkit and joins the new one before its image and natural
            // size are set.
            texture.manager.removeSprite(texture, false);
            this.filename = name;
            texture.manager = toolkit;
            toolkit.addSprite(texture);
            texture.setSpriteImage(name);
            texture.useNaturalSize(name);

            Resize(); // include croping or stretching
			this.transform.parent = transform;
        }
    }

    public void Resize()
    {
        UIResizer resizer = GetComponent<UIResizer>();
        if (resizer != null)
        {
            //update the image size
            if (texture.width != resizer.width || texture.height != resizer.height)
            {
                texture.setSize(resizer.width, resizer.height);
                if (croppingEnabled)
                {
                    crop(resizer);
                }
                else
                {
                    resizer.TestStretching(texture.manager.textureInfoForFilename(filename), texture);
                }

            }
        }
    }

    public void bound(float w, float h)
    {
        texture.bound(w, h);
    }

    public void crop(UIResizer resizer)
    {
        texture.uvFrame = texture.manager.GetUVRect(filename, resizer.width, resizer.height);
    }



    public void OnDestroy() 
    {
        if (texture != null)
            texture.destroy();
    }
}
