namespace DBEntities
{
	/// <summary>
	/// A Facebook friend as the game keeps it: name, picture and, once known, their player.
	/// </summary>
	public class FBUser
	{
		public string facebookID;
		public string FBName;
		public string FBPic;
		public int UserID;
		public int NodeID;
		public int Level;

		/// <summary>
		/// The same Facebook id as facebookID.
		/// </summary>
		public string strFBID { get { return facebookID; } }

		public FBUser()
		{
		}

		public FBUser(string facebookID, string name, string picUrl)
		{
			this.facebookID = facebookID;
			this.FBName = name;
			this.FBPic = picUrl;
		}
	}
}
