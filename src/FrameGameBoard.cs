using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;


public class FrameGameBoard : Frame
{

	public static float GEM_DROP_TIME = 0.5f;
	public static float SCAN_DELAY = 0.51f;
	public static float REFRESH_DELAY = 0.35f;

	private GameObject gemAssetR;
	private GameObject gemAssetG;
	private GameObject gemAssetB;

	private GameObject fxSparkleA;
	private GameObject fxStarsA;
	private GameObject fxCritA;

	public GameObject relatives;

	private List<Gem> oGems;

	private int cellsX;
	private int cellsY;
	private Cell cellSelected;
	private List<Cell> cellsSelected;
	private List<Vector2i> allCells;
	private Cell[,] cells;

	//Turn-based volatile values
	private int currentCellX=-1;
	private int currentCellY=-1;
	private int currentSelectionIndex=-1;

	//General operational
	private List<Cluster> clusters;

	//Background
	private GameObject gridBG;

	private GameBoardTypes gameBoardType;

	private Dictionary<Difficulties, List<GemTypes> > orbTypesByDifficulty;

	private List<float> stickinessByDifficulty;

	private float stickiness;

	private int turnsTaken;

	private Battle battleDetails;

	//General operational per-battle
	private Dictionary<GemTypes, int> specialMap;
	private List<GemTypes> gemsToAdd;

	//Win condition tracking
	private int slimesRemoved;
	public int slimesCurrent;
	private int slimeInitTotal;
	private int cagesRemoved;
	public int cagesCurrent;
	private int cageInitTotal;

	//AI generation through game schema
	private bool isAIBoardChange;
	private string AIBoardModel;

	private int criticalsCurrent;
	private int criticalsMax=1;

	//Lava Game Behavior
	private bool isLavaActive;
	public int lavaHeight=-1; //use < 0 to indicate non-existence
	private Lava lava;

	//posion Game Behavior
	private bool isPosion;
	public int posionHeight=-1; //use < 0 to indicate non-existence
	private Lava posion;
	
	//Game over or game win condition tracking
	private int gemCount;
	private int gemMax;

	//Interactivity controls
	public bool isSelecting;

	public bool isInteractive;
	public bool isScanningComplete=true;
	public bool isAnimLockoutComplete=true;

	public bool isGameOver;
	public bool isGameWin;

	//References
	Session session;
	Sequencer sequencer;
	GemShaderAnimator gemShaderAnimator;
	AudioMan audioman;
	public HistoryBoard history;
	public bool isForceRefreshOnScan;
	public bool forceCriticalGem;

	//Game win animation control
	private Vector3 selectionReleaseLocal=Vector3.zero;
	private Vector3 selectionReleaseWorld=Vector3.zero;

	//Frozen gems
	private List<GemTypes> frozenTypes = new List<GemTypes>();

	private TutorialOverlay tutorialOverlay;

	public bool isTutorialActive = false;

	public bool isTutorialPlaying = false;

	public FrameGameBoard()
	{
		session=Session.GetInstance ();
		sequencer=new Sequencer ();
		gemShaderAnimator=new GemShaderAnimator ();
		audioman = AudioMan.GetInstance();
		GameAudioOptions.Init();
		Gem.ResetShaderGlobals ();
	}

	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		//invoke baseclass.Init method
		base.Init (name, parent, wrapper);
		//Forcing is game board enabled here
		Main.isGameBoardEnabled=true;
		gemsToAdd = new List<GemTypes>();

		//Particle:Effect refs
		stickiness=0.75f;
		fxSparkleA = sm.gamePrefabGemParticlesClear;
		fxStarsA = sm.gamePrefabGemParticlesBomb;
		fxCritA = sm.gamePrefabGemParticlesCrit;

		//Data value containers
		cells=new Cell[cellsX,cellsY];
		clusters=new List<Cluster>();
		cellSelected=null;
		cellsSelected=new List<Cell>();

		//Game board win condition tracking
		gemCount=0;
		// cellsX and cellsY must already be set by SetParameters, because the cell array is sized
		// here.
		gemMax=cellsX*cellsY;

		//Generate all valid cells
		allCells=new List<Vector2i>();
		for (int i=0;i<cellsX;i++) 
		{
			for (int j=0;j<cellsY;j++) 
			{
				allCells.Add (new Vector2i(i,j));
				cells[i,j]=new Cell(i,j,this);
			}
		}

		history = new HistoryBoard ();

		//Generate gems without refreshing cell:cluster lookup
		oGems = new List<Gem>();
		// The board is filled with clustering deferred, and clusters are built once on the next
		// line. init also applies the gem, cage and slime maps.
		GenerateGems(null, true, true);

		//Refresh cell:cluster lookup
		UpdateClustersAndNeighbors();

		//Check for and apply passable battle data
		battleDetails = session.currentBattle;
		if (battleDetails.isLava)    {    SetLavaHeight(battleDetails.lavaStart);    }
		// A freezeIn of 0 means the type starts frozen. Other values are not handled here.
		if(battleDetails.isFreeze && battleDetails.freezeIn==0) {  FreezeCellsByType(battleDetails.freezeGem);  }
		
		gridBG = (GameObject)GameObject.Instantiate(sm.gamePrefabBoardGrid);
		AddChild(gridBG);
		
		Vector3 pos0=new Vector3(cellsX*0.5f,cellsY*0.5f,0.5f);
		gridBG.transform.localPosition  = pos0;
		
		Vector3 scale=new Vector3(cellsX,cellsY,1);
		gridBG.transform.localScale  = scale;

		audioman.CurrentMusic = "music";
		audioman.play ("music", 0);

		//Tint all gems to board lose state
		float tintValue = 0.5f;
		gemShaderAnimator.Tint (oGems, new Color(tintValue, tintValue, tintValue, tintValue), 0.3f);
	}

	public void Update()
	{
		//Idle sequencer -- get events and handle them
		LinkedList<SequencedEvent> seList=sequencer.GetCurrentEvents(); //get all events

		while(seList.Count>0) //iterate through LinkedList, remove the events
		{
			SequencedEvent se=seList.First.Value;
			seList.RemoveFirst();
			switch(se.type)
			{
			case(SEventTypes.GameBoardScan):
				Scan();
				break;
			case(SEventTypes.GameBoardDeferredGenerate):
				SEGenerate seg = (SEGenerate)se;
				GenerateGems(seg.emptyCells, false, false);
				UpdateClustersAndNeighbors();
				sequencer.Add(new SequencedEvent(SEventTypes.GameBoardScan,SCAN_DELAY));
				break;
			}
		}
		gemShaderAnimator.Update ();
	}

	public void SetParameters (int cellsX,int cellsY)
	{
		this.cellsX=cellsX;
		this.cellsY=cellsY;
		gemMax=cellsX*cellsY;
	}
	
	public override void Destroy()
	{
		audioman.stop ("music", 0);
		cellSelected = null;
		cellsSelected = null;
		if (cells != null) {
			int width = cells.GetLength (0);
			int height = cells.GetLength (1);
			Cell cell;
			for (int x = 0; x < width; x++) {
				for (int y = 0; y < height; y++) {
					cell = cells [x, y];
					cell.Destroy ();
				}
			}
		}
		cells = null;
	}

	//Call from TouchAreaMove
	public override void HandlePointerPosition(Vector3 p)
	{
		if (isInteractive) {
			Bounds rt = GetViewportBounds (false);
			p -= rt.min;
			p.x /= rt.size.x;
			p.y /= rt.size.y;
			// The pointer is normalised to 0..1 across the viewport and scaled to cell indices.
			// Clamping keeps a drag past the edge on the border cell.
			int cellX = Mathf.FloorToInt (p.x * cellsX);
			int cellY = Mathf.FloorToInt (p.y * cellsY);
			cellX = Mathf.Clamp (cellX, 0, cellsX - 1);
			cellY = Mathf.Clamp (cellY, 0, cellsY - 1);
			if (!isSelecting) {
				if (isSelectionOK (cellX, cellY)) {
					isSelecting = true;
				}
			} else {
				if(AddToSelection (cellX, cellY))
				{
					currentCellX = cellX;
					currentCellY = cellY;
					int rndSound=1;
					switch(cellsSelected[0].Type)
					{
						case(GemTypes.Weapon):
						rndSound = 1;
						break;
						case(GemTypes.Magic):
						rndSound = 2;
						break;
						case(GemTypes.Pet):
						rndSound = 4;
						break;
						case(GemTypes.Potion):
						rndSound = 3;
						break;
					}
					audioman.play("tink" + rndSound,0);
				}
			}
		}
	}

	//Call from TouchAreaMoveHit
	public override void HandlePointerDown(Vector3 p)
	{
		if(isInteractive)
		{
			Bounds rt = GetViewportBounds (false);
			p -= rt.min;
			p.x /= rt.size.x;
			p.y /= rt.size.y;
			int cellX = Mathf.FloorToInt (p.x * cellsX);
			int cellY = Mathf.FloorToInt (p.y * cellsY);
			cellX = Mathf.Clamp (cellX, 0, cellsX - 1);
			cellY = Mathf.Clamp (cellY, 0, cellsY - 1);
			if (isSelectionOK (cellX, cellY)) {
				isSelecting = true;
			}
		}
	}

	//Call from TouchAreaMove
	public override void HandlePointerUp(Vector3 p)
	{
		if(isInteractive)
		{
			currentSelectionIndex=-1;
			isSelecting = false;
			SealSelection();
			currentCellX = -1;
			currentCellY = -1;
		}
	}

	public override void Handle(Command c)
	{
		switch (c.type)
		{
		case(Commands.MakeBoardInteractive):
			isInteractive = true;
			Activate ();
			Scan ();
			break;
		case(Commands.AdvanceGame):
			isAnimLockoutComplete = true;
			// The explode animation runs only when the game is over without a win.
			if(isGameOver && !isGameWin)
			{
				List<Gem> gemsForWinAnimation = new List<Gem>();
				for(int y=0;y<cellsY;y++)
				{
					for(int x=0;x<cellsX;x++)
					{
						//Turn off cell visual layout overlays
						cells[x,y].ClearOverlays();
						if(cells[x,y]!=null && cells[x,y].hasGem)
						{
							gemsForWinAnimation.Add(cells[x,y].GetGem());
						}
					}
				}
				gemShaderAnimator.Explode(gemsForWinAnimation, selectionReleaseLocal, isGameWin);
			}
			checkInteractivity();
		break;
		}
	}

	public override void Notify(EventGeneric e)
	{
	}
	
	//MOVES for pathing logic

	private bool isSelectionOK(int cellX, int cellY)
	{
		if(cells[cellX,cellY]==null)
		{
			return false;
		}
		Cell cell=cells[cellX,cellY];
		if((cell.Type == GemTypes.Undefined) || (cell.Type == GemTypes.OutOfBounds))
		{
			return false;
		}
		//Caged cells cannot be selected
		if(cell.isCaged)
		{
			return false;
		}
		//Critical cells cannot be selected
		if(cell.isCritical)
		{
			return false;
		}
		//Frozen cells cannot be selected
		if(cell.isFrozen)
		{
			return false;
		}
		//Lava cells cannot be selected
		if(isLavaActive && cellY <= lavaHeight)
		{
			return false;
		}
		//Tutorial Overlay must allow players to touch this cell
		if(isTutorialActive && tutorialOverlay != null && tutorialOverlay.tutorialStep != null && tutorialOverlay.tutorialStep.logicalMap != null) {
			int[][] logicalMap = tutorialOverlay.tutorialStep.logicalMap;
			if(cellY < logicalMap.Length && cellX < logicalMap[cellY].Length) {
				// The tutorial map is also stored top row first. On a 7-row map, cellY=0 reads row
				// 6. A cell is blocked only when its value is 0, and cells outside the map stay
				// selectable.
				int logicalIndex = logicalMap.Length - cellY -1;
				int logicalValue = logicalMap[logicalIndex][cellX];
				if(logicalValue == 0) {
					return false;
				}
			}
		}
		//Remember selected cell for next compare (see selection applicability)
		cellSelected=cells[cellX,cellY];
		//Protect against double-init (empty list) between rounds
		if(cellsSelected==null)  {    return false; }
		if ((cellSelected.Type == GemTypes.Undefined) || 
		    (cellSelected.Type == GemTypes.OutOfBounds) || 
		    (cellSelected.Type == GemTypes.Stone) ||
		    (cellSelected.Type == GemTypes.SolidStone) ||
		    (cellSelected.Type == GemTypes.Critical))
		{
			return false;
		}
		if(cellsSelected.Count > 0) {
			if(!cellsSelected[0].MatchesType(cellSelected))
				return false;
		}
		//cell was not invalid so return true
		return true;
	}

	private void CheckForTriggered(Cell cell, List<Cell> triggeredCells)
	{
		Gem gem = cell.GetGem ();

		//Target Cell -- adjacency to arg cell
		int currX=cell.position.x;
		int currY=cell.position.y;
		int[] offsetX = new int[]{ -1,1,0,0};
		int[] offsetY = new int[]{ 0,0,-1,1};
		for(int i=0;i<4;i++)
		{
			int checkX=currX+offsetX[i];
			int checkY=currY+offsetY[i];
			if(checkX<0 || checkX>cellsX-1 || checkY<0 || checkY>cellsY-1)
			{
				continue;//cell is non-existent on board.
			}
			Cell checkCell=cells[checkX,checkY];
			//Only Cages and other logic flags are affected here ...
			if(checkCell.isCaged || checkCell.isCritical || checkCell.isBreakableStone)
			{
				checkCell.breakValue++;
				//Check for prior existence in list of cells already pending damage-checks
				//Cells like Critical can be adjacent to multiple destructive cells
				if(!triggeredCells.Contains(checkCell))
				{
					triggeredCells.Add(checkCell);
				}
			}
		}
	}

	private void CheckForBlast(Cell cell, List<Cell> blastCells, List<Cell> triggeredCells)
	{
		Gem gem = cell.GetGem ();
		
		//Target Cell -- adjacency to arg cell
		int currX=cell.position.x;
		int currY=cell.position.y;
		int[] offsetX = new int[]{ -1,-1,0,1,1,1,0,-1};
		int[] offsetY = new int[]{ 0,1,1,1,0,-1,-1,-1};
		for(int i=0;i<8;i++)
		{
			int checkX=currX+offsetX[i];
			int checkY=currY+offsetY[i];
			if(checkX<0 || checkX>cellsX-1 || checkY<0 || checkY>cellsY-1)
			{
				continue; //cell is non-existent on board.
			}
			Cell checkCell=cells[checkX,checkY];
			// breakValue itself is not used here. Cells already selected, caged, or marked pending
			// are skipped, so a cell is blasted at most once.
			if(!checkCell.isSelected && 
			   !checkCell.isCaged && 
			   !checkCell.isBlastPending &&
			   checkCell.GetGem() != null &&
			   checkCell.GetGem().isDestructible)
			{
				if(!blastCells.Contains(checkCell) && !triggeredCells.Contains(checkCell))
				{
					blastCells.Add(checkCell);
				}
				checkCell.isBlastPending = true;
			}
		}
	}

	//Returns valid status of pathing; this goes hand-in-hand with Cell.isValid
	//CELL LOGIC HERE
	private bool AddToSelection(int cellX, int cellY)
	{
		bool isAdded = false;
		// Events that stay on the current cell do nothing, so a held finger does not re-add or
		// re-trigger it.
		if ((cellX != currentCellX) || (cellY != currentCellY))
		{
			if(!isSelectionOK(cellX,cellY))
			{
				return false;
			}
			//Not adjacent to old? return false.
			if(currentCellX > -1 && currentCellY > -1 &&
			   Mathf.Abs(currentCellX-cellX) + Mathf.Abs(currentCellY-cellY)!=1)
			{
				return false;
			}
			Cell selectedCell = cells[cellX, cellY];
			//See if we are doing a reverse-drag back into previously highlighted and selected cell
			int indexOfThisCell=cellsSelected.IndexOf (selectedCell);
			//If it is a "second to last" selected cell, we will let our poor user back up their
			//selection drag to this spot ...
			if(indexOfThisCell>-1)
			{
				// Only stepping back onto the second-to-last cell counts as a backtrack.
				// Revisiting an older cell on the path is ignored.
				if(indexOfThisCell == cellsSelected.Count-2)
				{
					//We are dragging back along previously highlighted path: Stop selection tracking on
					//cells no longer in path, including this last cell.
					for(int i=indexOfThisCell+1;i<cellsSelected.Count;i++)
					{
						//Reset visual and stop tracking selection path on cells "outside" the new selection
						cellsSelected[i].SelectionCancel();
					}
					// Everything after the revisited cell is dropped, and that cell becomes the
					// path end again.
					cellsSelected = cellsSelected.GetRange(0,indexOfThisCell+1);
					selectedCell.SelectionStart(cellsSelected.Count > 1 ? cellsSelected[cellsSelected.Count-2] : null);
					isAdded = true;
				}
			}
			else
			{
				//Hold all other cells in path
				foreach(Cell cell in cellsSelected)
				{
					cell.SelectionHold();
				}
				cellsSelected.Add (selectedCell);
				selectedCell.SelectionStart(cellsSelected.Count>1 ? cellsSelected[cellsSelected.Count-2] : null);
				currentSelectionIndex=cellsSelected.Count-1;
				isAdded = true;
			}
		}

		//Update visuals to show critical chain reaction
		if(isAdded)
		{
			UpdateSpecialGemAppearance();
		}
		return isAdded;
	}

	//CELL LOGIC HERE
	private void SealSelection()
	{
		//If selection is too small, then we just leave.
		if(cellsSelected.Count < SceneGame.MIN_SELECTION_SIZE)
		{
			foreach(Cell cell in cellsSelected)
			{
				cell.SelectionCancel ();
			}
			cellSelected = null;
			cellsSelected = new List<Cell>();

			//Update visuals to show critical chain reaction
			UpdateSpecialGemAppearance();
			return;
		}

		if(tutorialOverlay != null) {
			HideTutorial();
		}
		
		// This is the large-selection suffix, used once the path has more than 8 gems.
		string sfxSelectionSize = cellsSelected.Count > 8 ? "2" : string.Empty;

		string sfxSelectionType = "weapon";
		audioman.play ("magicmissile",0);

		//Unlock interactivity
		isInteractive=false;
		//Lock animation processors until both sequencer and gems are complete
		isScanningComplete=false;
		isAnimLockoutComplete = false;

		bool isCritSpecial = false;

		//Cells available for deletion or crit-damaging
		List<Cell> cellsTriggered=new List<Cell>();
		//Gems available for deletion
		List<Gem> gemsBlasted=new List<Gem>();
		//Cells available for blasting
		List<Cell> cellsBlast=new List<Cell>();

		//Proto selection
		CommandGemSelection commandEvent=new CommandGemSelection(this);
		commandEvent.type = Commands.GemSelectionValid;
		commandEvent.selectionType = cellsSelected[0].Type;
		commandEvent.selectionSize=cellsSelected.Count;
		//Release position of the last selected gem
		selectionReleaseLocal = cellsSelected[cellsSelected.Count - 1].GetGem().wrapper.transform.localPosition;
		selectionReleaseWorld = cellsSelected[cellsSelected.Count - 1].GetGem().wrapper.transform.position;
		commandEvent.selectionReleaseWorld = selectionReleaseWorld;
		// A selection is perfect only when it has more than 4 gems and covers the whole cluster of
		// its first cell.
		commandEvent.isPerfect = (commandEvent.selectionSize > 4 && cellsSelected[0].cluster.size == commandEvent.selectionSize);
		bool isFlasher = false;

		if(commandEvent.isPerfect) 
		{
			isFlasher = true;
			audioman.play("perfect",0);
		}

		//Get bounds of selected gems
		Vector3 boundsMin = new Vector3(999999,999999,0);
		Vector3 boundsMax = new Vector3(-999999,-999999,0);
		
		foreach(Cell boundsCell in cellsSelected)
		{
			Bounds bb = boundsCell.GetGem().quad.GetComponent<Renderer>().bounds;
			if(bb.min.x<boundsMin.x)
			{
				boundsMin.x = bb.min.x;
			}
			if(bb.min.y<boundsMin.y)
			{
				boundsMin.y = bb.min.y;
			}
			if(bb.max.x>boundsMax.x)
			{
				boundsMax.x = bb.max.x;
			}
			if(bb.max.y>boundsMax.y)
			{
				boundsMax.y = bb.max.y;
			}
		}
		// boundsMax becomes the midpoint of the selection bounds, and the Perfect overlay is
		// placed there.
		boundsMax = boundsMin + (boundsMax-boundsMin)*0.5f;

		//Stage 0: Pre-analyze for trigger and blast cells
		bool doBlast = false;
		commandEvent.isBlast = doBlast;
		//Gems of the selected path
		List<Gem> destroyableGemImpacts = new List<Gem>();

		//STAGE 1: Check for "triggered" cells and for blast
		foreach(Cell selectedCell in cellsSelected)
		{
			Gem targetGem = selectedCell.GetGem();
			destroyableGemImpacts.Add(targetGem);
			int gemX=selectedCell.position.x;
			int gemY=selectedCell.position.y;

			//Check triggered
			CheckForTriggered(selectedCell, cellsTriggered);
			//Check Blast
			if(doBlast) {  CheckForBlast(selectedCell,cellsBlast,cellsTriggered);    }
		}

		//Check for Chain Reaction and Chemical Warfare talents
		bool doChainReaction = (commandEvent.selectionType==GemTypes.Potion && Player.me.CanTriggerTalent("Chain Reaction"));
		bool doChemicalWarfare = (commandEvent.selectionType==GemTypes.Potion && Player.me.CanTriggerTalent("Chemical Warfare") &&
		                          commandEvent.isPerfect);
		
		
		if(doChainReaction || doChemicalWarfare) 
		{
			// A perfect selection triggers Chemical Warfare, which does 2 damage. Chain Reaction
			// alone does 1.
			int effect = (doChemicalWarfare ? 2 : 1);
			
			//Check all cells for cages and slimes
			for(int cy=0;cy<cellsY;cy++)  {
				for(int cx=0;cx<cellsX;cx++)  {
					Cell targetCell = cells[cx,cy];
					if(targetCell.isCaged || targetCell.isSlimed) {
						CellAttackResults cellResultsCage = targetCell.DamageCage(effect);
						switch(cellResultsCage) {
							case(CellAttackResults.Kill):
								//Put target gem into list of gems to destroy
								if(targetCell.isCritical || targetCell.isHeal || targetCell.isQuest || targetCell.isWin) {
									gemsBlasted.Add(targetCell.GetGem());
									if(targetCell.isCritical)
									{
										CheckForBlast(targetCell,cellsBlast,cellsTriggered);
									}
								}
							cagesCurrent--;
							history.talentUseTotal+=1;
							break;
							case(CellAttackResults.Hit):
							break;
						}
						CellAttackResults cellResultsSlime = targetCell.DamageSlime(effect);
						switch(cellResultsSlime) {
							case(CellAttackResults.Kill):
								slimesCurrent--;
								history.talentUseTotal+=1;
							break;
							case(CellAttackResults.Hit):
							break;
						}
					}
				}
			}
		}
		

		//Critical cells and stones affected by Chemical Warfare
		if(doChemicalWarfare) 
		{
			bool clipTherapyActive = false;
			for(int cy=0;cy<cellsY;cy++)  {
				for(int cx=0;cx<cellsX;cx++)  {
					Cell targetCell = cells[cx,cy];
					//CHECK FOR CRIT CAGE AND STONE
					if(targetCell.isCritical && !clipTherapyActive)
					{
						// Only the first critical on the board is broken by Chemical Warfare.
						targetCell.breakValue = 4;
						cellsTriggered.Add (targetCell);
						commandEvent.critPower += 4;
						clipTherapyActive = true;
						history.talentUseTotal+=1;
					}
					if(targetCell.Type == GemTypes.Stone || targetCell.Type == GemTypes.SolidStone)
					{
						Gem gemToRemove = cells[cx,cy].GetGem();
						cells[cx,cy].SetGem(null);
						gemToRemove.Drop(targetCell.position.y,targetCell.position.y-cellsY,GemDropBehaviors.Pool);
						history.talentUseTotal+=1;
					}
				}
			}
		}

		//Globals special powers check
		if(commandEvent.isPerfect && 
		   commandEvent.selectionType==GemTypes.Magic && 
		   Player.me.CanTriggerTalent("Wizardry"))
		{
			for(int cy=0;cy<cellsY;cy++)  {
				for(int cx=0;cx<cellsX;cx++)  {
					Cell targetCell = cells[cx,cy];
					//CHECK FOR CRIT CAGE
					if(targetCell.isCritical)
					{
						// Wizardry sets breakValue on every critical. It adds the critical again
						// even if that cell was already triggered by adjacency.
						targetCell.breakValue = 3;
						cellsTriggered.Add (targetCell);
						commandEvent.critPower += 3;
					}
				}
			}
			history.talentUseTotal+=1;
		}
		
		//STAGE 2: Damage triggered cells
		for(int i=0;i<cellsTriggered.Count;i++)  {
			Cell triggeredCell = cellsTriggered[i];
			if(triggeredCell.breakValue>0) {
				CellAttackResults cellResultsCage =triggeredCell.DamageCage(triggeredCell.breakValue);
				switch(cellResultsCage)  {
					case(CellAttackResults.Kill):
						cagesCurrent--;
						//Reduce index so that we can process all valid cells that were triggered
						i--;
						break;
					case(CellAttackResults.Hit):
						break;
					default:
						CellAttackResults cellResultsCrit = triggeredCell.isBreakableStone ? default(CellAttackResults) : triggeredCell.DamageGem(triggeredCell.breakValue); 

						if(triggeredCell.isCritical) {
							commandEvent.isCritSpecial = true;
							if(triggeredCell.breakValue>commandEvent.critPower) {
								commandEvent.critPower = triggeredCell.breakValue;
							}
							criticalsCurrent--;
							audioman.play("boom",0);
							audioman.play("boom2",0);
							audioman.play("crit-break",0);
							isCritSpecial = true;
						}
						if(triggeredCell.isBomb) {
							CheckForBlast(triggeredCell,cellsBlast,cellsTriggered);
							gemsBlasted.Add(triggeredCell.GetGem());
						}
						if(triggeredCell.isBreakableStone) {
							cellResultsCrit = triggeredCell.DamageGem(triggeredCell.breakValue); 
							if(cellResultsCrit==CellAttackResults.Kill) {
								gemsBlasted.Add(triggeredCell.GetGem());
							}
						}
						break;
				}
				triggeredCell.breakValue = 0;
			}
		}
		
		//STAGE 3: Cascade selection and destroy relevant gems
		List<Gem> destructibleGems = new List<Gem>(destroyableGemImpacts);
		int coattailStopIndex = -1; //this signifies "no stop" ...
		destructibleGems.AddRange(gemsBlasted);

		List<Vector2i> gemPositions = new List<Vector2i>();
		List<int> gemComboPower = new List<int>();

		//Update game data logic
		for (int i=0;i<destructibleGems.Count;i++) 
		{ 
			Gem blastedGem = destructibleGems[i];

			if(blastedGem==null) {
				continue;
			}
			// Damage 1 is enough because slimes die on the first hit.
			CellAttackResults cellResultsSlime = blastedGem.cell.DamageSlime (1); // slimes always die on the first attack
			if (cellResultsSlime == CellAttackResults.Kill) 
			{
				slimesCurrent--;
				audioman.play("splat", 0f);
			}

			blastedGem.cell.SelectionCancel ();

			// coattailStopIndex is -1, so every destroyed gem is unlinked from its cell and
			// returned to the pool. Unlinking first keeps the cells in sync with the gems.
			if(i>=coattailStopIndex) {
				//Remove data link between game board cell and gem, or things get terribly out of sync ...
				blastedGem.cell.SetGem(null);
				GamePieces.ReturnGem(blastedGem);
			}

			gemPositions.Add (blastedGem.cell.position);
			gemComboPower.Add (1);
		}



		//STAGE 4: Detonate blast cells
		commandEvent.isBlast = (cellsBlast.Count > 0);
		// Blast cells are processed after the path. A cell whose gem was already removed is
		// skipped.
		foreach (Cell cell in cellsBlast) {
			Gem gem=cell.GetGem ();
			//A null value can happen when a cell is marked for blast, and then its gem
			//was knocked loose prior to detonation
			if(gem==null) 
			{
				continue;
			}
			CellAttackResults cellResultsSlime = cell.DamageSlime(1);
			history.slimeDamage++;
			if(cellResultsSlime == CellAttackResults.Kill)
			{
				history.slimesRemoved++;
				slimesCurrent--;
			}

			if(gem.type == GemTypes.Weapon)
			{
				history.gemsClearedWeapon++;
			}
			else if(gem.type == GemTypes.Magic)
			{
				history.gemsClearedMagic++;
			}
			else if(gem.type == GemTypes.Potion)
			{
				history.gemsClearedPotion++;
			}
			else if(gem.type == GemTypes.Pet)
			{
				history.gemsClearedPet++;
			}
			else if(gem.type == GemTypes.SolidStone)
			{
				history.stonesRemoved+=1;
			}
			history.gemsClearedTotal++;
			if(gem.type == GemTypes.SolidStone)
			{
				history.stonesRemoved+=1;
			}

			gemPositions.Add (cell.position);

			//Power up if crit
			if (cell.isCritical){
				gemComboPower.Add(3);
			}
			else{
				gemComboPower.Add(2);
			}
			cell.SetGem(null);
			GamePieces.ReturnGem(gem);
		}

		//Arsenal talent: convert the most common other type to weapons
		if(commandEvent.selectionType==GemTypes.Weapon && Player.me.CanTriggerTalent("Arsenal")) 
		{
			history.talentUseTotal+=1;

			int magicCount=0;
			int petCount=0;
			int potionCount=0;
			for(int y=0;y<cellsY;y++) {
				for(int x=0;x<cellsX;x++) {
					Gem thisGem = null;
					if((thisGem = cells[x,y].GetGem())!=null) {
						if(thisGem.type==GemTypes.Magic) {  magicCount++; }
						if(thisGem.type==GemTypes.Pet) {  petCount++; }
						if(thisGem.type==GemTypes.Potion) {  potionCount++; }
					}
				}
			}
		
			//Choose which type to convert out of all existing on the board
			GemTypes convertType=GemTypes.Magic;
			// Ties go to Magic. A type only wins the conversion when its count is strictly greater
			// than both others.
			if(potionCount>magicCount && potionCount>petCount) {   convertType=GemTypes.Potion;    }
			if(petCount>magicCount && petCount>potionCount) {   convertType=GemTypes.Pet;    }
			//Change all instances of that group
			for(int y=0;y<cellsY;y++) {
				for(int x=0;x<cellsX;x++) {
					if(cells[x,y].Type==convertType) {
						cells[x,y].GetGem().ChangeToGemType(GemTypes.Weapon);
						// SetGem is called again with the same gem so the cell picks up the new
						// type.
						cells[x,y].SetGem(cells[x,y].GetGem());
					}
				}
			}
		}

		//Globals special powers check
		if(commandEvent.isPerfect && 
		   commandEvent.selectionType==GemTypes.Magic && 
		   Player.me.CanTriggerTalent("Wizardry"))
		{
			history.talentUseTotal+=1;

			List<GemTypes> typeChoice = new List<GemTypes>(){GemTypes.Weapon,GemTypes.Pet,GemTypes.Potion};
			//remove one choice
			typeChoice.RemoveAt(Mathf.RoundToInt(UnityEngine.Random.value*(typeChoice.Count-1)));
			for(int y=0;y<cellsY;y++) {
				for(int x=0;x<cellsX;x++) {
					if(cells[x,y].Type==typeChoice[0]||cells[x,y].Type==typeChoice[1]) {
						cells[x,y].GetGem().ChangeToGemType(GemTypes.Magic);
						cells[x,y].SetGem(cells[x,y].GetGem());
					}
				}
			}
		}

		//Too many particles in action at once on half resolution
		if (!Main.halfRes)
		{
			for (int i=0;i<gemPositions.Count;i++) 
			{
				Vector2i xy = gemPositions [i];
				GameObject go = null;
				ParticleSystem ps = null;
				switch (gemComboPower [i]) {
				case(1): //Normal
					go = (GameObject)GameObject.Instantiate (fxSparkleA);
					break;
				case(2): //Combo
					go = (GameObject)GameObject.Instantiate (fxStarsA);
					break;
				case(3): //Critical
					go = (GameObject)GameObject.Instantiate (fxStarsA);
					break;
				}
				AddChild (go);
				go.transform.localPosition = new Vector3 (xy.x + 0.5f, xy.y + 0.5f, - 0.0001f * i);
				go.transform.localScale = Vector3.one;
			}
		}

		if (commandEvent.isPerfect) {
			commandEvent.isPerfect = true;
			GameObject overPerfect = (GameObject)GameObject.Instantiate(Resources.Load("SceneGame/Prefabs/OverlayPerfect") as GameObject);
			Vector3 pos = new Vector3(boundsMax.x,boundsMax.y,1.0f );

			overPerfect.transform.localScale = new Vector3(2.0f,1.0f,2.0f);
			overPerfect.transform.localPosition = new Vector3(0f,0f,1.5f);
			pos.x -= overPerfect.GetComponent<Renderer>().bounds.extents.x;
			pos.y -= overPerfect.GetComponent<Renderer>().bounds.extents.y;
			pos.z -= overPerfect.GetComponent<Renderer>().bounds.extents.z;

			Vector3 pos2 = new Vector3(pos.x,pos.y + 0.25f,1.5f);

			SimpleMover simpleMover = overPerfect.GetComponent<SimpleMover>();
			simpleMover.Init(pos,pos2,1.5f,0f,AnimationRules.Undefined);
			SimpleAlpha simpleAlpha = overPerfect.GetComponent<SimpleAlpha>();
			simpleAlpha.Init(1.0f,0f,1.5f,0f,AnimationRules.Undefined);

			TimerKill timerKill = overPerfect.GetComponent<TimerKill>();
			timerKill.timeUntilKill = 1.5f;
		}
		if (commandEvent.isCritSpecial) { 
			CameraJitter camJitter = (CameraJitter)Main.MainCamera.GetComponent (typeof(CameraJitter));
			camJitter.Init (new Vector3 (0f, 0f, - 20f), 0.2f, 0.2f, 0.5f, AnimationRules.Oneshot);
		}

		//Raise lava faster
		if(isLavaActive) {
			if(commandEvent.isCritSpecial || commandEvent.isPerfect || commandEvent.selectionSize>7) {
				// lavaHeight-1 moves the lava down one row, with a floor at -1.
				SetLavaHeight(lavaHeight-1);
			}
		}

		//Forward event to processing in Main (score logic / all other logic)
		history.turnCount++;
		// The command is sent before the selection is cleared and the board refilled, so the
		// handler sees the pre-refill board. It may also set isGameOver, which stops the refill
		// below.
		parent.Handle (commandEvent);
		cellSelected = null;
		cellsSelected = new List<Cell>();
		
		//Update X,Y index of each gem
		List<Vector2i> newSpots=UpdateGemPositions();

		//Pet talent "Untamable"
		if(commandEvent.selectionType==GemTypes.Pet && Player.me.CanTriggerTalent("Untamable")) 
		{
			history.talentUseTotal +=1;
			isForceRefreshOnScan = true;
		}

		//Weapon talent "Weapon Master"
		if(commandEvent.selectionType==GemTypes.Weapon && Player.me.CanTriggerTalent("Weapon Master")) {
			history.talentUseTotal +=1;
			forceCriticalGem = true;
		}

		if(!isGameOver)
		{
			GenerateGems(newSpots);
			UpdateClustersAndNeighbors();
			//Queue up a scan
			sequencer.Add (new SequencedEvent(SEventTypes.GameBoardScan,SCAN_DELAY) );
			//Restore gem colors
			float tintValue = 0.5f;
			if(tutorialOverlay != null) {
				//Tint tutorial gems to board loose state
				gemShaderAnimator.Tint (tutorialOverlay.TutorialGems, new Color(tintValue, tintValue, tintValue, 1), 0.3f);
			} else {
				//Tint all gems to board loose state
				gemShaderAnimator.Tint (oGems, new Color(tintValue, tintValue, tintValue, 1), 0.3f);
			}
		}
	}


	private void Activate()
	{
		//Set interactive colliders
		foreach(Cell cell in cells)
		{
			cell.Activate ();
		}
	}


	//CELL LOGIC HERE
	private List<Vector2i> UpdateGemPositions()
	{

		//Calculate how many pieces are needed for each column
		List<Vector2i> newSpots=new List<Vector2i>();
		for(int i=0;i<cellsX;i++)
		{
			int dropTo=0;
			for(int j=0;j<cellsY;j++)
			{
				// Gems fall to the lowest empty slot in their column. Caged and stationary gems
				// stay in place, and dropTo keeps advancing past them. The second loop then
				// collects every empty, uncaged cell as a refill spot.
				if(cells[i,j].hasGem && !cells[i,j].isCaged && !cells[i,j].GetGem().isStationary)
				{
					if(j!=dropTo)
					{
						Gem gem=cells[i,j].GetGem(); //copy gem from original slot
						// dropTo is moved up to the first empty cell below j. Cells in between
						// that still hold gems (stationary ones) are stepped over.
						for(;dropTo<j;dropTo++)
						{
							if(!cells[i,dropTo].hasGem)
							{
								break;
							}
						}
						cells[i,j].SetGem (null); //remove from original slot
						cells[i,dropTo].SetGem(gem); //add to new slot
						Vector3 pos=gem.wrapper.transform.localPosition;
						pos.y=dropTo;
						gem.wrapper.transform.localPosition=pos;
						// The wrapper is already placed at the new row. Drop is given the distance
						// fallen (j-dropTo) so it can animate from the old height.
						gem.Drop(j-dropTo,0, GemDropBehaviors.Hold);
					}
					dropTo++;
				}
			}
			for(int j=0;j<cellsY;j++)
			{
				if (!cells [i, j].isCaged)
				{
					if (!cells [i, j].hasGem) { newSpots.Add (new Vector2i (i, j)); }
				}
			}
		}

		return newSpots;
	}


	//CELL LOGIC HERE
	private void UpdateClustersAndNeighbors()
	{
		clusters = new List<Cluster>();
		//Update cell:cluster lookup
		for(int y=0;y<cellsY;y++)
		{
			for(int x=0;x<cellsX;x++)
			{
				Cell cell=cells[x,y];
				Gem gem = cell.GetGem();
				cell.EmptyClusterNeighbors();
				//Cells are not in the cluster when frozen
				if (cell.isCaged || cell.isFrozen || (isLavaActive && y <= lavaHeight))
				{
					//Caged gems are not eligible for clustering ...
					//Frozen gems are not eligible for clustering ...
					continue;
				}

				// The corner cell has no left or lower neighbour, so it always starts a new
				// cluster. It is skipped like any other cell when caged, frozen or under lava.
				if(x==0 && y==0)
				{
					//Initial step; make first cluster and add cell
					Cluster cluster = new Cluster();
					cluster.AddCell(cell);
				}
				else
				{	
					//0,0 is the bottom-left corner, so Y greater than 0 means there is a cell below
					bool hasUpwardCell=y>0;
					//A non-zero x means a cell exists to the left
					bool hasLeftCell = (x)%(cellsX) > 0;
					
					bool hasClusteredAlready=false;

					Cell checkCell;
					//First check left, since this is what we default to in clusters anyway
					if(hasLeftCell)
					{
						checkCell=cells[x-1,y];
						if(!checkCell.isCaged && !checkCell.isFrozen && checkCell.MatchesType(cell))
						{
							try{
								checkCell.cluster.AddCell(cell);
							}catch {
								Say.p ("Cell at "+cell.position.ToString()+" has neighbors without clusters",SayVerbosity.Debugging);
								throw;
							}
							cell.AddNeighbor(checkCell);
							hasClusteredAlready=true;
						}
					}
					if(hasUpwardCell)
					{
						checkCell=cells[x,y-1];
						//Cells are not allowed to cluster past lava
						if(!checkCell.isCaged && !checkCell.isFrozen && checkCell.MatchesType(cell))
						{
							if(!isLavaActive || y-1 > lavaHeight)
							{
								//We are checking for potential side-cluster overlaps
								if(hasClusteredAlready)
								{
									// When a cell matches both its left and lower neighbours, the
									// left neighbour's cluster is merged into the lower one.
									// Clusters emptied by the merge are pruned after the sweep.
									checkCell.cluster.Absorb(cells[x-1,y].cluster);
									checkCell.cluster.AddCell (cell);
								}
								else
								{
									try{
										checkCell.cluster.AddCell(cell);
									}catch {
										Say.p ("CELL AT "+cell.position.ToString()+" has trouble with bottom neighbor",SayVerbosity.Debugging);
										throw;
									}
									hasClusteredAlready=true;
								}
								cell.AddNeighbor(checkCell);
							}
						}
					}
					if(!hasClusteredAlready)
					{
						Cluster cluster = new Cluster();
						cluster.AddCell (cell);
					}
				}
				if(cell.cluster!=null && !clusters.Contains(cell.cluster))
				{
					clusters.Add (cell.cluster);
				}
			}
		}
		// Absorb can leave clusters with size 0 in the list. The index is stepped back after
		// RemoveAt so the next entry is not skipped.
		for(int i=0;i<clusters.Count;i++)
		{	
			//Cluster had to be emptied and consolidated into others
			if(clusters[i].size==0) //empty
			{
				clusters.RemoveAt (i);
				i--;
			}
		}

		//Update visuals to show critical chain reaction
		UpdateSpecialGemAppearance();
	}


	//CELL LOGIC HERE
	private void UpdateSpecialGemAppearance()
	{
		//Check for critical cells that become blasts
		for(int y=0;y<cellsY;y++)
		{
			for(int x=0;x<cellsX;x++)
			{
				Cell cell=cells[x,y];
				if(cell!=null && cell.isCritical)
				{
					int blastCellCount=0;
					//Target Cell -- adjacency to arg cell
					int[] offset = new int[]{ -1,0,0,1,1,0,0,-1};
					for(int j=0;j<offset.Length;j+=2)
					{
						int checkX=x+offset[j];
						int checkY=y+offset[j+1];
						if(checkX<0 || checkX>=cellsX || checkY<0 || checkY>=cellsY)
						{
							continue;//cell is non-existent on board.
						}
						Cell checkCell=cells[checkX,checkY];
						if(checkCell.isSelected)
						{
							blastCellCount++;
						}
					}
					cell.GetGem().ShowCriticalState(blastCellCount);
				}
			}
		}
	}


	//CELL LOGIC HERE
	private void Scan()
	{
		List<Gem> stones=new List<Gem> ();
		for(int x=0;x<cellsX;x++)
		{
			int y=0;
			// Only stones resting on the bottom row, and any unbroken run of stones stacked
			// directly above them, are removed. An uncaged stone at y=0 under two stones removes
			// all three.
			if(cells[x,y].Type==GemTypes.Stone && !cells[x,y].isCaged)
			{
				stones.Add(cells[x,y].GetGem());
				y=1;
				for(;y<cellsY;y++)
				{
					if(cells[x,y].Type==GemTypes.Stone)
					{
						stones.Add(cells[x,y].GetGem());
					}
					else
					{
						break;
					}
				}
			}
		}
		if(stones.Count>0)
		{
			foreach(Gem gem in stones)
			{
				gem.cell.SetGem(null);
				gem.Drop(gem.cell.position.y,(float)gem.cell.position.y-5f,GemDropBehaviors.Pool);
				history.stonesRemoved++;
			}
			List<Vector2i> newSpots =UpdateGemPositions();
			GenerateGems(newSpots);
			gemShaderAnimator.Update ();
			UpdateClustersAndNeighbors();
			// Each stone removal refills the board and schedules another scan. This repeats until
			// no stone sits on the bottom row, and only then is movability checked.
			sequencer.Add(new SequencedEvent(SEventTypes.GameBoardScan,SCAN_DELAY));
		}
	    else
		{
			//Check movability on game board,
			bool canMove=false;
			foreach(Cluster cluster in clusters)
			{
				if(cluster.IsValid())
				{
					canMove=true;
					break;
				}
			}
			// If no cluster is valid, or a refresh was forced by the Untamable talent, every
			// uncaged gem is pooled. The refill is deferred by REFRESH_DELAY so the drop can play
			// out first.
			if(!canMove || isForceRefreshOnScan)
			{
				isForceRefreshOnScan = false;
				List<Vector2i> newSpots = new List<Vector2i>();
				
				foreach(Cell c in cells)
				{
					if(!c.isCaged && c.hasGem)
					{
						Gem gem = c.GetGem();
						gem.Drop(0,-cellsY, GemDropBehaviors.Pool);
						c.SetGem(null);
						newSpots.Add(c.position);
					}
				}
				sequencer.Add (new SEGenerate (newSpots, REFRESH_DELAY));
			}
			else
			{
				isScanningComplete = true;
				checkInteractivity ();
			}
		}
	}


	private void checkInteractivity()
	{
		// Input only reopens once both the scan chain and the animation lockout (released by
		// AdvanceGame) have finished, and the game is not over.
		if(isScanningComplete && isAnimLockoutComplete && !isGameOver)
		{
			isInteractive=true;
			if(isTutorialActive) {
				AdvanceTutorial();
			}
			if(isTutorialActive && tutorialOverlay != null) {
				//Tint tutorial gems to board loose state
				gemShaderAnimator.Tint (tutorialOverlay.TutorialGems, Color.white, 0.2f);
			} else {
				//Tint all gems to board loose state
				gemShaderAnimator.Tint (oGems, Color.white, 0.2f);
			}
		}
	}

	//Freezes cells
	public void FreezeCellsByType(GemTypes type)
	{		
		Debug.Log ("GameBoard > Freeze gems ");

		// The type list has no duplicates, and gems generated later of a listed type are frozen as
		// they spawn.
		if(frozenTypes.IndexOf( type ) == -1) {
			frozenTypes.Add( type );
		}
		int width = cells.GetLength (0);
		int height = cells.GetLength (1);
		Cell cell;
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				cell = cells [x, y];
				if (cell.Type == type) {
					cell.Freeze();
				}
			}
		}
		// The freeze lands after the turn's scan: clusters and the no-move check are redone.
		UpdateClustersAndNeighbors();
		Scan();
	}
	
	//Unfreezes cells
	public void UnfreezeCellsByType(GemTypes type)
	{
		if(frozenTypes.IndexOf( type ) > -1) {
			frozenTypes.Remove( type );
		}
		int width = cells.GetLength (0);
		int height = cells.GetLength (1);
		Cell cell;
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				cell = cells [x, y];
				if (cell.Type == type) {
					cell.Unfreeze();
				}
			}
		}
		UpdateClustersAndNeighbors();
	}

	//Frozen gems
	public Boolean IsTypeFrozen( GemTypes type = GemTypes.Undefined )
	{
		if(type != GemTypes.Undefined) {
			return ( frozenTypes.IndexOf( type ) > -1 );
		} else {
			return (frozenTypes.Count > 0 );
		}
	}

	
	private void generateLava()
	{
		GameObject goLava = (GameObject)GameObject.Instantiate(sm.gamePrefabLava);
		lava = goLava.GetComponent<Lava>();
		isLavaActive = true;
		goLava.transform.SetParent(relatives.transform);
		
		//Set lava scale and position
		Transform lavaTransform = lava.transform;
		int maxLavaScale = Mathf.Max(cellsX,cellsY);
		lavaTransform.localScale = new Vector3(maxLavaScale,maxLavaScale,maxLavaScale);
		lavaTransform.localPosition = new Vector3(cellsX*0.5f,-cellsY-1,-1);

	}
	
	public void SetLavaHeight(int height)
	{
		//Special case for -1: regarded as not existing
		if(height<-1) {   height=-1;   }

		//Generate lava if it doesn't exist
		if(lava==null) { generateLava(); }
		
		//Range-check 3-upper-cap
		lavaHeight = Mathf.Min(height,3);
		
		//Target Coordinates
		Vector3 target = lava.transform.localPosition;
		// The lava top sits at lavaHeight+1 in board units. With 8 rows and height 2, y = 2-8+1 =
		// -5.
		target.y = (float)lavaHeight - cellsY + 1;

		//Animate
		lava.Move(lava.transform.localPosition, target, 1, 0, AnimationRules.Oneshot);
	}
	
	/// <summary>
	/// This overload raises the lava by one row. SetLavaHeight(int) with lavaHeight-1 lowers it.
	/// </summary>
	public void SetLavaHeight()
	{
		int height = lavaHeight+1;
		SetLavaHeight(height);
	}

	//To be called by game over controller
	public void AnimateGemsVictory(float duration, Vector3 endPosWorld)
	{
		List<Gem> gemsForWinAnimation = new List<Gem>();
		for(int y=0;y<cellsY;y++)
		{
			for(int x=0;x<cellsX;x++)
			{
				//Turn off cell visual layout overlays
				cells[x,y].ClearOverlays();
				if(cells[x,y]!=null && cells[x,y].hasGem)
				{
					gemsForWinAnimation.Add(cells[x,y].GetGem());
				}
			}
		}

		//Hack for Main border
		endPosWorld.y++;
		gemShaderAnimator.Converge (gemsForWinAnimation, selectionReleaseLocal,
		                            wrapper.transform.InverseTransformPoint(endPosWorld),duration + 0.66f);
	}
	
	//Remote control for AI boards
	public void HandleAIBoardChange (string AImodel)
	{
		isAIBoardChange = true;
		AIBoardModel=AImodel;
	}
	
	private void solveAIBoardChange()
	{
		switch(AIBoardModel)
		{
		case (""):
			//AI board NOT changing next generation sweep
			break;
		}
		AIBoardModel = "";
	}
	
	private void GenerateGems(List<Vector2i> emptyCells=null,bool forceNoRefresh =false, bool init=false)
	{
		List<Gem> rates = new List<Gem> ();

		List<NodeGemRule> gemSpecialRules=null;
		if(session.currentBattle.gemSpecials != null) {
			gemSpecialRules = session.currentBattle.gemSpecials;
		}
		else {
			gemSpecialRules = new List<NodeGemRule>();
			gemSpecialRules.AddRange(GameData.gemSpecialsDefault);
		}
			
		List<NodeGemCommon> gemCommonRules=null;
		if(session.currentBattle.gemCommons != null) {
			gemCommonRules = session.currentBattle.gemCommons;
		}
		else {
			gemCommonRules = new List<NodeGemCommon>();
			gemCommonRules.AddRange(GameData.gemCommonsDefault);
		}

		if(init) {
			specialMap = new Dictionary<GemTypes, int>();
			foreach (NodeGemRule specialGemRule in gemSpecialRules) {
				specialMap[specialGemRule.id] = 0;
			}
		}

		// A null or empty list refills the whole board unless forceNoRefresh is set. Init always
		// covers every cell.
		if(((emptyCells==null || emptyCells.Count==0) && !forceNoRefresh) || init) 
		{
			emptyCells = allCells;
		}

		solveAIBoardChange();

		int i=0;
		int jsSendCellX = -1;
		foreach(Vector2i pos in emptyCells)
		{
			int x=pos.x;
			int y=pos.y;
			// The index uses cellsY as the row stride. It is only tested against 0, so the cell at
			// (0,0) takes the plain random branch with no neighbour alignment.
			i=y*cellsY+x;
			Gem gem = GamePieces.GetGem ();
			GemTypes type = GemTypes.Undefined;
			GemSubTypes subType= GemSubTypes.Undefined;

			//Stage 0 - Explicit game-board gem arrangement
			if (init)
			{
				GemTypes[][] gemMap = session.currentBattle.gemMap; 
				if(gemMap!=null) {
					try {
						int xx = x;
						int yy = gemMap.Length-1-y;
						if(yy>=0 && y<gemMap.Length && gemMap[yy][xx]!=GemTypes.Undefined)  {
							// The map is stored top row first while the board's y runs upward from
							// the bottom, so row yy = Length-1-y. On a 6-row map, board row 0
							// reads map row 5.
							if(gemMap[yy].Length>xx) {
								type = gemMap[yy][xx];
								if(specialMap.ContainsKey(type))
								{
									specialMap[type]++;
								}
							}
							else {
								type = GetCommon();
							}
						} else {
							type = GetCommon();
						}
					}catch {
						type = GetCommon();
					}
				}
			}

			if(type == GemTypes.Undefined)
			{
				//Nothing special was set, so go for generation
				if(gemsToAdd.Count>0) {
					//FIFO: Gems at top of list get popped off first ...
					type = gemsToAdd[0];
					gemsToAdd.RemoveAt(0);
				}
				else if(i>0) {
					//Condition requirements
					bool canStick = y>0;
					bool canDrag = (x % (cellsX))>0;
					//Determine whether to use alignment or not
					bool useAlignment = UnityEngine.Random.value <= stickiness;
					Gem leftGem = canDrag ? cells[x-1,y].GetGem() : null;
					Gem downGem =  canStick ? cells[x,y-1].GetGem() : null;

					//Special case:
					bool hasSpecial = false;
					foreach (NodeGemRule specialGemRule in gemSpecialRules)
					{
						//Don't check for other special rules once one selection is made
						if(!hasSpecial)
						{
							//Special gems with 0 max rate have no maximum
							if((specialGemRule.max>0 && specialGemRule.max>specialMap[specialGemRule.id]) || specialGemRule.max==0)
							{
								if(UnityEngine.Random.value<=(specialGemRule.rate))
								{
									specialMap[specialGemRule.id]++;
									type = specialGemRule.id;
									hasSpecial=true;
								}
							}
						}
					}

					if(!hasSpecial)
					{
						if(useAlignment)
						{
							//Preference X in tie-breaker (or same pickups)
							if(canDrag && canStick)
							{
								if(UnityEngine.Random.value>0.5f && leftGem.isCommon)
								{
									type = leftGem.type;
								}
								else if(downGem.isCommon)
								{
									type=downGem.type;
								}
								else {  type = GetCommon();    }
							}
							else if(canDrag && leftGem.isCommon)
							{
								type = leftGem.type;
							}
							else if (canStick && downGem.isCommon)
							{
								type=downGem.type;
							}
							else {  type = GetCommon();  }
						}
						else
						{
							//Breaks all alignments
							List<NodeGemCommon> tempList = new List<NodeGemCommon>(gemCommonRules);

							if(canDrag)
							{
								//Remove color of cell to left
								tempList.RemoveAll(delegate(NodeGemCommon p) {
									return p.id==leftGem.type;
								});
							}
							if(canStick)
							{
								//Remove color of cell below
								tempList.RemoveAll(delegate(NodeGemCommon p) {
									return p.id==downGem.type;
								});
							}

							type = GetCommon(tempList);
						}
					}
				}
				else {
					type = GetCommon();
				}
			}
			
			if(jsSendCellX == -1)
			{
				jsSendCellX = x;
			}
			switch(type) 
			{
				case (GemTypes.Stone):
				case (GemTypes.SolidStone):
					history.stonesTotal++;
					break;
				//critical counter
				case (GemTypes.Critical):
					history.critGemsTotal++;
					break;
			}

			gem.Init(type,gameBoardType,subType);

			if(!oGems.Contains(gem)) {
				oGems.Add (gem);
			}

			if(!init) {
				gemShaderAnimator.GoToCurrentTint(gem);
			}

			//Frozen gems
			if(IsTypeFrozen(type))  {   gem.Freeze();   }

			cells[x,y].SetGem(gem);
			AddChild(gem.wrapper);
			gem.wrapper.transform.localPosition=new Vector3(x,y,0);
			gem.wrapper.transform.localScale=new Vector3(1,1,1);
			
			if(init) 
			{
				// The cage and slime maps are also stored top row first. On an 8-row board, y=0
				// reads row 7. These maps must have at least cellsY rows and cellsX columns,
				// because no bounds check is made here.
				int cageMapCell = (cellsY-y-1);
				//If game has a cage map, add it
				if(session.currentBattle.cageMap != null) {
					int cageMapValue = session.currentBattle.cageMap[cageMapCell][x];
					if(cageMapValue > 0) {
						Cell currentCell = cells[x,y];
						currentCell.AddCage(cageMapValue);
						cagesCurrent++;
					}
				}
				if(session.currentBattle.slimeMap != null) {
					int slimeMapValue = session.currentBattle.slimeMap[cageMapCell][x];
					if(slimeMapValue > 0) {
						Cell currentCell = cells[x,y];
						currentCell.AddSlime(slimeMapValue);
						slimesCurrent++;
					}
				}
			}
		}

		//If game has a sequential gems-list (for tutorials), then add these in
		if(init && session.currentBattle.gemsList != null) {
			gemsToAdd.AddRange(session.currentBattle.gemsList);
		}

		//Resolve any AI-applied board types here
		if(isAIBoardChange) {
			solveAIBoardChange();
			isAIBoardChange = false;
		}
	}
	
	private GemTypes GetCommon(List<NodeGemCommon> common=null)
	{
		if(common == null) {
			if(session.currentBattle.gemCommons != null) 
			{
				common = session.currentBattle.gemCommons;
			}
			else
			{
				common = new List<NodeGemCommon>();
				common.AddRange(GameData.gemCommonsDefault);
			}
		}

		float totalRate = 0;
		foreach( NodeGemCommon nodeGemCommon in common) {
			totalRate += nodeGemCommon.weight;
		}
		
		// This is a weighted pick. With weights 1, 1 and 2 (total 4), a roll of 2.5 returns the
		// third type. The list must be non-empty with positive total weight, otherwise nothing
		// passes the test and the exception below is thrown.
		float randomValue = UnityEngine.Random.value * totalRate; //between 0 and {$totalRate}
		totalRate = 0;
		
		foreach( NodeGemCommon nodeGemCommon in common) {
			totalRate += nodeGemCommon.weight;
			
			if(totalRate > randomValue) {
				return nodeGemCommon.id;
			}
		}

		throw new Exception("Logic problem  in SceneGame/LayoutFrame/FrameGameBoard.GetCommon()");
	}
	
	public void SetTutorialSteps(TutorialStep[] tutorialSteps) {
		GameObject overlayGO = new GameObject("TurotialOverlay");
		tutorialOverlay = overlayGO.AddComponent<TutorialOverlay>();
		tutorialOverlay.Init(tutorialSteps, oGems);
		AddChild(tutorialOverlay.gameObject);
		overlayGO.transform.localScale = new Vector3(0.01f, 0.01f, 0.1f);
		tutorialOverlay.gameObject.transform.localPosition = new Vector3(0, 0, -0.2f);
		isTutorialActive = true;
		Debug.Log ("FrameGameBoard has a tutorial");
	}
	
	public void AdvanceTutorial() {
		// When no steps remain, the tutorial ends and its overlay is destroyed.
		if(tutorialOverlay.PlayNextTutorialStep()) {
			isTutorialPlaying = true;
		} else {
			isTutorialActive = false;
			isTutorialPlaying = false;
			tutorialOverlay.Destroy();
		}
	}

	private void HideTutorial() {
		if(isTutorialActive) {
			isTutorialPlaying = false;
			tutorialOverlay.FadeOut();
		}
	}
}
