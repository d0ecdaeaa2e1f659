using System;
using System.Linq;
using Newtonsoft.Json;

///<summary>
/// Defines the Request JSON object
///</summary>
public class FBAPIRequest
{
    [JsonProperty(PropertyName = "id")]
    public String request_id;
	public FBRequestUser from;
    public FBRequestUser to;
	public String message;
    public String data;
    public FBAPIRequestData dataObj;
}
