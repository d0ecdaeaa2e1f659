/*
 * Builds an UnfreezeGems command that carries the gem type and the handler that sent it.
 */
using UnityEngine;

public class CommandGemUnfreeze : Command {
	
	public GemTypes gemType;
	
	public CommandGemUnfreeze(GemTypes gemType, ICommandHandler sender) : base(sender) {
		
		this.type = Commands.UnfreezeGems;
		this.gemType = gemType;
	}
}
