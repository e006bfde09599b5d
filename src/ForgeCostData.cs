/*
 * Serializable forge cost row holding an element cost, an sc cost and a success rate.
 */
using UnityEngine;

[System.Serializable]
public class ForgeCostData 
{
    public int _elementCost;
    public int _scCost;
    public float _successRate;
}
