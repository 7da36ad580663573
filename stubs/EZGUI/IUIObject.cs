// Stand-in for EZGUI's IUIObject (UI kit): what a control passes to its delegates.
public interface IUIObject {
}
