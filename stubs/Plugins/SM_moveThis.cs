// Stand-in for the SM_moveThis effect script of a spell-effects pack: the game only asks whether one is on an object.
using UnityEngine;

public class SM_moveThis : MonoBehaviour
{
}
