/*
 * Base for components that react to the pref shown by a StringPlayerPrefDisplayer.
 */
namespace Pulp
{
    public abstract class StringPlayerPrefPropertyDisplayer :
    PropertyDisplayer<StringPlayerPref, StringPlayerPrefEvent, StringPlayerPrefDisplayer>
    { }
}
