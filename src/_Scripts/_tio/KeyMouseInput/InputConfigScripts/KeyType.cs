/*
 * Kinds of input a binding reads: key press, mouse axis or controller axis.
 */
namespace NordaVik.CompleteControl {

    public enum KeyType {
        KeyPress,
        MouseAxis,
        ControllerAxis
    }
}
