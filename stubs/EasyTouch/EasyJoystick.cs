// Stand-in for EasyTouch's joystick: the host moves or releases the stick, and while the
// joystick's object is active that raises On_JoystickMove or On_JoystickMoveEnd.
using System;
using UnityEngine;

public class MovingJoystick
{
    /// <summary>
    /// From -1 to 1 on each axis.
    /// </summary>
    public Vector2 joystickValue;

    /// <summary>
    /// The stick's angle from straight up, clockwise.
    /// </summary>
    public float Axis2Angle(bool inDegree)
    {
        float angle = (float)Math.Atan2(joystickValue.x, joystickValue.y);
        return inDegree ? angle * Mathf.Rad2Deg : angle;
    }
}

public class EasyJoystick : MonoBehaviour
{
    public delegate void JoystickMoveHandler(MovingJoystick move);

    public static event JoystickMoveHandler On_JoystickMove;
    public static event JoystickMoveHandler On_JoystickMoveEnd;

    public void Move(Vector2 value)
    {
        if (gameObject.activeInHierarchy && On_JoystickMove != null) On_JoystickMove(new MovingJoystick { joystickValue = value });
    }

    public void Release()
    {
        if (gameObject.activeInHierarchy && On_JoystickMoveEnd != null) On_JoystickMoveEnd(new MovingJoystick());
    }
}
