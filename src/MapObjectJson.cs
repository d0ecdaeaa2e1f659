/*
 * Describes map objects as parsed from a JSON tree, with optional fields left null when absent.
 * Populate classifies a node by its name and then recurses into every child, so calling it on the
 * root types the whole tree. MapObjectReader is a slimmer shape with the same core fields and a
 * non-nullable rotation.
 */
using System.Collections.Generic;



public class MapObjectJson
{
    public List<MapObjectJson> children; // array containing child objects


	public MapObjectTypes type;

	// parent attributes
	public string name;
	public float y;
	public float x;
	public float? rotation;
	public float scale;
	public float? scaleX;
	public float? scaleY;
	public float? width;
	public float? height;
	public int? z;
	public int idNode;
	public int idNodeParent;
    public int npcID = -1;
	public bool isBoss;
	public bool isRequired;
	public bool isOptionalTerminal;
	public int idStory = -1;



	public int? id; // found when loading character

	// child spine attributes
	public string skeleton;
	public string atlas;
	public string texture;
	public string idle;
	public string action;
	public string trigger;

    public void Populate()
    {
        // check props
        if (this.name == "Prop_NodeStar" && this.idNode > 0)
        {
            this.type = MapObjectTypes.Node;
        }
        else if (this.name == "Prop_NodeStar")
        {
            this.type = MapObjectTypes.Undefined;
        }
        else if (this.name == "Prop_NodeLvL")
        {
            this.type = MapObjectTypes.Path;
        }
        else if (this.name == "Prop_NodeBoss")
        {
            this.type = MapObjectTypes.Boss;
        }
        else if (this.name == "Prop_NodeTown")
        {
            this.type = MapObjectTypes.Town;
        }
        else if (this.name == "Prop_Chest")
        {
            this.type = MapObjectTypes.Shop;
        }
        else if (this.name.IndexOf("story") > -1)
        {
            this.type = MapObjectTypes.Story;
        }
        else if (this.name.IndexOf("line") > -1)
        {
            this.type = MapObjectTypes.Path;
        }
        else if (this.name.IndexOf("globalProps") > -1)
        {
            this.type = MapObjectTypes.GlobalProps;
        }
        else if (this.name.IndexOf("SpineBoy") > -1)
        {
            this.type = MapObjectTypes.Spine;
        }
        else if (this.name.IndexOf("backgrounds") > -1)
        {
            this.type = MapObjectTypes.Backgrounds;
        }
        else if (this.name.IndexOf("width") > -1)
        {
            this.type = MapObjectTypes.BackgroundsX;
        }
        else
        {
            this.type = MapObjectTypes.Prop;
        }

        if (this.children != null && this.children.Count > 0)
        {
            foreach (MapObjectJson child in this.children)
            {
                child.Populate();
            }
        }

    }


}


public class MapObjectReader
{
    public List<MapObjectReader> children; // array containing child objects


    public MapObjectTypes type;

    // parent attributes
    public string name;
    public float y;
    public float x;
    public float rotation;
    public float scale;
    /// <summary>
    /// idNode starts at -2 here, unlike MapObjectJson, where it defaults to 0.
    /// </summary>
    public int idNode = -2;
    public int idNodeParent;
}
