/*
 * Concrete ItemDisplayer for a StringPlayerPref, limited to one per GameObject.
 */
namespace Pulp
{
    [UnityEngine.DisallowMultipleComponent]
    public class StringPlayerPrefDisplayer : ItemDisplayer<StringPlayerPref, StringPlayerPrefEvent>
    { }
}
