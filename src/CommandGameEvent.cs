/// <summary>
/// An event named by a command string, such as "OnWrongAnswer", with a number and an optional text.
/// Senders pass -1 as longParam when there is no number to carry.
/// </summary>
public class CommandGameEvent : GameEvent
{
    public string command;
    public long longParam;
    public string text;

    public CommandGameEvent(string command, long longParam, string text = "")
    {
        this.command = command;
        this.longParam = longParam;
        this.text = text;
    }
}
