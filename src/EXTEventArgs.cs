using System;
using UnityEngine;

///<summary>
/// Defines the event arguments used to pass in the result from an async webservice call.
///</summary>
public class EXTEventArgs : EventArgs
{
	#region Fields

	private bool _status;
	private string _message;

	#endregion

	#region Constructor

	public EXTEventArgs(bool status, string message)
	{
		_status = status;
		_message = message;
	}

	#endregion

	#region Properties

	public bool Status
	{
		get { return _status; }
		set { _status = value; }
	}

	public string Message
	{
		get { return _message; }
		set { _message = value; }
	}

	#endregion
}
