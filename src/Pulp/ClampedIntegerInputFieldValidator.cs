/*
 * Keeps an input field's text a whole number between min and max. Values out of range are replaced
 * with the nearest bound, text that does not parse falls back to the last valid text, and any
 * number is rewritten in its plain form. Changing a bound hands the validator to
 * RefreshablesRefresherUtils.SetDirty.
 */
using UnityEngine;

namespace Pulp {
    public class ClampedIntegerInputFieldValidator : InputFieldTextValidator, IRefreshable {
        [SerializeField]
        private long min;
        [SerializeField]
        private long max;

        public long Min {
            get {
                return min;
            }
            set {
                if (value != min) {
                    min = value;
                    RefreshablesRefresherUtils.SetDirty(this);
                }
            }
        }

        public long Max {
            get {
                return max;
            }
            set {
                if (value != max) {
                    max = value;
                    RefreshablesRefresherUtils.SetDirty(this);
                }
            }
        }

        public RefreshTime RefreshTime {
            get {
                return RefreshTime.LateUpdate;
            }
        }

        /// <summary>
        /// These int overloads widen the value to the long properties.
        /// </summary>
        public void SetMin(int value) {
            Min = value;
        }

        public void SetMax(int value) {
            Max = value;
        }

        protected override bool IsValid(string text, out string validText) {
            var textIsEmpty = string.IsNullOrEmpty(text);
            // Empty text leaves value at 0, so it is clamped just like the number 0.
            long value = 0;

            // Text beyond the range of long fails to parse and takes the else branch.
            if ((textIsEmpty || long.TryParse(text, out value))) {
                if (value < min) {
                    validText = min.ToString();
                } else if (value > max) {
                    validText = max.ToString();
                } else {
                    validText = value.ToString();
                }
            } else {
                validText = LastValidText;
            }

            // Text is valid only if normalising leaves it unchanged. For example, "007" becomes
            // "7", so it is rejected and replaced.
            return text == validText;
        }
    }
}
