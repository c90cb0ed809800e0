/// <summary>
/// State of one puzzle cube, shown by its turn: Off 0°, On 90°, Cross 180°.
/// </summary>
public enum CubeState
{
    Off,
    On,
    Cross
}
