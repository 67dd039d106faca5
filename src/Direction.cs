/**
 * Enumerates the available duirections for something.
 */
public enum Direction {

	/**
	 * Indicates that the subject is pointing the same direction as it looks, or is supposed to move in that direction.
	 * 
	 * This is not related to the actual direction that they are moving on.
	 */
	FORWARD,

	/**
	 * Indicates that the subject is pointing in the opposite direction that it looks, or is supposed to move in the opposite direction.
	 * 
	 * This is not related to the actual direction that they are moving on.
	 */
	BACKWARD

}
