/// <summary>
/// Request with Type 9 that sends a whole DBPlayerRecord as Data.
/// </summary>
public class DBRequestSyncPlayer : DBRequest
{
	public DBPlayerRecord Data;
	
	public DBRequestSyncPlayer()
	{
		Type = 9;
	}
}
