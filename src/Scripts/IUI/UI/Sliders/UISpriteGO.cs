/*
 * Sets whether the sprite refreshes its position on scaling, turning this off for absolute
 * coordinates.
 */
using UnityEngine;

public class UISpriteGO : MonoBehaviour
{
    public UISprite sprite;
    public bool useAbsoluteCoordinates = true;

    void Start()
    {
        sprite.autoRefreshPositionOnScaling = !useAbsoluteCoordinates;
    }

    void OnDestroy()
    {
        sprite = null;
    }
}
