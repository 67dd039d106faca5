/*
 * CompositePath assets form a chain of path pieces. The string form is the parent's string, then
 * this asset's own path, then the separator picked by m_type. When enabled, each asset subscribes
 * to its parent's change event and raises its own in turn. As a result, a Path change reaches
 * every enabled descendant's listeners.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    /// <summary>
    /// CompositePath allows to store a path hierarchy with multiple CompositePath nodes.
    /// </summary>
    [CreateAssetMenu(menuName = "PulpBundle/CompositePath")]
    public class CompositePath : ScriptableObject
    {
        public enum Type
        {
            None,
            Slash,
            AntiSlash
        }

        /// <summary>
        /// Indexed by (int)Type, so the order must match the enum: None gives an empty string, then
        /// "/", then "\\".
        /// </summary>
        private static readonly string[] types = new[]
                                                     {
                                                         string.Empty,
                                                         "/",
                                                         "\\",
                                                     };
        
        [Header("Parents")]
        public CompositePath m_default = null;
        [Space]
        public CompositePath m_editor = null;
        public CompositePath m_standalone = null;
        public CompositePath m_webGL = null;

        [Header("Parameters")]
        public string m_path = string.Empty;
        public CompositePath.Type m_type = Type.Slash;

        [Header("Events")]
        [SerializeField]
        UnityEvent onValueChange = new UnityEvent();
        CompositePath listenedParent;

        public UnityEvent ValueChangeEvent
        {
            get { return onValueChange; }
        }

        public string Path
        {
            get { return m_path; }
            set
            {
                // Assigning the same string raises no event.
                if (value != m_path)
                {
                    m_path = value;
                    onValueChange.Invoke();
                }
            }
        }

        public CompositePath Parent
        {
            get
            {
                // Only m_default is used as the parent.
                return m_default;
            }
        }

        public static implicit operator string(CompositePath compositePath)
        {
            // Unity's object-to-bool test makes a null or destroyed asset convert to a null
            // string.
            return compositePath ? compositePath.ToString() : null;
        }

        public override string ToString()
        {
            CompositePath parent = Parent;
            // Root "Assets" with Slash, then child "Data" with Slash, gives "Assets/" + "Data" +
            // "/" = "Assets/Data/".
            return ((parent != null) ? parent + m_path : m_path) + types[(int)m_type];
        }

        public CompositePath Root
        {
            get
            {
                CompositePath p = Parent;

                // Walks up Parent until it reaches an asset with no parent.
                return p != null ? p.Root : this;
            }
        }
		
		void OnEnable()
		{
			StartListening();
		}

		void OnDisable()
		{
			StopListening();
		}

		/// <summary>
		/// Called only from OnEnable, so a parent assigned later is listened to only after the
		/// asset is re-enabled.
		/// </summary>
		void StartListening()
		{
            CompositePath parent = Parent;
            // Prevents a second subscription to the same parent.
            if (listenedParent == parent)
                return;

            // Detaches from any earlier parent before attaching to the new one.
            StopListening();
			if (parent != null)
			{
				parent.ValueChangeEvent.AddListener(OnParentChange);
                listenedParent = parent;
			}
		}
		
		void StopListening()
		{
			if (listenedParent != null)
			{
                listenedParent.ValueChangeEvent.RemoveListener(OnParentChange);
				listenedParent = null;
			}
		}

		void OnParentChange()
		{
			// Re-raising passes the parent's change on to this asset's own listeners and children.
			onValueChange.Invoke();
		}
    }
}
