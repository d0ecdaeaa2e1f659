using UnityEngine;
using DBEntities;
using UnityEngine.EventSystems;

/// <summary>
/// Clicking a friend starts a friend PvP battle against that player's data.
/// </summary>
public class FriendClick : MonoBehaviour
{
    // The player data used for the PVP battle.
    public PlayerData playerData;
    private Session session;

	void Start () 
    {
        UIEventListener.Get(gameObject).onClick += this.clicked;
	    session = Session.GetInstance();
	}

    // On click load up the PVP battle with the player data in playerData
    public void clicked(GameObject go)
    {
        // Entries without player data ignore clicks.
        if (playerData == null)
        {
            return;
        }
        // Clearing the map location, with BattleType set, makes the MapClick command start PvP
        // instead of a map node.
        session.currentMapLocation = null;
        session.pvpOpp = playerData;
        session.BattleType = BattleType.FRIENDPVP;
        UIManager.GetInstance().CurrentScene.Handle(new Command(Commands.MapClick, null));
    }
	void Update () {
	
	}
}
