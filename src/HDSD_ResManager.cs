/*
 * Caches the HiRes entry from PlayerPrefs on first read. Any stored value other than 1, including
 * a missing key, means low-res. The setter writes only to PlayerPrefs, so a value already read
 * stays unchanged for the rest of the run.
 */
using UnityEngine;

public static class HDSD_ResManager
{
    private static bool _isFirstTime = true;
    private static bool _isHiRes;
    public static bool isHiRes
    {
        get 
        {
            if (_isFirstTime)
            {
                _isHiRes = (UnityEngine.PlayerPrefs.GetInt("HiRes") == 1)?true:false;
                _isFirstTime = false;
            }
            return _isHiRes; 
        }
        set
        {
            PlayerPrefs.SetInt("HiRes",(value)?1:0);
        }
    }
}
