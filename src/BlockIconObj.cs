/*
 * Subclasses EditIconObj without adding members, so block icons reuse its icon behaviour
 * unchanged.
 */
using UnityEngine;

namespace LORNEREX
{
    public class BlockIconObj : EditIconObj
    {
    }
}
