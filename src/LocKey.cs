/*
 * Declares LocKey, a class with no fields, methods or constructors of its own.
 */
using UnityEngine;

public class LocKey
{

}
