/**
 * Enumeration of Honorifics that can be used to properly address a person.
 */
public enum Honorific {
	/**
	 * Indicates no honorific/
	 */
	None = 00,
	/**
	 * General honorific.
	 */
	Mister = 10,
	/**
	 * General honorific.
	 */
	Master = 11,
	/**
	 * General honorific. Discouraged in formal situations.
	 */
	Ms = 20,
	/**
	 * Specific honorific, always associated with young or unmarried women.
	 */
	Miss = 21,
	/**
	 * Specific honorific, usually associated with married women.
	 */
	Mrs = 22,
	/**
	 * General honorific, associated with nonbinary people.
	 */
	Mx = 30,
	/**
	 * Specific honorific, usually for men.
	 */
	Sir = 40,
	/**
	 * Specific honorific, usually for women.
	 */
	Madam = 41,
	/**
	 * Specific honorific for women. 
	 * 
	 * Used in some jurisdictions for exceptional women, i.e. aristocrats, dignitaries, etc.
	 */
	Dame = 42,
	/**
	 * Specific honorific for men.
	 * 
	 * Used in some jurisdictions for aristocrats, dignitaries, etc.
	 */
	Lord = 43,
	/**
	 * Specific honorific for women.
	 * 
	 * Used in some jurisdictions for aristocrats, dignitaries, etc.
	 */
	Lady = 44,
	/**
	 * Specific honorific, usually for men, used as an ennoblement or honor.
	 */
	Esquire = 45,
	/**
	 * Learned/studying/academic honorific.
	 */
	Advocate = 60,
	/**
	 * Conditional learned/studying/academic honorific.
	 * 
	 * May be synonyms for Advocate in some jurisdictions.
	 */
	Doctor = 61,
	/**
	 * Conditional learned/studying/academic honorific.
	 * 
	 * May be synonyms for Advocate in some jurisdictions.
	 */
	Professor = 62,
	/**
	 * Ecclesiastical or spiritual honorific.
	 */
	Brother = 80,
	/**
	 * Ecclesiastical or spiritual honorific.
	 */
	Sister = 81,
	/**
	 * Ecclesiastical or spiritual honorific.
	 */
	Father = 82,
	/**
	 * Ecclesiastical or spiritual honorific.
	 */
	Reverend = 83,
	/**
	 * Ecclesiastical or spiritual honorific.
	 */
	Pastor = 84,
	/**
	 * Ecclesiastical or spiritual honorific.
	 */
	Elder = 85,
	/**
	 * Ecclesiastical or spiritual honorific, specific to cardinals of the church.
	 */
	Cardinal = 86,
	/**
	 * Ecclesiastical or spiritual honorific, specific to the bishops of any denomination.
	 */
	Bishop = 87,
	/**
	 * Ecclesiastical or spiritual honorific, specific to priests of any denomination.
	 */
	Priest = 88
}
