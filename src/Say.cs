using UnityEngine;

public static class Say
{


    public static SayVerbosity verbosity;
    private  static bool isDebugMode = true;

    /// <summary>
    /// Debugger print.
    /// </summary>
    /// <param name="s">The string message you want printed in the log, usallay a var</param>
    /// <param name="priority">Pass the priority level for this print</param>
    public static void p(string s, SayVerbosity priority = SayVerbosity.Debugging)
    {
		// Prints only when the priority is at least the current verbosity, compared by enum value.
		if(isDebugMode && priority >= verbosity)
        	Debug.Log(s);
    }

    public static void SetVerbosity(SayVerbosity verbocity)
    {
        verbosity = verbocity;
    }
}
