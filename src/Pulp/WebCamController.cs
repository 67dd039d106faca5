/*
 * Owns a WebCamTexture built from the chosen device and the requested size and frame rate, and
 * keeps its playing state in line with PlayMode. Device changes, OnEnable and Awake call SetDirty.
 * Refresh, whose RefreshTime is LateUpdate, recreates the texture only when the device or a
 * requested value differs from what was last used. A coroutine then announces the texture once it
 * has delivered a frame, or right after a one-second wait if it is not playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pulp
{

	public class WebCamController : MonoBehaviour, IRefreshable
	{
		#region Exposed fields

		// Events

		[Header("Events")]
		public NullableWebCamDeviceEvent onDeviceChange = new NullableWebCamDeviceEvent();
		public WebCamTextureEvent onWebCamTextureChange = new WebCamTextureEvent();

		// Parameters

		[Header("Parameters")]
		[SerializeField]
		private int requestedWidth = -1;

		[SerializeField]
		private int requestedHeight = -1;

		[SerializeField]
		private int requestedFPS = -1;

		[SerializeField]
		private bool playOnAwake = true;

		#endregion

		#region State

		private WebCamDevice? device = null;
		public WebCamDevice? Device
		{
			get { return device; }
			set
			{
				if (!EqualityComparer<WebCamDevice?>.Default.Equals(value, device))
				{
					device = value;
					this.SetDirty();
					onDeviceChange.Invoke(device);
				}
			}
		}

		private WebCamTexture camTex = null;
		public WebCamTexture Texture => camTex;

		private int lastRequestedWidth = -1;
		private int lastRequestedHeight = -1;
		private int lastRequestedFPS = -1;
		private WebCamDevice? lastDevice = null;

		/// <summary>
		/// Desired playing state; ApplyPlayMode starts or stops the texture to match it.
		/// </summary>
		private bool playMode = false;
		public bool PlayMode
		{
			get { return playMode; }
			set
			{
				playMode = value;
				ApplyPlayMode();
			}
		}

		#endregion

		#region IRefreshable

		public RefreshTime RefreshTime => RefreshTime.LateUpdate;

		public void Refresh()
		{
			if (this == null || !isActiveAndEnabled)
				return;

			if (camTex != null)
			{
				if (lastRequestedWidth == requestedWidth &&
					lastRequestedHeight == requestedHeight &&
					lastRequestedFPS == requestedFPS &&
					EqualityComparer<WebCamDevice?>.Default.Equals(lastDevice, device))
				{
					// Same device and request: the texture is kept and only its playing state is
					// reapplied.
					ApplyPlayMode();
					return;
				}

				Destroy(camTex);
				camTex = null;
			}
			// Recorded before creation so the next Refresh compares against this request even when
			// no device is set.
			lastDevice = device;
			lastRequestedWidth = requestedWidth;
			lastRequestedHeight = requestedHeight;
			lastRequestedFPS = requestedFPS;

			if (device != null)
			{
				camTex = new WebCamTexture(device.Value.name, requestedWidth, requestedHeight, requestedFPS);
				ApplyPlayMode();
			}

			// Runs even with no device, so listeners then receive null.
			StartCoroutine(NotiFyTextureChange());

		}

		private IEnumerator NotiFyTextureChange()
		{
			yield return new WaitForSecondsRealtime(1);

			// Waits for a delivered frame so the width and height logged and seen by listeners
			// come from real capture; a stopped texture skips this wait.
			while (camTex != null && camTex.isPlaying && !camTex.didUpdateThisFrame)
			{
				yield return null;
			}

			if (camTex != null)
			{
				Debug.LogFormat(this, "[{0}] Created WebCamTexture of {1}x{2}", GetType().Name, camTex.width, camTex.height);
				ApplyPlayMode();
			}

			onWebCamTextureChange.Invoke(camTex);
		}

		#endregion

		#region Unity Methods

		private void Awake()
		{
			playMode = playOnAwake;
			this.SetDirty();
		}

		private void OnEnable()
		{
			this.SetDirty();
		}

		private void OnDisable()
		{
			if (camTex != null)
			{
				camTex.Stop();
			}
		}

		private void OnDestroy()
		{
			if (camTex != null)
			{
				Destroy(camTex);
				camTex = null;
			}
		}

		#endregion

		#region Public methods

		public void SetDevice(WebCamDevice value)
		{
			Device = value;
		}

		public void SetNullDevice()
		{
			Device = null;
		}

		public void Play()
		{
			// Does nothing without a texture, leaving PlayMode unchanged as well.
			if (camTex != null)
			{
				playMode = true;
				camTex.Play();
			}
		}

		public void Stop()
		{
			if (camTex != null)
			{
				playMode = false;
				camTex.Stop();
			}
		}

		#endregion

		private void ApplyPlayMode()
		{
			if (camTex != null)
			{
				if (camTex.isPlaying != playMode)
				{
					if (playMode)
					{
						camTex.Play();
					}
					else
					{
						camTex.Stop();
					}
				}
			}
		}

	}
}
