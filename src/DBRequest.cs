using System;

using UnityEngine;

using Newtonsoft.Json;

public class DBRequest {
	public const string WEBSERVICE_URL = "https://gameservice.example/apimk2/external/";
	
	public int Type;
	[JsonIgnore] public DBRequestCallback callback;
	[JsonIgnore] public WWW www;
	[JsonIgnore] private bool isLoading = false;

	public int BuildNo;
	public int TxnID;
	public int UserID;
	public string Token;

	/// <summary>
	/// Shared counter for TxnID: the first request gets int.MinValue and each later request gets
	/// the next integer.
	/// </summary>
	private static int NextTxnID = int.MinValue;

	public DBRequest() {
		TxnID = NextTxnID++;
	}

	public DBRequest(int type) {
		TxnID = NextTxnID++;
		Type = type;
	}

	[JsonIgnore]
	public virtual string URL {
		get{ return WEBSERVICE_URL + "battlegemssvc.aspx"; }
	}

	[JsonIgnore]
	public virtual string PostData {
		get {
			string data;
			data = JsonConvert.SerializeObject(this);
			return data;
		}
	}

	[JsonIgnore] public bool IsLoading {get{return isLoading;}}


	// ---------------------------------------------------
	// Load from webserver
	// ---------------------------------------------------
	public void Load(int userID, string token) {
		Debug.Log("DBRequest.Load() " + userID);
		// These fields must be set before PostData is read, because serialisation takes them from
		// this object.
		isLoading = true;
		BuildNo = Main.BUILD_NUMBER;
		this.UserID = userID;
		this.Token = token;
		string data = PostData;
		
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddField("data", data);
		
		UnityEngine.Debug.Log(">> Load: " + URL);

		
		// The WWW starts its request when it is constructed; progress and the response are read
		// through the www field.
		www = new WWW(URL, wwwForm);
	}
}

public class DBRequestAddUpgrade : DBRequest {
	public string product_id;
	public DBRequestAddUpgrade() {Type = DBCom.Type_AddUpgrade;}
}

// First time login, validates fb access token and then returns valid player data
public class DBRequestAuthFB : DBRequest {
	public string AccessToken;
	public string FBID;

	public DBRequestAuthFB() { Type = DBCom.Type_AuthFB; }
}

// world character create
public class DBRequestCreatePlayer : DBRequest {
	public DBEntities.PlayerData Data;
	
	public DBRequestCreatePlayer() {Type = DBCom.Type_CreatePlayer;}
}


public class DBRequestErrorSave : DBRequest {
	/// <summary>
	/// These are nullable, so either ID can be absent; Json.NET writes an absent one as null.
	/// </summary>
	public int? playerID;
	public int? nodeID;
	
	public string log;
	public string stack;
	public string gamestate;
	public string type;
	public string buildid;

	public DBRequestErrorSave () {Type = DBCom.Type_ErrorSave;}
}
public class DBRequestLinkAQWFounders : DBRequest {
	public string username;
	public string password;
	public string receipt;
	public string platform;
	public int sandbox;

	/// <summary>
	/// Marked JsonIgnore, so like the base callback it stays out of the JSON.
	/// </summary>
	[JsonIgnore] public Action<string> callbackSimple;

	public DBRequestLinkAQWFounders() { Type = DBCom.Type_LinkAQWFounders; }

	public override string URL {
		get{ return "https://gameservice.example/apimk2/external/ValidateReceiptB.aspx"; }
	}
}

public class DBRequestDebugTx : DBRequest {
	public string TxID;
	public string productKey;
	public string OrigTransID;
	public DBRequestDebugTx () {Type = DBCom.Type_TxDebug;}
}
