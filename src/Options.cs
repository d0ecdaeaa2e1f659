using UnityEngine;

/// <summary>
/// Empty component with no behaviour; attaching it adds nothing.
/// </summary>
public class Options : MonoBehaviour {
    
    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}
