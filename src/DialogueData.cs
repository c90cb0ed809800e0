/// <summary>
/// One line shown by DialogueGUI.
/// </summary>
public class DialogueData
{
    public string text;

    public DialogueData(string text)
    {
        this.text = text;
    }
}
