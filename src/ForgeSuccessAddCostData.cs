/*
 * Serializable row that holds a single hc cost value.
 */
using UnityEngine;

[System.Serializable]
public class ForgeSuccessAddCostData 
{
    public int _hcCost;
}
