/*
 * Makes a table asset of AudioClip entries creatable from the asset menu.
 */
using UnityEngine;


namespace Pulp
{
    [CreateAssetMenu(menuName = "PulpBundle/NamedItemsTables/NamedAudioClipsTable")]
    public class NamedAudioClipsTable : NamedItemsTable<AudioClip, NamedAudioClipsTableEntry> { }
}
