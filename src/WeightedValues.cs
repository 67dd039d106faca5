/*
 * Keeps running weighted averages: each InfluenceToward blends a target into the current value in
 * proportion to the weights and adds the target's weight to the total.
 */
using UnityEngine;


public class WeightedFloat {
    public float value;
    public float totalWeight;

    public WeightedFloat(float value, float totalWeight) {
        this.value = value;
        this.totalWeight = totalWeight;
    }
    public void Reset(float value) {
        // With weight zero, the next influence with nonzero weight replaces the value outright.
        Set(value,0f);
    }
    public void Set(float value, float totalWeight) {
        this.value = value;
        this.totalWeight = totalWeight;
    }
    public void InfluenceToward(float targetValue, float targetWeight) {
        // NaN or infinity check
        if (float.IsNaN(targetValue) || float.IsInfinity(targetValue))
            return;
        float fullWeight = totalWeight + targetWeight;
        // Value 2 with weight 1 and target 5 with weight 2 give (2 + 10) / 3 = 4, new weight 3.
        float newValue = (totalWeight * value + targetWeight * targetValue) / fullWeight;
        // NaN check
        if (float.IsNaN(newValue))
            return;

        // Reached only for a finite target and a non-NaN result; 0 / 0 from two zero weights
        // leaves both fields as they were.
        value = newValue;
        totalWeight = fullWeight;
    }
}

// Holds a weighted vector2 that can be used to compute other position
public class WeightedVector2 {
    public Vector2 value;
    public float totalWeight;

    public WeightedVector2() : this(new Vector2(),0f) {}
    public WeightedVector2(Vector2 position) : this(position,0f) {}
    public WeightedVector2(Vector2 position, float totalWeight) {
        this.value = position;
        this.totalWeight = totalWeight;
    }

    public void Set(Vector2 position, float totalWeight) {
        this.value = position;
        this.totalWeight = totalWeight;
    }
    // Compute new position by adding a target weight
    public void InfluenceToward(Vector2 targetPosition, float targetWeight) {
        float newWeight = this.totalWeight + targetWeight;
        // Same blend as WeightedFloat, without its NaN and infinity checks.
        this.value = 1f/newWeight * (
            this.totalWeight * this.value + targetWeight * targetPosition
        );
        this.totalWeight = newWeight;
    }
}
