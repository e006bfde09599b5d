/*
 * Plain data holder for a timed effect: elapsed time, total damage and effect duration.
 */
using UnityEngine;

public class EffectOfTime {

    public float TimeTotal = 0; //計時用
    public float DamageTotal = 0; //最後造成的傷害
    public float DamageEffectTime = 0f;

    public void EffectCounter(ref float[] target)
    {
    }
}
