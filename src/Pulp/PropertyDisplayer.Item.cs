using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public abstract partial class PropertyDisplayer<ITEM, EVENT, DISPLAYER> : MonoBehaviour
        where EVENT : UnityEvent<ITEM>, new()
        where DISPLAYER : ItemDisplayer<ITEM, EVENT>
    {
        /// <summary>
        /// The item of the displayer, or default when there is none.
        /// </summary>
        public ITEM Item
        {
            get
            {
                return itemDisplayer != null ? itemDisplayer.Item : default(ITEM);
            }
        }
    }
}
