/*
 * Enum naming the kinds of value a game configuration entry can hold.
 */
namespace Dallatix.GameConfiguration {
    public class GameConfigBaseEnum {
        public enum GameConfigType {
            GameConfigSetName,
            String,
            Enum,
            CustomString
        }
    }

}
