/*
 * Small components that take a value from one UnityEvent, convert it and pass it on through their
 * own event, so inspector-wired events with different payload types can be chained. The
 * conversions cover scaling, rounding, string formatting, parsing with a separate error event,
 * JSON through JsonUtils, letter-digit numbering, raycast hit points and picking one of four
 * directions from a vector. Each component keeps no state besides its settings; each entry method
 * converts and fires at once.
 */
using UnityEngine;
using UnityEngine.Events;

public class FloatToIntEventTrigger : MonoBehaviour
{
    public Mode mode;
    public float scale = 1;
    public IntEvent onInvoke = new IntEvent();

    public void Invoke(float arg)
    {
        onInvoke.Invoke(Convert(arg));
    }

    private int Convert(float value)
    {
        // Scale is applied before rounding. For example, 2.5 with scale 1 gives 2 with Round
        // (Mathf rounds halves to even), 2 with Floor, 3 with Ceil and 2 with Cast; for -2.5,
        // Floor gives -3 while Cast truncates to -2.
        value *= scale;
        switch (mode)
        {
            case Mode.Round: return Mathf.RoundToInt(value);
            case Mode.Floor: return Mathf.FloorToInt(value);
            case Mode.Ceil: return Mathf.CeilToInt(value);
            case Mode.Cast: return (int) value;
        }
        // Reached only when mode holds a value outside the enum, and then behaves like Cast.
        return (int) value;
    }

    public enum Mode
    {
        Round,
        Floor,
        Ceil,
        Cast,
    }
}

public class FloatToStringEventTrigger : MonoBehaviour
{
    public string format = "{0}";
    public StringEvent onInvoke = new StringEvent();

    public void Invoke(float arg)
    {
        // Formatting follows the current culture, so "{0:F2}" turns 1.5 into 1.50 or 1,50.
        onInvoke.Invoke(string.Format(format, arg));
    }
}

public class FloatToVector3EventTrigger : MonoBehaviour
{
    public Vector3 scale = Vector3.one;
    public Vector3Event onInvoke = new Vector3Event();

    public void Invoke(float value)
    {
        // Multiplies each component; for example, 2 with scale (1, 0, 1) gives (2, 0, 2).
        onInvoke.Invoke(value * scale);
    }
}

public class IntToCustomBaseStringEventTrigger : MonoBehaviour
{
    [SerializeField] private string positivePrefix = string.Empty;
    [SerializeField] private string negativePrefix = "-";
    /// <summary>
    /// Digit symbols, the first standing for zero; the number of entries sets the base.
    /// </summary>
    [SerializeField] private string[] ciffers = new string[]
    {
        "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M",
        "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z",
    };
    public StringEvent onInvoke = new StringEvent();

    public void Invoke(int value)
    {
        onInvoke.Invoke(Convert(value));
    }

    private string Convert(long value)
    {
        // With no digits the output is empty, with no sign either.
        int length = ciffers != null ? ciffers.Length : 0;
        if (length == 0)
        {
            return string.Empty;
        }

        var builder = new System.Text.StringBuilder();
        if (value >= 0)
        {
            builder.Append(positivePrefix);
        }
        else
        {
            builder.Append(negativePrefix);
            // value is a long, so negating int.MinValue does not overflow.
            value = -value;
        }

        // A single digit means a tally: the symbol is repeated value times, so 3 gives "AAA" and 0
        // gives only the prefix.
        if (length == 1)
        {
            for (long i = value; i > 0; i--)
            {
                builder.Append(ciffers[0]);
            }
            return builder.ToString();
        }

        // Zero is written as the first digit, for example "A".
        if (value == 0)
        {
            builder.Append(ciffers[0]);
            return builder.ToString();
        }

        // Finds the largest power of the base not above value (a long, so the next power cannot
        // overflow); with 26 digits 27 gives h = 26, producing "BB".
        long h = length;
        while (h <= value)
        {
            h *= length;
        }
        h /= length;
        // Takes the leading digit at each power down to 1. For example, 700 gives h = 676 and
        // digit 1 ("B"), then 0 at 26 ("A"), then 24 ("Y"), so "BAY".
        while (h > 0)
        {
            long idx = value / h;
            value -= idx * h;

            builder.Append(ciffers[idx]);

            h /= length;
        }

        return builder.ToString();
    }
}

public class IntToFloatEventTrigger : MonoBehaviour
{
    public float scale = 1;
    public FloatEvent onInvoke = new FloatEvent();

    public void Invoke(int arg)
    {
        onInvoke.Invoke(scale * arg);
    }
}

public class IntToStringEventTrigger : MonoBehaviour
{
    public string format = "{0}";
    public StringEvent onInvoke = new StringEvent();

    public void Invoke(int arg)
    {
        onInvoke.Invoke(string.Format(format, arg));
    }
}

namespace Pulp
{
    public class JsonDeserializer<ITEM, EVENT> : MonoBehaviour
        where EVENT : UnityEvent<ITEM>, new()
    {
        public EVENT onDeserialize = new EVENT();

        public void FromJson(string json)
        {
            // A null or empty string fires default(ITEM), such as null for class types, instead of
            // being parsed.
            onDeserialize.Invoke(string.IsNullOrEmpty(json) ? default : JsonUtils.FromJson<ITEM>(json));
        }
    }

    public class JsonSerializer<ITEM> : MonoBehaviour
    {
        [SerializeField] private bool prettyPrint;
        public StringEvent onSerialize = new StringEvent();

        public bool PrettyPrint
        {
            get => prettyPrint;
            set => prettyPrint = value;
        }

        public void ToJson(ITEM item)
        {
            // A null item fires an empty string rather than a serialized null.
            onSerialize.Invoke(item != null ? JsonUtils.ToJson(item, prettyPrint) : string.Empty);
        }
    }
}

public class RaycastHitPointTrigger : MonoBehaviour
{
    public Vector3Event onHit = new Vector3Event();
    public UnityEvent onDoesntHit = new UnityEvent();

    public void Invoke(RaycastHit hit)
    {
        // A default RaycastHit has no collider, so a miss arrives here as null.
        if (hit.collider != null)
        {
            onHit.Invoke(hit.point);
        }
        else
        {
            onDoesntHit.Invoke();
        }
    }
}

namespace Pulp
{
    public class StringToFloatEventTrigger : MonoBehaviour
    {
        public FloatEvent onInvoke = new FloatEvent();
        public StringEvent onParseError = new StringEvent();

        public void Invoke(string arg)
        {
            // TryParse uses the current culture, so "1.5" can fail where the decimal separator is
            // a comma; a failure forwards the original text.
            if (float.TryParse(arg, out float value))
            {
                onInvoke.Invoke(value);
            }
            else
            {
                onParseError.Invoke(arg);
            }
        }
    }

    public class StringToIntEventTrigger : MonoBehaviour
    {
        public IntEvent onInvoke = new IntEvent();
        public StringEvent onParseError = new StringEvent();

        public void Invoke(string arg)
        {
            if (int.TryParse(arg, out int value))
            {
                onInvoke.Invoke(value);
            }
            else
            {
                onParseError.Invoke(arg);
            }
        }
    }

    public class StringToUlongEventTrigger : MonoBehaviour
    {
        public UlongEvent onInvoke = new UlongEvent();
        public StringEvent onParseError = new StringEvent();

        public void Invoke(string arg)
        {
            if (ulong.TryParse(arg, out ulong value))
            {
                onInvoke.Invoke(value);
            }
            else
            {
                onParseError.Invoke(arg);
            }
        }
    }
}

public class Vector2To4DirectionsTrigger : MonoBehaviour
{
    [Header("Parameters")]
    [SerializeField] private float deadZone = 0.001f;

    [Header("Events")]
    public UnityEvent onLeft = new UnityEvent();

    public UnityEvent onRight = new UnityEvent();
    public UnityEvent onUp = new UnityEvent();
    public UnityEvent onDown = new UnityEvent();
    public UnityEvent onNull = new UnityEvent();

    public void Invoke(Vector2 v)
    {
        // Comparing squared lengths avoids a square root; with the default 0.001, (0.0005, 0)
        // fires onNull.
        if (v.sqrMagnitude <= deadZone * deadZone)
        {
            onNull.Invoke();
        }
        else if (Mathf.Abs(v.x) >= Mathf.Abs(v.y))
        {
            // Reached when |x| >= |y|, so ties go horizontal, and a zero component counts as
            // positive: (1, 1) fires onRight, while (0, -1) falls through to onDown.
            if (v.x >= 0)
            {
                onRight.Invoke();
            }
            else
            {
                onLeft.Invoke();
            }
        }
        else if (v.y >= 0)
        {
            onUp.Invoke();
        }
        else
        {
            onDown.Invoke();
        }
    }
}
