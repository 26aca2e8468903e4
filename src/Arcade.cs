using UnityEngine;

public class Arcade : MonoBehaviour
{
    [SerializeField] private Material _materialArcadeNormal = null;
    [SerializeField] private Material _materialArcadeChallenge = null;
    [SerializeField] private Material _materialMonitorNormal = null;
    [SerializeField] private Material _materialMonitorChallenge = null;
    [SerializeField] private GameObject _arcade = null;
    [SerializeField] private GameObject _monitor = null;

    

    /// <summary>
    /// Returns null when no monitor is assigned or it has no Renderer.
    /// </summary>
    public Renderer MonitorRenderer()
    {
        if (_monitor)
        {
            return _monitor.GetComponent<Renderer>();
        }

        return null;
    }

    /// <summary>
    /// Switches the cabinet and screen together: true picks both challenge materials, false both
    /// normal ones. Objects that are unassigned or have no Renderer are skipped without error.
    /// </summary>
    public void ChangeMaterial(bool challenge)
    {
        
        if (_arcade)
        {
            Renderer renderer = _arcade.GetComponent<Renderer>();
            if (renderer)
            {
                renderer.material = challenge ? _materialArcadeChallenge : _materialArcadeNormal;
            }
        }
        if (_monitor)
        {
            Renderer renderer = _monitor.GetComponent<Renderer>();
            if (renderer)
            {
                renderer.material = challenge ? _materialMonitorChallenge : _materialMonitorNormal;
            }
        }
    }
}
