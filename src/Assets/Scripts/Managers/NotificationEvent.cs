/// <summary>
/// One notification: its kind, the day (days since the start of time) it happened and its text.
/// </summary>
public class NotificationEvent
{
    public NotificationType Type;
    public int Day;
    public string Text;

    public NotificationEvent(NotificationType type, int day, string text)
    {
        Type = type;
        Day = day;
        Text = text;
    }
}
