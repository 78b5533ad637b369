/*
 * CalcDamageRange ignores the stored range and returns a fresh random value from 0 to 1, while
 * Range interpolates from min to max by the stored range, which starts at 1.
 */
using UnityEngine;

public class RandomForDamage : SingletonMonoBehaviour<RandomForDamage>
{
    float range = 1f;


    public void SetRange(float range)
    {
        this.range = range;
    }

	public float CalcDamageRange()
	{
        return Random.Range(0f, 1f);
	}

    public float Range(float min, float max)
    {
        return Mathf.Lerp(min, max, range);
    }
}
