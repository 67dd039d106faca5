/*
 * Base for key-value stores of entities: subclasses supply InternalSet, InternalRemove, TryGet and
 * enumeration, and the public Set and Remove raise onItemSet or onItemRemoved only when the
 * subclass reports a change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pulp {
	public abstract class DataBaseEntityStorage : MonoBehaviour, IEnumerable<KeyValuePair<object, object>>, IEnumerable {
		[Serializable]
		public class KeyEvent : UnityEvent<object> {
		}

		public KeyEvent onItemSet = new KeyEvent();

		public KeyEvent onItemRemoved = new KeyEvent();

		protected abstract bool InternalSet(object key, object value);
		protected abstract bool InternalRemove(object key);

		public abstract bool TryGet(object key, out object value);

		public bool Contains(object key) {
			object obj;
			// Discards the value; only presence counts.
			return this.TryGet(key, out obj);
		}

		public virtual void Set(object key, object value) {
			// When InternalSet returns false no event fires, so collection requests waiting on
			// this key stay pending.
			if (this.InternalSet(key, value)) {
				this.onItemSet.Invoke(key);
			}
		}

		public virtual bool Remove(object key) {
			if (this.InternalRemove(key)) {
				this.onItemRemoved.Invoke(key);
				return true;
			}
			return false;
		}

		public abstract IEnumerator<KeyValuePair<object, object>> GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();		}
	}
}
