/*
 * Defines a serializable localized string that carries its key, language and text and raises an
 * event whenever one of them is set to a different value. Also defines a key struct that pairs key
 * and language and compares by value.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
	[Serializable]
	public class LocalizedStringEvent : UnityEvent<LocalizedString>
	{
	}

	/// <summary>
	/// Serializable localized string holding a key, a language and the matching value.
	/// </summary>
	[Serializable]
	public class LocalizedString : IValueChangeNotifier
	{
		[SerializeField] string key;
		[SerializeField] string lang;
		[SerializeField] string value;

		public LocalizedString()
		{
		}

		public LocalizedString(string key, string lang, string value)
		{
			this.key = key;
			this.lang = lang;
			this.value = value;
		}

		/// <summary>
		/// Not serialized; reach it through ValueChangeEvent, which recreates it when null.
		/// </summary>
		UnityEvent onValueChange = new UnityEvent();

		public UnityEvent ValueChangeEvent
		{
			get
			{
				if(onValueChange == null)
				{
					onValueChange = new UnityEvent();
				}
				
				return onValueChange;
			}
		}

		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				// Setting the same value raises no event; string != compares contents, not
				// references.
				if(value != key)
				{
					key = value;
					// Goes through ValueChangeEvent, the path that recreates the event when it
					// is missing.
					ValueChangeEvent.Invoke();
				}
			}
		}

		public string Lang
		{
			get
			{
				return lang;
			}
			set
			{
				if(value != lang)
				{
					lang = value;
					ValueChangeEvent.Invoke();
				}
			}
		}

		/// <summary>
		/// Holds the value of the attribute corresponding to the key.
		/// </summary>
		public string Value
		{
			get
			{
				return value;
			}
			set
			{
				// Here this.value is the field, while value is the setter's argument.
				if(value != this.value)
				{
					this.value = value;
					ValueChangeEvent.Invoke();
				}
			}
		}

		public override string ToString()
		{
			return JsonUtility.ToJson(this, false);
		}
	}

	[Serializable]
	public struct LocalizedStringKey
	{
		[SerializeField] string key;
		[SerializeField] string lang;

		public LocalizedStringKey(string key, string lang)
		{
			this.key = key;
			this.lang = lang;
		}

		public string Key
		{
			get
			{
				return key;
			}
		}

		public string Lang
		{
			get
			{
				return lang;
			}
		}

	#region Comparison
		public static bool operator == (LocalizedStringKey k1, LocalizedStringKey k2)
		{
			return k1.key == k2.key && k1.lang == k2.lang;
		}

		public static bool operator != (LocalizedStringKey k1, LocalizedStringKey k2)
		{
			// Written out separately from ==, so it must stay the exact negation of that operator.
			return k1.key != k2.key || k1.lang != k2.lang;
		}

		public override bool Equals(object obj)
		{
			// Delegates to operator ==, which compares key and lang as strings.
			return obj is LocalizedStringKey && (LocalizedStringKey)obj == this;
		}
		
		public override int GetHashCode()
		{
			// Null parts hash to 0, which agrees with == treating two nulls as equal.
			return (key != null ? key.GetHashCode() : 0) ^ (lang != null ? lang.GetHashCode() : 0);
		}

	#endregion

		public override string ToString()
		{
			// Produces JSON from the private fields, e.g. {"key":"title","lang":"en"}.
			return JsonUtility.ToJson(this, false);
		}
	}
}
