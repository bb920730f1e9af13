/// <summary>
/// This interface defines the caption and text of a message box.
/// </summary>
public interface MessageBoxInterface
{
    /// <summary>
    /// Title shown in the message box.
    /// </summary>
    string MessageBoxCaption { get; set; }
    /// <summary>
    /// Body text shown in the message box.
    /// </summary>
    string MessageBoxText { get; set; }
}
