/// <summary>
/// Callback that takes one float and returns nothing.
/// </summary>
public delegate void ActionWithFloat(float value);
