using UnityEngine;

public partial class CharacterInputController : MonoBehaviour
{
    //permite rotar libremente si hay por lo menos 1 dedo sobre la pantalla fuera del joystick
    private void ExpandNoTouchZone()
    {
        // While the joystick is held its zone widens to 337 by 450 so a drifting thumb keeps
        // steering, and rotation ignores that area.
        GetComponent<MouseLook>().rotateTouchPad.noTouchZone[0].width = 337f;
        camara.GetComponent<MouseLook>().rotateTouchPad.noTouchZone[0].width = 337f;
        GetComponent<MouseLook>().rotateTouchPad.noTouchZone[0].height = 450f;
        camara.GetComponent<MouseLook>().rotateTouchPad.noTouchZone[0].height = 450f;
        joystickPad.touchZone.width = 337f;
        joystickPad.touchZone.height = 450f;
    }

    //usa menor espacio para rotar por defecto
    private void RestrictNoTouchZone()
    {
        // Both MouseLook components and the joystick must share the same rectangle or touches get
        // read by both.
        GetComponent<MouseLook>().rotateTouchPad.noTouchZone[0].width = 300f;
        camara.GetComponent<MouseLook>().rotateTouchPad.noTouchZone[0].width = 300f;
        GetComponent<MouseLook>().rotateTouchPad.noTouchZone[0].height = 300f;
        camara.GetComponent<MouseLook>().rotateTouchPad.noTouchZone[0].height = 300f;
        joystickPad.touchZone.width = 300f;
        joystickPad.touchZone.height = 300f;
    }

}
