/*
 * Binds the generic item-display types to AudioChannel and adds components that show one channel
 * property each. Each display overrides OnDisplayedItemChange to raise onNullItem when there is no
 * channel, and otherwise to push the value to its own UnityEvents. The volume and play-state
 * displays also provide Set methods that write back to the displayed channel.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Pulp
{

	[DisallowMultipleComponent]
	public class AudioChannelDisplayer : ItemDisplayer<AudioChannel,AudioChannelEvent>
	{
	}



	[System.Serializable]
	public class AudioChannelEvent : UnityEvent<AudioChannel>
	{
	}



	public abstract class AudioChannelPropertyDisplayer : PropertyDisplayer<AudioChannel,AudioChannelEvent,AudioChannelDisplayer>
	{
	}



	public class AudioChannelsListDisplayer : ItemsListDisplayer<AudioChannel,AudioChannelEvent,AudioChannelDisplayer>
	{
	}



	public class DisplayAudioChannelCurrentVolume : AudioChannelPropertyDisplayer
	{
		public FloatEvent onDisplay = new FloatEvent();
		public UnityEvent onNullItem = new UnityEvent();

		protected override void OnDisplayedItemChange( AudioChannel item )
		{
			// Unity's overloaded equality makes a destroyed component compare equal to null, so a
			// callback arriving after destruction does nothing.
			if( this == null )
				return;

			if( item == null )
			{
				onNullItem.Invoke();
				return;
			}

			// The item is already known to be non-null here, so this always passes CurrentVolume,
			// which is 0 while the channel is stopped.
			onDisplay.Invoke( item?item.CurrentVolume:0 );
		}
	}



	public class DisplayAudioChannelIsPlaying : AudioChannelPropertyDisplayer
	{
		public UnityEvent onTrue = new UnityEvent();
		public UnityEvent onFalse = new UnityEvent();
		public UnityEvent onNullItem = new UnityEvent();


		/// <summary>
		/// Writes to the displayed channel; its IsPlaying setter raises the change event only when
		/// the value differs.
		/// </summary>
		public void Set( bool value )
		{
			var i = Item;
			if( i != null )
				i.IsPlaying = value;
		}


		protected override void OnDisplayedItemChange( AudioChannel item )
		{
			if( this == null )
				return;

			if( item == null )
			{
				onNullItem.Invoke();
				return;
			}

			// Exactly one of onTrue or onFalse fires for a non-null channel.
			if( item.IsPlaying )
				onTrue.Invoke();
			else
				onFalse.Invoke();
		}
	}



	public class DisplayAudioChannelName : AudioChannelPropertyDisplayer
	{
		public StringEvent onDisplay = new StringEvent();
		public UnityEvent onNullItem = new UnityEvent();

		protected override void OnDisplayedItemChange( AudioChannel item )
		{
			if( this == null )
				return;

			if( item == null )
			{
				onNullItem.Invoke();
				return;
			}

			// Shows the channel asset's object name.
			onDisplay.Invoke(item.name);
		}
	}



	public class DisplayAudioChannelVolume : AudioChannelPropertyDisplayer
	{
		public FloatEvent onDisplay = new FloatEvent();
		public UnityEvent onNullItem = new UnityEvent();

		/// <summary>
		/// The channel's Volume setter clamps the value to 0 to 1 and raises its change event only
		/// on a real change.
		/// </summary>
		public void Set( float value )
		{
			var i = Item;
			if( i != null )
				Item.Volume = value;
		}

		protected override void OnDisplayedItemChange( AudioChannel item )
		{
			if( this == null )
				return;

			if( item == null )
			{
				onNullItem.Invoke();
				return;
			}

			onDisplay.Invoke( item?item.Volume:0 );
		}
	}

}
