/// <summary>
/// Operations on a range against another SELF: grow to cover it, or measure the overlap and
/// inclusion as float ratios.
/// </summary>
public interface IRange<SELF>
{
	void ExpandToInclude(SELF other);
	float GetOverlapRatio(SELF other);
	float GetInclusionRatio(SELF other);
}
