/*
 * Compares an integer counter with a test value using a selectable comparison, and fires onTrue or
 * onFalse with the result. Changing CurrentValue, TestValue or Test through their properties
 * re-evaluates, but only when the value actually differs and the component is active and enabled.
 * Enabling the component always evaluates once. Increment and Decrement go through the property,
 * so they trigger too, while edits to the serialized fields themselves do not.
 */
using UnityEngine;
using UnityEngine.Events;

public class CounterTrigger : MonoBehaviour
{
  public enum TestType
  {
    Equal,
    NotEqual,
    Lower,
    LowerOrEqual,
    Greater,
    GreaterOrEqual
  }

  [Header("Parameters")]

    [SerializeField]
    private TestType test = TestType.Equal;
  [SerializeField]
  private int testValue = 0;
  [SerializeField]
  private int currentValue = 0;

  // -- Events --
  [Header("Events")]

    public UnityEvent onTrue = new UnityEvent();

  public UnityEvent onFalse = new UnityEvent();

  //======================================================

  public int CurrentValue
    {
        get
    {
      return this.currentValue;
        }

        set
    {
            // Assigning the value already held is ignored, so a no-op assignment fires no event.
            if (value != this.currentValue)
            {
        this.currentValue = value;

                // While inactive, the new value is stored silently, and the next OnEnable
                // evaluates it.
                if (this.isActiveAndEnabled)
                {
                    this.Trigger();
                }
            }
        }
    }

  public int TestValue
    {
        get
    {
      return this.testValue;
        }

        set
    {
            if (value != this.testValue)
            {
        this.testValue = value;

                if (this.isActiveAndEnabled)
                {
                    this.Trigger();
                }
            }
        }
    }

  public TestType Test
    {
        get
    {
      return this.test;
        }

        set
    {
            if (value != this.test)
            {
        this.test = value;

                if (this.isActiveAndEnabled)
                {
                    this.Trigger();
                }
            }
        }
    }

  //======================================================

  void OnEnable()
    {
        this.Trigger();
    }

  /// <summary>
  /// Exactly one of the two events fires on every call, even when the outcome is the same as last
  /// time.
  /// </summary>
  public void Trigger()
    {
        bool result = this.Check();

        if (result)
        {
            this.onTrue.Invoke();
        }
        else
        {
            this.onFalse.Invoke();
        }
    }

  public bool Check()
    {
        switch (this.test)
        {
            // Example: with Lower, testValue 3 and currentValue 2, the check 2 < 3 gives true and
            // onTrue fires.
            case TestType.Equal:
                return (this.currentValue == this.testValue);
            
            case TestType.NotEqual:
                return (this.currentValue != this.testValue);
            
            case TestType.Lower:
                return (this.currentValue < this.testValue);
            
            case TestType.LowerOrEqual:
                return (this.currentValue <= this.testValue);
            
            case TestType.Greater:
                return (this.currentValue > this.testValue);
            
            case TestType.GreaterOrEqual:
                return (this.currentValue >= this.testValue);
            
            // An integer cast to TestType outside the declared members evaluates as false.
            default:
                return false;
        }
    }

  /// <summary>
  /// A negative argument moves the counter the other way, so Increment(-1) acts like Decrement(1).
  /// </summary>
  public void Increment(int value)
    {
      this.CurrentValue += value;
    }

  public void Decrement(int value)
    {
      this.CurrentValue -= value;
    }
}
