// Stand-in for Reporter (the in-game log viewer plugin, not available here): an empty MonoBehaviour so scenes can hold and find it.
using UnityEngine;

public class Reporter : MonoBehaviour
{
}
