/// <summary>
/// What a tap or drag does to the cubes: Check fills them, Cross marks them blank. The numeric value
/// travels in the OnModeChanged event.
/// </summary>
public enum CubeMode
{
    Check,
    Cross
}
