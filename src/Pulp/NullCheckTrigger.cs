using UnityEngine;

namespace Pulp
{
	/// <summary>
	/// A MonoBehaviour used for null testing.
	/// </summary>

	public class NullCheckTrigger : MonoBehaviour
	{
		public ObjectEvent onIsNotNull = new ObjectEvent();
		public UnityEngine.Events.UnityEvent onIsNull = new UnityEngine.Events.UnityEvent();
		
		/// <summary>
		/// Tests the given object for null.
		/// </summary>
		/// <param name="obj">Tested object.</param>

		public void Check(object obj)
		{
			// A plain C# null test. A destroyed UnityEngine.Object passed as object is not null
			// here.
			if (obj != null)
			{
				onIsNotNull.Invoke(obj);
			}
			else
			{
				onIsNull.Invoke();
			}
		}

		/// <summary>
		/// Invoke the onIsNull event.
		/// </summary>

		public void OnIsNull()
		{
			onIsNull.Invoke();
		}
	}
}
