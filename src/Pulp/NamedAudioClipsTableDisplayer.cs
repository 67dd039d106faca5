/*
 * Concrete ItemDisplayer for a NamedAudioClipsTable, limited to one per GameObject.
 */
namespace Pulp
{
    [UnityEngine.DisallowMultipleComponent]
    public class NamedAudioClipsTableDisplayer : ItemDisplayer<NamedAudioClipsTable, NamedAudioClipsTableEvent>
    { }
}
