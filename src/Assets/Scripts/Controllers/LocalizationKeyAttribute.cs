/*
 * Empty PropertyAttribute that tags serialized fields; it carries no data.
 */
using UnityEngine;

public class LocalizationKeyAttribute : PropertyAttribute
{
}
