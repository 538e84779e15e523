/*
 * Callback delegates with no return value, each taking no argument or one argument of the named
 * type.
 */
using UnityEngine;

public delegate void SimpleCallback();
public delegate void SimpleBoolCallback(bool value);
public delegate void SimpleIntCallback(int value);
public delegate void SimpleFloatCallback(float value);
public delegate void SimpleStringCallback(string value);
public delegate void SimpleVector2Callback(Vector2 value);
