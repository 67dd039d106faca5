/*
 * Picks one of the devices from WebCamTexture.devices and raises onSelectedDeviceChange whenever
 * the choice changes. The list is fetched on Start or lazily by the selection methods and
 * announced through onUpdateDevices. The index is found each time by searching the cached array
 * for the selected device, so a device absent from a refreshed list reports -1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{

	public class WebCamDeviceSelector : MonoBehaviour
	{
		private WebCamDevice[] devices = null;
		private WebCamDevice? selectedDevice = null;

		public WebCamDevice? SelectedDevice
		{
			get { return selectedDevice; }
			set
			{
				if (!EqualityComparer<WebCamDevice?>.Default.Equals(value, selectedDevice))
				{
					selectedDevice = value;
					onSelectedDeviceChange.Invoke(value);
				}
			}
		}

		public int SelectedIndex
		{
			get
			{
				if (devices != null && selectedDevice != null)
				{
					return System.Array.IndexOf(devices, selectedDevice.Value);
				}
				return -1;
			}
			set
			{
				if (value < 0)
				{
					SelectNone();
				}
				else
				{
					if (devices == null)
						UpdateDevices();

					// Indices past the end clear the selection rather than throwing.
					if (value < devices.Length)
					{
						SelectedDevice = devices[value];
					}
					else
					{
						SelectNone();
					}
				}
			}
		}


		[Header("Events")]
		public WebCamDevicesArrayEvent onUpdateDevices = new WebCamDevicesArrayEvent();
		public NullableWebCamDeviceEvent onSelectedDeviceChange = new NullableWebCamDeviceEvent();

		private void Start()
		{
			UpdateDevices();
		}

		public void UpdateDevices()
		{
			devices = WebCamTexture.devices;
			onUpdateDevices.Invoke(devices);
		}

		public void SelectNone()
		{
			SelectedDevice = null;
		}

		public void SelectFirst()
		{
			if (devices == null)
				UpdateDevices();

			SelectedDevice = devices.Length > 0 ? devices[0] : (WebCamDevice?)null;
		}

		public void SelectLast()
		{
			if (devices == null)
				UpdateDevices();

			SelectedDevice = devices.Length > 0 ? devices[devices.Length - 1] : (WebCamDevice?)null;
		}

		public void SelectNext(bool loop)
		{
			int ind = SelectedIndex;
			// With no selection, or one not in the list, stepping starts at the first device.
			if (ind < 0)
			{
				SelectFirst();
			}
			else
			{
				// Example with three devices: from index 2, loop selects index 0 and no loop
				// selects none.
				ind += 1;

				if (ind < devices.Length)
				{
					SelectedDevice = devices[ind];
				}
				else if (loop)
				{
					SelectFirst();
				}
				else
				{
					SelectNone();
				}
			}
		}

		public void SelectPrevious(bool loop)
		{
			int ind = SelectedIndex;
			if (ind < 0)
			{
				// Mirrors SelectNext: with no selection, stepping starts at the last device.
				SelectLast();
			}
			else
			{
				ind -= 1;

				if (ind >= 0)
				{
					SelectedDevice = devices[ind];
				}
				else if (loop)
				{
					SelectLast();
				}
				else
				{
					SelectNone();
				}
			}
		}
	}
}
