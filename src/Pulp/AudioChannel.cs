/*
 * An asset holding a play flag and a volume for one audio channel. Each property setter invokes
 * the ValueChangeEvent only when the stored value actually changes, so displays can refresh on
 * that event. CurrentVolume combines the two into the gain to apply.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Pulp
{
	[CreateAssetMenu(menuName = "PulpBundle/AudioChannel")]
	public class AudioChannel : ScriptableObject, IValueChangeNotifier
	{

		#region Serialized Properties

		[SerializeField]
		bool isPlaying = true;

		[Range( 0, 2 )]
		[SerializeField]
		float volume = 1;

		#endregion



		#region Private Properties

		UnityEvent onChange = new UnityEvent();

		#endregion



		#region Public Properties

		public UnityEvent ValueChangeEvent
		{
			get
			{
				return onChange;
			}
		}

		public bool IsPlaying
		{
			get
			{
				return isPlaying;
			}

			set
			{
				if( value == isPlaying )
					return;

				isPlaying = value;
				onChange.Invoke();
			}
		}

		public float Volume
		{
			get
			{
				return volume;
			}

			set
			{
				// Values set here are clamped to 0 to 1: 1.5 stores 1 and -0.2 stores 0.
				value = Mathf.Clamp01( value );

				// Compared after clamping, so setting 1.5 when volume is already 1 raises no
				// event.
				if( value == volume )
					return;

				volume = value;
				onChange.Invoke();
			}
		}

		public float CurrentVolume
		{
			get
			{
				// A stopped channel yields 0 whatever its volume, so it is silenced without losing
				// the volume setting.
				return isPlaying ? volume : 0;
			}
		}

		#endregion

	}
}
