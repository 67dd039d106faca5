/*
 * Passes when a random draw in [0, total] is at most chance; chance 1 of total 4 is about 25%.
 */
using UnityEngine;

public class RandomCondition : GameObjectCondition
{
	public float chance;
	public float total;

    protected override bool InternalTest(GameObject target)
	{
        float random = Random.Range(0f, total);
        return (random - chance) <= 0f; 
	}
}
