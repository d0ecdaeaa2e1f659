/*
 * Plain record of a node's score, time, stars and lock flag.
 */
using DBEntities;

public class MapNodeProgress
{
    public int score;
    public float bestTime;
    public int starsEarned;
    public bool isLocked = true;

    public MapNodeProgress ()
    {
		
    }


}
