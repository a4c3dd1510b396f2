namespace Config
{
    // The steering the settings store (Settings.GetControlType, InputController)
    public enum ControlType
    {
        Touch = 0,
        Gyro = 1
    }
}
