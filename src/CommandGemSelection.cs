/*
 * Carries the outcome of a gem selection to a command handler; the constructor sets only the
 * sender, so callers fill every field afterwards.
 */
using UnityEngine;

public class CommandGemSelection : Command {

	public GemTypes selectionType;
	public int selectionSize;
	public int critPower;
	public bool isCritSpecial;
	public bool isBlast;
	public bool isPerfect;
	public Vector3 selectionReleaseWorld;

	public bool isBoardDamage;
	public int boardDamageBase;

	public CommandGemSelection(ICommandHandler sender) : base(sender) {
		
	}
}
