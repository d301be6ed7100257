// What a notification is about: the realm (wars, revolts, the dragon) or the player's company.
public enum NotificationType
{
	WorldEvent,
	GuildEvent
}
