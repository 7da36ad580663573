/// <summary>
/// Callback that takes one int and returns nothing.
/// </summary>
public delegate void ActionWithInt(int value);
