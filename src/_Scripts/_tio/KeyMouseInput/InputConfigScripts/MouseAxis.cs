/*
 * Mouse axes a binding can read: X, Y, or the scroll wheel.
 */
namespace NordaVik.CompleteControl {

    public enum MouseAxis {
        X,
        Y,
        ScrollWheel
    }
}
