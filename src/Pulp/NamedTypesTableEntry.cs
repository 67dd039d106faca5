/*
 * Closes the generic entry type over AudioClip and over Sprite as non-generic, serializable
 * classes.
 */
using System;
using UnityEngine;

namespace Pulp
{
    [Serializable]
    public class NamedAudioClipsTableEntry : NamedItemsTableEntry<AudioClip> { }

    [Serializable]
    public class NamedSpritesTableEntry : NamedItemsTableEntry<Sprite> { }
}
