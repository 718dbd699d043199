/*
 * Connects an ITouchable UI element to a callback named in the serialized Callback string and, in
 * 3D, to a trigger collider that follows its touch frame. Assigning touchable parses the string
 * and resolves the named type and method by reflection. It then stores a delegate matching the
 * element's touch or change event in CallbackDelegate, which owner components such as UISliderGO
 * and UITouchTextGO add to that event. When the method cannot be called directly, the delegate
 * goes to SendMessageCallback instead, which forwards to a scene object found by name.
 */
using System;
using System.Reflection;
using UnityEngine;

public class UITouchableGO : MonoBehaviour
{
    /// <summary>holder for Callback function</summary>
    public string Callback;

    /// <summary>Callback with reflaction</summary>
    public Delegate CallbackDelegate;
    #region Callback Reflaction

    GameObject SendMessageTarget = null;
    string SendMessageMethod = null;

    ITouchable _touchable;

	public bool in3D;
    private BoxCollider box;
    private Rigidbody body;
    public string[] args;
    public bool highlighted;
    public bool centerize = true;

    private static char[] parenthesisSeparators = { '(', ')' };
    private static char[] nameSeparators = { '.', ' ' };
    private static char[] argumentSeparators = { ',', ' ' };

    #endregion

	public ITouchable touchable {
		get{
			return _touchable;
		}
		set{
			_touchable = value;
			SetTouchable();
		}
	}

    private void SetTouchable()
    {
        if (_touchable == null)
            return;

        _touchable.in3D = in3D;

        // Example: "Menu.OnPlay(a, b)" splits on parentheses into "Menu.OnPlay" and "a, b", giving
        // nameParts Menu and OnPlay and args a and b; a space also separates type from method.
        // Callback must be non-null here because it is split unconditionally.
        string[] tokens = Callback.Split(parenthesisSeparators, StringSplitOptions.RemoveEmptyEntries);
        string[] nameParts = null;
        if (tokens.Length > 0)
        {
            nameParts = tokens[0].Split(nameSeparators, StringSplitOptions.RemoveEmptyEntries);
        }

        if (tokens.Length == 2)
        {
            args = tokens[1].Split(argumentSeparators, StringSplitOptions.RemoveEmptyEntries);
        }

        if (nameParts != null && nameParts.Length >= 2)
        {
            // The delegate is built once, and later assignments keep the existing one.
            if (CallbackDelegate == null)
            {
                Type type = Type.GetType(nameParts[0]);
                MethodInfo callbackMethod = null;
                Component callbackComponent = null;
                if (type != null)
                {
                    callbackMethod = type.GetMethod(nameParts[1]);
                    callbackComponent = this.GetComponent(type);
                }
                bool canInvokeNormal = (callbackMethod != null && (callbackMethod.Attributes & MethodAttributes.Static) != MethodAttributes.Static);                
                // Falls back to SendMessage when the type is unknown, the method is missing, or an
                // instance method has no component of that type on this object. The first name
                // part is then used as a scene object name.
                if (type == null || (canInvokeNormal && callbackComponent == null) || callbackMethod == null)
                {
                    SendMessageTarget = GameObject.Find(nameParts[0]);
                    SendMessageMethod = nameParts[1];

                    type = Type.GetType("UITouchableGO");
                    callbackMethod = type.GetMethod("SendMessageCallback");
                    callbackComponent = this.GetComponent(type);
                }

                CreateDelegate(type, callbackMethod, callbackComponent);
            }
        }

        if (in3D)
        {
            body = this.gameObject.AddComponent<Rigidbody>();
            box = this.gameObject.AddComponent<BoxCollider>();

            box.size = new Vector3(_touchable.touchFrame.width, _touchable.touchFrame.height, 0);
            box.isTrigger = true;

            body.isKinematic = true;
        }

        // x,y center add
        if (!centerize && box != null)
        {
            box.center = new Vector3(_touchable.touchFrame.width / 2,
                                        -_touchable.touchFrame.height / 2, 0);
        }

        //make new bind for two type click listener, in specific textureGO we have the touchableGO for it
        UIElement ele = this.gameObject.GetComponent<UIElement>();
        // Any UIElement on this object is disabled once a touchable is assigned.
        if (ele != null)
            ele.enabled = false;
    }

    public void SendMessageCallback(ITouchable sender)
    {
        if (SendMessageTarget != null && SendMessageMethod != null)
        {
            SendMessageTarget.SendMessage(SendMessageMethod, sender);
        }
    }

    private void CreateDelegate(Type callbackClass, MethodInfo callbackMethod, Component callbackComponent)
    {
        System.Reflection.EventInfo eve = null;

        // The event is chosen by the element's runtime type, and an element of none of these types
        // leaves CallbackDelegate null.
        if (_touchable is UIButton)
        {
            eve = typeof(UIButton).GetEvent("onTouchUpInside");
        }
        else if (_touchable is UITextButton)
        {
            eve = typeof(UITextButton).GetEvent("onTouchUpInside");
        }
        else if (_touchable is UITouchableObject)
        {
            eve = typeof(UITouchableObject).GetEvent("onTouch");
        }
        else if (_touchable is UISlider)
        {
            eve = typeof(UISlider).GetEvent("onChange");
        }

        if (eve != null)
        {
            // Static methods are bound without a target; instance methods are bound to the
            // component found on this object.
            if ((callbackMethod.Attributes & MethodAttributes.Static) == MethodAttributes.Static)
            {
                this.CallbackDelegate = Delegate.CreateDelegate(eve.EventHandlerType, callbackMethod);
            }
            else
            {
                this.CallbackDelegate = Delegate.CreateDelegate(eve.EventHandlerType, callbackComponent, callbackMethod);
            }
        }
    }

    protected void Update()
    {
        if (touchable != null && box != null && box.enabled)
        {
            // A highlight change only resizes the box. A dirty touch frame recenters the box on
            // the frame's middle and resizes it, with the transform backed up and restored around
            // the change.
            if (touchable.highlighted != highlighted) {
                highlighted = touchable.highlighted;
                box.size = new Vector3(
                    touchable.touchFrame.width,
                    touchable.touchFrame.height,
                    0
                );
            }
            else if (
				touchable.isTouchFrameDirty()) {

				Utility.TransformBackup transformBackup = Utility.StartUIToolkitTransformChange(transform);
				
				// Compute the center location.
                box.center = new Vector3(
                    touchable.touchFrame.x + touchable.touchFrame.width / 2,
					touchable.touchFrame.y + touchable.touchFrame.height / 2,
                    0
                );
				
				Utility.StopUIToolkitTransformChange(transform, transformBackup);

                box.size = new Vector3(
                    touchable.touchFrame.width,
                    touchable.touchFrame.height,
                    0
                );
			}
        }
    }

    public void updateBoxCenter(Vector3 center)
    {
        box.center = center;
    }

    public void OnDestroy()
    {
        Callback = null;
        CallbackDelegate = null;
        SendMessageTarget = null;
        SendMessageMethod = null;
        _touchable = null;
        box = null;
        body = null;
        args = null;
    }

}
