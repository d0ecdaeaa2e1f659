/*
 * Holds a user's id, name and square picture, with the id kept either as a number or as a string.
 */
using System;
using Newtonsoft.Json;

public class FBAPIUser 
{
    public long uid;
    public String facebookID;
    public String name;
    public String pic_square;

	public FBAPIUser(){}

    public FBAPIUser(long uid, string name, string pic_square) {
        this.uid = uid;
        this.name = name;
        this.pic_square = pic_square;
    }

    /// <summary>
    /// A string id goes into facebookID and leaves uid at zero; the long overload fills uid and
    /// leaves facebookID null.
    /// </summary>
    public FBAPIUser(string uid, string name, string pic_square) {
        this.facebookID = uid;
        this.name = name;
        this.pic_square = pic_square;
    }
}
