/*
 * Shows one of two icons in a lobby slot: the controller icon for Controller, and the keyboard
 * icon for any other input type.
 */
using UnityEngine;
using UnityEngine.UI;

public class LobbySlotController : MonoBehaviour
{
    [SerializeField]
    private Image controller, keyboard;
    private ControllerType controllerType;

    public void SetControllerImage(ControllerType type)
    {
        controllerType = type;
        if (controllerType == ControllerType.Controller)
        {
            controller.enabled = true;
            keyboard.enabled = false;
        }
        else
        {
            controller.enabled = false;
            keyboard.enabled = true;
        }
    }
}
