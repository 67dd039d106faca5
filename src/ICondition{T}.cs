/**
 * Defines a condition that can be evaluated to true or false.
 */
public interface ICondition<T> {

	/**
	 * Returns whether a condition is satisfied.
	 */
	bool Test(T param);

}
