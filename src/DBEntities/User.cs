namespace DBEntities
{
	/// <summary>
	/// The signed-in account: server user ID, session token and Facebook id ("" for a guest).
	/// </summary>
	public class User
	{
		public int ID;
		public string Token;
		public string facebookID = string.Empty;

		/// <summary>
		/// The same Facebook id as facebookID.
		/// </summary>
		public string strFBID { get { return facebookID; } }

		/// <summary>
		/// The same Facebook id as facebookID.
		/// </summary>
		public string FBID { get { return facebookID; } }

		/// <summary>
		/// A Facebook id of 0 means no Facebook account (a guest).
		/// </summary>
		public void UpdateUser(int userID, long fbID, string token)
		{
			UpdateUser(userID, fbID == 0 ? string.Empty : fbID.ToString(), token);
		}

		public void UpdateUser(int userID, string fbID, string token)
		{
			ID = userID;
			facebookID = fbID ?? string.Empty;
			Token = token;
		}
	}
}
