/*
 * Two components that convert a payload and fire a UnityEvent: bytes decoded to text with an
 * encoding chosen by name, and an enum turned into its integer value.
 */
namespace Pulp
{
    using System;
    using System.Text;
    using UnityEngine;

    public class BytesToStringConverter : MonoBehaviour
    {
        [SerializeField] private string encoding = "utf-8";
        public StringEvent onInvoke = new StringEvent();

        public string Encoding
        {
            get => encoding;
            set => encoding = value;
        }

        public void Invoke(byte[] bytes)
        {
            // The encoding name is looked up on every call; null bytes fire null, not an empty
            // string.
            string text = bytes != null ? System.Text.Encoding.GetEncoding(encoding).GetString(bytes) : null;
            onInvoke.Invoke(text);
        }
    }

    public abstract class EnumToIntConverter<ENUM> : MonoBehaviour
        where ENUM : struct, IFormattable, IConvertible, IComparable
    {
        public IntEvent onInvoke = new IntEvent();
        
        public void Invoke(ENUM value)
        {
            int intValue = Convert.ToInt32(value);
            onInvoke.Invoke(intValue);
        }
    }
}
