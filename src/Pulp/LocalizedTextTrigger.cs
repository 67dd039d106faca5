/*
 * Fetches the text for a key through Localization.TryGetText, passing defaultText along, and hands
 * the result to onDisplay. It fetches again on start, on enable, on a language change and whenever
 * the key or default text is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Pulp
{
	public class LocalizedTextTrigger : MonoBehaviour
	{
		[Header("Parameters")]
		[SerializeField] private string key;
		[SerializeField] private string defaultText;

		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
				Refresh();
			}
		}

		public string DefaultText
		{
			get
			{
				return defaultText;
			}
			set
			{
				defaultText = value;
				Refresh();
			}
		}

		public void Set(string key, string defaultText)
		{
			this.key = key;
			this.defaultText = defaultText;
			Refresh();
		}
		
		#region Events

		[Header("Events")]
		public StringEvent onDisplay = new StringEvent();

		#endregion

		#region MonoBehaviour

		void OnValidate()
		{
			if(Application.isEditor && Application.isPlaying)
			{
				Refresh();
			}
		}

		void Start()
		{
			Refresh();
		}

		void OnEnable()
		{
			// Paired with RemoveListener in OnDisable, so a disabled object stops reacting to
			// language changes.
			Localization.onSelectedLanguageChange.AddListener(Refresh);

			Refresh();
		}

		void OnDisable()
		{
			Localization.onSelectedLanguageChange.RemoveListener(Refresh);
		}

		#endregion
		
		public virtual void Refresh()
		{
			var key = this.key;

			TryGetText((bool success, string value) =>
			{
				// The callback may arrive later; it is dropped if the component was destroyed or
				// its key changed since the request.
				if(this == null || key != this.key)
				{
					return;
				}				

				onDisplay.Invoke(value);
			});
		}

		protected virtual void TryGetText(UnityAction<bool, string> callback)
		{
			Localization.TryGetText(key, defaultText, callback);
		}
	}
}
