/*
 * Keeps a pool of Gem objects. GetGem reuses the first pooled gem or creates a new one, ReturnGem
 * resets a gem and pools it at most once, and DestroyAll destroys only the gems currently in the
 * pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GamePieces {

	private static List<Gem> poolGems = new List<Gem>();

	public static Gem GetGem() {
		if (poolGems.Count > 0) {
			Gem g = poolGems[0];
			poolGems.RemoveAt(0);
			return g;
		} else{
			return new Gem();
		}
	}
	
	public static void ReturnGem(Gem gem) {
		if (gem != null) {
			gem.Pool();
			if (poolGems.IndexOf(gem) == -1) {
				poolGems.Add(gem);
			}
		}
	}

	public static void DestroyAll() {
		for (int i = 0; i < poolGems.Count; i++) {
			poolGems[i].Destroy();
		}
		poolGems = new List<Gem>();
	}
}
