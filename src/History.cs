using System.Collections.Generic;

/**
 * Stores the results of a solve to obtain data for the game over board
 */
public class HistoryBoard {
	//slimes
	public int slimesTotal;
	public int slimeHPTotal;
	public int slimesRemoved;
	public int slimeDamage;
	//cages
	public int cagesTotal;
	public int cageHPTotal;
	public int cagesRemoved;
	public int cageDamage;
	//gems
	public int gemsClearedTotal;
	public int gemsClearedWeapon;
	public int gemsClearedMagic;
	public int gemsClearedPotion;
	public int gemsClearedPet;
	public int perfectsCleared;
	//stones
	public int stonesTotal;
	public int stonesRemoved;
	//crit
	public int critGemsTotal;
	public int critGemsUsed;
	//talent
	public int talentUseTotal;
	public int turnCount;
	public List<CommandGemSelection> allGemSelections = new List<CommandGemSelection>();
}

/// <summary>
/// These are per-battle combat totals, where allResultSeries keeps one entry for each solve.
/// </summary>
public class HistoryCombat {
	//player
	public float playerHPFinal;
	public int talentUseTotal;
	public float totalPlayerDamageDone;
	public float totalPlayerHealingDone;
	public float totalNPCDamageDone;
	//crit
	public int critTotal;
	public float critPowerTotal;
	//solver result
	public float damageAverage;
	public float damageExpected;
	public List<SolverResultSeries> allResultSeries = new List<SolverResultSeries>();
}
