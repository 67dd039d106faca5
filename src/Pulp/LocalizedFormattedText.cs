/*
 * A LocalizedText whose translated string is used as a format pattern filled from an array of
 * string arguments. Changing the arguments or the key through any setter here triggers a refresh,
 * and the TryGetText override switches to Localization's formatting lookup only when arguments
 * exist, otherwise behaving like the base. The numbered SetArgument overloads give UnityEvents
 * one-parameter targets for indexes 0 to 6.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Pulp
{
    public class LocalizedFormattedText : LocalizedText
    {
        /// <summary>
        /// Serialized, so arguments entered in the Inspector are used from the first refresh.
        /// </summary>
        [SerializeField] private string[] arguments = new string[0];

        public string[] Arguments
        {
            get { return arguments; }
            set { arguments = value; Refresh(); }
        }

        protected override void TryGetText(UnityAction<bool, string> callback)
        {
            // With no arguments the plain lookup is used, so a pattern such as "Score: {0}" is
            // shown literally.
            if (arguments != null && arguments.Length > 0) {
                Localization.TryGetFormattedText(Key, DefaultText, callback, arguments);
            } else {
                base.TryGetText(callback);
            }
        }

        public void Set(string key, string[] arguments)
        {
            // Arguments are stored before Key is assigned because the Key setter refreshes, and
            // that refresh must already see the new arguments.
            this.arguments = arguments;
            this.Key = key;
        }

        public void Set(string key, string defaultText, string[] arguments)
        {
            this.arguments = arguments;
            // Same order here: base.Set refreshes once, with both the new key and the new
            // arguments in place.
            base.Set(key, defaultText);
        }

        public void SetArgument(int index, string value)
        {
            // Extend array if needed
            if (arguments == null || arguments.Length <= index) {
                // Growing keeps existing values and leaves gaps null, which string.Format shows as
                // empty; e.g. two arguments and index 4 give an array of five with slots 2 and 3
                // null.
                string[] newArgs = new string[index + 1];
                if (arguments != null)
                    System.Array.Copy(arguments, newArgs, arguments.Length);
                arguments = newArgs;
            }

            // Change argument
            arguments[index] = value;

            // As always, refresh
            Refresh();
        }

        public void SetArgument0(object value)
        {
            // A null object becomes a null argument, shown as empty text; any other value uses its
            // ToString.
            SetArgument(0, value != null ? value.ToString() : null);
        }

        public void SetArgument0(int value)
        {
            // int.ToString without a format uses the current culture.
            SetArgument(0, value.ToString());
        }

        public void SetArgument0(string value)
        {
            SetArgument(0, value);
        }

        public void SetArgument1(object value)
        {
            SetArgument(1, value != null ? value.ToString() : null);
        }

        public void SetArgument1(int value)
        {
            SetArgument(1, value.ToString());
        }

        public void SetArgument1(string value)
        {
            SetArgument(1, value);
        }

        public void SetArgument2(object value)
        {
            SetArgument(2, value != null ? value.ToString() : null);
        }

        public void SetArgument2(int value)
        {
            SetArgument(2, value.ToString());
        }

        public void SetArgument2(string value)
        {
            SetArgument(2, value);
        }

        public void SetArgument3(object value)
        {
            SetArgument(3, value != null ? value.ToString() : null);
        }

        public void SetArgument3(int value)
        {
            SetArgument(3, value.ToString());
        }

        public void SetArgument3(string value)
        {
            SetArgument(3, value);
        }

        public void SetArgument4(object value)
        {
            SetArgument(4, value != null ? value.ToString() : null);
        }

        public void SetArgument4(int value)
        {
            SetArgument(4, value.ToString());
        }

        public void SetArgument4(string value)
        {
            SetArgument(4, value);
        }

        public void SetArgument5(object value)
        {
            SetArgument(5, value != null ? value.ToString() : null);
        }

        public void SetArgument5(int value)
        {
            SetArgument(5, value.ToString());
        }

        public void SetArgument5(string value)
        {
            SetArgument(5, value);
        }

        public void SetArgument6(object value)
        {
            SetArgument(6, value != null ? value.ToString() : null);
        }

        public void SetArgument6(int value)
        {
            SetArgument(6, value.ToString());
        }

        public void SetArgument6(string value)
        {
            SetArgument(6, value);
        }
    }
}
