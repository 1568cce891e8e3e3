using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Receives PlayerInput's action messages and hands each on to the cat's components as the messages
/// they listen for. Its own message names differ from those, since PlayerInput's messages reach
/// every component of the object too.
/// </summary>
public class CatInput : MonoBehaviour
{
    public void OnMoveInput(InputValue value)
    {
        var movement = value.Get<Vector2>();
        SendMessage("OnMove", movement, SendMessageOptions.DontRequireReceiver);
        SendMessage("Walk", movement, SendMessageOptions.DontRequireReceiver);
    }

    public void OnJumpInput(InputValue value)
    {
        SendMessage(value.isPressed ? "OnPrepareJump" : "OnJump", SendMessageOptions.DontRequireReceiver);
    }

    public void OnBiteInput(InputValue value)
    {
        SendMessage(value.isPressed ? "OnBite" : "OnStopBiting", SendMessageOptions.DontRequireReceiver);
    }

    public void OnGrabInput(InputValue value)
    {
        SendMessage(value.isPressed ? "OnGrab" : "OnDrop", SendMessageOptions.DontRequireReceiver);
    }

    public void OnMeowInput(InputValue value)
    {
        if (value.isPressed)
        {
            SendMessage("OnMeow", SendMessageOptions.DontRequireReceiver);
            SendMessage("Meow", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnRagdollInput(InputValue value)
    {
        if (value.isPressed)
        {
            SendMessage("OnToggleRagdoll", SendMessageOptions.DontRequireReceiver);
        }
    }
}
