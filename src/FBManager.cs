/*
 * Wraps the Facebook SDK in a MonoBehaviour singleton that stays alive across scene loads. Start
 * registers the first instance and runs FB.Init once. After init or login, a /me Graph request
 * goes to MeCallback, which uses Json.NET to rebuild the static friends list with the player
 * first, then raises FBLoginCompleted. getRequests fetches the player's app requests, keeps at
 * most ten, deletes same-sender same-type duplicates through deleteRequest, and reports through
 * RequestsUpdated. The class also sends life and key requests, downloads profile pictures, and
 * runs a one-shot timer.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class FBManager : MonoBehaviour {
	public delegate void onEvent();
	public static event Action<string> InitCompleted;
	public static event Action<string> FBPictureLoaded;
	public static event Action FBLoginCompleted;
	public static event Action FBLoggedOut;
	public event EventHandler<EXTEventArgs> RequestCompleted;
	public event EventHandler<EXTEventArgs> RequestsUpdated;
	public event EventHandler<EXTEventArgs> RequestDeleted;
	/// <summary>
	/// Static, so once the first init callback has run, later instances skip FB.Init.
	/// </summary>
	static bool isInit = false;
	static string lastResponse = string.Empty;
	/// <summary>
	/// Replaced on each successful /me response.
	/// </summary>
	public static FBUserResponse me; // Cache me in
	/// <summary>
	/// After MeCallback the player's own entry comes first, followed by the Graph friends.
	/// </summary>
	public static List<iFBUserData> friends = new List<iFBUserData>();
	static List<iFBUserData> invitable_friends = new List<iFBUserData>();
	/// <summary>
	/// Filled by getRequests and trimmed by deleteRequest.
	/// </summary>
	public static List<FBAPIRequest> _userRequests = new List<FBAPIRequest>();
	public static FBManager instance;

	public static bool IsLoggedIn {
		get { return FB.IsLoggedIn; }
	}

	/// <summary>
	/// Logs and returns null until some FBManager has run Start.
	/// </summary>
	public static FBManager GetInstance() {
		if (FBManager.instance != null) {
			return FBManager.instance;
		}
		Debug.Log("FBManager: Instance is null");
		return null;
	}

	public List<FBAPIRequest> UserRequests {
		get{return _userRequests;}
		set{_userRequests = value;}
	}

	void Start() {
		DontDestroyOnLoad(this.gameObject);
		// Only the first FBManager to start becomes the shared instance.
		if (FBManager.instance == null) {
			FBManager.instance = this;
		}

		if (!isInit) {
			this.CallFBInit();
		}
	}

	void CallFBInit() {
		FB.Init(OnInitComplete, OnHideUnity, null);
	}

	private void OnInitComplete() {
		isInit = true;
		// A session still logged in from earlier gets its profile fetched here without a login
		// prompt.
		if (FB.IsLoggedIn)  {
			Debug.Log("Login Was Successful!");
			lastResponse = "Login was successful!";
			// Requests id, name, email, picture and up to 100 friends, each with name, id and
			// picture.
			FB.API("/me?fields=id,name,email,picture,friends.limit(100).fields(name,id,picture)", HttpMethod.GET, MeCallback);
		}

	}

	public void CallFBLogin()  {
		Debug.Log("FBLogin Attempt... it might be here!");
		var perms = new List<string>(){"email","user_friends"};
		// The outcome goes to LoginCallback.
		FB.LogInWithReadPermissions(perms, LoginCallback);
	}

	public void CallFBLogout()  {
		FB.LogOut();
		// Raised right after LogOut; the cached me and friends lists are left as they are.
		if (FBLoggedOut != null) FBLoggedOut();
	}

	private void OnHideUnity(bool isGameShown) {
		Debug.Log("Is game showing? " + isGameShown);
	}

	/// <summary>
	/// Only the success branch goes on to MeCallback; the other two outcomes are only recorded in
	/// lastResponse.
	/// </summary>
	private void LoginCallback(ILoginResult result) {
    if (result.Error != null) {
			lastResponse = "Error Response:\n" + result.Error;
    }
    else if (!FB.IsLoggedIn) {
			lastResponse = "Login cancelled by Player";
    }
    else {
			lastResponse = "Login was successful!";
			FB.API("/me?fields=id,name,email,picture,friends.limit(100).fields(name,id,picture)", HttpMethod.GET, MeCallback);
    }
  }

	private void MeCallback(IGraphResult result) {
		if (result.Error != null) {
			lastResponse = "Error Response:\n" + result.Error;
		} else {
			Debug.Log("RESULT: "+result.RawResult);
			
			try {
				FBUserResponse u = JsonConvert.DeserializeObject<FBUserResponse>(result.RawResult); // New Method, Json.Net deserialization
				if (u != null) {
					me = u;
					// Clearing first keeps a repeated login from listing friends twice.
					friends.Clear();
					// The player is added as a friend so that getFriendIDs includes their own id.
					FBUserData self = new FBUserData();
					self.id = me.id;
					self.name = me.name;
					if (me.picture != null) {
						self.picture = me.picture;
					}
					Debug.Log("ADDINg Me FRIEND> ????");
					AddFriend(self);
					if (me.friends != null) {
						foreach(FBUserData fbf in me.friends.data) {
							AddFriend(fbf);
						}
					}
				}
				// Raised whenever the try block gets this far, including when deserialization
				// returned null.
				if (FBLoginCompleted != null) {
					FBLoginCompleted();
					Debug.Log("IDS OF FRIENDS ------->>>>>> "+getFriendIDs());
				}

			} catch (Exception ex) {
				// An exception before this point means FBLoginCompleted is not raised.
				Debug.LogError(ex.Message);
			}
		}
	}

	private IEnumerator postRequest(string url, WWWForm postData) {
		WWW request = new WWW(url, postData);
		yield return request;
		if(request.error != null){
			Debug.Log(request.error);
		}	
		Debug.Log(request.text);
	}
	
	private void AddFriend(iFBUserData friend) {
		friends.Add(friend);
		// Only entries that carry picture data get Init.
		if (friend.getPictureData() != null) {
			friend.Init();
		}
	}
	
	/// <summary>
	/// Comma-joins every id in list order; for ids "1", "2", "3" it returns "1,2,3", and for an
	/// empty list it returns an empty string.
	/// </summary>
	public static string getFriendIDs() {
		string FB_IDs = string.Empty;
		
		if (friends.Count > 0) {
			FB_IDs += string.Join(",", friends.Select(f => f.getID()).ToArray());
		}
		return FB_IDs;
	}

	#region CheckPermission

	private void checkPermissionCb (IResult r) {
		Debug.Log("RESULT PERMISSION :" + r.RawResult);
	}
	
	#endregion
	
	private void iFriendsCallback(IResult result) {
		try {
			FBFriendsDataResponse fbf_drsp = JsonConvert.DeserializeObject<FBFriendsDataResponse>(result.RawResult);
			// Entries are appended without clearing, so repeated callbacks add to the list.
			if (fbf_drsp.data != null && fbf_drsp.data.Count > 0) {
				foreach (FBUserData fbf in fbf_drsp.data) {
					invitable_friends.Add(fbf);
					fbf.Init();
					LoadPicture(fbf);
				}
			}
		} catch (Exception ex) {
			Debug.LogError(ex.Message);
		}
	}

	public void LoadPicture(iFBUserData fbuser) {
		// The Graph call on the picture URL serves only as an error check; on success the same URL
		// is downloaded by coroutine.
		FB.API(fbuser.getPictureURL(), HttpMethod.GET, result => {
			if (result.Error != null) {
				Debug.LogError(result.Error);
				return;
			}
			string url = fbuser.getPictureURL();
			StartCoroutine(LoadPictureEnumerator(fbuser, url));
		});
	}

	private IEnumerator LoadPictureEnumerator(iFBUserData fbuser, string url) {
		WWW www = new WWW(url);
		yield return www;
		fbuser.setTexture(www.texture);
		// Passes the user id so listeners can tell whose picture arrived.
		if (FBPictureLoaded != null)
			FBPictureLoaded(fbuser.getID());
	}
	
	private void LoadScores() {
		// The response is only logged.
		FB.API("/app/scores", HttpMethod.GET, ScoresCallback);
	}
	
	private void ScoresCallback(IGraphResult result) {
		if (result.Error == null) {
			Debug.Log("SCORES LOADED: "+result.RawResult);
		} else {
			Debug.LogError(result.Error);
		}
	}
	
	public static List<iFBUserData> Friends {
		get {
			if (friends != null) {
				return friends;
			} else {
				return null;
			}
		}
	}
	
	public static List<iFBUserData> Invitable_Friends {
		get {
			if (invitable_friends != null) {
				return invitable_friends;
			} else {
				return null;
			}
		}
	}
	
	public static List<iFBUserData> GetFriendsOfType(FBFriendType t) {
		// FRIEND gives friends; any other value gives the invitable list.
		if (t == FBFriendType.FRIEND) {
			return friends;
		} else {
			return invitable_friends;
		}
	}

	#region apprequests
	public void getRequests(){

		if(!IsLoggedIn)
			return;

		// The list is empty from here until the callback refills it.
		_userRequests.Clear();
		Debug.Log("FBIOSManager.getRequests()");
		
			FB.API ("/me/apprequests", HttpMethod.GET, delegate (IGraphResult fbresult) {
			Debug.Log("FBIOSMnager.getRequests() => callback" +fbresult.RawResult);
			if (fbresult.Error != null)
			{
				OnRequestsUpdated(new EXTEventArgs(false, fbresult.Error));
			}
			else if (fbresult == null)
			{
				OnRequestsUpdated(new EXTEventArgs(false, "result null"));
			}
			else
			{
				try{
				//API returns many items make sure you parse correctly.
				Dictionary<string, object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(fbresult.RawResult);
				// The "data" array is turned back into a string and deserialized a second time as
				// typed requests.
				string result = dict["data"].ToString();
				Debug.Log("The DATA REQUEST FB: "+result);
				List<FBAPIRequest> data = JsonConvert.DeserializeObject<List<FBAPIRequest>>(result) ;
				for(int i=0;i<data.Count;i++){
					FBAPIRequest fbr = data[i];
					fbr.request_id = data[i].request_id;
					fbr.message = data[i].message;
					// Each request's data field holds the JSON string sent by the AppRequest calls
					// below, which is parsed to get its type.
					fbr.dataObj = JsonConvert.DeserializeObject<FBAPIRequestData>((data[i].data).ToString());
					// A request with the same sender id and type as one already kept is deleted on
					// the server; for example, a second type "0" request from the same sender is
					// removed and only the first is kept.
					if(_userRequests.Exists(x => x.from.id == fbr.from.id && x.dataObj.type == fbr.dataObj.type )){
						deleteRequest(fbr.request_id);
					}
					else {
						_userRequests.Add(fbr);
					}
					// Checked after each add or delete, so at most ten are kept; later requests
					// are neither examined nor deleted.
					if(_userRequests.Count>=10) break;   // set maximum items
					Debug.Log("FBAPIRequest loaded: "+fbr.request_id);
				}

				} catch (Exception e){
					Debug.LogWarning(e.ToString());
				}
				// Reports success even after the caught exception above, with whatever was added
				// before it.
				OnRequestsUpdated(new EXTEventArgs(true, string.Empty));
				Debug.Log("OnRequestsUpdated");
			}
 		});
	}


		public void deleteRequest(string requestID){

		if(!IsLoggedIn)
			return;

		Debug.Log("FBIOSManager.deleteRequest()");
		
			Dictionary<string, object> formData = new Dictionary<string, object>();
			formData.Add("method", "delete");

			// Sends an HTTP DELETE on the request id; only success removes it locally.
			FB.API ("/" + requestID, HttpMethod.DELETE, delegate (IGraphResult fbresult) {
			Debug.Log("FBIOSMnager.deleteRequest() => callback");
			if (fbresult.Error != null)
			{
				Debug.Log(fbresult.Error);
				OnRequestDeleted(new EXTEventArgs(false, fbresult.Error));
			} 
			else if (fbresult == null)
			{
				Debug.Log("obj Null");
				OnRequestDeleted(new EXTEventArgs(false, "obj null"));
			}
			else
			{
				Debug.Log(fbresult.RawResult);
				Debug.Log (requestID);
				// Removes every local entry that has this id.
				_userRequests.RemoveAll(x => x.request_id == requestID);
				OnRequestDeleted(new EXTEventArgs(true, string.Empty));
			}

 		});
	}


	public void SendLifeRequest() {

		// No recipients are given, and the data carries type "0", which getRequests reads back as
		// dataObj.type.
		FB.AppRequest(
			"Requests you to send an energy.",
			data: "{\"type\":\"0\"}", 
			title: "Request for a life");
	}
		
	public void SendLife(string fbid) {
		// Sent to the single id fbid with type "1".
		FB.AppRequest(
			"Gave you an energy.",
			new string[] { fbid },
			data: "{\"type\":\"1\"}",    
			title: "Gave you a life");
	}

	public void SendTicketRequest(int nodeid) {

		FB.AppRequest(
			"Requests you to send a key.",
			data: "{\"type\":\"2\", nodeid:\""+nodeid+" \"}", 
			title: "Requests you to send an key.");
	}



	public void SendTicket(string fbid, int nodeid) {
		FB.AppRequest(
			"Gave you a key!",
			new string[] { fbid },
			data: "{\"type\":\"3\", nodeid:\""+nodeid+"\"}",
			title: "Gave you a key!");
	}



	#endregion

	#region Getters and Setters
	public void OnRequestsUpdated(EXTEventArgs e)
	{
		// Raised only when there are subscribers.
		if (RequestsUpdated != null)
			RequestsUpdated(this, e);
	}

	public void OnRequestDeleted(EXTEventArgs e)
	{
		if (RequestDeleted != null)
			RequestDeleted(this, e);
	}
	#endregion


    /// <summary>
    /// This and the next two callbacks each pass a response string unchanged to their matching
    /// event.
    /// </summary>
    public event Action<string> ProductDataReceived;
    public virtual void CBProductData(string response) 
    {
        ProductDataReceived(response);
    } //IOS to Unity comm

    public event Action<string> CurrencyTypeReceived;
    public virtual void CBCurrencyType(string response) 
    {
        CurrencyTypeReceived(response);
    } //IOS to Unity comm


    public event Action<string> PaymentResponseReceived;
    public virtual void CBPaymentResponse(string response) 
    {
        PaymentResponseReceived(response);
    } //IOS to Unity comm

	#region Timer

	public event onEvent onTimerComplete;
	
	public void StartTimer(float delay) {
		Debug.Log("Start timer called "+gameObject.name);
	    // Each call starts its own coroutine, so two calls make onTimerComplete fire twice.
	    StartCoroutine(RunTimer(delay));
	}
	
	IEnumerator RunTimer(float delay) {
		Debug.Log("RunTimer called " + gameObject.name);
		// WaitForSeconds counts scaled time, so a paused timescale holds the timer.
		yield return new WaitForSeconds(delay);

	    Debug.Log("RunTimer complete");
		onTimerComplete();
	}
	#endregion

}

/// <summary>
/// Json.NET fills id, name and picture from Graph fields, while score, rank and texture are set
/// locally; getPictureURL and getPictureData read through picture.
/// </summary>
public class FBUserData : iFBUserData {
	public string id;
	public string name;
	public float score;
	public int rank;
	public FBPictureDataResponse picture;
	public Texture2D texture;
	public FBUserData () {
	}

	public void Init() {
	}

	void onTextureLoaded(string fbid) {
	}
	public string getID () {
		return id;
	}
	public string getName () {
		return name;
	}

	public string getPictureURL () {
		return picture.data.url;
	}

	public float getScore () {
		return score;
	}

	public int getRank () {
		return rank;
	}

	public void setRank (int r) {
		rank = r;
	}
	
	public void setScore (float s) {
		score = s;
	}
	
	public FBPictureData getPictureData () {
		return picture.data;
	}
	
	public void setTexture (Texture2D tex) {
		texture = tex;
	}
	
	public Texture2D getTexture () {
		return texture;
	}
}

public class FBUserResponse {
	public string id;
	public string name;
	public string email;
	/// <summary>
	/// The JsonIgnore fields are never read from the response JSON.
	/// </summary>
	[JsonIgnore]
	public float score;
	/// <summary>
	/// Graph nests the friend list under a "data" array, which FBFriendsDataResponse mirrors.
	/// </summary>
	public FBFriendsDataResponse friends;
	public FBPictureDataResponse picture;
	[JsonIgnore]
	public string paging;
	[JsonIgnore]
	public long summary;
}

public class FBFriendsDataResponse {
	public List<FBUserData> data;
}

public class FBPictureDataResponse {
	/// <summary>
	/// The picture is also nested under "data", holding the url and the silhouette flag.
	/// </summary>
	public FBPictureData data;
}

public class FBPictureData {
	public string url;
	public bool is_silhouette;
}

public class FBCurrencyData {
	public FBCurrency currency;
	public string id;
}

public class FBCurrency {
	/// <summary>
	/// Stays "USD" unless the JSON supplies another value.
	/// </summary>
	public string user_currency = "USD";
}
