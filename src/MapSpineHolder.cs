/*
 * Sets up an NPC avatar on a map prop. init renames and positions the parent object from a parsed
 * map node, hooks its click, adds an Avatar component, and loads the NPC's skeleton when the node
 * has an id. A click plays the node's action animation only when its trigger is "click".
 */
using UnityEngine;
using System.Collections.Generic;

public class MapSpineHolder : MonoBehaviour
{

    private Avatar avatar;
    private MapObjectJson seed;
    private BoxCollider collider;
    private UIButton btn;


    public Dictionary<string, Object> requests = new Dictionary<string, Object>();

    public void init(MapObjectJson childNode, Story story)
    {
        //set name of parent = name avatar
        this.gameObject.transform.parent.gameObject.name = "Avatar" + childNode.id.Value;

        this.seed = childNode;
        collider = this.gameObject.transform.parent.GetComponent<BoxCollider>();
		
        this.gameObject.transform.parent.localPosition = new Vector3(childNode.x, childNode.y);
        UIButtonScale scale = this.gameObject.transform.parent.GetComponent<UIButtonScale>();
        UIEventListener.Get(scale.gameObject).onClick += ClickTrigger;

        Avatar avatar = this.gameObject.AddComponent<Avatar>();
        avatar.entity = null;

        this.avatar = avatar;

        // init already reads id.Value for the parent's name, so id must be set on entry; -1 is the
        // value that skips loading.
        if (childNode.id != -1 && childNode.id != null)
        {
            DBEntities.NPCData npc = DataManager.GetInstance().GetNPCData((int)childNode.id);
            avatar.Load(AssetPath.GetEntityTexture(npc), npc.SkeletonTypeID); // direct loading a skeleton
        }
    }

    public void Init()
    {

    }

    public void ClickTrigger(GameObject go)
    {

        if (this.avatar != null)
        {
            Debug.Log(this.seed.action);
            if (this.seed.trigger == "click")
            {
                this.avatar.PlayAnim(this.seed.action);
            }
            Debug.Log("CLICK!");
        }

    }
}
