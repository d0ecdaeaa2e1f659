/*
 * Formats build details read from a JSON text asset in Resources. Whichever getter runs first
 * parses the asset into the shared static bi; later calls reuse it and only rebuild the string.
 */
using UnityEngine;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class BuildInfo : MonoBehaviour
{
	private static String info;
	private static String infoShort;
	private static BuildDetails bi = null;//parsed data from json

    public static String getShort()
	{
		if (bi == null)
		{
			 TextAsset textAsset = (TextAsset)Resources.Load("Data/Templates/build.json");
            bi = JsonConvert.DeserializeObject<BuildDetails>(textAsset.text);
        }

        infoShort = "Build:" + bi.buildNumber;

		return infoShort;
	}
	
	public static String getInfo()
	{
		//try get build info	
		if (bi == null)
		{
			 TextAsset textAsset = (TextAsset)Resources.Load("Data/Templates/build.json");
            bi = JsonConvert.DeserializeObject<BuildDetails>(textAsset.text);
        }

        // The date is a parsed DateTime, so it prints in the current culture's format, not as the
        // JSON text.
        info = "Build:" + bi.buildNumber+", "+bi.date;
      
		return info;
	}
	

}
//Example
/*{
	"buildNumber":100,
	"date":"Mar 6, 2014  10:43:23"
}
*/

public class BuildDetails
{
	public int buildNumber;
	public DateTime date;
}
