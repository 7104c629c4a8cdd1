using UnityEngine;

/// <summary>
/// Turns the player about Y (axes MouseX) or the camera about X (axes MouseY, clamped) from the
/// drag on the rotate pad, or from the mouse without touch controls, times
/// CharacterInputController.rotationSpeed.
/// </summary>
public class MouseLook : MonoBehaviour
{
    public enum RotationAxes { MouseX, MouseY }
    public RotationAxes axes = RotationAxes.MouseX;

    public static bool controlesTouch;

    public TouchScroll rotateTouchPad;

    const float minimumY = -80f;
    const float maximumY = 80f;

    float rotationY;

    void Update()
    {
        Vector2 giro;
        if (controlesTouch)
        {
            // The drag in GUI units, scaled as Unity's mouse axes scale pixels (0.1 a pixel).
            giro = rotateTouchPad.getDesplazamiento() * 0.1f;
        }
        else
        {
            giro = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        }

        if (axes == RotationAxes.MouseX)
        {
            transform.Rotate(new Vector3(0, giro.x * CharacterInputController.rotationSpeed.x, 0));
        }
        else
        {
            float anterior = rotationY;
            rotationY = Mathf.Clamp(rotationY + giro.y * CharacterInputController.rotationSpeed.y, minimumY, maximumY);
            // Up is a negative turn about X.
            transform.Rotate(new Vector3(anterior - rotationY, 0, 0));
        }
    }
}
