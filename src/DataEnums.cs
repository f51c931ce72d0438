/// <summary>
/// Sent as the "platform" number of every backend request.
/// </summary>
public enum MobilePlatforms
{
	Android,
	iOS,
	Web
}

/// <summary>
/// Position flags of PlayerData.positionID.
/// </summary>
public enum Position
{
	Keeper = 1
}
