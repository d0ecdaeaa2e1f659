/*
 * Groups solver output by who acts on whom: lists of results for heals, applied effects, effect
 * harm and healing, echoes and reflected harm, lists of effects to remove per side, single results
 * for each side's action and board damage, a board-modification flag and a gem selection.
 */
using System.Collections.Generic;

public class SolverResultSeries
{
	/// <summary>
	/// Every list starts empty, so readers can iterate without null checks, while the single
	/// results and c start null.
	/// </summary>
	public List<SolverResult> playerHealSelf    = new List<SolverResult>();
	public List<SolverResult> playerApplyNPC    = new List<SolverResult>();
	public List<SolverResult> playerApplyPlayer = new List<SolverResult>();
	public List<SolverResult> effectHarmNPC     = new List<SolverResult>();
	public List<SolverResult> effectHealPlayer  = new List<SolverResult>();   
	public List<SolverResult> playerActNPCEchoes = new List<SolverResult>();
	public List<SolverResult> npcHealSelf       = new List<SolverResult>();	
	public List<SolverResult> npcApplyPlayer    = new List<SolverResult>();
	public List<SolverResult> npcApplyNPC       = new List<SolverResult>();
	public List<SolverResult> effectHarmPlayer  = new List<SolverResult>();
	public List<SolverResult> effectHealNPC     = new List<SolverResult>();
	public List<SolverResult> reflectedHarmToPlayer = new List<SolverResult>();
	public List<SolverResult> reflectedHarmToNPC    = new List<SolverResult>();
	public List<Effect> playerRemove            = new List<Effect>();
	public List<Effect> npcRemove               = new List<Effect>();
	public SolverResult playerActNPC;
	public SolverResult npcActPlayer;
	public SolverResult boardDamagePlayer;
	public bool         isAIModifyingBoard;
	public CommandGemSelection c;
}
