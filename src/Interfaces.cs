using UnityEngine;

/// <summary>
/// Receives the commands its children send up.
/// </summary>
public interface ICommandHandler
{
	void Handle(Command c);
}

/// <summary>
/// Told when an asset it asked for has loaded.
/// </summary>
public interface INotify
{
	void Notify(EventGeneric e);
}

public interface ISceneManager
{
	void Load(SceneTypes sceneType);
}

/// <summary>
/// Marks a UI panel.
/// </summary>
public interface IUI
{
}

/// <summary>
/// A Facebook friend as FBManager holds it.
/// </summary>
public interface iFBUserData
{
	void Init();
	string getID();
	string getName();
	string getPictureURL();
	FBPictureData getPictureData();
	void setTexture(Texture2D tex);
}

public delegate void DBRequestCallback(DBResponse response);

/// <summary>
/// Facebook app request types, as sent in the request data.
/// </summary>
public static class AppRequest
{
	public const int GIVEENERGYASK = 0;
	public const int GIVEENERGYGIFT = 1;
	public const int GIVEKEYASK = 2;
	public const int GIVEKEYGIFT = 3;
}

namespace SydeTia
{
	public interface ITransaction
	{
		string GetProductID();
		string GetReceipt();
		string GetTransactionID();
	}

	public interface IProduct
	{
		string GetProductID();
		string GetTitle();
		string GetDescription();
		string GetPrice();
	}
}
