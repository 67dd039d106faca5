/// <summary>
/// Ways to merge several true/false results into one by counting outcomes.
/// </summary>
public enum CompositeConditionType {

	AllTrue, OneOrMoreTrue, OnlyOneTrue, AllFalse, OneOrMoreFalse, OnlyOneFalse, MoreTrueThanFalse, MoreFalseThanTrue, AsManyTrueAsFalse

}
