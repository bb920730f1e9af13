namespace MivaToMain.Util
{
    /// <summary>A joystick button was pressed.</summary>
    internal delegate void JoystickNotify();
}
