/*
 * An asset that wraps one PlayerPrefs string stored under a configurable key, falling back to
 * defaultValue. Setting Key, DefaultValue or Value through the properties fires onValueChange when
 * the value differs. Clear deletes the stored entry without firing it, after which Value returns
 * the default.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    [CreateAssetMenu(menuName = "PulpBundle/PlayerPrefs/StringPlayerPref")]
    public class StringPlayerPref : BetterScriptableObject, IValueChangeNotifier
    {
        [Header("Parameters")]
        [SerializeField] string key;
        [SerializeField] string defaultValue;

        [Header("Events")]
        [SerializeField] UnityEvent onValueChange = new UnityEvent();

        public UnityEvent ValueChangeEvent { get { return onValueChange; } }
        
        public string Key
        {
            get { return key; }
            set
            {
                if ( value == key )
                    return;

                key = value;
                onValueChange.Invoke();
            }
        }
        
        public string DefaultValue
        {
            get { return defaultValue; }
            set
            {
                if ( value == defaultValue )
                    return;

                defaultValue = value;
                onValueChange.Invoke();
            }
        }

        public string Value
        {
            // With no key the default is returned and PlayerPrefs is never read.
            get { return string.IsNullOrEmpty(key) ? defaultValue : PlayerPrefs.GetString(key, defaultValue); }
            set
            {
                // Writes are dropped when the key is empty. The stored value is read with null as
                // its fallback, so with default "a" and nothing stored yet, writing "a" compares
                // "a" with null and is still saved.
                if ( string.IsNullOrEmpty(key) || value == PlayerPrefs.GetString(key, null) )
                    return;

                PlayerPrefs.SetString(key, value);
                onValueChange.Invoke();
            }
        }

        public void Clear()
        {
            if ( string.IsNullOrEmpty(key) == false )
            {
                // onValueChange is not invoked here, even though Value may now return something
                // different.
                PlayerPrefs.DeleteKey(key);
            }
        }
    }
}
