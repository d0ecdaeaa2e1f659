/// <summary>
/// Checks whether an AI rule's conditions hold for two entities and the board. Every test must
/// pass: the first failing comparison or unknown field returns false, and a rule with no tests
/// passes.
/// </summary>
public static class DefinedTests
{
	public static bool handleTest(AIRule rule, Entity left, Entity right, FrameGameBoard board = null)
	{
		if (rule.tests != null) {
			foreach(var test in rule.tests)
			{
				switch (test.field) {
				case "cages left":
					// 'cages left' fails the whole rule on any valueType but int, while the hp
					// fields simply skip an unrecognised valueType.
					if(test.valueType=="int")
					{
						int testValue = board.cagesCurrent;
						int value =int.Parse(test.value);
						if(!intTest(test.test,value,testValue))return false;
					}
					else
						return false;//incorrect valuetype, skip test
				break;
				case "enemy hp":
					if (test.valueType=="percent") {
						// The percent is an integer and truncated: hp 37 of 80 gives 3700/80 = 46.
						int percent = right.statsCurrent.hp*100/right.statsCurrent.hpMax;
						int value =int.Parse(test.value);
						if(!intTest(test.test,value,percent))return false;
					} else if(test.valueType=="int"){
						int value =int.Parse(test.value);
						if(!intTest(test.test,value,right.statsCurrent.hp))return false;
					}
				break;
				case "player hp":
					if (test.valueType=="percent") {
						int percent = left.statsCurrent.hp*100/left.statsCurrent.hpMax;
						int value =int.Parse(test.value);
						if(!intTest(test.test,value,percent))return false;
					} else if(test.valueType=="int"){
						int value =int.Parse(test.value);
						if(!intTest(test.test,value,left.statsCurrent.hp))return false;
					}
				break;
				case "turn count":
					if (test.valueType=="int") {
						int value =int.Parse(test.value);
						if(!intTest(test.test,value,SceneGame.TURN_CURRENT))return false;
					}
				break;
					default:
					return false;//unknown field, fail out of test
	
					
				}
			}
		}
		return true;
	}
	/// <summary>
	/// Passes when currentValue compares to testValue as named, strictly for &lt; and &gt;: '&gt;'
	/// with 50 against 46 fails. An unrecognised operator always passes.
	/// </summary>
	public static bool intTest(string test , int testValue,int currentValue)
	{
			switch(test)
			{
			case ">":
				if(currentValue<=testValue)return false;
				break;
			case "<":
				if(currentValue>=testValue)return false;
				break;
			case "=":
				if(currentValue!=testValue)return false;
				break;
			default:
				break;
			}

		return true;
	}
}
