/// <summary>
/// Callback that takes one bool and returns nothing.
/// </summary>
public delegate void ActionWithBool(bool value);
