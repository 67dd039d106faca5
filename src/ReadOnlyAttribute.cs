/*
 * Empty PropertyAttribute that carries no data and only marks fields.
 */
using UnityEngine;

public class ReadOnlyAttribute : PropertyAttribute
{
}
