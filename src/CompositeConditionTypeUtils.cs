using System;
using System.Collections;
using System.Collections.Generic;


public static class CompositeConditionTypeUtils
{
    /// <summary>
    /// Test (combine) the given CompositeConditionType with the given enumerable of bool values.
    /// </summary>
    public static bool Test(this CompositeConditionType type, IEnumerable<bool> values)
    {
        int nbTrue = 0, nbFalse = 0;

        foreach (bool b in values)
        {
            if (b)
                nbTrue++;
            else
                nbFalse++;
        }

        return type.Test(nbTrue, nbFalse);
    }

    /// <summary>
    /// Test (combine) the given CompositeConditionType with the given nbTrue/nbFalse.
    /// </summary>
    public static bool Test(this CompositeConditionType type, int nbTrue, int nbFalse)
    {
        int nbTotal = nbTrue + nbFalse;
        switch (type)
        {
            case CompositeConditionType.AllTrue:
                return nbTrue == nbTotal;
            case CompositeConditionType.OneOrMoreTrue:
                return nbTrue > 0;
            // This means exactly one, not at least one; for example, 2 true and 1 false gives
            // false.
            case CompositeConditionType.OnlyOneTrue:
                return nbTrue == 1;
            case CompositeConditionType.AllFalse:
                return nbFalse == nbTotal;
            case CompositeConditionType.OneOrMoreFalse:
                return nbFalse > 0;
            case CompositeConditionType.OnlyOneFalse:
                return nbFalse == 1;
            case CompositeConditionType.MoreTrueThanFalse:
                return nbTrue > nbFalse;
            case CompositeConditionType.MoreFalseThanTrue:
                return nbFalse > nbTrue;
            case CompositeConditionType.AsManyTrueAsFalse:
                return nbTrue == nbFalse;
            default:
                return false;
        }
    }

    /// <summary>
    /// Test (combine) the given CompositeConditionType with the given IEnumerable of ICondition.
    /// In this enumerable, children conditions with "Not" enabled should be inverted.
    /// </summary>
    public static bool Test<C>(this CompositeConditionType type, IEnumerable<C> conditions) where C : ICondition
    {
        // Every condition is evaluated with no short-circuit, so side effects such as random rolls
        // happen for each of them.
        int nbTrue = 0, nbFalse = 0;

        foreach (ICondition condition in conditions)
        {
            if (condition.Test())
                nbTrue++;
            else
                nbFalse++;
        }

        return type.Test(nbTrue, nbFalse);
    }

    /// <summary>
    /// Test (combine) the given CompositeConditionType with the given IEnumerable of ICondition for the given argument.
    /// In this enumerable, children conditions with "Not" enabled should be inverted.
    /// </summary>
    public static bool Test<T, C>(this CompositeConditionType type, IEnumerable<C> conditions, T param) where C : ICondition<T>
    {
        int nbTrue = 0, nbFalse = 0;
        
        foreach (ICondition<T> condition in conditions)
        {
			if (condition.Test(param))
				nbTrue++;
			else
				nbFalse++;
        }

        return type.Test(nbTrue, nbFalse);
    }

    /// <summary>
    /// Test (combine) the given CompositeConditionType with the given IEnumerable of functions
    /// In this enumerable, functions should already include the test for "Not" enabled.
    /// </summary>
    public static bool Test(this CompositeConditionType type, IEnumerable<Func<bool>> conditions)
    {
        int nbTrue = 0, nbFalse = 0;

        // Unlike the ICondition overloads, these functions get no inversion here, so any negation
        // has to be built into the functions themselves.
        foreach (Func<bool> function in conditions)
        {
            if (function())
                nbTrue++;
            else
                nbFalse++;
        }

        return type.Test(nbTrue, nbFalse);
    }

    /// <summary>
    /// Test (combine) the given CompositeConditionType with the given IEnumerable of predicates.
    /// In this enumerable, predicates should already include the test for "Not" enabled.
    /// </summary>
    public static bool Test<T>(this CompositeConditionType type, IEnumerable<Predicate<T>> conditions, T param)
    {
        int nbTrue = 0, nbFalse = 0;

        foreach (Predicate<T> predicate in conditions)
        {
            if (predicate(param))
                nbTrue++;
            else
                nbFalse++;
        }

        return type.Test(nbTrue, nbFalse);
    }
}
