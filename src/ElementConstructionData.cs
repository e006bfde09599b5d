/*
 * Serializable construction recipe holding a source element, two count fields, a success rate, sc
 * and hc costs and the target element id.
 */
using UnityEngine;

[System.Serializable]
public class ElementConstructionData {
    public string _elementId;
    public int _elementCount1;
    public int _elementCount2;
    public float _successRate;
    public int _scCost;
    public int _hcCost;
    public string _targetElementId;
}
