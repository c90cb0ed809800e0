/// <summary>
/// Base of every event sent through GameEventManager; listeners subscribe by the event's type.
/// </summary>
public class GameEvent
{
}
