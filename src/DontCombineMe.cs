/*
 * Empty marker component; both mesh combiners skip its object and all of its children.
 */
using UnityEngine;

public class DontCombineMe : MonoBehaviour {
}
