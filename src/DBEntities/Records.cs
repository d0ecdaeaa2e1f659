namespace DBEntities
{
	/// <summary>
	/// Settings kept between runs: the game data build last loaded, and sound and music on or off.
	/// </summary>
	public class GameState
	{
		public string Build;
		public bool Sound;
		public bool Music;

		public void UpdateGameState(string build, bool sound, bool music)
		{
			Build = build;
			Sound = sound;
			Music = music;
		}
	}

	/// <summary>
	/// A named string kept in the local store.
	/// </summary>
	public class TempValue
	{
		public string Name;
		public string value;
	}

	/// <summary>
	/// Scores kept for one quest node.
	/// </summary>
	public class NodeScores
	{
		public int NodeID;
	}

	/// <summary>
	/// A store purchase kept in the local store: the product id (type), its receipt and transaction id.
	/// </summary>
	public class IOSTransaction
	{
		public string type;
		public string Receipt;
		public string TransactionID;
	}
}
