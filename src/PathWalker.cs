/*
 * Walker that adds nothing to WalkerBase, so it has only the base facing logic and the empty
 * movement hooks.
 */
using UnityEngine;

public class PathWalker : WalkerBase
{
    
}
