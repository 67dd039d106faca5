/*
 * Makes a table asset of Sprite entries creatable from the asset menu.
 */
using UnityEngine;


namespace Pulp
{
    [CreateAssetMenu(menuName = "PulpBundle/NamedItemsTables/NamedSpritesTable")]
    public class NamedSpritesTable : NamedItemsTable<Sprite, NamedSpritesTableEntry> { }
}
