using UnityEngine;

/// <summary>
/// Holds settings only and has no logic of its own. PivotY 0.5 is the middle.
/// </summary>
public class MultiLineInputFieldProperty : MonoBehaviour
{
    [SerializeField] public bool ReadOnly = false;
    [SerializeField] public bool SwapShiftReturn = true;
    [SerializeField] public float PivotY = 0.5f;
}
