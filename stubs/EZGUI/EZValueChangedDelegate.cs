// Stand-in for EZGUI's EZValueChangedDelegate (UI kit): called when a control is pressed.
public delegate void EZValueChangedDelegate(IUIObject obj);
