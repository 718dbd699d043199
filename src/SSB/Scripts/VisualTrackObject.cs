/*
 * Empty abstract component type marked with ExecuteInEditMode; it declares no members.
 */
using UnityEngine ;

[ExecuteInEditMode()]
public abstract class VisualTrackObject : MonoBehaviour
{
}
