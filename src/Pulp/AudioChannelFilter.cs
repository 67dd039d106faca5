/*
 * Scales every sample passing through this object's audio by the assigned channel's CurrentVolume,
 * leaving audio untouched when no channel is set.
 */
using UnityEngine;


namespace Pulp
{
	public class AudioChannelFilter : MonoBehaviour
	{

		#region Serialized Fields

		[SerializeField]
		AudioChannel channel;

		#endregion



		#region Private Methods

		void OnAudioFilterRead( float[] data, int channels )
		{
			if( channel == null )
				return;

			// Read once per buffer so every sample in it gets the same gain; the buffer is
			// interleaved, so the loop covers all channels.
			float volume = channel.CurrentVolume;

			for( int i=data.Length-1; i>=0; i-- )
			{
				data[i] *= volume;
			}
		}

		#endregion

	}

}
