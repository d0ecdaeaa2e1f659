/*
 * Plain data holder pairing an ID and EntityType with a parent name.
 */
using UnityEngine;

public class CSAvatar {

	public int ID;
	public EntityType Type;
	public string ParentGO;
}
