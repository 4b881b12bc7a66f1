/*
 * Pairs a StateProperty with the boolean value it holds.
 */
namespace Mimera.Htpd.Gui {
    public struct State {
        public StateProperty Property;
        public bool Value;

        public State(StateProperty property, bool value) {
            Property = property;
            Value = value;
        }
    }
}
