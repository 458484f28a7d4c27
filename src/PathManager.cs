/*
 * A component holding one scene reference, EndNode, set from outside.
 */
using UnityEngine;

public class PathManager : MonoBehaviour
{
    public GameObject EndNode;
}
