/**
 * Defines the behavior of a matrix.
 * 
 * @since 1.0
 */
public interface IMatrix<T> {

	/**
	 * The number of rows in the matrix.
	 */
	int Rows {
		// Row count of the matrix.
		get;
	}

	/**
	 * The number of columns in the matrix.
	 */
	int Columns {
		get;
	}

	/**
	 * Obtains the value in the matrix positioned at the given indexes.
	 */
	T this[int rown, int column] {
		// Indexed by row first, then column.
		get;
		set;
	}

}
